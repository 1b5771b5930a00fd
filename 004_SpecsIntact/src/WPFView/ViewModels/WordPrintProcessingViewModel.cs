/*
 * Holds the Word publishing options of a print-processing form and keeps them in step with the
 * sibling PDF and report view models reached through Parent. EnableWordPublish enables Word
 * publishing from the installed WordVersion. Combining sections and including the table of
 * contents each depend on the options before them, and each change mirrors the matching PDF
 * setting. Parent must be set before most setters run, since they write Parent.ResetEnabled.
 * During publishing, PublishSectionBegin and PublishSectionEnd mark entries of SectionsList and
 * report a percentage through ItemPercentConverted.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public class WordPrintProcessingViewModel : ViewModelBase, INotifyPropertyChanged
	{
		#region Class Fields
		#region Dependent Services
		private IDialogService dialogService; 
		#endregion
		private PrintProcessingViewModel parent;
		private Section selectedSection;
		private bool publishToWordChecked;
		private bool combineAllConvertedChecked;
		private bool combineAllConvertedEnabled;
		private bool wordPublishEnabled;
		private bool includeTOCWordChecked;
		private bool includeTOCWordEnabled;
		private int itemPercentConverted;
		private string wordTooltipText;
		private string wordCombineTooltipText;
		private string wordIncludeTOCTooltipText;  
		#endregion

		#region Class Constructors
		public WordPrintProcessingViewModel()
			: this(ServiceLocator.Resolve<IDialogService>())
		{
        }
		public WordPrintProcessingViewModel(IDialogService dialogService)
		{
			this.dialogService = dialogService;
			InitializeControls();
		}
		#endregion

		#region Class Properties
		public PrintProcessingViewModel Parent
		{
			// The getter is private, so only this class reads the parent.
			private get { return parent; }
			set
			{
				if (parent == value)
				{
					return;
				}
				parent = value;
			}
		}

		public ObservableCollection<Section> SectionsList { get; set; }

		public Section SelectedSection
		{
			get { return selectedSection; }
			set
			{
				if (selectedSection == value)
				{
					return;
				}
				selectedSection = value;
				OnPropertyChanged("SelectedSection");
			}
		}

		public bool PublishToWordChecked
		{
			get
			{
				return publishToWordChecked;
			}
			set
			{
				if (publishToWordChecked == value)
				{
					return;
				}
				publishToWordChecked = value;
				// The dependent enabled states and the button text are recomputed before the
				// change notification is raised.
				PublishToWordSettingChange();
				Parent.ResetEnabled = true;
				OnPropertyChanged("PublishToWordChecked");
			}
		}

		public bool CombineAllConvertedChecked
		{
			get
			{
				return combineAllConvertedChecked;
			}
			set
			{
				if (combineAllConvertedChecked == value)
				{
					return;
				}
				combineAllConvertedChecked = value;
				// The PDF combine setting is mirrored only while combining is enabled; while
				// disabled, only this field changes.
				if (CombineAllConvertedEnabled)
				{
					CombineSectionsInWordChange();
				}
				Parent.ResetEnabled = true;
				OnPropertyChanged("CombineAllConvertedChecked");
			}
		}

		public bool CombineAllConvertedEnabled
		{
			get
			{
				return combineAllConvertedEnabled;
			}
			set
			{
				if (combineAllConvertedEnabled == value)
				{
					return;
				}
				combineAllConvertedEnabled = value;
				// Disabling always unchecks. Enabling copies the PDF combine check, but only when
				// that PDF option is itself enabled; otherwise the current check is kept.
				if (!value)
				{
					CombineAllConvertedChecked = false;
				}
				else if (Parent.PdfPubPrintProcessingVM.CombineSectionsEnabled && CombineAllConvertedEnabled)
				{
					CombineAllConvertedChecked = Parent.PdfPubPrintProcessingVM.CombineSectionsChecked;
				}
				Parent.ResetEnabled = true;
				OnPropertyChanged("CombineAllConvertedEnabled");
			}
		}

		public bool WordPublishEnabled
		{
			get
			{
				return wordPublishEnabled;
			}
			set
			{
				if (wordPublishEnabled == value)
				{
					return;
				}
				wordPublishEnabled = value;
				OnPropertyChanged("WordPublishEnabled");
			}
		}

		public bool IncludeTOCWordEnabled
		{
			get
			{
				return includeTOCWordEnabled;
			}
			set
			{
				if (includeTOCWordEnabled == value)
				{
					return;
				}
				// The incoming value is only a request. The option is enabled only when combining
				// is enabled and checked, Word publishing is checked, and a project report with or
				// without scope is selected. Example: true with no report selected leaves it
				// disabled and unchecks it. When enabled, the check copies the PDF include-project
				// choice if that PDF option is enabled.
				if ((value) && CombineAllConvertedEnabled &&
						CombineAllConvertedChecked && PublishToWordChecked &&
						(Parent.ReportsPrintProcessingVM.ProjectWithScopeChecked || Parent.ReportsPrintProcessingVM.ProjectWithoutScopeChecked))
				{
					includeTOCWordEnabled = true;
					if (Parent.PdfPubPrintProcessingVM.IsIncludeProjectEnabled)
					{
						IncludeTOCWordChecked = Parent.PdfPubPrintProcessingVM.IsIncludeProject;
					}
				}
				else
				{
					includeTOCWordEnabled = false;
					IncludeTOCWordChecked = false;
				}
				// Reached whenever the request differs from the field, even if the computed state
				// ends up unchanged, so ResetEnabled and the notification still fire.
				Parent.ResetEnabled = true;
				OnPropertyChanged("IncludeTOCWordEnabled");
			}
		}

		public bool IncludeTOCWordChecked
		{
			get
			{
				return includeTOCWordChecked;
			}
			set
			{
				if (includeTOCWordChecked == value)
				{
					return;
				}
				includeTOCWordChecked = value;
				// The PDF include-project choice is updated only while this option is enabled.
				if (IncludeTOCWordEnabled)
				{
					IncludeTOCWordChange();
				}
				Parent.ResetEnabled = true;
				OnPropertyChanged("IncludeTOCWordChecked");
			}
		}

		public int ItemPercentConverted
		{
			get
			{
				return itemPercentConverted;
			}
			set
			{
				if (itemPercentConverted == value)
				{
					return;
				}
				itemPercentConverted = value;
				OnPropertyChanged("ItemPercentConverted");
			}
		}

		public string WordTooltipText
		{
			get
			{
				return wordTooltipText;
			}
			set
			{
				if (wordTooltipText == value)
				{
					return;
				}
				wordTooltipText = value;
				OnPropertyChanged("WordTooltipText");
			}
		}

		public string WordCombineTooltipText
		{
			get
			{
				return wordCombineTooltipText;
			}
			set
			{
				if (wordCombineTooltipText == value)
				{
					return;
				}
				wordCombineTooltipText = value;
				OnPropertyChanged("WordCombineTooltipText");
			}
		}

		public string WordIncludeTOCTooltipText
		{
			get
			{
				return wordIncludeTOCTooltipText;
			}
			set
			{
				if (wordIncludeTOCTooltipText == value)
				{
					return;
				}
				wordIncludeTOCTooltipText = value;
				OnPropertyChanged("WordIncludeTOCTooltipText");
			}
		}
		#endregion

		#region Class Private Methods
		private void InitializeControls()
		{
			// Setting 0 raises no notification, since the field already holds 0; the list starts
			// empty.
			ItemPercentConverted = 0;
			SectionsList = new ObservableCollection<Section>();
		} 
		#endregion

		#region Class Public Event Handling Methods

		public void PublishToWordSettingChange()
		{
			if (Parent != null)
			{
				// Publish wording is used when Word or PDF publishing is checked, and print
				// wording otherwise. Each has a shorter form when Parent.IsFromProcessed is true.
				Parent.ButtonText = ((PublishToWordChecked || ((parent.PdfPubPrintProcessingVM != null) && parent.PdfPubPrintProcessingVM.PublishToPDFChecked)))
					? ((Parent.IsFromProcessed) ? "Publish" : "Process & Publish") : ((Parent.IsFromProcessed) ? "Print" : "Processed & Print");
				// Combining needs a WordVersion of at least 12. The TOC value passes through its
				// setter, which rechecks the combine and report conditions.
				CombineAllConvertedEnabled = PublishToWordChecked && (Parent.WindowParameter.ApplicationSettings.WordVersion >= 12);
				IncludeTOCWordEnabled = PublishToWordChecked && CombineAllConvertedEnabled && CombineAllConvertedChecked;
			}
		}

		public void CombineSectionsInWordChange()
		{
			if (Parent != null)
			{
				if ((CombineAllConvertedEnabled) && (Parent.PdfPubPrintProcessingVM != null))
				{
					// Checking combine also checks PDF combine, and enables the TOC option only if
					// a project report is selected. Unchecking disables the TOC option, which also
					// unchecks it, and unchecks PDF combine.
					if (CombineAllConvertedChecked)
					{
						Parent.PdfPubPrintProcessingVM.CombineSectionsChecked = true;
						if (Parent.ReportsPrintProcessingVM.ProjectWithScopeChecked || Parent.ReportsPrintProcessingVM.ProjectWithoutScopeChecked)
						{
							IncludeTOCWordEnabled = true;
						}
					}
					else
					{
						IncludeTOCWordEnabled = false;
						Parent.PdfPubPrintProcessingVM.CombineSectionsChecked = false;
					}
				}
			}
		}

		public void IncludeTOCWordChange()
		{
			if (Parent != null)
			{
				if (IncludeTOCWordEnabled)
				{
					// Acts only when the two disagree. Including the project table of contents
					// turns the separate PDF option off; excluding it turns that option on.
					if (IncludeTOCWordChecked != Parent.PdfPubPrintProcessingVM.IsIncludeProject)
					{
						if (IncludeTOCWordChecked)
						{
							Parent.PdfPubPrintProcessingVM.IsIncludeProject = true;
							Parent.PdfPubPrintProcessingVM.IsSeparatePDF = false;
						}
						else
						{
							Parent.PdfPubPrintProcessingVM.IsIncludeProject = false;
							Parent.PdfPubPrintProcessingVM.IsSeparatePDF = true;
						}
					}
				}
			}
		}

		public void PublishSectionBegin(int index = -1)
		{
			// An out-of-range index, including the default -1, changes no selection, but
			// SectionsList is still signalled.
			if (index >= 0 && index < SectionsList.Count)
			{
				SelectedSection = SectionsList[index];
				SelectedSection.IsSelected = false;
			}
			NotifyPropertyChanged(() => SectionsList);
		}

		public void PublishSectionEnd(int index = -1)
		{
			int pctComplete = 0;
			if (index >= 0 && index < SectionsList.Count)
			{
				SelectedSection = SectionsList[index];
				SelectedSection.IsSelected = true;
				// Integer percentage of sections done, counting this index as finished. Example:
				// index 3 of 8 gives 400/8 = 50, and index 0 of 3 gives 33. An invalid index
				// reports 0.
				pctComplete = (((index + 1) * 100) / SectionsList.Count);
			}
			RefreshSectionList(pctComplete);
		}

		public void RefreshSectionList(int pctComplete = 0)
		{
			// Called with no argument, it resets the progress to 0.
			ItemPercentConverted = pctComplete;
			NotifyPropertyChanged(() => SectionsList);
		}

		public void EnableWordPublish()
		{
			// Publishing needs a WordVersion of at least 11, and combining needs at least 12. The
			// tooltips below explain the outcome using the project's type name.
			WordPublishEnabled = (Parent.WindowParameter.ApplicationSettings.WordVersion >= 11);
			CombineAllConvertedEnabled = PublishToWordChecked && (Parent.WindowParameter.ApplicationSettings.WordVersion >= 12);
			// Passes CombineAllConvertedChecked rather than the enabled flag, but the setter
			// rechecks that combining is enabled.
			IncludeTOCWordEnabled = PublishToWordChecked && CombineAllConvertedChecked && (Parent.WindowParameter.ApplicationSettings.WordVersion >= 12);

			WordTooltipText = WordPublishEnabled ? string.Format("Check this box to publish your {0} to Microsoft Word", Parent.WindowParameter.SelectedProject.ProjectTypeNoSpace)
				: "Either you don't have Microsoft Word installed, or your version of Microsoft Office is too old to support publishing with SpecsIntact.";
			WordCombineTooltipText = (Parent.WindowParameter.ApplicationSettings.WordVersion >= 12)
				? string.Format("Check to merge any selected files -- as well as any previously published Word files for the the {0} -- into one Word file with a name that ends with JF.DOCX.", Parent.WindowParameter.SelectedProject.ProjectTypeNoSpace)
				: "SpecsIntact supports combining all Word documents into a single file only if you are using Office 2007 or newer.  Your version of Office appears to be too old to support this SpecsIntact feature.";
			WordIncludeTOCTooltipText =
				"Select this option to include the project table of contents with the Sections in a single combined Word document";
		} 
		#endregion
	}
}
