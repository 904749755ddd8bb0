// Stand-in for SQL Server (an engine, not rebuilt): a plain server on 127.0.0.1 that speaks the part
// of TDS that SqlClient needs and answers the program's own queries from a catalog file.
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// SqlServer.exe PORT CATALOG: serves the catalog on 127.0.0.1:PORT until the process ends.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SqlServer.exe PORT CATALOG");
                return 2;
            }
            var server = new TdsServer(Catalog.Load(args[1]), int.Parse(args[0]));
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1,{0}", server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
