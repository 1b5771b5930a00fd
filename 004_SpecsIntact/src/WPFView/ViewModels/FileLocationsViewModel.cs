/*
 * Lets the user view and change the folder locations held in an ApplicationSettings object loaded
 * from a repository. Four commands each open a folder browser through ShowFolderBrowser, passing
 * the current path and a key string. The key picks which path property receives the chosen folder,
 * and change notifications then make bindings re-read the values. Edits stay in memory until
 * SaveSettings writes the whole object back through the repository.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public class FileLocationsViewModel : ViewModelBase
	{
		private IApplicationSettingRepository applicationSettingRepository;
		private IDialogService dialogService;
		private ApplicationSettings applicationSettings;
		private RelayCommand changeUMRLCommand;
		private RelayCommand changeSuppRefCommand;
		private RelayCommand changeINICommand;
		private RelayCommand changeLOCCommand;

		/// <summary>
		/// The parameterless constructor builds a concrete repository and resolves the dialog
		/// service from ServiceLocator, so that service must be registered before this view model
		/// is created.
		/// </summary>
		public FileLocationsViewModel() : this(new ApplicationSettingRepository(), ServiceLocator.Resolve<IDialogService>())
		{
		}

		public FileLocationsViewModel(IApplicationSettingRepository applicationSettingsRepository, IDialogService dialogService)
		{
			this.applicationSettingRepository = applicationSettingsRepository;
			this.dialogService = dialogService;

			// Settings are loaded during construction, so the repository must be non-null and
			// ready here.
			LoadSettings();
		}

		public ApplicationSettings ApplicationSettingsVar
		{
			get
			{
				return this.applicationSettings;
			}
			set
			{
				// Assigning a value equal to the current one raises no notification.
				if (this.applicationSettings == value)
				{
					return;
				}

				this.applicationSettings = value;
				NotifyPropertyChanged(() => this.ApplicationSettingsVar);
			}
		}

		public string TemplatesPath
		{
			get
			{
				// With no templates folder set, or no settings at all, a fallback description is
				// shown instead of a path.
				if (applicationSettings != null && !String.IsNullOrEmpty(applicationSettings.TemplatesFolderPath))
				{
					return applicationSettings.TemplatesFolderPath;
				}
				else
				{
					return "(Templates read from template folders in SI Working Directories)";
				}
			}
		}

		public RelayCommand ChangeUMRLCommand
		{
			get
			{
				// Each command is created on first access and cached in its field, so bindings
				// always receive the same instance.
				return changeUMRLCommand ?? (changeUMRLCommand = new RelayCommand(() =>
				{
					ShowFolderBrowser(ApplicationSettingsVar.UMRLFolderPath, "UMRLFolderPath", "Specify Folder for SI UMRL File");
				}));
			}
		}

		public RelayCommand ChangeSuppRefCommand
		{
			get
			{
				return changeSuppRefCommand ?? (changeSuppRefCommand = new RelayCommand(() =>
				{
					ShowFolderBrowser(ApplicationSettingsVar.SupplementalFolderPath, "SupplementalFolderPath", "Specify Folder for SI Supplemental Reference File");
				}));
			}
		}

		public RelayCommand ChangeINICommand
		{
			get
			{
				return changeINICommand ?? (changeINICommand = new RelayCommand(() =>
				{
					ShowFolderBrowser(ApplicationSettingsVar.INIFolderPath, "INIFolderPath", "Specify Folder for SI INI Files");
				}));
			}
		}

		public RelayCommand ChangeLOCCommand
		{
			get
			{
				return changeLOCCommand ?? (changeLOCCommand = new RelayCommand(() =>
				{
					ShowFolderBrowser(ApplicationSettingsVar.TemplatesFolderPath, "TemplatesFolderPath", "Specify Templates Folder");
				}));
			}
		}

		public void LoadSettings()
		{
			// Replaces the whole settings object, which discards any unsaved folder changes.
			ApplicationSettingsVar = applicationSettingRepository.GetAll();
		}

		public void SaveSettings()
		{
			// Persists the in-memory object, including folder changes made through the commands
			// since the last load.
			applicationSettingRepository.SaveFileSettings(ApplicationSettingsVar);
		}

		public void ShowFolderBrowser(string folderPath, string setting, string description)
		{
			try
			{
				String selectedFolderPath = new Common.SIExtendWrapper().BrowseForFolder(folderPath, false, false);

				// An empty result, such as a cancelled browser, or the unchanged path leaves every
				// setting untouched.
				if (!String.IsNullOrEmpty(selectedFolderPath) && folderPath != selectedFolderPath)
				{
					// The setting string must exactly match one of these labels; an unmatched key
					// changes no path but still raises the notification below.
					switch (setting)
					{
						case "UMRLFolderPath":
							ApplicationSettingsVar.UMRLFolderPath = selectedFolderPath;
							break;
						case "SupplementalFolderPath":
							ApplicationSettingsVar.SupplementalFolderPath = selectedFolderPath;
							break;
						case "INIFolderPath":
							ApplicationSettingsVar.INIFolderPath = selectedFolderPath;
							break;
						case "TemplatesFolderPath":
							ApplicationSettingsVar.TemplatesFolderPath = selectedFolderPath;
							// TemplatesPath is derived from TemplatesFolderPath, so its binding
							// must be told separately.
							OnPropertyChanged("TemplatesPath");
							break;
					}

					// The nested property is changed directly rather than through the setter, so
					// this notification is what makes bindings re-read it.
					OnPropertyChanged("ApplicationSettingsVar");
				}
			}
			catch (Exception)
			{
				// Do nothing
			}
		}
	}
}
