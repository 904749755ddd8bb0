// Stand-in for SQL Server (an engine, not rebuilt): the TDS 7.4 subset that SqlClient needs, without
// encryption: PRELOGIN, LOGIN7 with SQL Server authentication, SQL batches and sp_executesql RPCs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class TdsServer : IDisposable
    {
        readonly Catalog _catalog;
        readonly TcpListener _listener;
        int _openConnections;

        public TdsServer(Catalog catalog, int port)
        {
            _catalog = catalog;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Client connections accepted and not yet closed.
        /// </summary>
        public int OpenConnections => _openConnections;

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = _listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    Interlocked.Increment(ref _openConnections);
                    new Thread(() =>
                    {
                        new Connection(_catalog, client).Serve();
                        Interlocked.Decrement(ref _openConnections);
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }

    /// <summary>
    /// One client's session: reads its messages and writes the server's token streams.
    /// </summary>
    sealed class Connection
    {
        const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, Reply = 0x04;
        const ushort DoneMore = 0x01, DoneCount = 0x10, DoneAttention = 0x20;
        static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        readonly Catalog _catalog;
        readonly TcpClient _client;
        readonly Stream _stream;
        int _packetSize = 4096;
        string _database = "master";
        bool _loggedIn;

        public Connection(Catalog catalog, TcpClient client)
        {
            _catalog = catalog;
            _client = client;
            _stream = client.GetStream();
        }

        public void Serve()
        {
            try
            {
                byte type;
                byte[] message;
                while (ReadMessage(out type, out message))
                {
                    var reply = new TokenWriter();
                    if (type == PreLogin)
                        PreLoginReply(reply);
                    else if (type == Login7)
                    {
                        if (!Login(message, reply))
                        {
                            Send(reply);
                            break;
                        }
                    }
                    else if (type == Attention)
                        reply.Done(0xFD, DoneAttention, 0, 0);
                    else if (!_loggedIn || (type != SqlBatch && type != Rpc))
                        reply.Error(new SqlError(50000, 16, "The SQL Server stand-in does not take this request."), 0xFD);
                    else
                        Statement(type, message, reply);
                    Send(reply);
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                _client.Close();
            }
        }

        /// <summary>
        /// Reads one message, joining its packets up to the one marked end of message.
        /// </summary>
        bool ReadMessage(out byte type, out byte[] message)
        {
            var body = new MemoryStream();
            type = 0;
            message = null;
            byte[] header = new byte[8];
            do
            {
                if (!ReadExactly(header))
                    return false;
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(payload))
                    return false;
                body.Write(payload, 0, payload.Length);
            } while ((header[1] & 0x01) == 0);
            message = body.ToArray();
            return true;
        }

        bool ReadExactly(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                n = _stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the reply as tabular-result packets no larger than the negotiated packet size.
        /// </summary>
        void Send(TokenWriter reply)
        {
            byte[] data = reply.ToArray();
            int chunk = _packetSize - 8;
            byte packetId = 1;
            for (int offset = 0; offset < data.Length || offset == 0; offset += chunk)
            {
                int length = Math.Min(chunk, data.Length - offset);
                bool last = offset + length >= data.Length;
                byte[] header = { Reply, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 };
                _stream.Write(header, 0, 8);
                _stream.Write(data, offset, length);
                if (last)
                    break;
            }
            _stream.Flush();
        }

        /// <summary>
        /// Options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID and MARS (off).
        /// </summary>
        static void PreLoginReply(TokenWriter reply)
        {
            // ENCRYPTION is answered 0x02 (not supported) and no TLS follows, so a client that
            // requires encryption cannot connect; SQL Server negotiates TLS here.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                reply.Bytes((byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length);
                offset += options[i].Length;
            }
            reply.Bytes(0xFF);
            foreach (byte[] option in options)
                reply.Bytes(option);
        }

        bool Login(byte[] login, TokenWriter reply)
        {
            _packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(login, 8)));
            string user = LoginString(login, 40, false);
            string password = LoginString(login, 44, true);
            // Integrated (Windows) authentication is always refused in this stub, whereas SQL
            // Server accepts it when configured.
            bool integrated = (login[25] & 0x80) != 0;
            if (integrated || user != _catalog.User || password != _catalog.Password)
            {
                Console.WriteLine("Login failed for user '{0}'", user);
                reply.Error(new SqlError(18456, 14, string.Format("Login failed for user '{0}'.", user)), 0xFD);
                return false;
            }
            _loggedIn = true;
            // The database named in LOGIN7 is ignored: every session starts in master. SQL Server
            // switches to the requested database.
            reply.EnvChange(1, _database, _database);
            reply.Bytes(0xE3).UShort(3 + TokenWriter.Collation.Length).Bytes(7, (byte)TokenWriter.Collation.Length).Bytes(TokenWriter.Collation).Bytes(0);
            byte[] name = Encoding.Unicode.GetBytes("SQL Server stand-in");
            reply.Bytes(0xAD).UShort(1 + 4 + 1 + name.Length + 4).Bytes(1, 0x74, 0x00, 0x00, 0x04).BVarChar("SQL Server stand-in").Bytes(15, 0, 0x07, 0xD0);
            reply.EnvChange(4, _packetSize.ToString(), "4096");
            reply.Done(0xFD, 0, 0, 0);
            return true;
        }

        /// <summary>
        /// A LOGIN7 string from its offset and character count; the password's bytes are stored
        /// XORed with 0xA5 after their nibbles were swapped, which this undoes.
        /// </summary>
        static string LoginString(byte[] login, int field, bool password)
        {
            int offset = BitConverter.ToUInt16(login, field), length = BitConverter.ToUInt16(login, field + 2) * 2;
            byte[] bytes = login.Skip(offset).Take(length).ToArray();
            if (password)
                bytes = bytes.Select(b => (byte)(((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4) & 0xFF)).ToArray();
            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// Runs a SQL batch, or an sp_executesql RPC with its parameters, and writes its result.
        /// </summary>
        void Statement(byte type, byte[] message, TokenWriter reply)
        {
            var reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.BaseStream.Position = reader.ReadInt32();
            string sql;
            var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            byte done = 0xFD;
            try
            {
                if (type == SqlBatch)
                    sql = Encoding.Unicode.GetString(reader.ReadBytes(message.Length));
                else
                {
                    done = 0xFE;
                    ushort nameLength = reader.ReadUInt16();
                    string procedure = nameLength == 0xFFFF ? (reader.ReadUInt16() == 10 ? "sp_executesql" : "") : new string(reader.ReadChars(nameLength));
                    // Only sp_executesql runs in this stub; SQL Server runs any stored procedure
                    // named or identified in the RPC.
                    if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                        throw new SqlError(2812, 16, string.Format("Could not find stored procedure '{0}'.", procedure));
                    reader.ReadUInt16();
                    sql = null;
                    for (int index = 0; reader.BaseStream.Position < message.Length; index++)
                    {
                        string name = new string(reader.ReadChars(reader.ReadByte()));
                        reader.ReadByte();
                        string value = ReadParameterValue(reader);
                        if (index == 0)
                            sql = value;
                        else if (index > 1)
                            parameters[name] = value;
                    }
                }
                Result result = _catalog.Execute(sql, _database, parameters);
                reply.Rows(result);
                if (done == 0xFE)
                {
                    reply.Done(0xFF, DoneCount | DoneMore, 0xC1, result.Rows.Count);
                    reply.Bytes(0x79).Int(0);
                    reply.Done(0xFE, 0, 0xE0, 0);
                }
                else
                    reply.Done(0xFD, DoneCount, 0xC1, result.Rows.Count);
            }
            catch (SqlError error)
            {
                Console.WriteLine("Error {0}: {1}", error.Number, error.Message);
                reply.Error(error, done);
            }
        }

        /// <summary>
        /// An NVARCHAR, NCHAR, VARCHAR or CHAR parameter's value as text, or null.
        /// </summary>
        static string ReadParameterValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            // Only character parameter types are read, and any other type fails the whole call.
            // SQL Server accepts all its data types.
            if (type != 0xE7 && type != 0xEF && type != 0xA7 && type != 0xAF)
                throw new SqlError(50000, 16, string.Format("The SQL Server stand-in takes no parameter of type 0x{0:X2}.", type));
            Encoding encoding = type == 0xE7 || type == 0xEF ? Encoding.Unicode : Latin1;
            ushort maxLength = reader.ReadUInt16();
            reader.ReadBytes(5);
            if (maxLength != 0xFFFF)
            {
                ushort length = reader.ReadUInt16();
                return length == 0xFFFF ? null : encoding.GetString(reader.ReadBytes(length));
            }
            // A MAX value comes in chunks, each with its length, ending with an empty one.
            if (reader.ReadUInt64() == ulong.MaxValue)
                return null;
            var value = new MemoryStream();
            for (int chunk = reader.ReadInt32(); chunk > 0; chunk = reader.ReadInt32())
                value.Write(reader.ReadBytes(chunk), 0, chunk);
            return encoding.GetString(value.ToArray());
        }
    }

    /// <summary>
    /// Builds a token stream, little-endian as TDS writes its numbers.
    /// </summary>
    sealed class TokenWriter
    {
        // SQL_Latin1_General_CP1_CI_AS
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream _data = new MemoryStream();

        public byte[] ToArray() => _data.ToArray();

        public TokenWriter Bytes(params byte[] bytes)
        {
            _data.Write(bytes, 0, bytes.Length);
            return this;
        }

        public TokenWriter UShort(int value) => Bytes(BitConverter.GetBytes((ushort)value));

        public TokenWriter Int(int value) => Bytes(BitConverter.GetBytes(value));

        public TokenWriter BVarChar(string text) => Bytes((byte)text.Length).Bytes(Encoding.Unicode.GetBytes(text));

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Bytes(0xE3).UShort(3 + 2 * (newValue.Length + oldValue.Length)).Bytes(type).BVarChar(newValue).BVarChar(oldValue);
        }

        public void Done(byte token, ushort status, ushort command, long rowCount)
        {
            Bytes(token).UShort(status).UShort(command).Bytes(BitConverter.GetBytes(rowCount));
        }

        public void Error(SqlError error, byte done)
        {
            byte[] message = Encoding.Unicode.GetBytes(error.Message), server = Encoding.Unicode.GetBytes("STANDIN");
            Bytes(0xAA).UShort(4 + 1 + 1 + 2 + message.Length + 1 + server.Length + 1 + 4);
            Int(error.Number).Bytes(1, error.Class).UShort(error.Message.Length).Bytes(message).BVarChar("STANDIN").Bytes(0).Int(1);
            Done(done, 0x02, 0, 0);
        }

        /// <summary>
        /// COLMETADATA and one ROW per row: NVARCHAR(4000), or INTN and FLTN with a length byte before
        /// each value, every column nullable.
        /// </summary>
        public void Rows(Result result)
        {
            Bytes(0x81).UShort(result.Columns.Count);
            foreach (KeyValuePair<string, ColumnKind> column in result.Columns)
            {
                Int(0).UShort(0x0001);
                if (column.Value == ColumnKind.Text)
                    Bytes(0xE7).UShort(8000).Bytes(Collation);
                else
                    Bytes(column.Value == ColumnKind.Int ? (byte)0x26 : (byte)0x6D, column.Value == ColumnKind.Int ? (byte)4 : (byte)8);
                BVarChar(column.Key);
            }
            foreach (object[] row in result.Rows)
            {
                Bytes(0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    if (result.Columns[i].Value == ColumnKind.Text)
                    {
                        byte[] text = Encoding.Unicode.GetBytes((string)row[i]);
                        UShort(text.Length).Bytes(text);
                    }
                    else if (row[i] == null)
                        Bytes(0);
                    else if (result.Columns[i].Value == ColumnKind.Int)
                        Bytes(4).Int((int)row[i]);
                    else
                        Bytes(8).Bytes(BitConverter.GetBytes((double)row[i]));
                }
            }
        }
    }
}
