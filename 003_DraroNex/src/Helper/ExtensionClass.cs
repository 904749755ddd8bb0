/*
 * Converts a password between a plain string and a SecureString by passing it through
 * NetworkCredential, which accepts either form. It also deep-copies an object by
 * binary-serializing it into memory and reading it back. The profile code uses this copy so that a
 * saved profile holds strings apart from the ones on screen.
 */
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;

namespace DraroNex.Helper
{
    public static class ExtensionClass
    {
        public static SecureString ConvertToSecureString(string password)
        {
            return new NetworkCredential(string.Empty, password).SecurePassword;
        }

        public static string ConvertToUnsecureString(this SecureString securePassword)
        {
            return new NetworkCredential(string.Empty, securePassword).Password;
        }

        /// <summary>
        /// A copy that shares nothing with the source; T must be [Serializable].
        /// </summary>
        public static T DeepClone<T>(this T source)
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                // Rewinds the stream after writing, so Deserialize reads from the start.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
