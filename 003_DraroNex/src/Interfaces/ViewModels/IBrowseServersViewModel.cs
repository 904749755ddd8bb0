using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;
using DraroNex.Models;

namespace DraroNex.Interfaces.ViewModels
{
    /// <summary>
    /// Browser Server View Model Interface
    /// </summary>
    public interface IBrowseServersViewModel
    {
        ObservableCollection<HostMachineInfo> MachineNames { get; set; }

        HostMachineInfo SelectedMachineName { get; set; }

        /// <summary>
        /// Populates Host Names in Browse Servers Window.
        /// </summary> 
        void PopulateHostNames();

        ICommand OKCommand { get; }
        ICommand CancelCommand { get; }
        /// <summary>
        /// Captured so that host names found on a worker thread can be posted back to the UI
        /// thread.
        /// </summary>
        SynchronizationContext ViewContext { get; set; }
        string InitialText { get; set; }
        /// <summary>
        /// Lets the view treat the Enter key as confirming the selection.
        /// </summary>
        bool IsEnterKeyPressed { get; set; }
    }
}
