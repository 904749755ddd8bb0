/*
 * Holds the content of the custom message box, namely its text, icon path and button caption, and
 * records which button closed it. The positive command sets IsPositive to true and the close
 * command sets it to false. Both then hide the box through the IMelretroMessageBox view resolved
 * from the container.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.Views;
using DraroNex.Models;
using System.Windows.Input;

namespace DraroNex.ViewModels
{
    public class MelretroMessageBoxViewModel : ViewModelBase, Interfaces.ViewModels.IMelretroMessageBoxViewModel
    {
        #region Private Members

        private string _message;
        private string _iconPath;
        private ICommand _close;
        private ICommand _positiveCommand;
        private MelretroMessageBoxButtonCaption _buttonCaption;
        /// <summary>
        /// Answer of the last close: true after the positive command, false after the close
        /// command.
        /// </summary>
        private bool _isPositive;

        #endregion

        #region Constructor

        public MelretroMessageBoxViewModel()
        {
        }

        #endregion

        #region Commands

        public ICommand CloseCommand
        {
            get
            {
                return _close ?? (_close = new RelayCommand(CloseWindow));
            }
        }

        public ICommand PositiveCommand
        {
            get { return _positiveCommand ?? (_positiveCommand = new RelayCommand(PositiveCommandClicked)); }
        }

        #endregion


        #region Public Properties

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                NotifyPropertyChanged("Message");
            }
        }

        public string IconPath
        {
            get { return _iconPath; }
            set
            {
                _iconPath = value;
                NotifyPropertyChanged("IconPath");
            }
        }

        public MelretroMessageBoxButtonCaption ButtonCaption
        {
            get { return _buttonCaption; }
            set
            {
                _buttonCaption = value;
                NotifyPropertyChanged("ButtonCaption");
            }
        }

        /// <summary>
        /// Unlike the other properties, this raises no change notification, so bindings to it do
        /// not refresh.
        /// </summary>
        public bool IsPositive
        {
            get { return _isPositive; }
            set
            {
                _isPositive = value;
            }
        }
        #endregion

        #region Private Methods

        private void PositiveCommandClicked(object obj)
        {
            IsPositive = true;
            CloseWindow();
        }

        /// <summary>
        /// Command target; the parameterless overload below does the hiding.
        /// </summary>
        private void CloseWindow(object obj)
        {
            IsPositive = false;
            CloseWindow();
        }

        private void CloseWindow()
        {
            // Resolved on each close; if no box instance is available, the answer is still
            // recorded but nothing is hidden.
            IMelretroMessageBox iderMessage = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;
            //Check whether window works fine
            if (iderMessage != null)
            {
                //Hide window
                iderMessage.HideWindow();
            }
        }

        #endregion
    }
}
