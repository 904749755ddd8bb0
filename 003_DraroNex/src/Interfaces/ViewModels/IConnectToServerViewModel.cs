/*
 * Contract for a connect-to-server view model that exposes host names, authentication choices,
 * credentials, and remember and auto-connect flags for binding, with connect, cancel and reconnect
 * actions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DraroNex.Interfaces.ViewModels
{
    /// <summary>
    /// Connect to Server View Model Interface
    /// </summary>
    public interface IConnectToServerViewModel
    {
        /// <summary>
        /// HostNames has only a getter, so callers can change the collection's contents but cannot
        /// replace the collection itself.
        /// </summary>
        ObservableCollection<string> HostNames { get; }
        List<string> AuthenticationTypes { get; }
        string AuthenticationTypeSelected { get; set; }
        string HostNameSelected { get; set; }
        string EnteredHostName { get; set; }
        bool IsAutoConnect { get; set; }
        bool IsRemember { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string InitialText { get; set; }

        ICommand CancelCommand { get; }
        ICommand ConnectCommand { get; }
        void ReConnect();
    }
}
