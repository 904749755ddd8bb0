// Stand-in for the TracerX logging library (not served by any registry): only the members the
// program calls, each writing one line through System.Diagnostics.Trace.
using System.Diagnostics;

namespace TracerX
{
    public class Logger
    {
        public void Info(params object[] messages)
        {
            Write("Info", messages);
        }

        public void Warn(params object[] messages)
        {
            Write("Warn", messages);
        }

        public void Error(params object[] messages)
        {
            Write("Error", messages);
        }

        private static void Write(string level, object[] messages)
        {
            Trace.WriteLine(string.Join(" ", messages), level);
        }
    }
}
