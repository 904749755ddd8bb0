/*
 * Checks SQL Server access by opening and closing a connection. One overload takes a user name and
 * password; the other takes only the host and authentication type. Each call raises OnConnecting
 * first and builds a connection string from the host name's text before its first space. In a
 * finally block it fills in the HostInformation resolved from the app container and passes it to
 * OnConnectionComplete as Connected or Failed. Failures reach the caller as exceptions, with
 * messages cut at the first '(' when there is one, while subscribers are still notified.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using DraroNex.Helper;

namespace DraroNex.Models
{
   /// <summary>
   /// Tests a connection to a SQL Server instance by opening and closing it, then reports the
   /// outcome to OnConnectionComplete subscribers.
   /// </summary>
   public class ConnectToServerModel : Interfaces.Models.IConnectToServerModel
    {
        #region public methods
        /// <summary>
        /// An empty user name or password returns false without a connection attempt, even for
        /// Windows authentication, and OnConnectionComplete still gets Failed.
        /// </summary>
        public bool Connect(string userName, string password, string hostName, AuthenticationType authType)
        {
            var isConnected = false;
            try
            {
                OnConnecting?.Invoke();            

                if (password == "" || userName == "")
                    isConnected = false;
                else
                {
                    var strConn = new SqlConnectionStringBuilder();
                    // Keeps only the text before the first space, e.g. "SRV01\SQLEXPRESS (local)"
                    // becomes "SRV01\SQLEXPRESS". The trimmed name overwrites hostName, so
                    // messages and the reported ServerName use it.
                    hostName = hostName.Split(' ')[0];
                    strConn.DataSource = hostName;
                    strConn.UserID = userName;
                    strConn.Password = password;
                    // With Windows authentication IntegratedSecurity is on, and SqlClient then
                    // logs in as the current Windows user rather than with the user id and
                    // password set above.
                    strConn.IntegratedSecurity = (authType == AuthenticationType.Windows);
                    var connectionString = strConn.ToString();

                    using (var conn = new SqlConnection(connectionString: connectionString))
                    {
                        // Opening is the whole test: the connection is closed at once, and
                        // isConnected is set only if Open didn't throw.
                        conn.Open();
                        conn.Close();
                    }

                    isConnected = true;
                }
            }
            catch (UnauthorizedAccessException uEx)
            {
                isConnected = false;
                // The full detail goes into a ConnectToServerException that is created but not
                // thrown; the caller gets a short access-denied message.
                new Exceptions.ConnectToServerException($"Failed to connect {hostName}. {uEx.Message}", uEx);
                throw new Exception($"Failed to connect {hostName}. Access is denied.");
            }
            catch (Exception ex)
            {
                isConnected = false;
                // A message with parenthesised detail is cut before the first '(': "A
                // network-related error occurred (provider: Named Pipes Provider)" becomes "Failed
                // to connect SRV01. A network-related error occurred ". A message without '(' is
                // wrapped instead, with host, user and authentication type.
                if(ex.Message.Contains('('))
                {
                   new Exceptions.ConnectToServerException($"Failed to connect {hostName}. {ex.Message}", ex);                   
                   throw new Exception($"Failed to connect {hostName}. {ex.Message.Split('(')[0]}");
                }
                else
                {
                    throw new Exceptions.ConnectToServerException($"Failed to Connect. HostName:{hostName} UserName:{userName} AuthenticationType:{authType}", ex);
                }
            }
            finally
            {
                // Runs whether the method returns or throws, so subscribers learn the outcome
                // either way. With no subscribers, nothing is resolved or updated.
                if (OnConnectionComplete != null)
                {
                    var hostInformation = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
                    hostInformation.ConnectionParameters.ServerName = hostName;
                    // Stored as a SecureString converted from the plain password.
                    hostInformation.ConnectionParameters.Password = ExtensionClass.ConvertToSecureString(password);
                    hostInformation.ConnectionParameters.UserName = userName;
                    hostInformation.ConnectionParameters.AuthType = authType;
                    hostInformation.Status = isConnected ? ConnectionStatus.Connected : ConnectionStatus.Failed;
                    OnConnectionComplete(hostInformation);
                }
            }
            return isConnected;
        }
        /// <summary>
        /// Tests a connection with only a host and an authentication type. An empty host name
        /// returns false without a connection attempt.
        /// </summary>
        public bool Connect(string hostName, AuthenticationType authType)
        {
            var isConnected = false;
            // Only machineName is trimmed at the first space. The untrimmed hostName stays in
            // messages and in the reported ServerName, unlike in the overload above.
            var machineName = hostName;
            try
            {
                OnConnecting?.Invoke();

                if (hostName == "")
                    isConnected = false;
                else
                {
                    var strConn = new SqlConnectionStringBuilder();
                    machineName = machineName.Split(' ')[0];
                    strConn.DataSource = machineName;
                    strConn.IntegratedSecurity = (authType == AuthenticationType.Windows);
                    var connectionString = strConn.ToString();

                    using (var conn = new SqlConnection(connectionString: connectionString))
                    {
                        conn.Open();
                        conn.Close();
                    }

                    isConnected = true;
                }
            }
            catch (UnauthorizedAccessException uEx)
            {
                isConnected = false;
                new Exceptions.ConnectToServerException($"Failed to connect {hostName}. {uEx.Message}", uEx);
                throw new Exception($"Failed to connect {hostName}. Access is denied.");
            }
            catch (SystemException sEx)
            {
                isConnected = false;
                if (sEx.Message.Contains('('))
                {
                    new Exceptions.ConnectToServerException($"Failed to connect {hostName}. {sEx.Message}", sEx);
                    throw new Exception($"Failed to connect {hostName}. {sEx.Message.Split('(')[0]}");
                }
                else
                {
                    throw new Exceptions.ConnectToServerException($"Failed to Connect. HostName:{hostName} AuthenticationType:{authType}", sEx);
                }
            }
            finally
            {
                if (OnConnectionComplete != null)
                {
                    var hostInformation = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
                    hostInformation.ConnectionParameters.ServerName = hostName;
                    // This overload stores no user name or password, so ConnectionParameters keeps
                    // whatever values it already had for them.
                    hostInformation.ConnectionParameters.AuthType = authType;
                    hostInformation.Status = isConnected ? ConnectionStatus.Connected : ConnectionStatus.Failed;
                    OnConnectionComplete(hostInformation);
                }
            }
            return isConnected;
        }
        #endregion
        #region model specific events
        //IConnectToServerModel view models
        public event Interfaces.Models.ConnectEventHandler OnConnecting;
        public event Interfaces.Models.ConnectionCompleteEventHandler OnConnectionComplete;    
        #endregion
    }
}
