/*
 * Loads the stored application settings through a settings repository when constructed, exposes
 * them to a settings view, and writes them back when SaveSettings is called. While loading, it
 * builds the label for the user-name checkbox from the stored user name and asks a startup
 * repository for an Excel version. When that version is 0, Excel is marked unavailable and the
 * Excel option is switched off in memory. Saving writes the general settings first. It then blanks
 * the stored last-used printer when the user has chosen not to keep it.
 */
using System.Linq;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;

using Lorvavex.Solveno.SIExplorer.Data;
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ApplicationSettingsViewModel : ViewModelBase
    {
        #region Constructors
        public ApplicationSettingsViewModel() : this(new ApplicationSettingRepository(), new StartupRepository()) { }

        public ApplicationSettingsViewModel(IApplicationSettingRepository applicationSettingRepository, IStartupRepository startupRepository)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.startupRepository = startupRepository;
            // Settings are loaded inside the constructor, so ApplicationSettingsVar, the checkbox
            // label and IsExcelAvailable are all filled before a view can bind to them.
            LoadSettings();
        }
        #endregion
        #region Properties

        ApplicationSettings applicationSettings;
        public ApplicationSettings ApplicationSettingsVar
        {
            get { return applicationSettings; }
            set
            {
                if (applicationSettings == value) return;
                applicationSettings = value;
                NotifyPropertyChanged(() => this.ApplicationSettingsVar);
            }
        }

        bool isExcelAvailable;
        public bool IsExcelAvailable
        {
            get { return isExcelAvailable; }
            set
            {
                if (isExcelAvailable == value) return;
                isExcelAvailable = value;
                OnPropertyChanged("IsExcelAvailable");
            }
        }

        string sSaveUserNameCommandText;
        public string SaveUserNameCommandText //Use this for the "Save user in section properties" checkbox
        {
            get
            {
                return sSaveUserNameCommandText;
            }
            set
            {
                if (sSaveUserNameCommandText == value) return;
                sSaveUserNameCommandText = value;
                OnPropertyChanged("SaveUserNameCommandText");
            }
        }
        #endregion

        #region Methods
        public void LoadSettings()
        {
            this.ApplicationSettingsVar = applicationSettingRepository.GetAll();
            // With an empty or null UserName the label has no name in it. With UserName "abc" it
            // reads "Save user name (abc) in Section properties when saving Sections".
            SaveUserNameCommandText = (string.IsNullOrEmpty(this.ApplicationSettingsVar.UserName)) ? "Save user name in Section properties when saving Sections" : "Save user name (" + this.ApplicationSettingsVar.UserName + ") in Section properties when saving Sections";
            // This must run after ApplicationSettingsVar is assigned above, because it may write
            // UseExcel on that object.
            CheckForExcelAvailability();
        }

        public void SaveSettings()
        {
            // General settings are written first. The single printer setting below is written
            // afterwards and only when KeepLastSelectedPrinter is false. When that flag is true,
            // the stored printer value is left as it is.
            applicationSettingRepository.SaveGeneralSettings(ApplicationSettingsVar);
            if (ApplicationSettingsVar.KeepLastSelectedPrinter == false) //If the user doesn't want to keep the last printer selected, we'll remove it from the savedsettings.
                applicationSettingRepository.SaveSingleSetting("Last Used Printer", string.Empty);
        }

        private void CheckForExcelAvailability()
        {
            // A returned version of 0 is the only value treated as "no Excel". Clearing UseExcel
            // changes only the loaded settings object, and it reaches storage only when
            // SaveSettings is later called.
            this.IsExcelAvailable = startupRepository.GetExcelVersion() != 0;
            if (!this.IsExcelAvailable)
                this.ApplicationSettingsVar.UseExcel = false;
        }
        #endregion
        #region Data
        private IApplicationSettingRepository applicationSettingRepository;
        private IStartupRepository startupRepository;
        #endregion
    }
}
