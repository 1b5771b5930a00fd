/*
 * Backs the cover-page step of a new job: it lists the cover-page files in the job's "pulldata"
 * folder, tracks which one is chosen, and creates, imports or opens cover pages. Setting JobPath
 * rebuilds CoverPageFiles through GetFiles, and that assignment runs SetIndex to point
 * SelectedFileIndex at the entry whose name matches CoverPagePath. The typed name in
 * NewCoverPagePath and the format radio properties share CoverFormatIndex: a typed extension
 * selects the format, and choosing a format strips the typed extension. NewCoverPage and
 * BrowseForCoverPage set CoverPagePath, relist the folder and open the file through EditCoverPage.
 * SetIndex reads CoverPagePath and may set Parent.CoverPageMissing, so both must be non-null
 * before JobPath triggers a listing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ProjectJobCoverPageViewModel : ViewModelBase
    {
        /// <summary>
        /// 0 or 1. The CoverPagePath setter sets 1 for a real file name and 0 for an empty name or
        /// the "No Cover Page" entry.
        /// </summary>
        private int hasCoverPage;
        /// <summary>
        /// 0 means no format, 1 is .doc, 2 is .pdf, 3 is .rtf and 4 is .tpl, as mapped by
        /// CoverIndextoExtention and ExtensionToIndex.
        /// </summary>
        private int coverFormatIndex;
        private string coverpagePath;
        /// <summary>
        /// Name typed for a new cover page, relative to the pulldata folder. The setter stores null
        /// as an empty string.
        /// </summary>
        private string newcoverpagePath;
        private string jobPath;
        private IDialogService dialogService;
        private RelayCommand newCoverPageCommand;
        private RelayCommand editCoverPageCommand;
        private RelayCommand browseForCoverPageCommand;
        /// <summary>
        /// Element 0 is always a placeholder FileInfo named "No Cover Page"; the real files follow
        /// it.
        /// </summary>
        List<FileInfo> coverPageFiles;
        private string selectedFileName;
        private int selectedFileIndex;
        private string newButtonToolTip;
        private bool editButtonEnabled;
        private ProjectNewViewModel parent;
        private bool isWordFormat;
        private bool isPDFFormat;
        private bool isRtfFormat;
        private bool isSIFormat;
        private bool isNoCover;
        /// <summary>
        /// While true, setting CoverPagePath leaves NewCoverPagePath alone, so the name just
        /// created survives the assignment.
        /// </summary>
        private bool isCreatingNewCoverPage;

        /// <summary>
        /// Initializes a new instance of the ProjectJobCoverPageViewModel class.
        /// </summary>
        public ProjectJobCoverPageViewModel()
            : this(ServiceLocator.Resolve<IDialogService>())
        { 
        }

        /// <summary>
        /// Extensions compared in lower case with the leading dot. The list controls which files
        /// GetFiles shows, which typed names ValidateFileName accepts and whether a missing file
        /// may be created empty.
        /// </summary>
        private List<string> validFileFormats = new List<string>() { ".tpl", ".rtf", ".doc", ".ocx", ".pdf", ".docx" };

        /// <summary>
        /// Initializes a new instance of ProjectJobCoverPageViewModel class with interface reference
        /// </summary>
        /// <param name="dialogService">dialog service initialized</param>
        public ProjectJobCoverPageViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            // With index 0 and no name yet, this yields the default prompt text.
            CoverPageToolTip();
        }

        public ProjectNewViewModel Parent
        {
            get
            {
                return this.parent;
            }

            set
            {
                this.parent = value;
            }
        }

        public int HasCoverPage
        {
            get
            {
                return this.hasCoverPage;
            }

            set
            {
                if (this.hasCoverPage != value)
                {
                    this.hasCoverPage = value;
                    this.OnPropertyChanged("HasCoverPage");
                }
            }
        }

        public string CoverPagePath
        {
            get
            {
                return this.coverpagePath;
            }

            set
            {
                // required to set new cover page path to string,Empty if file is from dropdown options
                if (IsCreatingNewCoverPage == false)
                {
                    NewCoverPagePath = string.Empty;
                }

                // A null value is ignored entirely, although the NewCoverPagePath reset above has
                // already run. The list placeholder "No Cover Page" and an empty string both map
                // to an empty path with HasCoverPage 0.
                if (value != null && this.coverpagePath != value)
                {
                    if (value == "No Cover Page" || string.IsNullOrEmpty(value))
                    {
                        this.coverpagePath = string.Empty;
                        this.HasCoverPage = 0;
                    }
                    else
                    {
                        this.coverpagePath = value;
                        this.HasCoverPage = 1;
                    }

                    this.OnPropertyChanged("CoverPagePath");
                    // NewCoverPageButtonEnabled depends on NewCoverPagePath, which may have just
                    // been cleared above.
                    this.OnPropertyChanged("NewCoverPageButtonEnabled");
                }
            }
        }

        public string NewCoverPagePath
        {
            get
            {
                return this.newcoverpagePath;
            }

            set
            {
                if (this.newcoverpagePath != value)
                {
                    this.newcoverpagePath = value ?? string.Empty;

                    this.OnPropertyChanged("NewCoverPagePath");
                    this.OnPropertyChanged("NewCoverPageButtonEnabled");

                    // The tooltip is rebuilt first. The extension check may then set
                    // CoverFormatIndex, whose setter rebuilds the tooltip again. For example,
                    // typing "Cover.pdf" selects index 2.
                    this.CoverPageToolTip();

                    this.CoverPageExtSelection(this.newcoverpagePath);
                }
            }
        }

        public string JobPath
        {
            get
            {
                return this.jobPath;
            }

            set
            {
                if (this.jobPath != value)
                {
                    this.jobPath = value;
                    this.OnPropertyChanged("JobPath");

                    // Every change of job path relists the pulldata folder for that job.
                    this.GetFiles(this.JobPath);
                }
            }
        }

        public bool IsWordFormat
        {
            get
            {
                // The five Is*Format properties act as radio buttons over CoverFormatIndex.
                // Setting one to true first strips any typed extension and then sets the index.
                // For example, "Cover.pdf" becomes "Cover" when index 1 is chosen, and
                // ValidateFileName later appends ".doc". Setting one to false changes nothing that
                // the getters read.
                return this.CoverFormatIndex == 1;
            }

            set
            {
                this.isWordFormat = value;
                if (value)
                {
                    this.ClearExtension();
                    this.CoverFormatIndex = 1;
                }
            }
        }

        public bool IsPDFFormat
        {
            get
            {
                return this.CoverFormatIndex == 2;
            }

            set
            {
                this.isPDFFormat = value;
                if (value)
                {
                    this.ClearExtension();
                    this.CoverFormatIndex = 2;
                }
            }
        }

        public bool IsRtfFormat
        {
            get
            {
                return this.CoverFormatIndex == 3;
            }

            set
            {
                this.isRtfFormat = value;
                if (value)
                {
                    this.ClearExtension();
                    this.CoverFormatIndex = 3;
                }
            }

        }

        public bool IsSIFormat
        {
            get
            {
                return this.CoverFormatIndex == 4;
            }

            set
            {
                this.isSIFormat = value;
                if (value)
                {
                    this.ClearExtension();
                    this.CoverFormatIndex = 4;
                }
            }
        }

        public bool IsNoCover
        {
            get
            {
                return this.CoverFormatIndex == 0;
            }

            set
            {
                this.isNoCover = value;
                if (value)
                {
                    this.ClearExtension();
                    this.CoverFormatIndex = 0;
                }
            }
        }

        public int CoverFormatIndex
        {
            get
            {
                return this.coverFormatIndex;
            }

            set
            {
                // There is no equality check, so every assignment raises all the dependent
                // notifications and refreshes the tooltip.
                this.coverFormatIndex = value;
                this.OnPropertyChanged("CoverFormatIndex");
                this.OnPropertyChanged("IsNoCover");
                this.OnPropertyChanged("IsWordFormat");
                this.OnPropertyChanged("IsPDFFormat");
                this.OnPropertyChanged("IsRtfFormat");
                this.OnPropertyChanged("IsSIFormat");
                this.OnPropertyChanged("NewCoverPageButtonEnabled");

                this.CoverPageToolTip();
            }
        }

        public List<System.IO.FileInfo> CoverPageFiles
        {
            get
            {
                return this.coverPageFiles;
            }

            set
            {
                if (this.coverPageFiles != value)
                {
                    this.coverPageFiles = value;
                    this.OnPropertyChanged("CoverPageFiles");

                    // Relocates the selection on the current CoverPagePath within the new list.
                    this.SetIndex();

                    // The count includes the placeholder, so the Edit button needs at least one
                    // real file.
                    this.EditButtonEnabled = this.coverPageFiles.Count > 1;
                }
            }
        }

        public string SelectedFileName
        {
            get
            {
                return this.selectedFileName;
            }

            set
            {
                if (this.selectedFileName != value)
                {
                    this.selectedFileName = value;
                    this.OnPropertyChanged("SelectedFileName");
                }
            }
        }

        public int SelectedFileIndex
        {
            get
            {
                return this.selectedFileIndex;
            }

            set
            {
                if (this.selectedFileIndex != value)
                {
                    this.selectedFileIndex = value;
                    this.OnPropertyChanged("SelectedFileIndex");
                }
            }
        }

        public string NewButtonToolTip
        {
            get
            {
                return this.newButtonToolTip;
            }

            set
            {
                if (this.newButtonToolTip != value)
                {
                    this.newButtonToolTip = value;
                    this.OnPropertyChanged("NewButtonToolTip");
                }
            }
        }

        public bool NewCoverPageButtonEnabled 
        {
            get
            {
                // Creating a page needs both a typed name and a chosen format (index above 0).
                return (!string.IsNullOrEmpty(this.NewCoverPagePath) && this.CoverFormatIndex > 0);
            }
        }

        public bool EditButtonEnabled
        {
            get
            {
                return this.editButtonEnabled;
            }

            set
            {
                if (this.editButtonEnabled != value)
                {
                    this.editButtonEnabled = value;
                    this.OnPropertyChanged("EditButtonEnabled");
                }
            }
        }

        public bool IsCreatingNewCoverPage
        {
            get { return isCreatingNewCoverPage; }
            set 
            {
                if (isCreatingNewCoverPage == value) 
                {
                    return;
                }
                isCreatingNewCoverPage = value;
                this.OnPropertyChanged("IsCreatingNewCoverPage");
            }
        }

        public RelayCommand NewCoverPageCommand
        {
            get
            {
                // Each command is created on first access and reused after that.
                return this.newCoverPageCommand ?? (this.newCoverPageCommand = new RelayCommand(() => this.NewCoverPage()));
            }
        }

        public RelayCommand EditCoverPageCommand
        {
            get
            {
                return this.editCoverPageCommand ?? (this.editCoverPageCommand = new RelayCommand(() => this.EditCoverPage()));
            }
        }

        public RelayCommand BrowseForCoverPageCommand
        {
            get
            {
                return this.browseForCoverPageCommand ?? (this.browseForCoverPageCommand = new RelayCommand(() => this.BrowseForCoverPage()));
            }
        }

        // Creates a new coverpage
        public void NewCoverPage()
        {
            // Set for the whole run so the CoverPagePath assignments below keep the new name. It
            // is cleared at the end.
            IsCreatingNewCoverPage = true;
            if (this.NewCoverPagePath != null && this.NewCoverPagePath.Length >= 1)
            {
                // Besides checking the name, this may append the format's extension to
                // NewCoverPagePath, so the later reads see the extended name. For example, "Spec"
                // with index 4 becomes "Spec.tpl".
                bool validFileName = this.ValidateFileName(this.NewCoverPagePath);
                if (validFileName)
                {
                    string strFileName = string.Empty;
                    string dFil;

                    // New pages go into the job's pulldata folder. If that folder does not exist,
                    // nothing is created.
                    dFil = this.JobPath + "\\" + "pulldata" + "\\";
                    if (Directory.Exists(dFil) && validFileName)
                    {
                        dFil = dFil + this.NewCoverPagePath;
                        dFil.Replace("\\\\", "\\");
                        if (!File.Exists(dFil))
                        {
                            CreateFile(dFil);
                            this.hasCoverPage = 1;
                        }
                        else
                        {
                            string strMessage = "File " + dFil + " already exists!  Do you want to overwrite it?";
                            string strTitle = "WARNING";
                            System.Windows.MessageBoxButton btn = System.Windows.MessageBoxButton.YesNoCancel;
                            System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.Warning;

                            // Yes overwrites the file. No and Cancel both fall through to an
                            // automatically numbered name.
                            if (this.MsgBox(strMessage, strTitle, btn, icon) == System.Windows.MessageBoxResult.Yes)
                            {
                                CreateFile(dFil);
                                this.hasCoverPage = 1;
                            }
                            else
                            {
                                // GetaNewFileName returns a full path, and removing the pulldata
                                // prefix leaves the bare name that the list and CoverPagePath use.
                                dFil = this.GetaNewFileName();
                                CreateFile(dFil);
                                this.hasCoverPage = 1;
                                this.NewCoverPagePath = dFil.Replace(this.JobPath + "\\" + "pulldata" + "\\", string.Empty);
                            }

                        }

                        // Sets CoverPagePath first, then relists so SetIndex can find the new
                        // file, then opens it.
                        this.CoverPagePath = NewCoverPagePath;
                        GetFiles(this.JobPath);
                        EditCoverPage(NewCoverPagePath);
                    }
                }
            }
            else
            {
                string dFil;

                // With no typed name, a numbered CoverPageN file of the current format is created.
                // Under index 0 it has no extension.
                dFil = this.GetaNewFileName();
                CreateFile(dFil);
                this.hasCoverPage = 1;
                this.NewCoverPagePath = dFil.Replace(this.JobPath + "\\" + "pulldata" + "\\", string.Empty);

                this.CoverPagePath = NewCoverPagePath;
                GetFiles(this.JobPath);
                EditCoverPage(NewCoverPagePath);
            }
            IsCreatingNewCoverPage = false;
        }

        // Edits the cover page path
        public void EditCoverPage()
        {
            string cvFil;
            // Runs of doubled backslashes are collapsed into one in the joined path.
            cvFil = this.JobPath + "\\" + "pulldata" + "\\" + this.CoverPagePath.Trim().Replace("\\\\", "\\");
            string extension = Path.GetExtension(this.CoverPagePath).ToLower();
            // A missing file of a listed type is created empty. Any other missing file clears
            // CoverPagePath instead.
            if (!File.Exists(cvFil))
            {
                if (this.validFileFormats.Contains(extension))
                {
                    File.Create(cvFil).Close();
                }
                else
                {
                    this.CoverPagePath = string.Empty;
                }               
            }

            // .tpl files are opened with the editor executable in the application folder that
            // RegistryFunctions reports. Other types are passed directly to Process.Start.
            if (extension == ".tpl")
            {
                Process.Start(Path.Combine(new RegistryFunctions().GetAppPath(), "SIEditor.exe"), cvFil);
            }
            else
            {
                Process.Start(cvFil);
            }
        }

        // Edits the cover page path  
        public void EditCoverPage(string file)
        {
            string cvFil;
            cvFil = this.JobPath + "\\" + "pulldata" + "\\" + file.Trim().Replace("\\\\", "\\");

            // The extension is read from CoverPagePath rather than from the file argument. Every
            // caller in this class sets CoverPagePath to the same name just before calling.
            string extension = Path.GetExtension(this.CoverPagePath).ToLower();

            if (!File.Exists(cvFil))
            {
                if (this.validFileFormats.Contains(extension))
                {
                    File.Create(cvFil).Close();
                }
                else
                {
                    this.CoverPagePath = string.Empty;
                }
            }

            if (extension == ".tpl")
            {
                string data = "<?xml version='1.0' encoding='windows-1252'?><DOC xmlns:xsi='https://www.w3.org/TR/xmlschema-1/' xsi:noNamespaceSchemaLocation='https://schemas.example/downloads/xml/specsintactDOC.xsd'>";
                data += "<BRK/>\n</DOC>";
                // Only a zero-length .tpl file, such as one just created, receives this minimal
                // XML document. Existing content is left untouched.
                if (new FileInfo(cvFil).Length == 0)
                {
                    StreamWriter w = new StreamWriter(cvFil);
                    w.WriteLine(data);
                    w.Close();
                }
                Process.Start(Path.Combine(new RegistryFunctions().GetAppPath(), "SIEditor.exe"), cvFil);
            }
            else
            {
                Process.Start(cvFil);
            }

        }

        // Browse for a specific cover page with the dialog file
        public void BrowseForCoverPage()
        {
            IOpenFileDialog openDialog = new OpenFileDialogViewModel();
            openDialog.DefaultExt = ".tpl";
            openDialog.Filter = "Cover Page Files (*.tpl;*.pdf;*.doc;*.docx;*.rtf)|*.tpl;*.pdf;*.doc;*.docx;*.rtf";
            openDialog.Multiselect = false;
            // Starts in the parent of the job folder. JobPath must contain a backslash, or
            // Substring gets a length of -1.
            openDialog.InitialDirectory = this.JobPath.Substring(0, this.JobPath.LastIndexOf('\\'));
            if (this.dialogService.ShowOpenFileDialog(this, openDialog) == DialogResult.OK)
            {
                string filename = openDialog.FileName;
                // Keeps only the part after the last backslash. For example, "C:\\x\\Cover.pdf"
                // gives "Cover.pdf".
                int i = filename.LastIndexOf("\\") + 1;
                string file = filename.Substring(i);

                // CoverPagePath becomes the bare name before any copying. If the user cancels the
                // overwrite prompt, it still names the existing pulldata file.
                this.CoverPagePath = file; 
                file = this.JobPath + "\\" + "pulldata" + "\\" + file;
                // A case-insensitive match means the chosen file is already in this job's pulldata
                // folder, so it is refused with a message instead of being copied onto itself.
                if (filename.ToUpper().Trim() != file.ToUpper().Trim())
                {
                    if (File.Exists(file))
                    {
                        string strMessage = "File " + this.CoverPagePath + " already exists!  Do you want to overwrite it?";
                        string strTitle = "WARNING";
                        System.Windows.MessageBoxButton btn = System.Windows.MessageBoxButton.OKCancel;
                        System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.Warning;

                        // OK overwrites the file. Cancel keeps the existing file, but the list is
                        // still refreshed and the file still opened.
                        if (this.MsgBox(strMessage, strTitle, btn, icon) == System.Windows.MessageBoxResult.OK)
                        {
                            File.Copy(filename, file, true);
                        }
                    }
                    else
                    {
                        File.Copy(filename, file);
                    }

                    this.GetFiles(this.JobPath);
                    this.EditCoverPage(this.CoverPagePath);
                }
                else
                {
                    string strMessage = "The file you have selected is already in your project.  \nTo use it as the cover page, please select it as an existing cover page from the ‘Select File’ dropdown menu at the top of the window";
                    string strTitle = "Error";
                    System.Windows.MessageBoxButton btn = System.Windows.MessageBoxButton.OK;
                    System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.Error;

                    this.MsgBox(strMessage, strTitle, btn, icon);
                }
            }
            else
            {
                // A cancelled dialog still relists the folder.
                this.GetFiles(this.JobPath);
            }
        }

        // Shows a message box
        private System.Windows.MessageBoxResult MsgBox(string msg, string caption, System.Windows.MessageBoxButton buttons, System.Windows.MessageBoxImage icon)
        {
            return this.dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }

        // Gets all available files and sets the file index
        private void GetFiles(string path)
        {
            // Does nothing if the pulldata folder is missing, which leaves the previous list in
            // place.
            path = path + "\\" + "pulldata" + "\\";
            if (Directory.Exists(path))
            {
                DirectoryInfo info = new DirectoryInfo(path);

                // Create a list to pass info...
                List<FileInfo> fileinfolist = new List<FileInfo>();

                FileInfo noCoverPage = new FileInfo("No Cover Page");
                fileinfolist.Add(noCoverPage);
                FileInfo[] files = info.GetFiles();
                foreach (FileInfo file in files)
                {
                    // Only listed extensions are kept, and names beginning with "~" are skipped.
                    if (this.validFileFormats.Contains(file.Extension.ToLower()) && (!file.Name.StartsWith("~")))
                    {
                        fileinfolist.Add(file);
                    }
                }
                // A new list instance always passes the setter's reference check, so SetIndex and
                // EditButtonEnabled run on every listing.
                this.CoverPageFiles = fileinfolist;
            }
        }

        // Gets the index of all the available files
        private void SetIndex()
        {
            int index = 0;
            // An empty path selects index 0, the placeholder. Otherwise names are matched after
            // trimming and ignoring case, so "cover.TPL" finds "Cover.tpl". If there is no match,
            // index 0 is selected and Parent is told the cover page is missing.
            if (!string.IsNullOrEmpty(this.CoverPagePath.Trim()))
            {
                index = this.CoverPageFiles.FindIndex(f => f.Name.Trim().Equals(this.CoverPagePath.Trim(), StringComparison.CurrentCultureIgnoreCase));
                if (index < 0)
                {
                    index = 0;
                    Parent.CoverPageMissing = true;
                }
            }

            this.SelectedFileIndex = index;
        }

        // Gets the file extension for the cover page format type 
        private string CoverIndextoExtention()
        {
            string ext = string.Empty;

            // Only .doc is produced for index 1, even though .docx files are accepted when typed
            // or listed.
            switch (this.CoverFormatIndex)
            {

                case 1:
                    ext = ".doc";
                    break;
                case 2:
                    ext = ".pdf";
                    break;
                case 3:
                    ext = ".rtf";
                    break;
                case 4:
                    ext = ".tpl"; // SpecsIntact format
                    break;
                default:
                    ext = string.Empty;
                    break;
            }

            return ext;
        }

        // Validates the file name and appends the format extension when it has none
        private bool ValidateFileName(string filename)
        {
            bool flag = false;

            if (!string.IsNullOrEmpty(filename))
            {
                // For example, "Spec" with index 3 gets ".rtf". "Spec.txt" is rejected and left
                // unchanged. A name without an extension under index 0 yields an empty extension,
                // which is not in the list, so it is rejected.
                FileInfo info = new FileInfo(filename);
                bool hasExtension = (!string.IsNullOrEmpty(info.Extension));
                string extension = hasExtension ? info.Extension.ToLower() : this.CoverIndextoExtention();

                if (this.validFileFormats.Contains(extension.ToLower()))
                {
                    // The extension is appended to NewCoverPagePath, not to the argument. The only
                    // caller passes NewCoverPagePath. The setter then re-runs the format
                    // detection.
                    this.NewCoverPagePath = this.NewCoverPagePath + (hasExtension ? string.Empty : extension);
                    // The length limit is checked on the name before the extension is appended.
                    if (filename.Length < 256)
                    {
                        flag = true;
                    }
                }
            }

            return flag;
        }

        // Gets a new file name in all cases for the new cover page path new toolkit req allows duplicates inside no job coverpage
        private string GetaNewFileName()
        {
            string fileName = string.Empty;
            int i = 0;
            // Tries CoverPage1, CoverPage2 and so on with the current extension until no file has
            // that path. If CoverPage1.pdf and CoverPage2.pdf exist, the result is CoverPage3.pdf.
            // Files with other extensions do not count.
            do
            {
                i++;
                fileName = string.Format("{0}{1}{2}{3}{4}", this.JobPath, "\\", "pulldata", "\\CoverPage" + i.ToString(), this.CoverIndextoExtention());
            }
            while (File.Exists(fileName));
            return fileName;
        }

        // Creates a file
        private void CreateFile(string filename)
        {
            // Names ending in "pdf" get a copy of the Images\SICoverPage.pdf file from the
            // application base directory. A copy failure is shown in a message box and not
            // rethrown. All other names get a new empty file.
            if (filename.ToLower().EndsWith("pdf"))
            {
                // Creates a PDF file.
                try
                {
                    File.Copy(AppDomain.CurrentDomain.BaseDirectory + "\\Images\\SICoverPage.pdf", filename);
                }
                catch (Exception ex)
                {
                    this.dialogService.ShowMessageBox(this, ex.Message, "Error Creating File", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            else
            {
                // Creates this file...
                File.Create(filename).Close();
            }
        }

        // When you select in the combobox "Choose a file type then enter a name to create a cover page for this job"
        private void CoverPageToolTip()
        {
            // Examples: index 2 with name "Cover" gives "Create a PDF format cover page named
            // Cover". Index 0 with a name asks the user to choose a type. Index 0 with no name
            // keeps the default prompt.
            this.NewButtonToolTip = string.Empty;
            string toolTip = "Choose a file type then enter a name to create a cover page for this job";

            if (this.CoverFormatIndex > 0)
            {
                toolTip = "Create a ";
                switch (this.CoverFormatIndex)
                {
                    case 1:
                        toolTip += "Word";
                        break;
                    case 2:
                        toolTip += "PDF";
                        break;
                    case 3:
                        toolTip += "RTF";
                        break;
                    case 4:
                        toolTip += "SpecsIntact";
                        break;
                }

                toolTip += " format cover page";

                if (string.IsNullOrEmpty(this.NewCoverPagePath))
                {
                    toolTip += ". Enter a name to create the file.";
                }
                else
                {
                    toolTip += string.Format(" named {0}", this.NewCoverPagePath);
                }
            }
            else if (!string.IsNullOrEmpty(this.NewCoverPagePath))
            {
                toolTip = string.Format("Create a cover page named {0}.  Please choose a file type to create the file.", this.NewCoverPagePath); 
            }

            this.NewButtonToolTip = toolTip;
        }

        // Maps a file extension to the cover page format index
        private int ExtensionToIndex(string ext)
        {
            int index = 0;

            // Expects a lower-case extension. Both .docx and .doc map to 1, and anything unknown
            // maps to 0.
            switch (ext)
            {
                case ".docx":
                case ".doc":
                    index = 1;
                    break;
                case ".pdf":
                    index = 2;
                    break;
                case ".rtf":
                    index = 3;
                    break;
                case ".tpl":
                    index = 4;
                    break;
                default:
                    index = 0;
                    break;
            }

            return index;
        }

        //  Cover page file extensions with a supported path (.doc, .pdf, .rtf, .tpl)
        private void CoverPageExtSelection(string filename)
        {
            if (!string.IsNullOrEmpty(filename))
            {
                FileInfo info = new FileInfo(filename);
                bool hasExtension = (!string.IsNullOrEmpty(info.Extension));
                string extension = hasExtension ? info.Extension.ToLower() : string.Empty;

                // A name without an extension leaves the current format unchanged.
                if (hasExtension)
                {
                    if (this.validFileFormats.Contains(extension))
                    {
                        this.CoverFormatIndex = this.ExtensionToIndex(extension);
                    }
                    else
                    {
                        // The warning appears only when the extension, including its dot, is
                        // longer than three characters. For example, ".txt" warns, while ".do"
                        // stays silent.
                        if (extension.Length > 3)
                        {

                            string strMessage = "Extension " + extension + " isn't a supported file format!  Please, select a supported format.";
                            string strTitle = "WARNING";
                            System.Windows.MessageBoxButton btn = System.Windows.MessageBoxButton.OK;
                            System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.Warning;

                            this.MsgBox(strMessage, strTitle, btn, icon);
                        }
                    }
                }
            }
        }

        // Clears the file extension from the file and puts it in a TextBox
        private void ClearExtension()
        {
            // Strips the extension from the typed name: "Cover.pdf" has 9 characters minus 4 gives
            // "Cover". The setter then finds no extension and keeps the format index.
            if (!string.IsNullOrEmpty(this.NewCoverPagePath))
            {
                FileInfo info = new FileInfo(this.NewCoverPagePath);
                bool hasExtension = (!string.IsNullOrEmpty(info.Extension));
                string extension = hasExtension ? info.Extension.ToLower() : string.Empty;

                if (hasExtension)
                {
                    int length = this.NewCoverPagePath.Length - extension.Length;

                    this.NewCoverPagePath = this.Truncate(this.NewCoverPagePath, length);
                }
            }
        }

        // Returns the file name without its extension
        private string ClearExtension(string str)
        {
            // Unlike the parameterless overload, this returns an empty string, not the input, when
            // there is no extension.
            string value = string.Empty;
            if (!string.IsNullOrEmpty(str))
            {
                FileInfo info = new FileInfo(str);
                bool hasExtension = (!string.IsNullOrEmpty(info.Extension));
                string extension = hasExtension ? info.Extension.ToLower() : string.Empty;

                if (hasExtension)
                {
                    int length = str.Length - extension.Length;

                    value = this.Truncate(str, length);
                }
            }

            return value; 
        }

        private string Truncate(string s, int length)
        {
            // A non-positive length gives an empty string. A null, empty or already short input is
            // returned unchanged.
            if (!string.IsNullOrEmpty(s) && s.Length > length)
            {
                return length > 0 ? s.Substring(0, length) : string.Empty;
            }

            return s;
        }
    }
}
