using System;
using System.ComponentModel;

namespace DraroNex.ViewModels
{
    /// <summary>
    /// Base of the bindable classes: raises PropertyChanged for a property name.
    /// </summary>
    [Serializable]
    public class ViewModelBase : INotifyPropertyChanged
    {
        // Handlers are views and bindings, which a deep clone must not copy.
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
