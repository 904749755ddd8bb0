/*
 * Serializable connection settings for a server. The password is held as a SecureString that XML
 * serialization skips. Each assignment stores an encrypted copy instead, and that copy is written
 * out only while RememberMe is true.
 */
using System;
using System.Security;
using System.Xml.Serialization;
using DraroNex.Helper;

namespace DraroNex.Models
{
    [Serializable]
    public class ConnectionInfo
    {
        #region  private member
        byte[] _encryptedString;
        SecureString _password;
        #endregion
        #region public property
        public AuthenticationType AuthType { get; set; }
        public string ServerName { get; set; }
        public string UserName { get; set; }
        [XmlIgnore]
        public SecureString Password {
            get
            {      
                return _password;
            }
            set
            {
                _password = value;
                // Encrypts on every set, so EncryptedString tracks the last password assigned
                // unless it is set directly afterwards.
                EncryptedString = CryptoHelper.Encrypt(_password.ConvertToUnsecureString());
            }
        }
        public byte[] EncryptedString
        {
            get
            {
                // RememberMe is checked at read time: the bytes are kept but read as null, and a
                // serializer writes null, until RememberMe is true.
                if (!RememberMe)
                    return null;
                return _encryptedString;
            }
            set
            {
                _encryptedString = value;
            }
        }
        public bool RememberMe { get; set; }
        #endregion       
    }
}
