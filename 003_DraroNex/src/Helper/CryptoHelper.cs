using System.Security.Cryptography;
using System.Text;

namespace DraroNex.Helper
{
    /// <summary>
    /// Protects a remembered password for the current user, so the settings file never holds it in
    /// plain text.
    /// </summary>
    public static class CryptoHelper
    {
        public static byte[] Encrypt(string plainText)
        {
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.CurrentUser);
        }

        public static string Decrypt(byte[] encrypted)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(encrypted, null, DataProtectionScope.CurrentUser));
        }
    }
}
