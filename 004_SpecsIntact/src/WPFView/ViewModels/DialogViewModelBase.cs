using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Checks a dialog's input: fills listMsgs with what is wrong and returns true when the dialog may close.
    /// </summary>
    public delegate bool EvaluateInput(out List<Msg> listMsgs);

    /// <summary>
    /// Base of the dialog view models whose OK button first checks their input.
    /// </summary>
    public class DialogViewModelBase : DialogNoValidateViewModelBase
    {
        #region Members

        /// <summary>
        /// Starts false. Only PerformInputDataEvaluation changes it.
        /// </summary>
        private bool isReadyToClose;

        private RelayCommand okCommand;
        private RelayCommand cancelCommand;

        #endregion

        #region Public Properties

        /// <summary>
        /// The check that OK runs before the dialog closes; none means the input is always fine.
        /// </summary>
        public EvaluateInput EvaluateInputData { get; set; }

        /// <summary>
        /// True when the last check of the input passed.
        /// </summary>
        public bool IsReadyToClose
        {
            get
            {
                return this.isReadyToClose;
            }
            private set
            {
                // Raises the change only when the value actually differs.
                if (this.isReadyToClose != value)
                {
                    this.isReadyToClose = value;
                    this.NotifyPropertyChanged(() => IsReadyToClose);
                }
            }
        }

        /// <summary>
        /// Checks the input and, when it passes, closes the dialog with the result true.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    // Created once and reused, so every binding gets the same command instance.
                    this.okCommand = new RelayCommand(() =>
                    {
                        this.PerformInputDataEvaluation();

                        // On a failed check the dialog stays open. The check has already shown its
                        // messages.
                        if (this.IsReadyToClose)
                        {
                            this.OnRequestClose(true);
                        }
                    });
                }

                return this.okCommand;
            }
        }

        /// <summary>
        /// Closes the dialog with the result false.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    // Cancel never runs the input check.
                    this.cancelCommand = new RelayCommand(() => this.OnRequestClose(false));
                }

                return this.cancelCommand;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Closes the dialog with the given result.
        /// </summary>
        public void OnRequestClose(bool setWindowCloseResult)
        {
            this.OnRequestClose(setWindowCloseResult, false);
        }

        /// <summary>
        /// Runs EvaluateInputData and sets IsReadyToClose from its result. The check itself tells the
        /// user what is wrong (each ValidateData shows its messages).
        /// </summary>
        public void PerformInputDataEvaluation()
        {
            List<Msg> listMsgs;

            // With no check set, the dialog is always ready. The messages the check returns are
            // not used here.
            this.IsReadyToClose = this.EvaluateInputData == null || this.EvaluateInputData(out listMsgs);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises PropertyChanged for the property the expression names, e.g. OnPropertyChanged(() => WinTitle).
        /// </summary>
        protected void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            this.NotifyPropertyChanged(property);
        }

        #endregion
    }
}
