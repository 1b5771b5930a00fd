namespace Lorvavex.Solveno.SIExplorer.Data
{

    using System.Collections.ObjectModel;

    /// <summary>
    /// Carries values from a parent window to its dialog and back
    /// </summary>
    public class WindowParameterPasser
    {

        #region Public Properties

        /// <summary>
        /// Button the dialog was opened with ("Job", "Master", "Properties", "Add Template", "Process", ...)
        /// </summary>
        public string BtnClicked { get; set; }

        /// <summary>
        /// Kind of the selected item ("Job", "Master", "Jobs", "Masters", "Section", "SIDoc", ...)
        /// </summary>
        public string JoborMaster { get; set; }

        /// <summary>
        /// Name of the selected job, master or template
        /// </summary>
        public string JoborMasterName { get; set; }

        /// <summary>
        /// Path of the selected job, master or template
        /// </summary>
        public string JoborMasterPath { get; set; }

        /// <summary>
        /// "Section" or "SIDoc"
        /// </summary>
        public string SectionorSIDoc { get; set; }

        /// <summary>
        /// The application settings
        /// </summary>
        public ApplicationSettings ApplicationSettings { get; set; }

        /// <summary>
        /// Folder of the program
        /// </summary>
        public string ApplicationPath { get; set; }

        /// <summary>
        /// Path of the default working directory
        /// </summary>
        public string DefaultDirectory { get; set; }

        /// <summary>
        /// The selected job or master
        /// </summary>
        public Project SelectedProject { get; set; }

        /// <summary>
        /// The selected job
        /// </summary>
        public Job SelectedJob { get; set; }

        /// <summary>
        /// The selected master
        /// </summary>
        public Master SelectedMaster { get; set; }

        /// <summary>
        /// The selected section
        /// </summary>
        public Section SelectedSection { get; set; }

        /// <summary>
        /// The selected tree item
        /// </summary>
        public TreeItem SelectedTreeItem { get; set; }

        /// <summary>
        /// Sections to work on
        /// </summary>
        public ObservableCollection<Section> Sections { get; set; }

        /// <summary>
        /// Sections as tree items
        /// </summary>
        public ObservableCollection<TreeItem> SectionsTree { get; set; }

        /// <summary>
        /// "Section" or "Sections": how many sections the search covers
        /// </summary>
        public string PluralSingularSectionRule { get; set; }

        /// <summary>
        /// Sections the dialog found
        /// </summary>
        public ObservableCollection<Section> FoundSections { get; set; }

        /// <summary>
        /// Sections the dialog could not read
        /// </summary>
        public ObservableCollection<Section> ErrorSections { get; set; }

        /// <summary>
        /// Jobs or masters the dialog found
        /// </summary>
        public ObservableCollection<Project> FoundProjects { get; set; }

        /// <summary>
        /// Text the dialog hands back (search term, old name)
        /// </summary>
        public string ResultString { get; set; }

        /// <summary>
        /// Verb or noun describing what the dialog did ("found", "replaced", "Jobs", "Masters")
        /// </summary>
        public string VerbString { get; set; }

        /// <summary>
        /// Yes/no answer the dialog hands back
        /// </summary>
        public bool DialogBoolean { get; set; }

        /// <summary>
        /// Folder of the project to select after the dialog ("Processed Files", "PDF Files", "Word Files")
        /// </summary>
        public string ProjectSubFolder { get; set; }

        #endregion
    }
}
