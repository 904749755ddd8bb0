/*
 * Backs the connect dialog and the auto-connect at start, reading and writing the shared
 * HostInformation that the container saves at exit. The constructor loads the last server,
 * authentication, user name and decrypted password into bindable properties. The server list holds
 * remembered servers with a browse entry always last. Connect takes the typed or selected server,
 * stores the remember and auto-connect choices, and calls TryConnect. On success the server is
 * remembered and the dialog is hidden. ReConnect uses the saved values without the dialog.
 * TryConnect chooses the model overload by authentication type and reports any failure in a
 * message box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;

namespace DraroNex.ViewModels
{
    /// <summary>
    /// Backs the connect dialog: the server (typed, remembered or browsed for), the authentication
    /// and its login, and whether to remember the password and connect at start.
    /// </summary>
    public class ConnectToServerViewModel : ViewModelBase, IConnectToServerViewModel
    {
        /// <summary>
        /// A sentinel entry that is kept last in HostNames; selecting it opens the server browser.
        /// </summary>
        private const string BrowseForMore = "<Browse for more...>";

        private readonly HostInformation _hostInformation;
        private readonly IConnectToServerModel _connectToServerModel;
        private ICommand _connectCommand;
        private ICommand _cancelCommand;
        private string _authenticationTypeSelected;
        private string _hostNameSelected;
        private string _enteredHostName;
        private bool _isAutoConnect;
        private bool _isRemember;
        private string _userName;
        private string _initialText;

        public ConnectToServerViewModel()
        {
            // The shared settings instance, so changes made here are written out when the
            // container stops.
            _hostInformation = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
            _connectToServerModel = MelretroAppContainer.ResolveInstance(typeof(IConnectToServerModel)) as IConnectToServerModel;
            ConnectionInfo connection = _hostInformation.ConnectionParameters;
            // The collection initializer adds the browse entry after the remembered servers.
            HostNames = new ObservableCollection<string>(_hostInformation.ConnectedServers) { BrowseForMore };
            // The enum's names fill the list; Connect parses the chosen name back into the enum.
            AuthenticationTypes = Enum.GetNames(typeof(AuthenticationType)).ToList();
            AuthenticationTypeSelected = connection.AuthType.ToString();
            EnteredHostName = connection.ServerName;
            UserName = connection.UserName;
            IsRemember = connection.RememberMe;
            IsAutoConnect = _hostInformation.IsAutoConnected;
            // Decrypted once here; it is empty when no password was stored.
            Password = RememberedPassword;
            InitialText = "Enter or select a server";
        }

        public ObservableCollection<string> HostNames { get; }

        public List<string> AuthenticationTypes { get; }

        public string AuthenticationTypeSelected
        {
            get { return _authenticationTypeSelected; }
            set { _authenticationTypeSelected = value; NotifyPropertyChanged("AuthenticationTypeSelected"); }
        }

        /// <summary>
        /// Choosing the browse entry opens the server browser and puts the server chosen there in
        /// the box.
        /// </summary>
        public string HostNameSelected
        {
            get { return _hostNameSelected; }
            set
            {
                // The sentinel is replaced by the browser's result, so it never stays selected.
                if (value == BrowseForMore)
                {
                    value = (MelretroAppContainer.ResolveInstance(typeof(IBrowseServers)) as IBrowseServers).ShowBrowseServers();
                    if (value != null)
                        AddHostName(value);
                    // When browsing is cancelled, the result is null and the typed server name is
                    // kept.
                    EnteredHostName = value ?? EnteredHostName;
                }
                // After a cancelled browse the selection becomes null.
                _hostNameSelected = value;
                NotifyPropertyChanged("HostNameSelected");
            }
        }

        public string EnteredHostName
        {
            get { return _enteredHostName; }
            set { _enteredHostName = value; NotifyPropertyChanged("EnteredHostName"); }
        }

        public bool IsAutoConnect
        {
            get { return _isAutoConnect; }
            set { _isAutoConnect = value; NotifyPropertyChanged("IsAutoConnect"); }
        }

        public bool IsRemember
        {
            get { return _isRemember; }
            set { _isRemember = value; NotifyPropertyChanged("IsRemember"); }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; NotifyPropertyChanged("UserName"); }
        }

        /// <summary>
        /// Starts as the remembered password (empty when none), which the view puts in its password
        /// box; then set by that box.
        /// </summary>
        public string Password { get; set; }

        public string InitialText
        {
            get { return _initialText; }
            set { _initialText = value; NotifyPropertyChanged("InitialText"); }
        }

        public ICommand ConnectCommand
        {
            get { return _connectCommand ?? (_connectCommand = new RelayCommand(x => Connect())); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(x => ConnectToServerView.HideWindow())); }
        }

        private IConnectToServer ConnectToServerView => MelretroAppContainer.ResolveInstance(typeof(IConnectToServer)) as IConnectToServer;

        private string RememberedPassword
        {
            get
            {
                // Null bytes mean no password was remembered, and an empty string is used.
                byte[] encrypted = _hostInformation.ConnectionParameters.EncryptedString;
                return encrypted == null ? string.Empty : CryptoHelper.Decrypt(encrypted);
            }
        }

        /// <summary>
        /// Connects with the server, authentication and login last used; the remembered password is
        /// decrypted for it.
        /// </summary>
        public void ReConnect()
        {
            ConnectionInfo connection = _hostInformation.ConnectionParameters;
            // Unlike Connect, this neither adds the server to the list nor hides a window.
            TryConnect(connection.ServerName, connection.AuthType, connection.UserName, RememberedPassword);
        }

        private void Connect()
        {
            // Typed text wins and is trimmed, so "  srv1 " becomes "srv1"; a blank entry falls
            // back to the selected server.
            string hostName = string.IsNullOrWhiteSpace(EnteredHostName) ? HostNameSelected : EnteredHostName.Trim();
            // Both choices are stored before the attempt, so they are kept even when the
            // connection fails.
            _hostInformation.ConnectionParameters.RememberMe = IsRemember;
            _hostInformation.IsAutoConnected = IsAutoConnect;
            // The selected name comes from AuthenticationTypes, so it parses back to one of the
            // enum's values.
            AuthenticationType authType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), AuthenticationTypeSelected);
            if (TryConnect(hostName, authType, UserName, Password))
            {
                // Only a successful server joins the list, and the dialog closes only then.
                AddHostName(hostName);
                ConnectToServerView.HideWindow();
            }
        }

        /// <summary>
        /// Lists a server once, whatever its case, before the browse entry.
        /// </summary>
        private void AddHostName(string hostName)
        {
            // Compared without case, so "SRV1" is not added when "srv1" is already listed.
            if (!HostNames.Contains(hostName, StringComparer.OrdinalIgnoreCase))
                HostNames.Insert(HostNames.Count - 1, hostName);
        }

        /// <summary>
        /// Connects through the model's overload for the authentication; a failure is shown in the
        /// message box.
        /// </summary>
        private bool TryConnect(string hostName, AuthenticationType authType, string userName, string password)
        {
            string message;
            try
            {
                // SQL Server authentication uses the overload that takes a user name and password;
                // the other types pass only the server and the type.
                if (authType == AuthenticationType.SQLServer
                    ? _connectToServerModel.Connect(userName, password, hostName, authType)
                    : _connectToServerModel.Connect(hostName, authType))
                    return true;
                // Reached when the model returns false without throwing.
                message = string.Format("Failed to connect {0}. Enter the server, user name and password.", hostName);
            }
            catch (Exception ex)
            {
                // An exception's own message is shown instead of the generic one.
                message = ex.Message;
            }
            (MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox).ShowWindow(message, MelretroMessageBoxIcon.Error);
            // A failure is reported to the user here, so callers only decide whether to close the
            // dialog.
            return false;
        }
    }
}
