/*
 * Backs the template list from which the user picks a section template and enters a number and
 * title for a new section. The first WindowLoaded command calls LoadTemplates once, and it wraps
 * each section template from the repository, filtered by the parent's selected project, as a flat
 * level-3 TreeItem. The SelectedTreeItem, SectionNumber and SectionTitle setters each recompute
 * the section button and run IsItemValid. That check turns the move button on only when a template
 * is selected, a title is entered and the number is well formed. Parent is optional for loading:
 * without it the templates are requested with no project.
 */
using System.Collections.ObjectModel;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using Lorvavex.Solveno.SIExplorer.Common;
    using Lorvavex.Solveno.SIExplorer.Data;

    /// <summary>
    /// Main data object for the treeview control.
    /// </summary>
    /// <seealso cref="SIExplorer.WPFView.ViewModels.ViewModelBase" />
    public class SourceTemplateViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private const string RegistrySettingHive = "Software\\SpecsIntact\\FrontEnd";

        /// <summary>
        /// Owning view model; only its ParentWindowInfo.SelectedProject is read here, to filter the
        /// templates.
        /// </summary>
        private AddSectionsMainViewModel parent;
        private ITemplateRepository templateRepository;
        private IWorkingDirectoryRepository workingDirectoryRepository;
        /// <summary>
        /// Dialog service used by MsgBox; the default constructor resolves it from ServiceLocator.
        /// </summary>
        private IDialogService dialogService;
        private RelayCommand windowLoaded;
        private bool btnSectionEnabled = false;
        private TreeItem selectedTreeItem;
        private string sectionNumber;
        private string sectionTitle; 
        private bool btnSectionMoveEnabled = false;
        /// <summary>
        /// Guards WindowLoaded so templates load only on the first load event.
        /// </summary>
        private bool bTemplatesLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceTemplateViewModel" /> class.
        /// </summary>
        public SourceTemplateViewModel() : this(new TemplateRepository(), new WorkingDirectoryRepository(), ServiceLocator.Resolve<IDialogService>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceTemplateViewModel"/> class.
        /// </summary>
        /// <param name="templateRepository">The template repository.</param>
        /// <param name="workingDirectoryRepository">The working directory repository.</param>
        /// <param name="dialogService">The dialog service.</param>
        public SourceTemplateViewModel(ITemplateRepository templateRepository, IWorkingDirectoryRepository workingDirectoryRepository, IDialogService dialogService)
        {
            this.templateRepository = templateRepository;
            this.workingDirectoryRepository = workingDirectoryRepository;
            this.dialogService = dialogService;
            this.ListTemplates = new ObservableCollection<TreeItem>();
            this.bTemplatesLoaded = false;
        }

        /// <summary>
        /// Gets or sets the list templates.
        /// </summary>
        /// <value>
        /// The list templates.
        /// </value>
        public ObservableCollection<TreeItem> ListTemplates { get; set; }

        /// <summary>
        /// Gets or sets the selected from main window.
        /// </summary>
        /// <value>
        /// The selected from main window.
        /// </value>
        public string SelectedFromMainWindow { get; set; }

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
                
                if (value != null)
                {
                    // A null value keeps the current item and buttons, yet both change
                    // notifications below are still raised.
                    this.selectedTreeItem = value;

                    if (this.selectedTreeItem.ItemLevelName == "Section")
                    {
                        // This branch writes the field without raising a notification; the
                        // explicit BtnSectionEnabled notification after the if covers it.
                        this.btnSectionEnabled = true;
                    }
                    else
                    {
                        this.BtnSectionEnabled = false;
                    }

                    string msg = string.Empty;
                    // Only the result is used; the message text from the check is discarded here.
                    if (this.IsItemValid(out msg))
                    {
                        this.BtnSectionMoveEnabled = true;
                    }
                    else
                    {
                        this.BtnSectionMoveEnabled = false;
                    }
                }

                this.OnPropertyChanged("BtnSectionEnabled");
                this.OnPropertyChanged("SelectedTreeItem");
            }
        }

        /// <summary>
        /// Gets or sets the Enable/Disable the button
        /// </summary>
        /// <value>
        /// The Enable/Disable the button
        /// </value>
        public bool BtnSectionEnabled
        {
            get
            {
                return this.btnSectionEnabled;
            }

            set
            {
                this.btnSectionEnabled = value;
                // The change notification is raised on every set, even when the value is
                // unchanged.
                this.NotifyPropertyChanged(() => this.BtnSectionEnabled);
            }
        }

        /// <summary>
        /// Gets or sets the section number.
        /// </summary>
        /// <value>
        /// The section number.
        /// </value>
        public string SectionNumber
        {
            get
            {
                return this.sectionNumber;
            }

            set
            {
                // Equal values return early with no notification and no recalculation.
                if (this.sectionNumber == value)
                {
                    return;
                }

                this.sectionNumber = value;

                // Setting the number to null stores it but skips the button recalculation, so both
                // buttons keep their previous state.
                if (value != null)
                {
                    if (this.selectedTreeItem != null && this.selectedTreeItem.ItemLevelName == "Section")
                    {
                        this.BtnSectionEnabled = true;
                    }
                    else
                    {
                        this.BtnSectionEnabled = false;
                    }

                    string msg = string.Empty;
                    // Re-validates after each number change, so the move button follows what the
                    // user has typed.
                    if (this.IsItemValid(out msg))
                    {
                        this.BtnSectionMoveEnabled = true;
                    }
                    else
                    {
                        this.BtnSectionMoveEnabled = false;
                    }
                }

                this.NotifyPropertyChanged(() => this.SectionNumber);
            }
        }

        /// <summary>
        /// Gets or sets the section title.
        /// </summary>
        /// <value>
        /// The section title.
        /// </value>
        public string SectionTitle
        {
            get
            {
                return this.sectionTitle;
            }

            set
            {
                if (this.sectionTitle == value)
                {
                    return;
                }

                this.sectionTitle = value;

                // Same rule as for the number: a null title skips the recalculation of both
                // buttons.
                if (value != null)
                {
                    if (this.selectedTreeItem != null && this.selectedTreeItem.ItemLevelName == "Section")
                    {
                        this.BtnSectionEnabled = true;
                    }
                    else
                    {
                        this.BtnSectionEnabled = false;
                    }

                    string msg = string.Empty;
                    if (this.IsItemValid(out msg))
                    {
                        this.BtnSectionMoveEnabled = true;
                    }
                    else
                    {
                        this.BtnSectionMoveEnabled = false;
                    }
                }

                this.NotifyPropertyChanged(() => this.SectionTitle);
            }
        }

        /// <summary>
        /// Gets or sets the button move Enabled/Disabled property.
        /// </summary>
        /// <value>
        /// The button move Enabled/Disabled property.
        /// </value>
        public bool BtnSectionMoveEnabled
        {
            get
            {
                return this.btnSectionMoveEnabled;
            }

            set
            {
                this.btnSectionMoveEnabled = value;
                this.NotifyPropertyChanged(() => this.BtnSectionMoveEnabled);
            }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public AddSectionsMainViewModel Parent
        {
            private get { return this.parent; }
            set
            {
                if (this.parent == value)
                {
                    return;
                }

                this.parent = value;
            }
        }

        /// <summary>
        /// Gets the window loaded.
        /// </summary>
        /// <value>
        /// The window loaded.
        /// </value>
        public RelayCommand WindowLoaded
        {
            // The command is created on first access and reused afterwards.
            get { return this.windowLoaded ?? (this.windowLoaded = new RelayCommand(() => { this.WinLoaded(); })); }
        }

        /// <summary>
        /// Windows the loaded.
        /// </summary>
        private void WinLoaded()
        {
            // Later load events leave the list as it is; calling LoadTemplates directly still
            // forces a reload.
            if (!this.bTemplatesLoaded)
            {
                this.LoadTemplates();
                this.bTemplatesLoaded = true;
            }
        }

        /// <summary>
        /// Loads the templates.
        /// </summary>
        public void LoadTemplates()
        {
            // The list is cleared first, so repeated loads replace the entries instead of
            // appending to them.
            if (this.ListTemplates != null)
            {
                this.ListTemplates.Clear();
            }

            // Requests "Section" templates with the flag true, for the parent's selected project,
            // or null when Parent or ParentWindowInfo is missing.
            IEnumerable<Template> tlist = this.templateRepository.GetAll("Section", true, this.Parent != null && this.Parent.ParentWindowInfo != null ? this.Parent.ParentWindowInfo.SelectedProject : null);

            foreach(Template t in tlist)
            {
                // Every template becomes a childless level-3 node named "Section" with BaseType
                // "Template" and a two-state checkbox, so any selected entry enables the section
                // button.
                TreeItem ti = new TreeItem
                {
                    Name = t.Name,
                    Title = t.Title,
                    Path = t.Path,
                    ItemLevelName = "Section",
                    ItemLevel = 3,
                    IsCbx3State = false,
                    BaseType = "Template",
                    HasChildren = false,
                    Action = string.Empty,
                    Source = string.Empty,
                    ModifiedOn = t.ModifiedOn,
                };

                this.ListTemplates.Add(ti);
            }
        }

        /// <summary>
        /// Collects every failure instead of stopping at the first; e.g. no template, empty title
        /// and a badly formed number returns false with all three messages joined, the last without
        /// a trailing newline.
        /// </summary>
        public bool IsItemValid(out string msg)
        {
            msg = string.Empty;
            bool valid = true;

            if (this.SelectedTreeItem == null) 
            {
                valid = false;
                msg = "You must first select a template from the list.\n";
            }

            if (this.SectionTitle == null || this.SectionTitle == string.Empty)
            {
                valid = false;
                msg = msg + "You must enter a Section title.\n";
            }

            if (this.SectionNumber == null || this.SectionNumber == string.Empty)
            {
                valid = false;
                msg = msg + "You must enter a Section number.\n";
            }
            else
            {
                // The number's format is only checked when it is non-empty, using
                // SectionRepository.IsValidCurrentMFSectionName.
                SectionRepository sectionRepository = new SectionRepository();

                if (!sectionRepository.IsValidCurrentMFSectionName(this.SectionNumber))
                {
                    valid = false;
                    msg = msg + "Your Section number is not formatted correctly." ;
                }
            }

            return valid;
        }

        private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            // Shows the box through the dialog service with this view model as owner and passes
            // the user's choice back.
            return this.dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }
    }
}
