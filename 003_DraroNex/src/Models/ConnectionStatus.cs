/*
 * Four connection states; Connecting is value 0, so default(ConnectionStatus) is Connecting, not
 * NotConnected.
 */
namespace DraroNex.Models
{
    public enum ConnectionStatus
    {
        Connecting,
        Connected,
        Failed,
        NotConnected
    }
}
