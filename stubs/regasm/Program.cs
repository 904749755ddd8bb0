// Stand-in for regasm, the .NET Framework's COM registration tool (a Windows tool): registers the
// public, COM-visible classes of an assembly under HKEY_CLASSES_ROOT (here the emulated registry) and
// prints each registration, so that a run can be seen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace RegasmStandIn
{
    public static class Program
    {
        /// <summary>
        /// regasm.exe ASSEMBLY [/codebase]: with /codebase the assembly's file is recorded too.
        /// </summary>
        public static int Main(string[] args)
        {
            string path = args.FirstOrDefault();
            bool codeBase = args.Skip(1).Any(a => a.Equals("/codebase", StringComparison.OrdinalIgnoreCase));
            if (path == null || !File.Exists(path))
            {
                Console.WriteLine("RegAsm : error RA0000 : Unable to locate input assembly '{0}'", path);
                return 100;
            }
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(path));
            var types = assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null
                && (t.GetCustomAttribute<ComVisibleAttribute>() ?? assembly.GetCustomAttribute<ComVisibleAttribute>())?.Value != false).ToList();
            foreach (Type type in types)
            {
                string clsid = ClassId(type).ToString("B").ToUpperInvariant();
                string progId = type.GetCustomAttribute<ProgIdAttribute>()?.Value ?? type.FullName;
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId + @"\CLSID"))
                    key.SetValue("", clsid);
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid + @"\InprocServer32"))
                {
                    key.SetValue("", "mscoree.dll");
                    key.SetValue("Class", type.FullName);
                    key.SetValue("Assembly", assembly.FullName);
                    key.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
                    if (codeBase)
                        key.SetValue("CodeBase", new Uri(assembly.Location).AbsoluteUri);
                }
                Console.WriteLine("Registered {0} ({1}) as {2}", type.FullName, progId, clsid);
            }
            Console.WriteLine(types.Count > 0 ? "Types registered successfully" : "RegAsm : warning RA0000 : No types were registered");
            return 0;
        }

        /// <summary>
        /// The class's [Guid], or one made from its assembly's and its own name, the same at every run.
        /// </summary>
        static Guid ClassId(Type type)
        {
            GuidAttribute guid = type.GetCustomAttribute<GuidAttribute>();
            if (guid != null)
                return new Guid(guid.Value);
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(type.Assembly.GetName().Name + "," + type.FullName)));
        }
    }
}
