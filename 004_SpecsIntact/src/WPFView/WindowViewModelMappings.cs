/*
 * Maps each dialog view model type to the type of window that displays it. The constructor fills a
 * dictionary once, and GetWindowTypeFromViewModelType looks a view model type up in it. It returns
 * only the window type: creating and showing the window is left to the caller. A dialog view model
 * missing from the table gets an exception rather than a null.
 */
using System;
using System.Collections.Generic;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// The window of each dialog view model.
    /// </summary>
    public class WindowViewModelMappings : IWindowViewModelMappings
    {
        #region Members

        /// <summary>
        /// Keys are view model types and values are window types. It is assigned only in the
        /// constructor, so the table stays as built. Lookups match the exact Type, so a class
        /// derived from a mapped view model finds no window of its own.
        /// </summary>
        private readonly IDictionary<Type, Type> mappings;

        #endregion

        /// <summary>
        /// Fills the mappings: view model type to window type.
        /// </summary>
        public WindowViewModelMappings()
        {
            // The collection initializer calls Add for each pair, so a second pair for the same
            // view model type throws ArgumentException as soon as a WindowViewModelMappings is
            // constructed. A new dialog therefore needs exactly one new pair in this list.
            this.mappings = new Dictionary<Type, Type>
            {
                // One entry per dialog view model and its window.
                { typeof(ViewModels.ConnectMastersViewModel), typeof(Views.ConnectMastersView) },
                { typeof(ViewModels.PrintProcessingViewModel), typeof(Views.PrintProcessingView) },
                { typeof(ViewModels.ReleaseProcessingViewModel), typeof(Views.ReleaseProcessingView) },
                { typeof(ViewModels.ProjectNewViewModel), typeof(Views.ProjectNewView) },
                { typeof(ViewModels.PrintPropertiesViewModel), typeof(Views.PrintPropertiesView) },
                { typeof(ViewModels.SectionPropertiesMainViewModel), typeof(Views.SectionPropertiesMainView) },
                { typeof(ViewModels.AddSectionsMainViewModel), typeof(Views.AddSectionsMainView) },
                { typeof(ViewModels.BackupRestoreViewModel), typeof(Views.BackupRestoreView) },
                { typeof(ViewModels.ReferenceProcessingViewModel), typeof(Views.ReferenceProcessingView) },
                { typeof(ViewModels.SetupOptionsViewModel), typeof(Views.SetupOptionsView) },
                { typeof(ViewModels.WorkingDirectoryViewModel), typeof(Views.WorkingDirectoryView) },
                { typeof(ViewModels.ResetSettingsViewModel), typeof(Views.ResetSettingsView) },
                { typeof(ViewModels.SelectColumnViewModel), typeof(Views.SelectColumnView) },
                { typeof(ViewModels.AboutBoxViewModel), typeof(Views.AboutBoxView) },
                { typeof(ViewModels.ShowEULAViewModel), typeof(Views.ShowEULAView) },
                { typeof(ViewModels.NewUserViewModel), typeof(Views.NewUserView) },
                { typeof(ViewModels.UserCounterViewModel), typeof(Views.UserCounterView) },
                { typeof(ViewModels.InstallSIPDFViewModel), typeof(Views.InstallSIPDFView) },
                { typeof(ViewModels.SearchAndReplaceViewModel), typeof(Views.SearchAndReplaceView) },
                { typeof(ViewModels.FindJobsMastersViewModel), typeof(Views.FindJobsMastersView) },
                { typeof(ViewModels.JobMasterDuplicationViewModel), typeof(Views.JobMasterDuplicationView) },
                { typeof(ViewModels.RenameJobMasterViewModel), typeof(Views.RenameJobMasterView) },
                { typeof(ViewModels.RenameSectionViewModel), typeof(Views.RenameSectionView) },
                { typeof(ViewModels.RenameSIDocViewModel), typeof(Views.RenameSIDocView) },
                { typeof(ViewModels.ConfirmSelectionsViewModel), typeof(Views.ConfirmSelectionsView) },
                { typeof(ViewModels.ConvertLstsItmsViewModel), typeof(Views.ConvertLstsItmsView) },
                { typeof(ViewModels.OverwritePromptViewModel), typeof(Views.OverwritePromptView) },
                { typeof(ViewModels.DeleteWDCRViewModel), typeof(Views.DeleteWDCRView) },
                { typeof(ViewModels.SoftwareChangeRequestViewModel), typeof(Views.SoftwareChangeRequestView) },
                { typeof(ViewModels.SIDocumentTemplatesViewModel), typeof(Views.SIDocumentTemplatesView) },
                { typeof(ViewModels.NewSIDocTemplateViewModel), typeof(Views.NewSIDocTemplateView) },
                { typeof(ViewModels.NewSectionTemplateViewModel), typeof(Views.NewSectionTemplateView) },
                { typeof(ViewModels.CopyTemplateViewModel), typeof(Views.CopyTemplateView) },
                { typeof(ViewModels.ExportSubmittalRegisterViewModel), typeof(Views.ExportSubmittalRegisterView) },
                { typeof(ViewModels.ExportTailoringOptionsViewModel), typeof(Views.ExportTailoringOptionsView) },
                { typeof(ViewModels.TailorSectionsViewModel), typeof(Views.TailorSectionsView) },
            };
        }

        #region Public Methods

        /// <summary>
        /// Returns the type of the window that shows view models of the given type.
        /// </summary>
        public Type GetWindowTypeFromViewModelType(Type viewModelType)
        {
            // Example: passing typeof(ViewModels.AboutBoxViewModel) sets windowType to
            // typeof(Views.AboutBoxView). A null viewModelType makes the dictionary lookup throw
            // ArgumentNullException before this method's own check is reached.
            Type windowType;

            if (!this.mappings.TryGetValue(viewModelType, out windowType))
            {
                // A view model type with no entry throws an exception that names the type's full
                // name, instead of returning null. Callers therefore never receive a null window
                // type to check.
                throw new InvalidOperationException("No window is mapped to the view model " + viewModelType.FullName + ".");
            }

            return windowType;
        }

        #endregion
    }
}
