/*
 * Contract for connecting to a host, with a user name and password or with an authentication type
 * alone, raising one event when connecting starts and another that carries the host's information
 * when it completes.
 */
using DraroNex.Models;

namespace DraroNex.Interfaces.Models
{
    public delegate void ConnectEventHandler();
    public delegate void ConnectionCompleteEventHandler(HostInformation hostInformation);

    public interface IConnectToServerModel
    {
        event ConnectEventHandler OnConnecting;
        event ConnectionCompleteEventHandler OnConnectionComplete;
        bool Connect(string userName, string password, string hostName, AuthenticationType authType);
        bool Connect(string hostName, AuthenticationType authType);
    }
}
