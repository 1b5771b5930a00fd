/*
 * Backs a dialog that offers two ways to confirm: the inherited OK command, and an extra command
 * that first sets RunNormally to true and then runs that same OK command. Code that reads the view
 * model after the dialog closes can check RunNormally to tell which button was used. Validation
 * accepts every input.
 */
using System.Collections.Generic;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class InstallSIPDFViewModel : DialogViewModelBase
    {
        #region Constructors
        public InstallSIPDFViewModel() : this(ServiceLocator.Resolve<IDialogService>())
        {
            // The chained constructor has already set this to false. The flag becomes true only
            // through OKNoElev.
            RunNormally = false;
        }

        public InstallSIPDFViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            EvaluateInputData = ValidateData;
            RunNormally = false;

        }
        #endregion

        #region Properties

        IDialogService dialogService;

        public bool RunNormally { get; set; }

        #endregion

        #region Commands

        RelayCommand okNoElev;
        public RelayCommand OKNormalCommand
        {
            get
            {
                return okNoElev ?? (okNoElev = new RelayCommand(() =>
                {
                    OKNoElev();
                }));
            }
        }
        #endregion
        #region Methods
        public void OKNoElev()
        {
            RunNormally = true;
            // RunNormally is set before OKCommand runs, so the flag is already true by the time
            // the dialog's OK handling starts.
            OKCommand.Execute(null);
        }
        //Validation for saving the Options
        private bool ValidateData( out List<Msg> listMsgs)
        {
            // The list is left empty and true is returned, so the OK path is never blocked by
            // validation.
            listMsgs = new List<Msg>();
            return true;
        }
        #endregion
    }
}
