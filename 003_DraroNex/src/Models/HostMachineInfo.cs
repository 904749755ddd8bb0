/*
 * Holds a machine name and domain for data binding; each setter stores the value and then raises a
 * change notification with the property's name, so bound views update.
 */
using DraroNex.ViewModels;

namespace DraroNex.Models
{
    public class HostMachineInfo : ViewModelBase
    {
        private string _machineName;
        private string _domain;

        public string MachineName { get => _machineName; set { _machineName = value; NotifyPropertyChanged("MachineName"); } }
        public string Domain { get => _domain; set { _domain = value; NotifyPropertyChanged("Domain"); } }

        #region C-Tor

        public HostMachineInfo()
        {
        }

        #endregion C-Tor
    }
}
