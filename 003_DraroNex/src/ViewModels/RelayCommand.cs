/*
 * Adapts a pair of delegates to WPF's ICommand: Execute forwards to the action and CanExecute to
 * the optional predicate.
 */
using System;
using System.Windows.Input;

namespace DraroNex.ViewModels
{
    public class RelayCommand : ICommand
    {
        #region Fields
        private readonly Action<object> _execute;

        private readonly Predicate<object> _canExecute;
        #endregion

        // **********************************************************************
        #region Constructors
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                // A missing action is rejected at construction, so Execute never calls a null
                // delegate.
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion

        // **********************************************************************
        #region ICommand Members

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameters)
        {
            // With no predicate the command is always executable; otherwise the predicate receives
            // the same parameter Execute would.
            return _canExecute == null || _canExecute(parameters);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute on
            // its own requery triggers, such as input and focus changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameters)
        {
            _execute(parameters);
        }

        #endregion
    }
}
