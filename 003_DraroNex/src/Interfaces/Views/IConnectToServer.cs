/*
 * Defines a connect-to-server window with show, hide, close and a read-only launched flag.
 */
namespace DraroNex.Interfaces.Views
{
    public interface IConnectToServer
    {
        void ShowWindow();
        void HideWindow();

        void CloseWindow();

        bool IsConnectToServerLaunched { get; }

    }
}
