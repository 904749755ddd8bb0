// Stand-in for Windows Installer's managed API (a host program, not rebuilt): the session a
// custom action logs to, the attribute that marks a custom action, and the result it returns.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class Session
    {
        /// <summary>
        /// Writes the line to the console, where the installer would write its log.
        /// </summary>
        public void Log(string msg)
        {
            Console.WriteLine(msg);
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    public enum ActionResult
    {
        Success
    }
}
