using System;
using System.Windows.Input;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// A command that runs an action of its view model.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Members

        private readonly Action execute;

        private readonly Func<bool> canExecute;

        #endregion

        /// <summary>
        /// A command that can always run.
        /// </summary>
        public RelayCommand(Action execute)
            : this(execute, (Func<bool>)null)
        {
        }

        /// <summary>
        /// A command that can run while canExecute returns true.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// A command that can always run, with the keyboard shortcut that runs it.
        /// </summary>
        public RelayCommand(Action execute, KeyGesture gesture)
            : this(execute, (Func<bool>)null)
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
            return this.canExecute == null || this.canExecute();
        }

        /// <summary>
        /// Runs the command.
        /// </summary>
        public void Execute(object parameter)
        {
            this.execute();
        }

        #endregion
    }
}
