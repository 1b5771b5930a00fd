using System;
using System.Windows.Input;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// A command that runs an action of its view model with the command parameter.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        #region Members

        private readonly Action<T> execute;

        #endregion

        /// <summary>
        /// A command that can always run.
        /// </summary>
        public RelayCommand(Action<T> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
        }

        /// <summary>
        /// A command that can always run, with the keyboard shortcut that runs it.
        /// </summary>
        public RelayCommand(Action<T> execute, KeyGesture gesture)
            : this(execute)
        {
            this.Gesture = gesture;
        }

        /// <summary>
        /// Raised when whether the command can run may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #region Public Properties

        /// <summary>
        /// The keyboard shortcut that runs the command (for the window's key bindings); null for none.
        /// </summary>
        public KeyGesture Gesture { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// True when the command can run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the command with the parameter (the default of T when the parameter is none or of another type).
        /// </summary>
        public void Execute(object parameter)
        {
            this.execute(parameter is T ? (T)parameter : default(T));
        }

        #endregion
    }
}
