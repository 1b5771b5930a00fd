/*
 * Drives a three-tab Reference Processing dialog (reconciliation, supplemental references, master
 * reference list), each tab backed by its own child view model. The caller passes window
 * parameters through ParameterInfo, which sets the title and selected project and makes this
 * object the Parent of all three child view models. The WindowLoaded command then fills the child
 * view models from the reference processing repository, and for a Job project it removes the
 * master list tab. The selected tab index is the state everything shares: the OK path
 * (ValidateData), the per-tab processing and the help topic all branch on it.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public class ReferenceProcessingViewModel : DialogViewModelBase, System.ComponentModel.INotifyPropertyChanged
	{
		#region Members
		/// <summary>
		/// Kept in step with selectedTabIndex by the SelectedTab setter, which maps the tab's name
		/// to its position.
		/// </summary>
		Tab selectedTab;

		int selectedTabIndex;

		List<Tab> tabList;

		string winTitle;

		string cancelButtonText;

		bool isOKEnabled;

		private IReferenceProcessingRepository referenceProcessingRepository;

		private IHelpRepository helpRepository;

		ReconciliationReferenceProcViewModel reconciliationVM;

		SupplementalReferenceViewModel supplementalReferenceVM;

		MasterReferenceViewModel masterReferenceVM;

		/// <summary>
		/// Reference to the parent view model.
		/// </summary>
		MainWindowViewModel parent;

		/// <summary>
		/// Project selected from the tree view
		/// </summary>
		Project selectedProject;

		IDialogService dialogService;

		#endregion

		#region Constructor
		/// <summary>
		/// Builds concrete repositories and child view models and resolves the dialog service
		/// through ServiceLocator, so only the other constructor takes injected dependencies.
		/// </summary>
		public ReferenceProcessingViewModel() :
			this(new ReferenceProcessingRepository(), 
					new ReconciliationReferenceProcViewModel(),
					new SupplementalReferenceViewModel(),
					new MasterReferenceViewModel(),
					new HelpRepository(), 
					ServiceLocator.Resolve<IDialogService>())
		{
		}

		public ReferenceProcessingViewModel(IReferenceProcessingRepository referenceProcessingRepository, 
											ReconciliationReferenceProcViewModel reconciliationVM,
											SupplementalReferenceViewModel supplementalReferenceVM,
											MasterReferenceViewModel masterReferenceVM,
												IHelpRepository helpRepository, 
												IDialogService dialogService)
		{
			this.referenceProcessingRepository = referenceProcessingRepository;

			ReconciliationVM = reconciliationVM;
			SupplementalReferenceVM = supplementalReferenceVM;
			MasterReferenceVM = masterReferenceVM;

			this.helpRepository = helpRepository;
			this.dialogService = dialogService;

			// ValidateData is wrapped as an EvaluateInput delegate and stored in
			// EvaluateInputData, which is how the dialog's input check reaches the per-tab
			// processing.
			EvaluateInputData = new EvaluateInput(ValidateData);

			// LoadTabs selects the first tab, which already sets the index to 0; the explicit
			// assignment after it sets it again.
			LoadTabs();
			SelectedTabIndex = 0;
			CancelButtonText = "Cancel";
			IsOKEnabled = true;
		}
		#endregion

		#region Properties

		public ReconciliationReferenceProcViewModel ReconciliationVM 
		{ 
			get { return reconciliationVM; }
			set
			{ 
				reconciliationVM = value;
				OnPropertyChanged("ReconciliationVM");
			}
		}

		public SupplementalReferenceViewModel SupplementalReferenceVM
		{
			get { return supplementalReferenceVM; }
			set
			{
				supplementalReferenceVM = value;
				OnPropertyChanged("SupplementalReferenceVM");
			}
		}

		public MasterReferenceViewModel MasterReferenceVM
		{
			get { return masterReferenceVM; }
			set
			{
				masterReferenceVM = value;
				OnPropertyChanged("MasterReferenceVM");
			}
		}

		public IReferenceProcessingRepository ReferenceProcessingRepository
		{
			get { return referenceProcessingRepository; }
		}

		public ObservableCollection<Tab> TabList { get; private set; }

		public int SelectedTabIndex
		{
			get
			{
				return this.selectedTabIndex;
			}
			set
			{
				this.selectedTabIndex = value;
				this.NotifyPropertyChanged(() => SelectedTabIndex);
			}
		}

		public Tab SelectedTab
		{
			get
			{
				return this.selectedTab;
			}
			set
			{
				// Reassigning the current tab returns here, so the OK button and cancel text are
				// not reset and no change notification is raised.
				if (this.selectedTab == value)
				{
					return;
				}
				this.selectedTab = value;
				IsOKEnabled = true;
				CancelButtonText = "Cancel";

				// Tabs are matched by their display name; any unknown name falls back to index 0,
				// the reconciliation tab.
				switch (this.selectedTab.Name)
				{
					case "Reconciliation":
						SelectedTabIndex = 0;
						break;
					case "Supplemental References":
						SelectedTabIndex = 1;
						break;
					case "Master Reference List":
						SelectedTabIndex = 2;
						break;
					default:
						SelectedTabIndex = 0;
						break;
				}

				OnPropertyChanged("SelectedTab");
			}
		}

		public string WinTitle
		{
			get { return winTitle; }
			set
			{
				if (winTitle == value)
					return;

				winTitle = value;
				OnPropertyChanged("WinTitle");
			}
		}

		public Project SelectedProject
		{
			get { return selectedProject; }
		}

		public WindowParameterPasser WPP
		{
			get { return parentWindowInfo; }
		}

		public string CancelButtonText
		{
			// The underscore prefix marks an access key for the button, while the setter compares
			// and stores the unprefixed text, so setting "Cancel" twice raises no second
			// notification.
			get { return "_" + cancelButtonText; }
			set
			{
				if (cancelButtonText == value)
					return; // prevent redundant firing of property changed notification

				cancelButtonText = value;
				OnPropertyChanged("CancelButtonText");
				// CancelButtonHint is derived from the same field (for example "Cancel Reference
				// Processing dialog"), so it is announced whenever the text changes.
				OnPropertyChanged("CancelButtonHint");
			}
		}

		public string CancelButtonHint
		{
			get
			{
				return cancelButtonText + " Reference Processing dialog";
			}
		}

		public bool IsOKEnabled
		{
			get { return isOKEnabled; }
			set
			{
				if (isOKEnabled == value)
					return; // prevent redundant firing of property changed notification

				isOKEnabled = value;
				OnPropertyChanged("IsOKEnabled");
			}
		}
		/// <summary>
		/// Property is used to hold a reference to the parent view model.
		/// </summary>
		public MainWindowViewModel Parent
		{
			get { return parent; }
			set
			{ 
				if (this.parent == value) 
				{ return; }

				this.parent = value; 
				OnPropertyChanged("Parent"); 
			} 
		}

		#endregion

		#region Commands
		RelayCommand showHelpCommand = null;
		/// <summary>
		/// Property that represents the ShowHelpCommand
		/// </summary>
		public RelayCommand ShowHelpCommand
		{
			get
			{
				// The command is created on first access and the same instance is returned
				// afterwards.
				return showHelpCommand ??
					(showHelpCommand = new RelayCommand(() =>
			{
				ShowHelp();
			}));
			}
		}

		RelayCommand windowLoaded = null;
		/// <summary>
		/// Property that represents the WindowLoaded command event.
		/// </summary>
		public RelayCommand WindowLoaded
		{
			get
			{
				return windowLoaded ??
					   (windowLoaded = new RelayCommand(() =>
					   {
						   WinLoaded();
					   }));
			}
		}
		#endregion

		WindowParameterPasser parentWindowInfo;

		/// <summary>
		/// Passes the parameter that is given to the dialog from the MainWindowVM to ViewModelBase
		/// </summary>
		/// <param name="p">object</param>
		public void ParameterInfo(WindowParameterPasser p)
		{
			// Has to run before WinLoaded, because WinLoaded reads parentWindowInfo and
			// SelectedProject set here.
			this.parentWindowInfo = new WindowParameterPasser();

			parentWindowInfo = p;
			// With a name of "ABC" the title becomes "Reference Processing for ABC".
			this.WinTitle = (parentWindowInfo != null) ? "Reference Processing for " + parentWindowInfo.JoborMasterName : "Reference Processing";

			selectedProject = parentWindowInfo.SelectedProject;

			// Each child view model gets this object as its Parent so it can reach the shared
			// state.
			this.ReconciliationVM.Parent = this;
			this.SupplementalReferenceVM.Parent = this;
			this.MasterReferenceVM.Parent = this;
		}

		private bool ValidateData(out List<Msg> listMsgs)
		{
			bool isValid = false;
			listMsgs = new List<Msg>();
			string msg = string.Empty;

			// Only the reconciliation tab runs a validation step that can add messages; the
			// supplemental and master tabs are treated as valid.
			switch(SelectedTabIndex)
            {
                case 0:
					isValid = ReconciliationVM.ValidateVM(ref listMsgs);
					break;
                case 1:
					isValid = true;
					break;
                case 2:
					isValid = true;
					break;
            }

			// The selected tab's action list is processed only when validation passed and produced
			// no messages.
			if (listMsgs.Count == 0 && isValid)
			{
				switch (SelectedTabIndex)
				{
					case 0:
						ReconciliationVM.ProcessSelectedActionList();
						break;
					case 1:
						SupplementalReferenceVM.ProcessSelectedActionList();
						break;
					case 2:
						MasterReferenceVM.ProcessSelectedActionList();
						break;
				}
			}
			
			// Messages are joined with newlines, so "A" and "B" become "A\nB" and are shown
			// together in a single error box.
			foreach (Msg m in listMsgs)
			{
				if (msg.Length > 0)
				{ msg += "\n"; }
				msg += m.Message;
			}
			if (!string.IsNullOrEmpty(msg))
			{
				isValid = false;
				dialogService.ShowMessageBox(this,msg, "Reference Processing", System.Windows.MessageBoxButton.OK,System.Windows.MessageBoxImage.Error);
			}
			return false;
		}

		/// <summary>
		/// Loads tabs
		/// </summary>
		public void LoadTabs()
		{
			this.tabList = new List<Tab>
			{
				new Tab(){Name = "Reconciliation"},
				new Tab(){Name = "Supplemental References"},
				new Tab(){Name = "Master Reference List"},
			};

			this.TabList = new ObservableCollection<Tab>(this.tabList);

			this.SelectedTab = TabList[0];
		}

		/// <summary>
		/// Shows the help topic for the selected tab.
		/// </summary>
		public void ShowHelp()
		{
			try
			{
				// The dialog's window handle is passed as the owner of the help window, and any
				// failure is shown in a message box instead of being thrown.
				this.helpRepository.ShowHelp(dialogService.GetWindowHandle(this), GetHelpId());
			}
			catch (Exception ex)
			{
				dialogService.ShowMessageBox(this,ex.Message, "Error Showing Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
			}
		}

		private ContextHelpID GetHelpId()
		{
			// Maps the tab index to a context help topic; an index outside 0 to 2 falls back to
			// the reconciliation topic.
			ContextHelpID id = ContextHelpID.REFERENCE_RECONCILE;
			switch (SelectedTabIndex)
			{
				case 0:
					id = ContextHelpID.REFERENCE_RECONCILE;
					break;
				case 1:
					id = ContextHelpID.REFERENCE_SUPPLEMENTAL;
					break;
				case 2:
					id = ContextHelpID.REFERENCE_MASTER_LIST;
					break;
				default:
					id = ContextHelpID.REFERENCE_RECONCILE;
					break;
			}
			return id;
		}

		private void WinLoaded()
		{
			// Resets the dialog to the reconciliation tab with OK enabled before filling the child
			// view models.
			SelectedTabIndex = 0;
			IsOKEnabled = true;
			bool isMasterSelected = false;

			// This list fills the reconciliation view, and the preselected entry is looked up in
			// the same list, so the two indexes line up.
			List<TreeItem> itemReflist = referenceProcessingRepository.GetAllReferenceLists(true);
			ReconciliationVM.ReferenceLists = new ObservableCollection<TreeItem>(itemReflist);

			int index = 0;
			ReconciliationVM.ListViewToolTip = string.Format("Please select a Reference List to use for reconciling references for {0} {1}", parentWindowInfo.JoborMaster, parentWindowInfo.JoborMasterName);
			// For a Master project, the reference list whose name matches the project is
			// preselected; otherwise the entry named "Supplemental Reference" is.
			isMasterSelected = (SelectedProject is Master);
			ReconciliationVM.IsMasterSelected = isMasterSelected;
			if (isMasterSelected)
			{
				index = itemReflist.IndexOf(itemReflist.FirstOrDefault(y => y.Name == SelectedProject.Name));
			}
			else
			{
				index = itemReflist.IndexOf(itemReflist.FirstOrDefault(y => y.Name == "Supplemental Reference"));
			}

			// When no name matches, FirstOrDefault yields null and IndexOf then returns -1 for a
			// list without null entries, so the previous selection is left unchanged.
			if (index > -1)
			{ ReconciliationVM.SelectedReference = index; }
			ReconciliationVM.IsReconcileReferences = true;

			
			SupplementalReferenceVM.SelectedListIndex = 0;
			// Takes the first supplemental list by index, so SupplementalLists must hold at least
			// one entry by this point.
			SupplementalReferenceVM.SelectedList = SupplementalReferenceVM.SupplementalLists[0];
			SupplementalReferenceVM.SupplementalPath = WPP.ApplicationSettings.SupplementalFolderPath;
			SupplementalReferenceVM.SetGenerateOptsForSelectedList();
			SupplementalReferenceVM.SelectedReference = 0;

			if (SelectedProject is Job)
			{
				SupplementalReferenceVM.SelectedReference = 0;
				// Job projects lose the third tab, "Master Reference List", which leaves
				// Reconciliation and Supplemental References.
				TabList.RemoveAt(2);
			}
			else
			{
				try
				{
					// A failure while preselecting the project's reference list is logged and does
					// not stop the rest of the loading.
					TreeItem mItem = SupplementalReferenceVM.ReferenceLists.FirstOrDefault(x => x.Name == SelectedProject.Name);
					if (mItem != null)
					{
						SupplementalReferenceVM.SelectedReference = SupplementalReferenceVM.ReferenceLists.IndexOf(mItem);
					}
				}
				catch (Exception e)
				{ ErrorLog.LogException(e.Message); }

				MasterReferenceVM.EditListSelected = true;
				// The repository is queried again with false, and the entry matching the project
				// name supplies the master list path; if none matches, ReflistPath is not set.
				TreeItem reflist = referenceProcessingRepository.GetAllReferenceLists(false).FirstOrDefault(l => l.Name == SelectedProject.Name);
				if (reflist != null)
				{
					MasterReferenceVM.ReflistPath = reflist.Path;
				}
			}
			
		}
	}
}
