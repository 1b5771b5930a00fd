/*
 * Declares the startup and settings checks: app settings and paths, registry keys and values, and
 * window sizes. It also covers comparing the software version read from the registry with one read
 * from a website, and managing UFGS downloads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public interface IStartupRepository
    {
        void CheckForSettings(string appPath, string version);
        bool CheckKeyExists(string registryHive, string keyName);
        string GetAppDataPath(string appPath);
        string GetLastUsedProject();
        Version GetSoftwareVersionRegistry();
        Version GetSoftwareVersionWebsite(string tempLocation);
        /// <summary>
        /// The version lookup returns a date, two strings and a Version as one tuple, and the parse
        /// member returns the same shape from lines of web text.
        /// </summary>
        Tuple<DateTime, string, string, Version> GetUFGSVersion(string location);
        Tuple<DateTime, string, string, Version> ParseUFGSVersion(IEnumerable<string> webFileStrings);
        /// <summary>
        /// The user count returns a bool paired with an int value.
        /// </summary>
        KeyValuePair<bool, int> GetUserCountValue();
        string GetWindowSize(string keyName);
        void ResetWindowSizesToDefault();
        void SaveStartupSetting(string startupKey, string startupValue);
        void SetFailureCountValue(int valueToSave);
        void SetSuccessValue(string valueToSave);
        void SetWindowSize(string keyName, string keyValue);
        void SwitchAlternateVersionFile();
        /// <summary>
        /// Calling this with no argument turns on the alternate version file.
        /// </summary>
        void SetAlternateVersionFile(bool bUseAlt = true); 
        string GetDefaultDownloadLocation();
        UFGSDownloadStatus UFGSReadyToInstall(bool bResetOnError = true);
        void RemoveUFGSDownload(string path);
        bool CheckSuppRefLocation();
        int GetExcelVersion();
        int GetWordVersion();

        bool CopyChangeRequestsToAppData();
        bool ResetEditorViewRevisionsPrefs();

        void AddToRegistry(string hive, string settingKey, string settingValue);
    }
}
