/*
 * Holds the section-selection part of a print-processing form. This state is a tree of TreeItem
 * nodes in ProjectSections, an all-or-some selection mode, and Job-only options for addresses,
 * references, submittals and paragraph renumbering. LoadSections builds the tree from
 * SelectedTreeItem and presets the mode and checks from Parent.WindowParameter.Sections, so
 * SelectedProject, SelectedTreeItem and Parent must be set first. Tree checkbox clicks arrive
 * through CheckBoxCheckedCommand, which recomputes tri-state group checks and switches the mode.
 * The isCheckBoxClick flag tells MarkAllAndEnable whether to leave those individual checks alone.
 * Most setters write Parent.ResetEnabled, so Parent must be non-null before they run.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public class SectionPrintProcessingViewModel : ViewModelBase, INotifyPropertyChanged
	{
		#region Class Fields
		private Lorvavex.Solveno.SIExplorer.Data.IApplicationSettingRepository applicationSettingRepository;
		private IDialogService dialogService;
		private Lorvavex.Solveno.SIExplorer.Data.ITreeViewRepository treeviewRepository;
		private bool isAllSections;
		private bool isSomeSections;
		private bool printProcessSectionsChecked;
		private bool renumberParagraphsChecked;
		private bool renumberParagraphsEnabled;
		private bool addressesChecked;
		private bool addressesEnabled;
		private bool referencesChecked;
		private bool referencesEnabled;
		private bool submittalsChecked;
		private bool submittalsEnabled;
		private bool hasAddressesSection;
		private bool hasSubmittalsSection;
		private Lorvavex.Solveno.SIExplorer.Data.Project selectedProject;
		private Lorvavex.Solveno.SIExplorer.Data.TreeItem selectedTreeItem;
		/// <summary>
		/// When true, MarkAllAndEnable leaves node checks untouched. It is set by CheckBoxChecked
		/// and by turning IsAllSections off, and cleared when IsAllSections turns on and after
		/// IsSomeSections has run MarkAllAndEnable.
		/// </summary>
		private bool isCheckBoxClick = false;
		private RelayCommand<Lorvavex.Solveno.SIExplorer.Data.TreeItem> checkBoxCheckedCommand;
		private PrintProcessingViewModel parent; 
		#endregion

		#region Class Constructors
		public SectionPrintProcessingViewModel()
			: this(new Lorvavex.Solveno.SIExplorer.Data.ApplicationSettingRepository(), ServiceLocator.Resolve<IDialogService>(), new Lorvavex.Solveno.SIExplorer.Data.TreeViewRepository())
		{
		}
		
		public SectionPrintProcessingViewModel(Lorvavex.Solveno.SIExplorer.Data.IApplicationSettingRepository applicationSettingRepository, IDialogService dialogService, Lorvavex.Solveno.SIExplorer.Data.ITreeViewRepository treeviewRepository)
		{
			this.applicationSettingRepository = applicationSettingRepository;
			this.dialogService = dialogService;
			this.treeviewRepository = treeviewRepository;
			this.isAllSections = true;
			this.isSomeSections = false;
			this.isCheckBoxClick = false;
			// Both start disabled; LoadSections and MarkAllAndEnable turn them on only for a Job.
			this.AddressesEnabled = false;
			this.SubmittalsEnabled = false;
			this.ProjectSections = new ObservableCollection<Lorvavex.Solveno.SIExplorer.Data.TreeItem>();
		}

		#endregion
		
		#region Class Properties
		public bool IsAllSections
		{
			get
			{
				return isAllSections;
			}
			set
			{
				if (isAllSections == value)
				{
					return;
				}
				// The two modes are kept opposite by writing the other field directly, so no
				// IsSomeSections notification is raised here. Turning All on clears
				// isCheckBoxClick so MarkAllAndEnable checks every node; turning it off sets the
				// flag so existing checks are kept.
				isAllSections = value;
				isSomeSections = !value;
				isCheckBoxClick = !value;
				MarkAllAndEnable();
				Parent.ResetEnabled = true;
				OnPropertyChanged("IsAllSections");
			}
		}

		public bool IsSomeSections
		{
			get
			{
				return isSomeSections;
			}
			set
			{
				if (isSomeSections == value)
				{
					return;
				}
				isSomeSections = value;
				isAllSections = !value;
				// Runs before isCheckBoxClick is cleared. After a tree click the flag is still set
				// and the checks are kept. Choosing this mode directly with the flag clear makes
				// MarkAllAndEnable uncheck every node, since IsAllSections is now false.
				MarkAllAndEnable();
				isCheckBoxClick = false;
				Parent.ResetEnabled = true;
				OnPropertyChanged("IsSomeSections");
			}
		}

		public bool IsFromProcessed
		{
			get
			{
				// False until Parent is set.
				return (Parent == null) ? false : Parent.IsFromProcessed;
			}
		}

		public bool PrintProcessSectionsChecked
		{
			get
			{
				return printProcessSectionsChecked;
			}
			set
			{
				if (printProcessSectionsChecked == value)
				{
					return;
				}
				printProcessSectionsChecked = value;
				Parent.ResetEnabled = true;
				OnPropertyChanged("PrintProcessSectionsChecked");
				// Unchecking section printing also clears the three Job options, because checking
				// any of them sets this property back to true. The PDF bookmark option is turned
				// off, with a message box, first.
				if (!value)
				{
					// turn off bookmark Sections checkbox in pdf portion of form if marked and inform user
					if ((Parent != null) && (Parent.PdfPubPrintProcessingVM != null) && Parent.PdfPubPrintProcessingVM.BookmarkSectionsChecked)
					{
						dialogService.ShowMessageBox(Parent, "Cannot add PDF bookmarks when not printing Section files.  PDF option for bookmarking Sections is no longer selected", "Bookmark Sections", MessageBoxButton.OK, MessageBoxImage.Exclamation);
						Parent.PdfPubPrintProcessingVM.BookmarkSectionsChecked = false;
					}
					AddressesChecked = false;
					ReferencesChecked = false;
					SubmittalsChecked = false;
				}
			}
		}

		public bool RenumberParagraphsChecked
		{
			get
			{
				return renumberParagraphsChecked;
			}
			set
			{
				if (renumberParagraphsChecked == value)
				{
					return;
				}
				renumberParagraphsChecked = value;
				Parent.ResetEnabled = true;
				OnPropertyChanged("RenumberParagraphsChecked");
			}
		}

		public bool RenumberParagraphsEnabled
		{
			get
			{
				return renumberParagraphsEnabled;
			}
			set
			{
				if (renumberParagraphsEnabled == value)
				{
					return;
				}
				renumberParagraphsEnabled = value;
				OnPropertyChanged("RenumberParagraphsEnabled");
			}
		}

		public bool AddressesChecked
		{
			get
			{
				return addressesChecked;
			}
			set
			{
				if (addressesChecked == value)
				{
					return;
				}
				// Ignored unless the project is a Job: for other projects, or with no project, the
				// value is dropped without a notification. Checking it forces
				// PrintProcessSectionsChecked on.
				if ((IsJob != null) && ((bool)IsJob))
				{
					addressesChecked = value;
					Parent.ResetEnabled = true;
					OnPropertyChanged("AddressesChecked");
					if (value) PrintProcessSectionsChecked = true;
				}
			}
		}

		public bool AddressesEnabled
		{
			get
			{
				return addressesEnabled;
			}
			set
			{
				if (addressesEnabled == value)
				{
					return;
				}
				addressesEnabled = value;
				OnPropertyChanged("AddressesEnabled");
			}
		}

		public bool ReferencesChecked
		{
			get
			{
				return referencesChecked;
			}
			set
			{
				if (referencesChecked == value)
				{
					return;
				}
				// Same Job-only rule as AddressesChecked; checking also turns section printing on.
				if ((IsJob != null) && ((bool)IsJob))
				{
					referencesChecked = value;
					Parent.ResetEnabled = true;
					OnPropertyChanged("ReferencesChecked");
					if (value) PrintProcessSectionsChecked = true;
				}
			}
		}

		public bool ReferencesEnabled
		{
			get
			{
				return referencesEnabled;
			}
			set
			{
				if (referencesEnabled == value)
				{
					return;
				}
				referencesEnabled = value;
				OnPropertyChanged("ReferencesEnabled");
			}
		}

		public bool SubmittalsChecked
		{
			get
			{
				return submittalsChecked;
			}
			set
			{
				if (submittalsChecked == value)
				{
					return;
				}
				// Same Job-only rule as AddressesChecked; checking also turns section printing on.
				if ((IsJob != null) && ((bool)IsJob))
				{
					submittalsChecked = value;
					Parent.ResetEnabled = true;
					OnPropertyChanged("SubmittalsChecked");
					if (value) PrintProcessSectionsChecked = true;
				}
			}
		}

		public bool SubmittalsEnabled
		{
			get
			{
				return submittalsEnabled;
			}
			set
			{
				if (submittalsEnabled == value)
				{
					return;
				}
				submittalsEnabled = value;
				OnPropertyChanged("SubmittalsEnabled");
			}
		}

		public bool HasAddressesesSection
		{
			get
			{
				return hasAddressesSection;
			}
			set
			{
				if (hasAddressesSection == value)
				{
					return;
				}
				hasAddressesSection = value;
				OnPropertyChanged("HasAddressesesSection");
			}
		}

		public bool HasSubmittalsSection
		{
			get
			{
				return hasSubmittalsSection;
			}
			set
			{
				if (hasSubmittalsSection == value)
				{
					return;
				}
				hasSubmittalsSection = value;
				OnPropertyChanged("HasSubmittalsSection");
			}
		}

		public Lorvavex.Solveno.SIExplorer.Data.Project SelectedProject
		{
			get
			{
				return selectedProject;
			}
			set
			{
				if (selectedProject == value)
				{
					return;
				}
				selectedProject = value;
				OnPropertyChanged("SelectedProject");
			}
		}

		public Lorvavex.Solveno.SIExplorer.Data.TreeItem SelectedTreeItem
		{
			get
			{
				return selectedTreeItem;
			}
			set
			{
				if (selectedTreeItem == value)
				{
					return;
				}
				selectedTreeItem = value;
				OnPropertyChanged("SelectedTreeItem");
			}
		}

		public ObservableCollection<Lorvavex.Solveno.SIExplorer.Data.TreeItem> ProjectSections { get; set; }
		public PrintProcessingViewModel Parent
		{
			get { return parent; }
			set
			{
				if (parent == value)
				{
					return;
				}
				parent = value;
			}
		}
		/// <summary>
		/// Null when no project is selected, otherwise whether SelectedProject is a Job.
		/// LoadSections and Validate skip their Job-specific logic on null.
		/// </summary>
		public bool? IsJob
		{
			get
			{
				bool? result = null;
				if (SelectedProject != null)
				{
					result = (SelectedProject is Lorvavex.Solveno.SIExplorer.Data.Job);
				}
				return result;
			}
		}

		public RelayCommand<Lorvavex.Solveno.SIExplorer.Data.TreeItem> CheckBoxCheckedCommand
		{
			// Created on first access and reused afterwards.
			get { return checkBoxCheckedCommand ?? (checkBoxCheckedCommand = new RelayCommand<Lorvavex.Solveno.SIExplorer.Data.TreeItem>(CheckBoxChecked)); }
		}
		#endregion

		#region Class Public Methods
		public void LoadSections()
		{
			// With a known project type, every option's enabled and checked state follows IsJob.
			// For a non-Job, the Checked setters ignore the false values, so those checks stay as
			// they were.
			if (IsJob != null)
			{
				AddressesEnabled = (bool)IsJob;
				ReferencesEnabled = (bool)IsJob;
				SubmittalsEnabled = (bool)IsJob;
				RenumberParagraphsEnabled = (bool)IsJob;
				AddressesChecked = (bool)IsJob;
				ReferencesChecked = (bool)IsJob;
				SubmittalsChecked = (bool)IsJob;
			}

			if (selectedTreeItem != null)
			{
				// Each call appends another root built from SelectedTreeItem; ProjectSections is
				// not cleared first.
				ProjectSections.Add(treeviewRepository.GetTreeViewOfType(TreeViewType.Division, null, SelectedTreeItem, null, null, null, null));

				// Counts Section-level nodes across all roots. Example: one division with two
				// groups of three sections gives 6.
				int SectionCounter = 0;
				foreach (var item in ProjectSections)
				{
					SectionCounter = SectionCounter + CountChildSections(item);
				}
                CountChildSections(ProjectSections.FirstOrDefault());

				// Only Technical entries are compared with the tree total; 0 means nothing was
				// preselected, and the form stays in all-sections mode. Example: 12 technical
				// entries against 40 tree sections switches to some-sections mode; 40 against 40
				// does not.
				int countSelSections = Parent.WindowParameter.Sections.Count(p => p.Type == SectionTypes.Technical);

				if ((countSelSections > 0) && (SectionCounter != countSelSections))
				{
					// Fields are written directly so the setters' MarkAllAndEnable and
					// Parent.ResetEnabled side effects do not run; the notifications are raised by
					// hand.
					isAllSections = false;
					isSomeSections = true;

					OnPropertyChanged("IsSomeSections");
					OnPropertyChanged("IsAllSections");
				}

				// With isCheckBoxClick clear, this checks every node in all mode or unchecks every
				// node in some mode, and detects addresses and submittals sections.
				MarkAllAndEnable();

				if ((countSelSections > 0) && (SectionCounter != countSelSections))
				{
					foreach (var item in ProjectSections)
					{
						// Sections are checked by name match against every entry of the window's
						// section list, whatever its type. Group nodes then get their tri-state
						// from their sections.
						SelectSomeSections(item, Parent.WindowParameter.Sections);
						CheckDivisionsBasedOnSectionSelections();
					}
				}
			}
		}

		public bool Validate()
		{
			// Starts valid, and only a known project type can make it invalid. A Job fails when an
			// option is checked without section printing. A non-Job fails when renumbering or any
			// of the three options is checked.
			bool result = true;
			if (IsJob != null)
			{
				if ((bool)IsJob)
				{
					if ((AddressesChecked || ReferencesChecked || SubmittalsChecked) && !PrintProcessSectionsChecked)
					{
						result = false;
					}
				}
				else
				{
					if (RenumberParagraphsChecked)
					{
						result = false;
					}
					if (AddressesChecked || ReferencesChecked || SubmittalsChecked)
					{
						result = false;
					}
				}
			}
			return result;
		} 
		#endregion

		#region Class Private Methods
		private int CountChildSections(Lorvavex.Solveno.SIExplorer.Data.TreeItem node)
		{
			int count = 0;
			// Recurses through the tree but stops at a node whose ItemLevelName is "Section",
			// counting it without visiting its children.
			foreach (var item in node.Children)
			{
				if (item.ItemLevelName == "Section")
				{
					++count;
					continue;
				}
				count = count + CountChildSections(item);
			}
			return count;
		}

		private int SelectSomeSections(Lorvavex.Solveno.SIExplorer.Data.TreeItem node, ObservableCollection<Lorvavex.Solveno.SIExplorer.Data.Section> secList)
		{
			int count = 0;
			foreach (var item in node.Children)
			{
				if (item.ItemLevelName == "Section")
				{
					// A section is checked only if some entry in secList has the same Name; a
					// section with no match is unchecked.
					item.IsChecked = (secList.FirstOrDefault(sec => sec.Name == item.Name) != null);
					continue;
				}
				count = count + SelectSomeSections(item, secList);
			}
			return count;
		}

		private void MarkAllAndEnable()
		{
			// Walks exactly three levels (roots, their children and grandchildren), unlike the
			// recursive helpers, so deeper nodes are not touched. The whole walk is skipped after
			// a tree click so individual checks survive.
			SgmlLibWrapper sgmlWrapper = new SgmlLibWrapper();
			if (!isCheckBoxClick)
			{
				// Reset before the scan so they end true only if a matching section name is found
				// in this tree. The Enabled flags are only ever set true here, never cleared.
				HasAddressesesSection = false;
				HasSubmittalsSection = false;

				foreach (var divItem in ProjectSections)
				{
					divItem.IsChecked = IsAllSections;
					divItem.IsNodeExpanded = true;
					foreach (var secGroupItem  in divItem.Children)
					{
						secGroupItem.IsChecked = IsAllSections;
						secGroupItem.IsNodeExpanded = true;
						foreach (var secItem in secGroupItem.Children)
						{
							// Empty names are not passed to the wrapper, but the node is still
							// checked and expanded below.
							if (!String.IsNullOrEmpty(secItem.Name))
							{
								if (sgmlWrapper.IsReferenceAddressSection(secItem.Name))
								{
									HasAddressesesSection = true;
									if (IsJob != null && (bool)IsJob)
									{
										AddressesEnabled = true;
									}
								}
								if (sgmlWrapper.IsSubmittalProceduresSection(secItem.Name))
								{
									HasSubmittalsSection = true;
									if (IsJob != null && (bool)IsJob)
									{
										SubmittalsEnabled = true;
									}
								}
							}
							secItem.IsChecked = IsAllSections;
							secItem.IsNodeExpanded = true;
						}
					} 
				}
			}
		}

		private void CheckBoxChecked(Lorvavex.Solveno.SIExplorer.Data.TreeItem t)
		{
			isCheckBoxClick = true;
			// Only a node at ItemLevel 2 pushes its state down to its children. An indeterminate
			// null becomes false first, so clicking a partly checked node unchecks all of its
			// children. Any other node has its parent's tri-state recomputed instead.
			if (t.ItemLevel == 2)
			{
				if (t.IsChecked == null) t.IsChecked = false;
				foreach (var child in t.Children)
				{
					child.IsChecked = t.IsChecked;
				}
			}
			else
			{
				CheckDivisionsBasedOnSectionSelections(t.Parent);
			}
			// The mode follows the first root only: all of its children checked selects all
			// sections, anything else selects some. First throws if ProjectSections is empty.
			if (ProjectSections.First().Children.All(y => y.IsChecked == true))
			{
				IsAllSections = true;
			}
			else
			{
				IsSomeSections = true;
			}
		}

		private void CheckDivisionsBasedOnSectionSelections(Lorvavex.Solveno.SIExplorer.Data.TreeItem t = null)
		{
			foreach (var parent in ProjectSections)
			{
				foreach (var child in parent.Children)
				{
					// With no argument every second-level node is recomputed; otherwise only those
					// whose Name equals t's, in every root.
					if ((t == null) || (child.Name == t.Name))
					{
						// A node with no children counts as all checked, since All on an empty
						// sequence is true. Mixed children give null, the indeterminate state.
						if (child.Children.All(y => y.IsChecked == true))
						{
							child.IsChecked = true; ;
						}
						else if (child.Children.All(y => y.IsChecked == false))
						{
							child.IsChecked = false;
						}
						else
						{
							child.IsChecked = null;
						}
					}
				}
			} 
		}
		#endregion
	}
}
