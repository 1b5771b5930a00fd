using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Reads and saves the SpecsIntact Front End settings (registry and specsgml.ini).
    /// </summary>
    public interface IApplicationSettingRepository
    {
        /// <summary>
        /// Gets the application settings.
        /// </summary>
        ApplicationSettings GetAll();

        /// <summary>
        /// Gets a single setting by its name.
        /// </summary>
        object GetSingleSetting(string settingName);

        /// <summary>
        /// Gets the supplemental reference folder.
        /// </summary>
        string GetSuppRefFolder();

        /// <summary>
        /// Saves the general settings.
        /// </summary>
        void SaveGeneralSettings(ApplicationSettings applicationSetting);

        /// <summary>
        /// Saves the file location settings; true when they were saved.
        /// </summary>
        bool SaveFileSettings(ApplicationSettings applicationSetting);

        /// <summary>
        /// Saves a single setting by its name.
        /// </summary>
        void SaveSingleSetting(string settingName, object value);

        /// <summary>
        /// Saves the export (tailoring or submittal register) settings under the given hive.
        /// </summary>
        void SaveExportSettings(ExportTailorSubmittalSettings applicationSetting, string hive);

        /// <summary>
        /// Gets an integer setting from the specsgml.ini.
        /// </summary>
        uint GetINISettingInt(string keyName, int defaultValue);

        /// <summary>
        /// Sets an integer setting in the specsgml.ini.
        /// </summary>
        void SetINISettingInt(string keyName, int value);

        /// <summary>
        /// Gets a single registry value.
        /// </summary>
        string GetSingleRegistrySetting(string settingName, string registryHive = @"Software\SpecsIntact\FrontEnd\Settings", string sDefault = "");
    }
}
