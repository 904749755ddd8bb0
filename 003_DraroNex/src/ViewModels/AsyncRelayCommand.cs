namespace DraroNex.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Windows.Input;

    /// <summary>
    /// AsyncRelayCommand
    /// </summary>
    public class AsyncRelayCommand : ICommand
    {
        /// <summary>
        /// Field Predicate
        /// </summary>
        private Predicate<object> _canExecute;

        /// <summary>
        /// Field Background Worker
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncRelayCommand"/> class.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="canExecute">The can execute.</param>
        /// <param name="completed">The completed.</param>
        /// <param name="error">The error.</param>
        /// <param name="progress">The progress.</param>
        public AsyncRelayCommand(Action<object> action, Predicate<object> canExecute = null, Action<object> completed = null, Action<Exception> error = null, Action<object> progress = null)
        {
            this._worker.WorkerSupportsCancellation = true;

            // Runs on a background thread, so the action must not touch UI objects directly. A
            // cancel asked for while it runs marks the run cancelled once it returns.
            this._worker.DoWork += (s, e) =>
            {
                action(e.Argument);
                e.Cancel = this._worker.CancellationPending;
            };

            // Any exception from the action arrives in e.Error, so completed and error never both
            // run, and a cancelled run calls neither. DoWork sets no Result, so completed receives null.
            this._worker.RunWorkerCompleted += (s, e) =>
            {
                if (completed != null && e.Error == null && !e.Cancelled)
                {
                    completed(e.Result);
                }

                if (error != null && e.Error != null)
                {
                    error(e.Error);
                }

                // Requery again so controls re-enable once IsBusy is false.
                CommandManager.InvalidateRequerySuggested();
            };

            this._canExecute = canExecute;
        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        public void Cancel()
        {
            if (this._worker.IsBusy)
            {
                this._worker.CancelAsync();
            }
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            if (this._canExecute != null)
            {
                // While busy, the command is disabled regardless of the predicate, allowing one
                // run at a time.
                return !this._worker.IsBusy && this._canExecute(parameter);
            }

            return !this._worker.IsBusy;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        /// <value></value>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #region Public Methods

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            // RunWorkerAsync throws if the worker is already busy. Only CanExecute, through bound
            // controls, prevents a second call.
            this._worker.RunWorkerAsync(parameter);
            // Requery on the calling thread so bound controls see IsBusy and disable while the
            // action runs.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion Public Methods
    }
}
