namespace DraroNex.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Windows.Input;
    using Helper;
    using Interfaces.Models;
    using Interfaces.ViewModels;
    using Interfaces.Views;
    using Models;
    using TracerX;

    /// <summary>
    /// Browse Server view model.
    /// </summary>
    public sealed class BrowseServersViewModel : ViewModelBase, IBrowseServersViewModel
    {
        /// <summary>
        /// backing field MachineNames
        /// </summary>
        private ObservableCollection<HostMachineInfo> _machineNames = null;

        /// <summary>
        /// backing field SelectedMachineName
        /// </summary>
        private HostMachineInfo _selectedMachineName = null;

        /// <summary>
        /// backing field InitialText
        /// </summary>
        private string _initialText;

        /// <summary>
        /// backin field OkCommand
        /// </summary>
        private ICommand _okCommand;

        /// <summary>
        /// backing field CancelCommand
        /// </summary>
        private ICommand _cancelCommand;

        /// <summary>
        /// Field _serverModel
        /// </summary>
        private readonly IBrowseServersModel _serverModel;

        /// <summary>
        /// Gets or sets the synchronization context of the view
        /// </summary>
        public SynchronizationContext ViewContext { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowseServersViewModel" /> class.
        /// </summary>
        public BrowseServersViewModel()
        {
            this.MachineNames = new ObservableCollection<HostMachineInfo>();
            // Captured here, so the instance must be built on the UI thread. Every collection
            // change below is posted to this context.
            this.ViewContext = SynchronizationContext.Current;
            this.InitialText = "Loading...";
            this.IsEnterKeyPressed = false;
            // The model calls back into this class. The callbacks post through ViewContext, so
            // they may be called from any thread.
            this._serverModel = new BrowseServersModel(this.HostNamePopulateInProgress, this.HostNamePopulateComplete);
        }

        /// <summary>
        /// Gets or sets the get or Set MachineNames
        /// </summary>
        public ObservableCollection<HostMachineInfo> MachineNames
        {
            get
            {
                return this._machineNames;
            }

            set
            {
                this._machineNames = value;
                this.NotifyPropertyChanged("MachineNames");
            }
        }

        /// <summary>
        /// Gets or sets the Get or set selected machine name
        /// </summary>
        public HostMachineInfo SelectedMachineName
        {
            get
            {
                return this._selectedMachineName;
            }

            set
            {
                // While IsEnterKeyPressed is true, binding updates are ignored, keeping the
                // machine chosen when Enter was pressed.
                if (!this.IsEnterKeyPressed)
                {
                    this._selectedMachineName = value;
                    this.NotifyPropertyChanged("SelectedMachineName");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether get or set is enter key pressed
        /// </summary>
        public bool IsEnterKeyPressed { get; set; }

        /// <summary>
        /// Gets or sets the get or set the initial text
        /// </summary>
        public string InitialText
        {
            get
            {
                return this._initialText;
            }

            set
            {
                this._initialText = value;
                this.NotifyPropertyChanged("InitialText");
            }
        }

        #region Commands
        /// <summary>
        /// Gets the ok command
        /// </summary>
        public ICommand OKCommand
        {
            // Enabled only with a selection. It only hides the dialog; the caller reads
            // SelectedMachineName afterwards.
            get { return this._okCommand = this._okCommand ?? new RelayCommand(x => { IBrowseServers _view = MelretroAppContainer.ResolveInstance(typeof(IBrowseServers)) as IBrowseServers; _view.HideDialog(); }, x => this.SelectedMachineName != null); }
        }

        /// <summary>
        /// Gets the CancelCommand
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return this._cancelCommand = this._cancelCommand ??
                    new RelayCommand(
                        x =>
                        {
                            // Null tells the caller the dialog was cancelled. The assignment has
                            // no effect while IsEnterKeyPressed is true.
                            this.SelectedMachineName = null;
                            IBrowseServers _view = MelretroAppContainer.ResolveInstance(typeof(IBrowseServers)) as IBrowseServers;
                            _view.HideDialog();
                        });
            }
        }
        #endregion

        /// <summary>
        /// Populates the available host names in the network
        /// </summary>
        public void PopulateHostNames()
        {
            // The clear is posted rather than run directly, so it is queued ahead of the adds
            // posted by the new lookup.
            if (this.MachineNames != null && this.MachineNames.Count > 0 && this.ViewContext != null)
            {
                this.ViewContext.Post(param => this.MachineNames.Clear(), null);
            }

            this._serverModel.GetServerMachinesInfo();
        }

        /// <summary>
        /// Host names the populate in progress.
        /// </summary>
        /// <param name="listHostNames">The list host names.</param>
        private void HostNamePopulateInProgress(List<string> listHostNames)
        {
            foreach (string result in listHostNames)
            {
                // The name is passed as Post state and wrapped in HostMachineInfo on the view's
                // thread.
                this.ViewContext.Post(param => this.MachineNames.Add(new HostMachineInfo { MachineName = (string)param }), result);
            }
        }

        /// <summary>
        /// Host names the populate complete.
        /// </summary>
        private void HostNamePopulateComplete()
        {
            // Removes the "Loading..." placeholder.
            this.InitialText = string.Empty;

            IBrowseServers _view = MelretroAppContainer.ResolveInstance(typeof(IBrowseServers)) as IBrowseServers;
            // Posted adds may still be pending when the view is told the lookup has finished.
            _view.ProcessCompleted();
        }
    }
}
