/*
 * Backs a dialog whose only behavior is showing context help, and its input check accepts
 * everything. Help always opens the WSAddLevelDes topic in the dialog's window, and any failure is
 * shown as an error box.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ConvertLstsItmsViewModel: DialogViewModelBase
    {
        private IDialogService dialogService;
        private IHelpRepository helpRepository;

        private RelayCommand showHelpCommand;

        public ConvertLstsItmsViewModel() : this(ServiceLocator.Resolve<IDialogService>(), new HelpRepository())
        {

        }
        public ConvertLstsItmsViewModel(IDialogService dialogService, IHelpRepository helpRepository)
        {
            this.dialogService = dialogService;
            this.helpRepository = helpRepository;
            // Registering ValidateData with the base class makes the dialog's input evaluation
            // always succeed with no messages.
            EvaluateInputData = ValidateData;

        }

        #region Methods

        public RelayCommand ShowHelpCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings share one
                // instance.
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
                {
                    ShowHelp();
                }));
            }
        }

        public void ShowHelp()
        {
            try
            {
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.WSAddLevelDes);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK,
                             MessageBoxImage.Error);
            }

        }


        private bool ValidateData(out List<Msg> listMsgs)
        {
            // The list is always returned empty, and the result is always true.
            listMsgs = new List<Msg>();

            return true;


        }


        #endregion // Methods

    }
}
