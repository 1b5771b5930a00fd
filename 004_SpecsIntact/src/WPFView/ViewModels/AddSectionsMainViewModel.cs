using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Windows;
using System.Windows.Input;

// Namespace must match "Custom Tool Namespace" property for both xaml and MainViewModel.cs files for correct partnering.
namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	/// <summary>
	/// Class containing AddSection views
	/// </summary>
	public class AddSectionsMainViewModel : DialogViewModelBase, System.ComponentModel.INotifyPropertyChanged
	{
		private IJobRepository jobRepository = null;
		private IMasterRepository masterRepository = null;
		private ISectionRepository sectionRepository = null;
		private IDialogService dialogService = null;
		private IHelpRepository helpRepository = null;
		private SourceJobMasterViewModel sourceJobMasterVM = null;
		private SourceTemplateViewModel sourceTemplateVM = null;

		private Lorvavex.Solveno.SIExplorer.Data.Tab selectedTab = null;
		private int selectedTabIndex = 0;
		private List<Lorvavex.Solveno.SIExplorer.Data.Tab> tabList = null;
		private TreeItem selectedTreeItem = null;
		private string sectionText = string.Empty;
		private TreeItem selectedSection = null;
		private Job selectedJob = null;

		private RelayCommand launchEditorCommand = null;
		private RelayCommand connectedMasterCommand = null;
		private RelayCommand workingDirectoriesCommand = null;
		private RelayCommand<TreeItem> undoAddCommand = null;
		private RelayCommand showHelpCommand = null;
		private RelayCommand moveSectionsCommand = null;
		private RelayCommand cancelButtonCommand = null;
		private RelayCommand okButtonCommand = null;
		private RelayCommand<object> sortContentsOfCommand = null;

		private Master selectedMaster = null;
		private const string RegFrontEnd = "FrontEnd"; // base registry area for SIExplorer system settings
		private const string SWFolder = "Add Sections"; // sub-Winows key registry area for SIExplorer system settgings

		private WindowParameterPasser parentWindowInfo = null;
		private string lblContentsOfJob = string.Empty;
		private bool btnSectionMoveEnabled = false;
		private bool loadsections = false;
		private const string LastBrowsePath = "LastBrowsePath";
		private string jobVisible = "Visible";
		private string templateVisible = "Hidden";
		private bool browseVisible = false;
		private bool orderAsc = false;
		private string sortCol = string.Empty;
		private string winTitle = string.Empty;
		private bool contentsOfMasterFormat = true;

		private ObservableCollection<TreeItem> sections;
		private string addButtonTooltipText = "Add checked sections";
		private bool isListFocused = false;

		/// <summary>
		/// Blank Constructor for AddSectionsWindow Definition (for xaml usage)
		/// </summary>
		public AddSectionsMainViewModel() : this(new JobRepository(), new MasterRepository(), new HelpRepository(), new SectionRepository(), new SourceJobMasterViewModel(), new SourceTemplateViewModel(), ServiceLocator.Resolve<IDialogService>()) { }
		/// <summary>
		/// Constructor for AddSectionsMainViewModel
		/// </summary>
		/// <param name="jobRepository">I Job interface Repository</param>
		/// <param name="masterRepository">IMaster interface Repository</param>
		/// <param name="sourceJobMasterVM">ViewModel of SourceJobMasterViewModel </param>
		///  <param name="sourceTemplateVM">ViewModel of SourceTemplateViewModel </param>
		public AddSectionsMainViewModel(IJobRepository jobRepository, IMasterRepository masterRepository, IHelpRepository helpRepository, ISectionRepository sectionRepository, SourceJobMasterViewModel sourceJobMasterVM, SourceTemplateViewModel sourceTemplateVM, IDialogService dialogService)
		{
			this.jobRepository = jobRepository;
			this.masterRepository = masterRepository;
			this.helpRepository = helpRepository;
			this.sectionRepository = sectionRepository;
			this.sourceJobMasterVM = sourceJobMasterVM;
			this.sourceTemplateVM = sourceTemplateVM;
			this.dialogService = dialogService;

			// Checks all the properties on this object for validity except SectionText Value
			EvaluateInputData = new EvaluateInput(ValidateData);
			WinTitle = AddSectionsMainViewModel.SWFolder; // overriding "Add Sections to ..."
			// loadsections is false during LoadTabs so that the SelectedTab setter does not load
			// trees before SourceJobMasterVM.Parent is assigned below.
			this.loadsections = false;
			LoadTabs();
			this.loadsections = true;
			// Sorting starts on Name in ascending order. Choosing a different column resets to
			// ascending, and each sort flips the direction for the next one.
			this.orderAsc = true;
			this.sortCol = "Name";
			// Setting the default index
			SelectedTabIndex = 0;
			SourceJobMasterVM.Parent = this;
			this.sourceTemplateVM.Parent = this;
			BrowseVisible = false;
			// OK starts disabled; the first insertion into Sections enables it.
			OKEnabled = false;
		}
		/// <summary>
		/// Job or Master SourceViewModel
		/// </summary>
		public SourceJobMasterViewModel SourceJobMasterVM
		{
			get { return sourceJobMasterVM; }
			set
			{
				sourceJobMasterVM = value;
				NotifyPropertyChanged(() => this.SourceJobMasterVM);
			}
		}

		/// <summary>
		/// Template SourceViewModel
		/// </summary>
		public SourceTemplateViewModel SourceTemplateVM
		{
			get { return sourceTemplateVM; }
			set
			{
				sourceTemplateVM = value;
				NotifyPropertyChanged(() => this.SourceTemplateVM);
			}
		}
		/// <summary>
		/// Holds Selected Job
		/// </summary>
		public Job SelectedJob
		{
			get
			{
				return this.selectedJob;
			}
			set
			{
				if (this.selectedJob == value)
				{
					return;
				}
				this.selectedJob = value;
				this.OnPropertyChanged("SelectedJob");
			}
		}
		/// <summary>
		/// Holds Selected Master
		/// </summary>
		public Master SelectedMaster
		{
			get
			{
				return this.selectedMaster;
			}
			set
			{
				if (this.selectedMaster == value)
				{
					return;
				}
				this.selectedMaster = value;
				this.OnPropertyChanged("SelectedMaster");
			}
		}
		/// <summary>
		/// Keeps Track of Currently Selected Tree Item
		/// </summary>
		public TreeItem SelectedTreeItem
		{
			get
			{
				return this.selectedTreeItem;
			}
			set
			{
				if (this.selectedTreeItem == value)
				{
					return;
				}
				this.selectedTreeItem = value;
				this.OnPropertyChanged("SelectedTreeItem");
				// Sections is raised too, so bindings re-read the list when the tree selection
				// changes.
				this.OnPropertyChanged("Sections");
			}
		}
		/// <summary>
		/// Holds Selected Section
		/// </summary>
		public TreeItem SelectedSection
		{
			get
			{
				return this.selectedSection;
			}
			set
			{
				if (this.selectedSection == value)
				{
					return;
				}
				this.selectedSection = value;
				this.OnPropertyChanged("SelectedSection");
				this.OnPropertyChanged("SelectedSectionHasAction");
				this.OnPropertyChanged("SelectedSectionUndoAction");
			}
		}
		/// <summary>
		/// Holds Selected Section Flag
		/// </summary>
		public bool SelectedSectionHasAction
		{
			get { return this.SelectedSection != null && !string.IsNullOrEmpty(this.SelectedSection.Action); }
		}
		/// <summary>
		/// Holds Selected Section Action Value
		/// </summary>
		public string SelectedSectionUndoAction
		{
			get { return this.SelectedSection != null && !string.IsNullOrEmpty(this.SelectedSection.Action) ? "Undo " + SelectedSection.Action : "Undo"; }
		}

		public ObservableCollection<TreeItem> ListofJobsAndMasters { get; set; }

		/// <summary>
		/// Collection of Sections
		/// </summary>
		public ObservableCollection<TreeItem> Sections
		{
			get { return sections; }
			set
			{
				// The handler is moved from the old collection to the new one, so only the current
				// list drives OKEnabled. Assigning the same instance does nothing.
				if (sections != value)
				{
					if (sections != null)
					{
						sections.CollectionChanged -= Sections_CollectionChanged;
					}
					sections = value;
					if (sections != null)
					{
						sections.CollectionChanged += Sections_CollectionChanged;
					}
					OnPropertyChanged("Sections");
				}
			}
		}

		public ObservableCollection<FrameworkElement> ContextMenuList { get; set; } // context menu items on Sections lst, dependant on selection criteria
		public StatusBar StatusBar { get; private set; }
		/// <summary>
		/// Holds the contents of the Section
		/// </summary>
		public string SectionText
		{
			get
			{
				return this.sectionText;
			}
			private set
			{
				this.sectionText = value;
				OnPropertyChanged("SectionText");
			}
		}
		/// <summary>
		/// Sets the Tabs that are defined for the Title Bar
		/// </summary>
		public ObservableCollection<Lorvavex.Solveno.SIExplorer.Data.Tab> TabList { get; private set; }

		/// <summary>
		/// Holds the windowinfo of the parent window
		/// </summary>

		public WindowParameterPasser ParentWindowInfo
		{
			get { return this.parentWindowInfo; }
		}
		public int SelectedTabIndex
		{
			get { return selectedTabIndex; }
			set
			{
				this.selectedTabIndex = value;
				NotifyPropertyChanged(() => this.SelectedTabIndex);
			}
		}
		/// <summary>
		/// Handles the selection event on the Tab
		/// </summary>
		public Lorvavex.Solveno.SIExplorer.Data.Tab SelectedTab
		{
			get
			{
				return this.selectedTab;
			}
			set
			{
				if (this.selectedTab == value)
				{
					return;
				}

				this.selectedTab = value;

				string txtAddButton = string.Empty;
				if (this.parentWindowInfo != null)
				{
					txtAddButton = string.Format(" to {0} {1} ", parentWindowInfo.JoborMaster, parentWindowInfo.JoborMasterName);
				}
				else
				{
					// When no parameter passer has been set, as during construction through
					// LoadTabs, the job or master must already be in MemoryCache under
					// cachedJobMaster, because the cached item is used without a null check.
					TreeItem masterOrJob = MemoryCache.Default["cachedJobMaster"] as TreeItem;
					txtAddButton = string.Format(" to {0} {1} ", masterOrJob.ProjectType, masterOrJob.Name);
				}

				// Tab names map to indexes 0 (Masters), 1 (Jobs) and 2 (Templates), the same
				// values GetHelpId and MoveSections switch on. An unknown name behaves like
				// Masters, and the Templates tab loads no tree.
				switch (this.selectedTab.Name)
				{
					case "Masters":
						{
							SelectedTabIndex = 0;
							if (this.loadsections)
							{
								this.SourceJobMasterVM.LoadTreeItems(0);
								this.SourceJobMasterVM.BtnSectionMoveEnabled = false;
							}
							AddButtonTooltipText = "Add checked sections" + txtAddButton;
							JobVisible = "Visible";
							TemplateVisible = "Hidden";

							break;
						}
					case "Jobs":
						{
							SelectedTabIndex = 1;
							if (this.loadsections)
							{
								this.SourceJobMasterVM.LoadTreeItems(1);
								this.SourceJobMasterVM.BtnSectionMoveEnabled = false;
							}
							AddButtonTooltipText = "Add checked sections" + txtAddButton;
							JobVisible = "Visible";
							TemplateVisible = "Hidden";

							break;
						}
					case "Templates":
						{
							AddButtonTooltipText = "Add new section from template" + txtAddButton;
							SelectedTabIndex = 2;
							sourceTemplateVM.BtnSectionMoveEnabled = false; // SectionsLoad;
							JobVisible = "Hidden";
							TemplateVisible = "Visible";
							break;
						}
					default:
						{
							SelectedTabIndex = 0;
							if (this.loadsections)
							{
								this.SourceJobMasterVM.LoadTreeItems(0);
								this.SourceJobMasterVM.BtnSectionMoveEnabled = false;
							}
							AddButtonTooltipText = "Add checked sections" + txtAddButton;
							JobVisible = "Visible";
							TemplateVisible = "Hidden";
							break;
						}
				}
				NotifyPropertyChanged(() => this.SelectedTab);
			}
		}
		/// <summary>
		/// Holds the dialog service objects
		/// </summary>

		public IDialogService DialogService
		{
			get { return this.dialogService; }
		}

		/// <summary>
		/// For use to override existing title in UserControl containers
		/// </summary>
		public string WinTitle
		{
			get { return this.winTitle; }
			set
			{
				if (this.winTitle != value)
				{
					this.winTitle = value;
					OnPropertyChanged("WinTitle");
				}
			}
		}
		/// <summary>
		/// For property binding for the label that describes what that Section items are derived from
		/// </summary>
		public string LabelContentsOfJob
		{
			get { return this.lblContentsOfJob; }
			private set
			{
				this.lblContentsOfJob = value;
				OnPropertyChanged("LabelContentsOfJob");
			}
		}
		/// <summary>
		/// For property binding to the Section List action in the source item views
		/// </summary>
		public bool BtnSectionMoveEnabled
		{
			get { return this.btnSectionMoveEnabled; }
			set
			{
				this.btnSectionMoveEnabled = value;
				NotifyPropertyChanged(() => this.BtnSectionMoveEnabled);
			}
		}
		/// <summary>
		/// For property binding, to show/hide the Job/Master source view
		/// </summary>
		public string JobVisible
		{
			get { return this.jobVisible; }
			private set
			{
				this.jobVisible = value;
				OnPropertyChanged("JobVisible");
			}
		}
		/// <summary>
		/// For property binding, to show/hide the Templates source view
		/// </summary>
		public string TemplateVisible
		{
			get { return this.templateVisible; }
			private set
			{
				this.templateVisible = value;
				OnPropertyChanged("TemplateVisible");
			}
		}
		/// <summary>
		/// For property binding, to disable main menu while (Section) Browse Dialog is visible
		/// </summary>
		public bool BrowseVisible
		{
			get { return this.browseVisible; }
			private set
			{
				this.browseVisible = value;
				OnPropertyChanged("BrowseVisible");
			}
		}
		/// <summary>
		/// For property binding to the addSectionstooltip in the source item views
		/// </summary>
		public string AddButtonTooltipText
		{
			get { return this.addButtonTooltipText; }
			private set
			{
				this.addButtonTooltipText = value;
				OnPropertyChanged("AddButtonTooltipText");
			}
		}

		/// <summary>
		/// For property binding to the Context Default LostFocus to save last selection actions
		/// </summary>
		public bool IsListFocused
		{
			get { return this.isListFocused; }
			set
			{
				this.isListFocused = value;
				OnPropertyChanged("IsListFocused");
				OnPropertyChanged("JobMasterViewEnabled");
			}
		}
		/// <summary>
		/// For property binding to the the UI display 
		/// </summary>
		public bool JobMasterViewEnabled
		{
			// This depends on SourceJobMasterVM.BtnSectionEnabled, whose changes this class does
			// not observe, so the view re-raises it through RaisePropertyChangedForView.
			get { return !this.IsListFocused && this.SourceJobMasterVM.BtnSectionEnabled ? true : false; }
		}
		/// <summary>
		/// For property binding to see if Job has been selected
		/// </summary>

		public string SelectedProjType
		{
			get { return this.SelectedJob != null ? "Job" : "Master"; }
		}
		private bool bOKEnabled = false;
		private RelayCommand browseButtonCommand = null;

		/// <summary>
		/// For activation of the OK button if Sections have been added
		/// </summary>
		public bool OKEnabled
		{
			get { return this.bOKEnabled; }
			set
			{
				if (this.bOKEnabled == value)
				{
					return;
				}
				this.bOKEnabled = value;
				OnPropertyChanged("OKEnabled");
			}
		}
		/// <summary>
		/// Indicates the Sections are being added to a newly created Job
		/// </summary>
		public bool IsNewJob { get; set; }

		#region Command Handlers
		/// <summary>
		/// Launches Editor window when Launch Editor button is clicked
		/// </summary>
		public RelayCommand LaunchEditorCommand { get { return launchEditorCommand ?? (launchEditorCommand = new RelayCommand(() => { LaunchEditor(); })); } }
		/// <summary>
		/// Launches Connected Project window when Connected Project button is clicked
		/// </summary>
		public RelayCommand ConnectedMasterCommand { get { return connectedMasterCommand ?? (connectedMasterCommand = new RelayCommand(() => { LoadConnectMastersWindow(); })); } }
		/// <summary>
		/// Launches Working Directories window when Working Directories button is clicked
		/// </summary>
		public RelayCommand WorkingDirectoriesCommand { get { return workingDirectoriesCommand ?? (workingDirectoriesCommand = new RelayCommand(() => { LoadWorkingDirectoryWindow(); })); } }
		/// <summary>
		/// Undo Section Changes when Undo Actions Button is clicked
		/// </summary>
		public RelayCommand<TreeItem> UndoAddCommand { get { return undoAddCommand ?? (undoAddCommand = new RelayCommand<TreeItem>((section) => { UndoAction(section); })); } }
		/// <summary>
		/// Launches Help window when Help button is clicked
		/// </summary>
		public RelayCommand ShowHelpCommand { get { return showHelpCommand ?? (showHelpCommand = new RelayCommand(() => { ShowHelp(); })); } }
		/// <summary>
		/// Close Window after adding selected Section
		/// </summary>
		public RelayCommand MoveSectionsCommand { get { return moveSectionsCommand ?? (moveSectionsCommand = new RelayCommand(() => { MoveSections("FromBtnClk"); })); } }
		/// <summary>
		/// Close Window when is the cancel button is clicked
		/// </summary>
		public RelayCommand CancelButtonCommand { get { return cancelButtonCommand ?? (cancelButtonCommand = new RelayCommand(() => { CancelButtonClick(); })); } }
		/// <summary>
		/// Close Window when is the OK button is clicked
		/// </summary>
		public RelayCommand OKButtonCommand { get { return okButtonCommand ?? (okButtonCommand = new RelayCommand(() => { OKButtonClick(); })); } }
		public RelayCommand BrowseButtonCommand { get { return browseButtonCommand ?? (browseButtonCommand = new RelayCommand(() => { BrowseButtonClick(); })); } }
		/// <summary>
		/// Sort the Section List
		/// </summary>
		public RelayCommand<object> SortContentsOfCommand
		{
			get { return sortContentsOfCommand ?? (sortContentsOfCommand = new RelayCommand<object>(SortContentsOf)); }
		}

		#endregion

		/// <summary>
		/// Load and populate Tab items for UI display
		/// </summary>
		public void LoadTabs()
		{
			this.tabList = new List<Lorvavex.Solveno.SIExplorer.Data.Tab>() {
				new Lorvavex.Solveno.SIExplorer.Data.Tab() { Name = "Masters"},
				new Lorvavex.Solveno.SIExplorer.Data.Tab() {Name = "Jobs"},
				new Lorvavex.Solveno.SIExplorer.Data.Tab() {Name = "Templates"}};
			this.TabList = new ObservableCollection<Lorvavex.Solveno.SIExplorer.Data.Tab>(this.tabList);

			// Setting the default tab
			this.SelectedTab = this.TabList[0];
			this.BtnSectionMoveEnabled = false;
			IsListFocused = false;
		}

		public void ParameterInfo(WindowParameterPasser p)
		{
			this.parentWindowInfo = p;

			// parentWindowInfo must be set before LoadContentsOf, which does nothing without it.
			// Assigning a new Sections collection raises no CollectionChanged, so loading the
			// existing contents leaves OK disabled.
			LoadContentsOf();
			this.SourceJobMasterVM.SelectedFromMainWindow = p.JoborMasterName;
			this.SourceJobMasterVM.LoadTreeItems(this.SelectedTabIndex);

			// The tree is loaded for the current tab first; then "Add Template" switches to the
			// Templates tab.
			if (p.BtnClicked == "Add Template")
			{
				this.SelectedTab = TabList.First(y => y.Name == "Templates");
			}

			if (this.parentWindowInfo != null)
			{
				WinTitle = "Add Sections to " + parentWindowInfo.JoborMasterName;
				OnPropertyChanged("WinTitle");
			}
		}
		/// <summary>
		/// Moves clicked treeItem Section in the treeview from the checkbox column to checkbox column.
		/// </summary>
		/// <param name="section"></param>
		public void MoveSingleSection(TreeItem section)
		{
			section.Action = "Add";
			section.IsChecked = true;
			// Inserting at the top raises CollectionChanged, which enables OK.
			this.Sections.Insert(0, section);
		}
		/// <summary>
		/// Displays the WorkingDirectoryViewModel
		/// </summary>
		public void LoadWorkingDirectoryWindow()
		{
			WorkingDirectoryViewModel winWorkingDir = new WorkingDirectoryViewModel();

			dialogService.ShowDialog(this, winWorkingDir);

			if (winWorkingDir.WindowCloseResult == true)
			{
				this.SourceJobMasterVM.LoadTreeItems(this.SelectedTabIndex);
			}
		}
		/// <summary>
		/// Displays the OverwritePromptViewModel to confirm overwrite of an existing Section
		/// </summary>
		/// <param name="originalSection">the existing Section to be overwritten</param>
		/// <param name="newSection">the new section entering the list</param>
		/// <returns></returns>
		public KeyValuePair<bool, bool> ConfirmOverwriteWindow(TreeItem originalSection, TreeItem newSection, bool isOverwrite, bool isMultiSelect)
		{
			// The result is (false, false) when the prompt closes without a result or without an
			// AffectsAll value. The key means proceed and the value means apply the answer to the
			// remaining items.
			KeyValuePair<bool, bool> confirmOverwriteReturn = new KeyValuePair<bool, bool>(false, false);

			string msg = string.Format("{0} {1} already contains a Section {2}, are you sure you want to do this?", parentWindowInfo.JoborMaster, parentWindowInfo.JoborMasterName, originalSection.Name);

			OverwritePromptViewModel confirmOverwritePrompt = new OverwritePromptViewModel(originalSection, newSection, msg, isOverwrite, isMultiSelect, "Section");

			dialogService.ShowDialog(this, confirmOverwritePrompt);

			if (confirmOverwritePrompt.WindowCloseResult != null)
			{
				if (confirmOverwritePrompt.AffectsAll != null)
					confirmOverwriteReturn = new KeyValuePair<bool, bool>(confirmOverwritePrompt.WindowCloseResult.Value, confirmOverwritePrompt.AffectsAll.Value);
			}
			return confirmOverwriteReturn;
		}
		/// <summary>
		/// Allows the populating of Sections colleciton for the Source Job or Master
		/// </summary>
		public void LoadContentsOf()
		{
			if (this.parentWindowInfo != null)
			{
				// Any JoborMaster containing "master", in any case, loads master contents; every
				// other value is treated as a job.
				if (parentWindowInfo.JoborMaster.ToLower().Contains("master"))
					this.Sections = new ObservableCollection<TreeItem>(this.LoadContentsOfMaster());
				else
					this.Sections = new ObservableCollection<TreeItem>(this.LoadContentsOfJob());
			}
		}
		/// <summary>
		/// Allows the populating of Sections colleciton for the Source Master
		/// </summary>

		public List<TreeItem> LoadContentsOfMaster()
		{
			// The CSI format comes from the parent's job when one is selected, otherwise from its
			// master. CsiFormatCompatibilityCheck later checks candidates against it.
			this.contentsOfMasterFormat = this.parentWindowInfo.SelectedJob != null ? this.parentWindowInfo.SelectedJob.CSIFormatCurrent : this.parentWindowInfo.SelectedMaster.CSIFormatCurrent;
			List<TreeItem> treeSectionList = new List<TreeItem>();
			this.SelectedMaster = this.parentWindowInfo.SelectedMaster;
			foreach (Section section in this.sectionRepository.GetMasterByPath(this.SelectedMaster.Path,
																							null,
																							this.SelectedMaster.Name,
																							true,
																							null,
																							0,
																							null))
			{
				TreeItem ti = new TreeItem()
				{
					Name = section.Name,
					Title = section.Title,
					Path = this.SelectedMaster.Path,
					ItemLevelName = "Section",
					ItemLevel = 3,
					IsChecked = false,
					BaseType = "Job",
					HasChildren = false,
					Action = string.Empty,
					Source = string.Empty,
					ModifiedOn = section.ModifiedOn,
					CSIFormatCurrent = section.CsiMasterFormat,
					IsLoaded = true
				};
				treeSectionList.Add(ti);
			}
			this.LabelContentsOfJob = "Contents of Master: " + parentWindowInfo.JoborMasterName;
			return treeSectionList;
		}

		/// <summary>
		/// Allows the populating of Sections colleciton for the Source Job
		/// </summary>
		public List<TreeItem> LoadContentsOfJob()
		{
			List<TreeItem> treeSectionList = new List<TreeItem>();
			this.SelectedJob = this.parentWindowInfo.SelectedJob;
			this.contentsOfMasterFormat = this.SelectedJob.CSIFormatCurrent;
			foreach (Section section in this.selectedJob.Sections)
			{
				TreeItem ti = new TreeItem()
				{
					Name = section.Name,
					Title = section.Title,
					Path = this.SelectedJob.Path,
					ItemLevelName = "Section",
					ItemLevel = 3,
					IsChecked = false,
					BaseType = "Job",
					HasChildren = false,
					Action = string.Empty,
					Source = section.Source,
					ModifiedOn = section.ModifiedOn,
					IsLoaded = true
				};
				treeSectionList.Add(ti);
			}
			this.LabelContentsOfJob = "Contents of Job: " + parentWindowInfo.JoborMasterName;
			return treeSectionList;
		}

		/// <summary>
		/// Perform Undo Action
		/// </summary>
		public void UndoAction(TreeItem section)
		{
			TreeItem tI = section == null ? this.SelectedSection : section;
			if (tI != null)
			{
				// The filter tests tI.Action, not each entry's own Action, so undo does nothing
				// when the clicked item has no action. Otherwise every entry with that name is
				// affected: entries whose action contains "Add" are removed, and the others, such
				// as Overwrite or Delete, have their action cleared. A browsed section that
				// replaced an existing one therefore loses its new entry and gets the old one back
				// unmarked.
				List<TreeItem> SectionsActiondAgainstList = this.Sections.Where(p => p.Name == tI.Name && !string.IsNullOrEmpty(tI.Action)).ToList();
				if (SectionsActiondAgainstList.Count > 0)
				{
					foreach (TreeItem sa in SectionsActiondAgainstList)
					{
						if (sa.Action.Contains("Add"))
							this.Sections.Remove(sa); // remove Sections from the Section list that where added manually
						else
						{
							TreeItem matchingSection = this.Sections.FirstOrDefault(x => x.Name == sa.Name && x.Action == sa.Action);
							if (matchingSection != null)
								matchingSection.Action = string.Empty;
						}
					}
					OnPropertyChanged("SelectedSection");
					OnPropertyChanged("SelectedSectionHasAction");
					OnPropertyChanged("SelectedSectionUndoAction");
					SectionsActiondAgainstList = Sections.Where(p => !string.IsNullOrEmpty(p.Action)).ToList();
					if (SectionsActiondAgainstList.Count == 0)
					{
						this.OKEnabled = false;
					}
				}
			}
		}
		/// <summary>
		/// Shows Help page based on which tab is selected
		/// </summary>
		public void ShowHelp()
		{
			try
			{
				helpRepository.ShowHelp(dialogService.GetWindowHandle(this), this.GetHelpId());
			}
			catch (Exception error)
			{
				ErrorLog.LogException(error);
				dialogService.ShowMessageBox(this, error.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}


		#region Private Methods

		/// <summary>
		/// Activates the OK button when there are changes to OK
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="args">Event Arguements</param>
		private

		void Sections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			// Only additions enable OK. Removals and Clear never disable it, which is why
			// UndoAction turns OK off itself once no actions remain.
			if (args.NewItems != null && args.NewItems.Count > 0)
			{
				this.OKEnabled = true;
			}
		}

		/// <summary>
		/// Displays the ConnectMastersViewModel
		/// </summary>
		private void LoadConnectMastersWindow()
		{
			ConnectMastersViewModel winMasters = new ConnectMastersViewModel();

			dialogService.ShowDialog(this, winMasters);

			if (winMasters.WindowCloseResult == true)
			{
				this.SourceJobMasterVM.LoadTreeItems(SelectedTabIndex);
			}
		}

		/// <summary>
		/// Check all the data that are required before it can close the window
		/// </summary>
		/// <param name="listMsgs"></param>
		/// <returns></returns>
		private bool ValidateData(out List<Msg> listMsgs)
		{
			// Initializing MessageList
			bool isValid = true;
			listMsgs = new List<Msg>();

			return isValid;
		}
		/// <summary>
		/// Sets the Context helpid based on the selected tab
		/// </summary>
		/// <returns></returns>
		private ContextHelpID GetHelpId()
		{
			ContextHelpID hId = ContextHelpID.AddSectionFromMaster;
			switch (this.SelectedTabIndex)
			{
				case 0: hId = ContextHelpID.AddSectionFromMaster; break;
				case 1: hId = ContextHelpID.AddSectionFromJob; break;
				case 2: hId = ContextHelpID.AddSectionFromTemplate; break;
				case 3: hId = ContextHelpID.AddSectionFromBrowse; break;
				default: hId = ContextHelpID.AddSectionFromMaster; break;
			}
			return hId;
		}
		/// <summary>
		/// Moves the Selected Section and closes the window
		/// </summary>
		private void MoveSections(string caller)
		{
			UIHelper.SetBusyState();
			// Indexes 0 and 1 add the checked tree sections and reload the tree, index 2 adds the
			// template, and any other index does nothing.
			switch (this.SelectedTabIndex)
			{
				case 0:
					{
						this.SelectedFromJobMasterTab(caller);
						this.SourceJobMasterVM.LoadTreeItems(this.SelectedTabIndex);
						break; // move selected section
					}
				case 1:
					{
						this.SelectedFromJobMasterTab(caller);
						this.SourceJobMasterVM.LoadTreeItems(this.SelectedTabIndex);
						break; // move selected section
					}
				case 2:
					{
						TreeItem tSelected = this.SelectedFromTemplateTab().FirstOrDefault();
						if (tSelected != null)
						{
							//// determine number order of the new section, see if it goes before or after the current listed section
							//// Find first section with greater number than new section. Insert new section before it.
							//// Add new section at end of list if it can't find any with greater numbers
							//// Hack because there is no good way to determine if the section belongs later than a section with the same number but different suffix
							bool bAdded = false;
							foreach (TreeItem tItem in this.Sections)
							{
								// Names are stripped of dots and spaces and parsed with 0 as the
								// fallback argument; for example, "01.10.00" gives 11000. The
								// template is inserted before the first entry with a greater
								// number, so it goes after entries with an equal number, and it is
								// appended when there is none.
								int iItem = tItem.Name.Replace(".", string.Empty).Replace(" ", string.Empty).ParseInt(0);
								int iTSelected = tSelected.Name.Replace(".", string.Empty).ParseInt(0);
								if (iItem > iTSelected)
								{
									int idxItem = Sections.IndexOf(tItem);
									this.Sections.Insert(idxItem, tSelected);
									bAdded = true;
									break;
								}
							}
							if (!bAdded) { this.Sections.Add(tSelected); }
						}
						break; // move selected template to parent window
					}
			}
		}
		/// <summary>
		/// Launches the Editor
		/// </summary>
		private void LaunchEditor()
		{
			// The editor is launched only from the Masters and Jobs tabs.
			UIHelper.SetBusyState();
			switch (this.SelectedTabIndex)
			{
				case 0:
				case 1:
					this.SourceJobMasterVM.LaunchEditor();
					break;
			}
		}
		/// <summary>
		/// Launches a SaveAs Filedialog to add files to the Sections Collection
		/// </summary>
		private void BrowseButtonClick()
		{
			try
			{
				SIExtendWrapper sFile = new SIExtendWrapper();
				SgmlLibWrapper iReg = new SgmlLibWrapper();
				string browseDir = string.Empty;
				browseDir = iReg.ReadOurRegistryString(AddSectionsMainViewModel.RegFrontEnd, AddSectionsMainViewModel.SWFolder, AddSectionsMainViewModel.LastBrowsePath);

				uint sioptions = 2103808u;
				// While the file dialog is open, Cancel and OK only beep.
				BrowseVisible = true;
				string[] sPaths = sFile.SaveOrOpenFile(string.Empty, false, "Browse for Sections", "SI Section Files (*.sec)|*.sec||", string.IsNullOrWhiteSpace(browseDir) ? this.parentWindowInfo.JoborMasterPath : browseDir, sioptions);
				// Results are handled only if this window is still active when the file dialog
				// returns.
				if (this.dialogService.IsWindowActive(this))
				{
					// Two shapes of result are accepted: a single existing file, or several
					// entries whose first entry is an existing folder followed by file names, for
					// example {"D:\Secs", "01 10 00.sec", "01 20 00.sec"}.
					if (sPaths != null && sPaths.Length > 0 && !string.IsNullOrEmpty(sPaths[0])
						&& ((sPaths.Length > 1 && Directory.Exists(sPaths[0])) || File.Exists(sPaths[0])))
					{
						string currentPath = Path.GetFullPath(this.SelectedJob == null ? this.SelectedMaster.SectionsPath : this.SelectedJob.SectionsPath);
						string browsePath = File.Exists(sPaths[0]) ? Path.GetDirectoryName(sPaths[0]) : sPaths[0];
						// Sections from the target's own sections folder are refused, comparing
						// without regard to case. The browse folder is remembered in the registry
						// only after this check passes.
						if (string.Equals(currentPath, browsePath, StringComparison.OrdinalIgnoreCase))
						{
							this.dialogService.ShowMessageBox(this,
																			"You have selected a Section from the same " + SelectedProjType + " to which you are adding Sections.\n\nPlease select a Section from a different folder.",
																			"Cannot Copy From Same " + SelectedProjType,
																			MessageBoxButton.OK,
																			MessageBoxImage.Exclamation);
						}
						else
						{
							iReg.WriteOurRegistryString(AddSectionsMainViewModel.RegFrontEnd, AddSectionsMainViewModel.SWFolder, AddSectionsMainViewModel.LastBrowsePath, browsePath);
							this.SelectedFromBrowseButton(sPaths);
						}
					}
					else
						this.dialogService.ShowMessageBox(this, "No Sections selected.", "Section Not Selected", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
				BrowseVisible = false;
			}
			catch (Exception e)
			{
				ErrorLog.LogException(e);
				dialogService.ShowMessageBox(this, e.Message, "Error Browsing for Sections", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
		/// <summary>
		/// Closes the window when the cancel button is clicked
		/// </summary>
		private void CancelButtonClick()
		{
			if (BrowseVisible)
				this.DialogService.MessageBeep();
			else
			{
				bool Prompt = false;
				foreach (TreeItem ti in this.Sections)
				{
					// Any action other than an empty string, null included, counts as pending and
					// triggers the exit prompt.
					if (ti.Action != string.Empty)
					{
						Prompt = true;
						break;
					}
				}
				bool bClose = !Prompt;
				if (Prompt)
				{
					string msg = "You have actions pending\n \nAre you sure you want to exit?";
					string caption = "Sections Not Added";
					MessageBoxButton buttons = MessageBoxButton.YesNo;
					MessageBoxImage icon = MessageBoxImage.Question;
					if (MsgBox(msg, caption, buttons, icon) == MessageBoxResult.Yes) { bClose = true; }
				}
				bool sectionsStoredForTailoring = false;

				if (bClose)
				{
					// On a new job with tailoring on, even Cancel stores every listed section for
					// tailoring and closes with true.
					if (this.IsNewJob && parentWindowInfo.ApplicationSettings.TailorSections == 1 && Sections.Count() > 0)
					{
						sectionsStoredForTailoring = true;
						StoreTheNewSectionsForTailorDialog(null);
						this.DisplayConfirmation(null);
					}

					OnRequestClose(sectionsStoredForTailoring);
				}
			}
		}
		/// <summary>
		/// Closes the window when the OK button is clicked
		/// </summary>
		private void OKButtonClick()
		{
			if (BrowseVisible)
				this.DialogService.MessageBeep();
			else
			{
				// Sections still checked in the tree are gathered first, and their format checks
				// may prompt before this question. Answering Yes adds them before saving.
				List<TreeItem> Possiblesections = this.PossibleSectionsFromJobMasterTab("FromBtnClk"); // check if there are sections in determine list
				if (Possiblesections.Count > 0)
				{
					string msg = "You have " + (Possiblesections.Count > 1 ? "additional Sections" : "an additional Section") + " selected for which you have not yet pressed the 'Add' button.\n\nDo you wish to add " + (Possiblesections.Count > 1 ? "these Sections" : "this Section") + " as well?\n";
					foreach (TreeItem ti in Possiblesections)
					{
						msg += ti.Name + "\n";
					}

					MessageBoxButton buttons = MessageBoxButton.YesNo;
					MessageBoxImage icon = MessageBoxImage.Question;

					if (MsgBox(msg, "Add Additional Sections?", buttons, icon) == MessageBoxResult.Yes)
						InsertActionFromJM(Possiblesections);
				}
				List<TreeItem> addedSections = null;

				// The whole Sections list is passed to the repository, including entries with no
				// action. The repository returns the sections it could not add.
				if (this.Sections.Where(x => x.Action != string.Empty).FirstOrDefault() != null)
				{
					List<TreeItem> validSections = this.Sections.ToList<TreeItem>();
					List<TreeItem> dupSections = null;
					// Only an exact "Master" goes to the master repository; any other value goes
					// to the job repository.
					if (this.parentWindowInfo.JoborMaster == "Master")
					{
						dupSections = this.masterRepository.AddSections(validSections, this.parentWindowInfo.JoborMasterPath, this.parentWindowInfo.JoborMaster);
					}
					else
					{
						dupSections = this.jobRepository.AddSections(validSections, this.parentWindowInfo.JoborMasterPath, this.parentWindowInfo.JoborMaster);
					}
					if (dupSections != null && dupSections.Count > 0)
					{
						string caption = "Error Adding Sections";
						string sDups = dupSections.Count == 1 ? "Section" : "Sections";
						string fileMsg = dupSections.Count == 1 ? "this file is" : "these files are";
						string msg = "SpecsIntact was unable to add the " + sDups + " listed below.  Please verify that " + fileMsg + " not in use already, and try again.\n";
						foreach (TreeItem ti in dupSections)
						{
							msg += ti.Name + "\n";
						}
						msg += "\nIf the problem persists, please contact SpecsIntact support.";

						MessageBoxButton buttons = MessageBoxButton.OK;
						MessageBoxImage icon = MessageBoxImage.Hand;

						MsgBox(msg, caption, buttons, icon);
					}
					// Entries the repository returned are removed from the added list with
					// Contains before tailoring and confirmation.
					addedSections = this.GetAddedSections(dupSections);
					if (this.parentWindowInfo.ApplicationSettings.TailorSections == 1)
						StoreTheNewSectionsForTailorDialog(addedSections);

					this.DisplayConfirmation(addedSections);
				}
				// OK always closes with true, even when there was nothing to add.
				this.OnRequestClose(true);
			}
		}
		/// <summary>
		/// Performs actions dependant on button clicked
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="caption"></param>
		/// <param name="btn"></param>
		/// <param name="img"></param>
		/// <returns></returns>
		private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton btn, MessageBoxImage img)
		{
			return this.dialogService.ShowMessageBox(this, msg, caption, btn, img);
		}
		/// <summary>
		/// Selection from the JobMaster Source Tab
		/// </summary>
		/// <param name="cmdType"></param>
		private List<TreeItem> SelectedFromJobMasterTab(string cmdType)
		{
			List<TreeItem> possibleSections = this.PossibleSectionsFromJobMasterTab(cmdType);
			return this.InsertActionFromJM(possibleSections);
		}
		/// <summary>
		/// Selection from the JobMaster Source Tab
		/// </summary>
		/// <param name="cmdType"></param>
		private List<TreeItem> PossibleSectionsFromJobMasterTab(string cmdType)
		{
			List<TreeItem> possibleSections = new List<TreeItem>();

			// "FromDblClk" takes only the tree's selected item; any other value walks the checked
			// items.
			if (cmdType == "FromDblClk")
				possibleSections.Add(this.SourceJobMasterVM.SelectedTreeItem);
			else
			{
				foreach (TreeItem ti in SourceJobMasterVM.ListofJobsAndMasters)
				{
					foreach (TreeItem tiChild in ti.Children)
					{
						if (tiChild.ChildrenLoaded)
						{
							foreach (TreeItem tiGrandchild in tiChild.Children)
							{
								foreach (TreeItem section in tiGrandchild.Children.Where(x => x.IsChecked == true).ToList())
								{
									// The Source is set to the level-1 node's name for the
									// duplicate test in SettreeItemAction. Only checked items
									// three levels down, under nodes whose children are loaded,
									// are collected.
									section.Source = tiChild.Name;  // for duplicate test on Add action
									possibleSections.Add(section);
								}
							}
						}
					}
				}
			}

			possibleSections = this.CsiFormatCompatibilityCheck(possibleSections);

			return possibleSections;
		}
		/// <summary>
		/// Assigns an Action Flag to the added sections from the JobMaster Source View
		/// </summary>
		/// <param name="possibleSections"></param>
		private List<TreeItem> InsertActionFromJM(List<TreeItem> possibleSections)
		{
			List<TreeItem> validSections = new List<TreeItem>();
			if (possibleSections.Count > 0)
			{
				validSections = this.SettreeItemAction(possibleSections);
				foreach (TreeItem section in validSections)
				{
					// Inserting each item at index 0 reverses the order: [A, B] ends up as B, A
					// above the existing entries.
					this.Sections.Insert(0, section);
				}
			}
			return validSections;
		}
		/// <summary>
		/// Selection from the Template Source Tab
		/// </summary>
		private List<TreeItem> SelectedFromTemplateTab()
		{
			string msg = string.Empty;
			List<TreeItem> possibleSections = new List<TreeItem>();
			if (this.SourceTemplateVM.IsItemValid(out msg))
			{
				TreeItem tiSelected = new TreeItem()
				{
					Name = this.SourceTemplateVM.SectionNumber,
					Title = this.SourceTemplateVM.SectionTitle,
					Path = this.SourceTemplateVM.SelectedTreeItem.Path,
					Action = "Add Template",
					Source = "UFGS", /* Difference from other sections "sources" is that i is not a Job or Master. It is simply for Duplicate Check*/
					BaseType = "Other",
					ToolTip = "Right Click To Undo " + "Add Template",
					ModifiedOn = this.SourceTemplateVM.SelectedTreeItem.ModifiedOn,
					IsLoaded = true
				};
				possibleSections.Add(tiSelected);
			}
			else
			{
				string caption = "WARNING";
				MessageBoxButton buttons = MessageBoxButton.OK;
				MessageBoxImage icon = MessageBoxImage.Exclamation;

				MsgBox(msg, caption, buttons, icon);
			}
			// An invalid template leaves the list empty, so nothing is returned and nothing is
			// inserted.
			possibleSections = this.SettreeItemAction(possibleSections);
			return possibleSections;
		}
		/// <summary>
		/// Selection from the Browse button.
		/// </summary>
		/// <param name="sPaths">Path File</param>

		private List<TreeItem> SelectedFromBrowseButton(string[] sPaths)
		{
			List<TreeItem> validSections = null;
			try
			{

				if (sPaths.Length > 0)
				{
					string sTestPath = string.Empty;
					List<TreeItem> possibleSections = new List<TreeItem>();
					validSections = new List<TreeItem>();
					// The drive root plus "..." (for example D:\...) becomes the Source of browsed
					// items, and SettreeItemAction compares that Source when it meets duplicate
					// names.
					string sRoot = Path.GetPathRoot(sPaths[0]) + "...";
					for (int i = 0; i < sPaths.Length; i++)
					{
						sTestPath = string.Empty;
						// A single path is the file itself. With several paths, index 0 is the
						// folder and is skipped, and every later entry is joined to it.
						if (sPaths.Length == 1)
						{
							sTestPath = sPaths[0]; // browse selected to file directly
						}
						else
						{
							if (i > 0)
								sTestPath = Path.Combine(sPaths[0], sPaths[i]); // browse select to directory, test concatenated path with filename
						}

						if (!string.IsNullOrEmpty(sTestPath))
						{
							// The name check uses the file name of sPaths[i], which for a single
							// path is the selected file.
							if (this.sectionRepository.IsValidSectionName(Path.GetFileNameWithoutExtension(sPaths[i])))
							{
								if (Defaults.SISectionDocType == this.sectionRepository.IsValidSIFile(sTestPath))
								{
									possibleSections.Add(this.PathToSectionTreeItem(sTestPath, sRoot));
								}
								else
								{
									dialogService.ShowMessageBox(this,
																					"The file you specified is not a valid SpecsIntact file.\n\nCannot add file " + sPaths[i],
																					"Not a SpecsIntact Section",
																					MessageBoxButton.OK,
																					MessageBoxImage.Exclamation);
								}
							}
							else
							{
								dialogService.ShowMessageBox(this,
																				"Section files must have a valid SpecsIntact MasterFormat name.  Please see the SpecsIntact help for more information on valid Section names.\n\nCannot add file " + sPaths[i],
																				"Section Name Not Valid",
																				MessageBoxButton.OK,
																				MessageBoxImage.Exclamation);
							}
						}
					}
					if (possibleSections.Count > 0)
					{
						possibleSections = this.CsiFormatCompatibilityCheck(possibleSections);
						if (possibleSections.Count > 0)
						{
							validSections = this.SettreeItemAction(possibleSections);
							foreach (TreeItem tNew in validSections)
							{
								this.Sections.Insert(0, tNew);
							}
						}
					}
				}
			}
			catch (Exception eError)
			{
				ErrorLog.LogException(eError);
				dialogService.ShowMessageBox(this,
																"We apologize, but SpecsIntact encountered an error while borwsing for Section files.  Please contact SpecsIntact support if this error persists.",
																"Error Browsing for Section",
																MessageBoxButton.OK,
																MessageBoxImage.Hand);
			}

			return validSections;
		}
		/// <summary>
		/// Calls SectionRepository.FixPath. A wrapper to call the correct version of FixPath from the PATHModule depending on the OS.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="baseType"></param>
		/// <returns></returns>
		private string FixPath(string path, string filename, string baseType)
		{
			return this.sectionRepository.FixPath(path, filename, baseType);
		}
		/// <summary>
		/// Converts a path tree item dataset to a Section tree item
		/// </summary>
		/// <param name="sectionPath"></param>
		/// <returns></returns>
		private TreeItem PathToSectionTreeItem(string sectionPath, string sSource = "")
		{
			TreeItem ti = new TreeItem();
			// Only paths ending in .sec, ignoring case and surrounding spaces, produce a populated
			// item; any other path yields a blank TreeItem.
			if (sectionPath.Trim().ToLower().Right(4).Equals(".sec"))
			{
				ti = new TreeItem
				{
					IsCbx3State = false,
					ItemLevel = 3,
					ItemLevelName = "Section",
					Name = Path.GetFileNameWithoutExtension(sectionPath),
					Path = sectionPath,
					Title = this.sectionRepository.GetSectionTitle(sectionPath),
					HasChildren = false,
					BaseType = "Other",
					IsChecked = false,
					ModifiedOn = File.GetLastWriteTime(sectionPath).ToString(),
					Source = sSource,
					IsLoaded = true
				};
			}
			return ti;
		}
		/// <summary>
		/// Used to deconflict shared Section Names. Will run through all the TreeItems and assign an Action and a flag and a tooltip for undo based
		/// </summary>
		/// <param name="treeList">Section TreeItems with initial Action assigned.</param>
		/// <returns></returns>
		private List<TreeItem> SettreeItemAction(List<TreeItem> treeList)
		{
			// Each incoming item is matched by name against Sections. If the Source is the same, a
			// confirmation marks the existing entry Overwrite and gives it the new path and type.
			// If the Source differs, the new item is inserted just above the existing one, which
			// is marked Delete. An item with no match gets Add (Add Template is kept), and only
			// these unmatched items are returned for the caller to insert. Once the user chooses
			// to apply an answer to all, that first answer is reused without prompting again; for
			// example, Yes with apply-to-all on the first of three duplicates accepts all three.
			List<TreeItem> dupCheckTreeItems = new List<TreeItem>();
			bool bConfirmed = false;
			bool bDoAction = false;

			bool bMultiSelect = false;
			bMultiSelect = treeList.Count > 1;
			foreach (TreeItem tS in treeList)
			{
				TreeItem existingSection = new TreeItem();
				if (this.Sections != null)
				{
					existingSection = this.Sections.FirstOrDefault(x => x.Name == tS.Name);
				}
				if (existingSection != null)
				{
					if (tS.Source == existingSection.Source)
					{
						// OVERWRITE SUMMARY
						if (!bConfirmed)
						{
							KeyValuePair<bool, bool> confirmOverwrite = this.ConfirmOverwriteWindow(existingSection, tS, true, bMultiSelect);
							bDoAction = confirmOverwrite.Key;
							bConfirmed = confirmOverwrite.Value;
						}
						if (bDoAction)
						{
							// An Overwrite adds nothing to the collection, so OK has to be enabled
							// here directly.
							this.OKEnabled = true;
							existingSection.Action = "Overwrite";
							existingSection.Path = tS.Path;
							existingSection.BaseType = tS.BaseType;
						}
					}
					else
					{
						if (!bConfirmed)
						{
							KeyValuePair<bool, bool> confirmOverwrite = this.ConfirmOverwriteWindow(existingSection, tS, false, bMultiSelect);
							bDoAction = confirmOverwrite.Key;
							bConfirmed = confirmOverwrite.Value;
						}
						if (bDoAction)
						{
							tS.Action = tS.Action != "Add Template" ? "Add" : tS.Action;
							tS.ToolTip = "Right Click To Undo " + tS.Action;
							existingSection.Action = "Delete";
							int idxExisting = this.Sections.IndexOf(existingSection);
							this.Sections.Insert(idxExisting, tS);
						}
					}
				}
				else
				{
					tS.Action = tS.Action != "Add Template" ? "Add" : tS.Action;
					tS.ToolTip = "Right Click To Undo " + tS.Action;
					tS.IsChecked = true;
					dupCheckTreeItems.Add(tS); // add section to possible sections
				}
			}
			return dupCheckTreeItems;
		}
		/// <summary>
		/// Sorts the Section list in the specified direction.
		/// </summary>
		/// <param name="column"></param>
		private void SortContentsOf(object column)
		{
			List<TreeItem> sortedList = new List<TreeItem>();
			string propName = column as string;
			if (propName != this.sortCol)
			{
				this.sortCol = propName;
				this.orderAsc = true;
			}
			// Clear and re-Add raise Add events that would enable OK even though nothing changed,
			// so the saved state is restored after the sort.
			bool bOkStatus = this.OKEnabled; // Sort calling event changes "OK" Save Status BUT we're not actually changing anything.  Need to preserve the OK button status
			if (this.orderAsc)
				sortedList = this.Sections.OrderBy(x => x.GetType().GetProperty(propName).GetValue(x, null)).ToList();
			else
				sortedList = this.Sections.OrderByDescending(x => x.GetType().GetProperty(propName).GetValue(x, null)).ToList();

			this.Sections.Clear();
			foreach (TreeItem section in sortedList)
				this.Sections.Add(section);
			this.OKEnabled = bOkStatus; // Sort calling event changes "OK" Save Status BUT we're not actually changing anything.  Need to preserve the OK button status
			this.orderAsc = !this.orderAsc;

		}
		private List<TreeItem> CsiFormatCompatibilityCheck(List<TreeItem> possibleSections)
		{
			List<TreeItem> returnSections = new List<TreeItem>();
			bool bDoIt;
			SgmlLibWrapper sgmlLib = null;
			// A selected job or master is required. projType stays "Job" unless the parent
			// supplies a selected project.
			string projName = this.SelectedJob != null ? this.SelectedJob.Name : this.SelectedMaster.Name;
			string projType = "Job";
			string projSectionsPath = this.SelectedJob != null ? this.SelectedJob.SectionsPath : this.SelectedMaster.SectionsPath;
			if (this.parentWindowInfo != null && this.parentWindowInfo.SelectedProject != null)
			{
				projType = this.parentWindowInfo.SelectedProject.ProjectTypeNoSpace;
			}
			// If SgmlLibWrapper cannot be created, the error is shown and an empty list is
			// returned, so nothing is added.
			try
			{
				sgmlLib = new SgmlLibWrapper();
			}
			catch (Exception fe)
			{
				dialogService.ShowMessageBox(this,
															  fe.Message,
															  "Error Determining Section MasterFormat",
															  MessageBoxButton.OK,
															  MessageBoxImage.Hand);
				ErrorLog.LogException(fe);
				sgmlLib = null;
			}
			if (sgmlLib != null)
			{
				foreach (TreeItem tItem in possibleSections)
				{
					bDoIt = true;
					var result = this.sectionRepository.CheckSecMasterFormatforProj(sgmlLib, tItem.Name.Trim(), projName, projType, projSectionsPath, this.contentsOfMasterFormat);
					if (!result.Item1)
					{
						// Yes keeps the item and any other answer drops it. Cancel also stops
						// checking, so all remaining items are dropped as well.
						MessageBoxResult rslt = dialogService.ShowMessageBox(this, result.Item3, result.Item2, result.Item4, result.Item5);
						if (rslt != MessageBoxResult.Yes) { bDoIt = false; }
						if (rslt == MessageBoxResult.Cancel)
						{
							bDoIt = false;
							break;
						}
					}
					if (bDoIt)
					{
						returnSections.Add(tItem);
					}
				}

			}
			return returnSections;
		}

		/// <summary>
		/// Gets Sections that were added
		/// </summary>
		/// <param name="errSections"></param>
		/// <returns></returns>
		private List<TreeItem> GetAddedSections(List<TreeItem> errSections)
		{
			List<TreeItem> lt = new List<TreeItem>();
			// The added list is ordered templates first, then overwrites, then adds.
			lt.AddRange(this.Sections.Where(x => x.Action == "Add Template").ToList());
			lt.AddRange(this.Sections.Where(x => x.Action == "Overwrite").ToList());
			lt.AddRange(this.Sections.Where(x => x.Action == "Add").ToList());
			if (errSections != null && errSections.Count > 0)
			{
				lt.RemoveAll(x => errSections.Contains(x));
			}
			return lt;
		}
		/// <summary>
		/// Allows the triggering of the Tailoring Dialog from the EditJobMasterViewModel command bar
		/// </summary>
		/// <param name="addedSections"></param>
		private void StoreTheNewSectionsForTailorDialog(List<TreeItem> addedSections)
		{
			if (this.IsNewJob)
			{
				// Display the Tailoring Window with all possible Sections
				if (this.Sections.Count() > 0)
				{
					// A new job stores every listed section, while an existing job stores only the
					// added ones. DateTimeOffset.MaxValue sets no absolute expiry, and the next
					// Set replaces the entry.
					MemoryCache.Default.Set("addedSections", this.Sections.ToList<TreeItem>(), DateTimeOffset.MaxValue);
				}
			}
			else
			{
				// Display the Tailoring Window with only the newly added Sections
				if (addedSections != null && addedSections.Count() > 0)
				{
					MemoryCache.Default.Set("addedSections", addedSections, DateTimeOffset.MaxValue);
				}
			}
		}
		/// <summary>
		/// Displays the Confirmation messages for Adding Sections
		/// </summary>
		/// <param name="addedSections"></param>
		private void DisplayConfirmation(List<TreeItem> addedSections)
		{
			if (this.parentWindowInfo.ApplicationSettings.ConfirmFileOps)
			{
				int addedSectionsCount = addedSections == null ? 0 : addedSections.Count;
				// Sections that were listed but not added are reported as required by the primary
				// master. For example, 12 listed and 3 added reports 9.
				int sectionCount = this.Sections.Count() - addedSectionsCount;
				string junctive = addedSectionsCount > 0 ? " SpecsIntact also" : " however, SpecsIntact";
				string projMstrCaller = "primary Master" + (this.SelectedJob != null ? " " + this.SelectedJob.PrimaryMaster : string.Empty);
				string projMstrCount = sectionCount > 0 ? sectionCount.ToString() + (sectionCount > 1 ? " Sections" : " Section") : string.Empty;
				string skippedSectFromTailor = this.IsNewJob && sectionCount > 0 ? string.Format("\n\nWhen creating this Job,{0} added {1} required by your {2}.", junctive, projMstrCount, projMstrCaller) : string.Empty;
				if (addedSections != null && addedSections.Count > 0)
				{
					string s = addedSections.Count > 1 ? "Sections" : "Section";
					string caption = "Added " + s;
					string masterOrJob = this.parentWindowInfo.JoborMaster == "Master" ? "Master" : "Job";
					string count = string.Empty + addedSections.Count.ToString();
					MessageBox.Show(string.Format("SpecsIntact added {0} {1} to {2} {3}.{4}", count, s, masterOrJob, this.parentWindowInfo.JoborMasterName, skippedSectFromTailor), caption, MessageBoxButton.OK, MessageBoxImage.Information);
				}
				else
				{
					if (this.IsNewJob && this.Sections.Count() > 0)
					{
						MessageBox.Show(string.Format("No Sections added.{0}", skippedSectFromTailor), "No Sections Added", MessageBoxButton.OK, MessageBoxImage.Information);
					}
				}
			}
		}

		#endregion Private Methods

		#region for use by AddSectionsMainView bindings
		internal void RaisePropertyChangedForView()
		{
			this.OnPropertyChanged("JobMasterViewEnabled");
		}
	}
	#endregion
}
