/*
 * Hosts the setup dialog's three settings tabs: it holds the general, specifier and file-location
 * view models and tracks which tab is selected. The selection is kept as both a Tab object and an
 * index, and setting the tab also sets the index. The help command picks a help topic from the
 * selected tab's name and opens it against this dialog's window. The base class receives
 * ValidateData as its input check, and that check saves all three child view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.Common;


namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class SetupOptionsViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Used both to find this dialog's window handle for help and to show an error box when
        /// help fails.
        /// </summary>
        private IDialogService dialogService;
        private IHelpRepository helpRepository;
        private ApplicationSettingsViewModel applicationSettingsViewModel;
        private SpecifierViewModel specifierViewModel;
        private FileLocationsViewModel fileLocationsViewModel;
        private Tab selectedTab;
        private int selectedTabIndex;
        private RelayCommand showHelpCommand;
        private List<Tab> tabList;

        public SetupOptionsViewModel() :this(new HelpRepository(), new ApplicationSettingsViewModel(),
            new SpecifierViewModel(), new FileLocationsViewModel(),ServiceLocator.Resolve<IDialogService>()) 
        {           
        }

        public SetupOptionsViewModel(IHelpRepository helpRepository,ApplicationSettingsViewModel applicationSettingsViewModel, 
            SpecifierViewModel specifierViewModel, FileLocationsViewModel fileLocationsViewModel,IDialogService dialogService)
        {
            this.dialogService = dialogService;
            this.helpRepository = helpRepository;
            // Hands ValidateData to the base dialog class through EvaluateInputData.
            EvaluateInputData = ValidateData;
            this.applicationSettingsViewModel = applicationSettingsViewModel;
            this.specifierViewModel = specifierViewModel;
            this.fileLocationsViewModel = fileLocationsViewModel;
            // Runs last, after every field is assigned, because selecting the first tab raises
            // property-change notifications on a fully built object.
            LoadTabs();
        }

        public ApplicationSettingsViewModel AppSettingsVM
        {
            get { return applicationSettingsViewModel; }

            set
            {
                applicationSettingsViewModel = value;
                NotifyPropertyChanged(() =>
                    AppSettingsVM);
            }
        }

        public SpecifierViewModel SpecifiersVM
        {
            get { return specifierViewModel; }

            set
            {
                specifierViewModel = value;
                NotifyPropertyChanged(() =>
                    SpecifiersVM);
            }
        }

        public FileLocationsViewModel FileLocationVM
        {
            get { return fileLocationsViewModel; }

            set
            {
                fileLocationsViewModel = value;
                NotifyPropertyChanged(() =>
                    FileLocationVM);
            }
        }

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }

            set
            {
                selectedTabIndex = value;
                NotifyPropertyChanged(() => SelectedTabIndex);
            }
        }

        /// <summary>
        /// Setting a tab also moves SelectedTabIndex to match, so a view bound to either property
        /// sees the same tab.
        /// </summary>
        public Tab SelectedTab
        {
            get { return selectedTab; }
            set
            {
                // Re-selecting the same tab returns early and raises no notifications.
                if (selectedTab == value)
                    return;
                selectedTab = value;

                // The index comes from the tab name, not from its position in TabList: "General"
                // gives 0, "Specifiers" gives 1, and any other name, such as "File Locations",
                // gives 2.
                if (selectedTab.Name == "General")
                {
                    SelectedTabIndex = 0;
                }
                else if (selectedTab.Name == "Specifiers")
                {
                    SelectedTabIndex = 1;
                }
                else
                {
                    SelectedTabIndex = 2;
                }

                NotifyPropertyChanged(() => SelectedTab);
            }
        }

        public ObservableCollection<Tab> TabList { get; private set; }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                // Built on first access and cached, so every binding gets the same command
                // instance.
                return showHelpCommand
                       ?? (showHelpCommand = new RelayCommand(() => { ShowHelp(); }));
            }
        }

        public void LoadTabs()
        {
            // The order and names here must match the name checks in SelectedTab and ShowHelp.
            // Index 2 is the fallback for any name that is neither "General" nor "Specifiers".
            tabList = new List<Tab>()
            {
                new Tab()
                {
                    Name = "General"
                },
                new Tab()
                {
                    Name = "Specifiers"
                },
                new Tab()
                {
                    Name = "File Locations"
                }
            };

            TabList = new ObservableCollection<Tab>(tabList);

            // Initialize display
            SelectedTab = TabList[0];
        }

        public void ShowHelp()
        {
            ContextHelpID contextHelpId;

            // An exact, case-sensitive name match chooses the tab's help topic. Any other name
            // falls back to the general configuration dialog topic.
            if (SelectedTab.Name == "General")
            {
                contextHelpId = ContextHelpID.ConfigurationGeneralTab;
            }
            else if (SelectedTab.Name == "Specifiers")
            {
                contextHelpId = ContextHelpID.ConfigurationSpecifiersTab;
            }
            else if(SelectedTab.Name == "File Locations")
            {
                contextHelpId = ContextHelpID.ConfigurationFileLocationsTab;
            }
            else
            {
                contextHelpId = ContextHelpID.ConfigurationDialog;
            }

            try
            {
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), contextHelpId);
            }
            catch (Exception ex)
            {
                // Any exception from opening help is reported in an error message box instead of
                // escaping the command.
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Each child view model persists its own data. All three are saved together when the
        /// dialog's input check runs.
        /// </summary>
        private void SaveChanges()
        {
            applicationSettingsViewModel.SaveSettings();
            specifierViewModel.SaveSpecifiers();
            fileLocationsViewModel.SaveSettings();
        }


        private bool ValidateData(out List<Msg> listMsgs)
        {
            // The list starts empty and nothing adds to it, so the count check passes, all three
            // view models are saved, and the method returns true.
            listMsgs = new List<Msg>();
            if (listMsgs.Count == 0)
            {

                SaveChanges();

            }

            return listMsgs.Count <= 0;
        }
    }
}
