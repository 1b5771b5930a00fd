/*
 * Backs a license agreement dialog with two radio options, accept and decline. Decline is selected
 * by default, and OK is enabled only while the accept option is selected. Printing is requested by
 * raising a static event carrying the string "print", which any listener may handle. Validation
 * reports an error only when no option is selected, and shows any errors in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using Lorvavex.Solveno.SIExplorer.Data;
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ShowEULAViewModel : DialogViewModelBase
    {
        #region Constructors
        public ShowEULAViewModel() : this(ServiceLocator.Resolve<IDialogService>()) { }

        public ShowEULAViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            EvaluateInputData = ValidateData;
            LoadOptions(); //load the radio button options...Accept or decline
        }
        #endregion

        /// <summary>
        /// The event is static, so a subscriber receives print requests from every instance of this
        /// view model.
        /// </summary>
        public static event EventHandler<StringEventArgs> PrintRTFEvent;

        #region Properties

        ObservableCollection<string> options;
        public ObservableCollection<string> Options
        {
            get { return options; }
            set
            {
                if (value == options) return;
                options = value;
                OnPropertyChanged("Options");
            }
        }

        string selectedOption;
        public string SelectedOption
        {
            get { return selectedOption; }
            set
            {
                if (selectedOption == value) return;
                selectedOption = value;
                OnPropertyChanged("SelectedOption");
                // Only the first option, accept, enables OK. Any other value, including null,
                // disables it.
                if (selectedOption == options[0])
                {
                    this.OKEnabled = true;
                }
                else
                {
                    this.OKEnabled = false;
                }
            }
        }

        bool bOKEnabled;
        public bool OKEnabled
        {
            get
            {
                return bOKEnabled;
            }
            set
            {
                if (bOKEnabled == value) return;
                bOKEnabled = value;
                OnPropertyChanged("OKEnabled");
            }
        }

        IDialogService dialogService;

        #endregion

        #region Commands
        RelayCommand printCommand;
        public RelayCommand PrintEULA
        {
            get
            {
                return printCommand ?? (printCommand = new RelayCommand(() =>
                {
                    ShowPrintDialog();
                }));
            }
        }

        #endregion
        #region Methods

        public void ShowPrintDialog()
        {
            // The handler is copied to a local first, so an unsubscribe between the null test and
            // the call cannot leave a null delegate to invoke.
            var handler = PrintRTFEvent;
            if (handler != null) handler(this, new StringEventArgs("print"));
        }

        //Load the options for the radio buttons
        public void LoadOptions()
        {
            List<string> list = new List<string>();
            list.Add(@"I accept the terms of the usage agreement.");
            list.Add(@"I do not accept the terms of the usage agreement");
            Options = new ObservableCollection<string>(list);
            // Selecting index 1 runs the setter above, which sets OKEnabled to false. That matches
            // its initial value, so no notification is raised.
            SelectedOption = Options[1]; //set the default choice to not accept
        }

        //Validation for saving the Options
        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();
            // LoadOptions always sets a choice, so this error appears only if SelectedOption has
            // since been set to null or empty.
            if (string.IsNullOrEmpty(SelectedOption))
            {
                listMsgs.Add(new Msg("You must select one of the 2 options", MsgCategory.Error));
            }
            string sMsg = string.Empty;
            foreach (Msg msg in listMsgs)
            {
                if (sMsg.Length > 0) sMsg += "\n";
                sMsg += msg.Message;
            }
            if (!string.IsNullOrEmpty(sMsg))
            {
                dialogService.ShowMessageBox(this, sMsg, "SpecsIntact License Agreement", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            // The result is true exactly when no messages were added. When messages exist, they
            // have already been shown, joined by newlines.
            return (listMsgs.Count <= 0);
        }

        #endregion
    }

}
