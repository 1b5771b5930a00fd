/*
 * Backs a yes/no dialog that can also mark its answer as applying to all. Each of the four
 * commands calls OnRequestClose with a fixed pair of flags. OnRequestClose records the answer in
 * WindowCloseResult and AffectsAll, then raises RequestClose so the view can close the window.
 * Both results start as null, which means no button has been pressed, and OnClosing uses that null
 * to tell an answered close from any other. InitializeDialogState returns the instance to that
 * unanswered state and drops every RequestClose subscriber, so a view that reuses the model must
 * subscribe again after calling it.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class DialogNoValidateViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Null until a command runs; then true for Yes and YesAll, false for No and NoAll.
        /// </summary>
        private bool? mDialogCloseResult = null;

        /// <summary>
        /// Null until a command runs; then true only for the two All commands.
        /// </summary>
        private bool? affectsAll = null;

        private RelayCommand noCommand;
        private RelayCommand noAllCommand;
        private RelayCommand yesCommand;
        private RelayCommand yesAllCommand;
        
        public DialogNoValidateViewModelBase()
        {
            this.InitializeDialogState();
        }

        // Events

        public event EventHandler RequestClose;

        public bool? WindowCloseResult
        {
            get
            {
                return this.mDialogCloseResult;
            }
            private set
            {
                // Notifies only when the value actually differs, so pressing a button that repeats
                // the same answer raises no change event.
                if (this.mDialogCloseResult != value)
                {
                    this.mDialogCloseResult = value;
                    this.NotifyPropertyChanged(() => WindowCloseResult);
                }
            }
        }

        public bool? AffectsAll
        {
            get
            {
                return this.affectsAll;
            }
            private set
            {
                if (this.affectsAll != value)
                {
                    this.affectsAll = value;
                    this.NotifyPropertyChanged(() => AffectsAll);
                }
            }
        }

        public ICommand NoCommand
        {
            get
            {
                // Created lazily on first access and then reused, so every binding to this
                // property shares one command instance.
                if (noCommand == null)
                {
                    noCommand = new RelayCommand(() => OnRequestClose(false, false));
                }
                return noCommand;
            }
        }

        public ICommand NoAllCommand
        {
            get
            {
                if (noAllCommand == null)
                {
                    noAllCommand = new RelayCommand(() => OnRequestClose(false, true));
                }

                return noAllCommand;
            }
        }

        public ICommand YesCommand
        {
            get
            {
                if (yesCommand == null)
                {
                    yesCommand = new RelayCommand(() => OnRequestClose(true, false));
                }

                return yesCommand;
            }
        }

        public ICommand YesAllCommand
        {
            get
            {
                if (yesAllCommand == null)
                {
                    yesAllCommand = new RelayCommand(() => OnRequestClose(true, true));
                }

                return yesAllCommand;
            }
        }


        public void InitializeDialogState()
        {
            // Fields are written directly rather than through the setters, so this reset raises no
            // change notification.
            this.mDialogCloseResult = null;
            this.affectsAll = null;
            // A field-like event can be assigned inside its declaring class; setting it to null
            // removes all handlers at once.
            this.RequestClose = null;
        }

        public void OnRequestClose(bool setWindowCloseResult, bool setAffectsAll)
        {
            try
            {                
                // Results are stored before RequestClose fires, so handlers that close the window
                // read the final answer; for example, YesAllCommand leaves WindowCloseResult true
                // and AffectsAll true.
                this.WindowCloseResult = setWindowCloseResult;
                this.AffectsAll = setAffectsAll;
            
                if (this.RequestClose != null)
                {
                    this.RequestClose(this, EventArgs.Empty);
                }
            }
            catch (Exception)
            {
                
            }
            
        }

        public void OnClosing(object sender, CancelEventArgs e)
        {
            // If the window close result is null, the option to cancel must
            // be explicitly set by the user. Otherwise, always close the
            // window and do not cancel the operation.
            if (!this.WindowCloseResult.HasValue)
            {
                return;
            }

            // Once an answer exists, this overrides any cancel request set earlier in the closing
            // sequence.
            e.Cancel = false;
        }
    }
}
