/*
 * Backs a dialog that copies a section or SI document template file under a new name, either into
 * a selected master's folder or into a working directory's Template subfolder. It also serves as a
 * rename prompt when IsVisible is true. The constructor loads the masters and preselects the
 * default one. The caller then passes context through ParameterInfo, which sets the title, label
 * and radio-button states from the section-or-document kind, and the WindowLoaded command picks a
 * working directory. On OK, ValidateData checks the name and destination, CopyFile builds the
 * target path, and CheckFiles rejects a missing source or an existing target before
 * TemplateRepository copies the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class CopyTemplateViewModel : DialogViewModelBase, INotifyPropertyChanged
    {
        private IDialogService dialogService;
        private RelayCommand okButtonCommand;
        private RelayCommand showHelpCommand, windowLoaded, folderPathDblClkCommand;

        //Properties from parent to child window
        private WindowParameterPasser parentWindowInfo;

        //Window Title
        private string winTitle;

        private string templateName;

        /// <summary>
        /// Set by the caller; WinLoaded picks the selection from this list and does nothing when it
        /// is null.
        /// </summary>
        private List<WorkingDirectory> workingDirectoryList;

        private WorkingDirectory selectedWorkingDirectory;

        /// <summary>
        /// True puts the dialog in rename mode: ParameterInfo uses the rename wording for SI
        /// documents, and OK closes without validating or copying.
        /// </summary>
        private bool isVisible;

        private string lblText;

        /// <summary>
        /// Each of these mirrors the checked state of the matching radio button through the check
        /// setters.
        /// </summary>
        private bool isMasterEnabled, isWDEnabled;

        private bool isMasterBtnChecked, isWDBtnChecked;

        /// <summary>
        /// Control whether each radio button can be clicked; ParameterInfo enables the master
        /// choice only for sections.
        /// </summary>
        private bool isMasterBtnEnabled, isWDBtnEnabled;

        private List<Master> masterList;

        private Master selectedMaster;

        private int selectedMasterIndex;

        private IMasterRepository masterRepository;

        public CopyTemplateViewModel() : this(ServiceLocator.Resolve<IDialogService>(), new MasterRepository())
        {
        }
        public CopyTemplateViewModel(IDialogService dialogService, IMasterRepository masterRepository)
        {
            this.dialogService = dialogService;
            EvaluateInputData = ValidateData;
            // The working-directory destination starts checked through the field, so no
            // notification fires and the master flags are not touched.
            isWDBtnChecked = true;

            this.masterRepository = masterRepository;
            // Loading in the constructor means SelectedMaster and SelectedMasterIndex are already
            // set when the view binds.
            LoadMasters();
        }


        public string WinTitle
        {
            get
            {
                return this.winTitle;
            }
            set
            {
                if (this.winTitle == value)
                {
                    return;
                }
                this.winTitle = value;

                OnPropertyChanged("WinTitle");
            }
        }

        public string TemplateName
        {
            get
            {
                return this.templateName;
            }
            set
            {
                if (this.templateName == value)
                {
                    return;
                }
                this.templateName = value;

                // NameSpecified is derived from TemplateName, so its notification is raised here
                // too; without it, bindings to NameSpecified would keep the old value.
                OnPropertyChanged("TemplateName");
                OnPropertyChanged("NameSpecified");
            }
        }

        public List<WorkingDirectory> WorkingDirectoryList
        {
            get
            {
                return workingDirectoryList;
            }
            set
            {
                if (workingDirectoryList == value)
                    return;
                workingDirectoryList = value;
                OnPropertyChanged("WorkingDirectoryList");
            }
        }

        public WorkingDirectory SelectedWorkingDirectory
        {
            get { return selectedWorkingDirectory; }
            set
            {
                // There is no equality check, so assigning the same directory still raises a
                // notification.
                selectedWorkingDirectory = value;
                OnPropertyChanged("SelectedWorkingDirectory");
            }
        }

        public bool NameSpecified
        {
            get
            {
                // Null, empty and whitespace-only names all count as not specified; for example, "
                // " gives false.
                return !string.IsNullOrWhiteSpace(TemplateName);
            }
        }

        public bool IsVisible
        {
            get { return this.isVisible; }
            set
            {
                if (this.isVisible == value)
                {
                    return;
                }
                this.isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public string LblText
        {
            get { return this.lblText; }
            set
            {
                if (this.lblText == value)
                {
                    return;
                }
                this.lblText = value;
                OnPropertyChanged("LblText");
            }
        }

        public bool IsMasterEnabled
        {
            get
            {
                return this.isMasterEnabled;
            }
            set
            {
                if (this.isMasterEnabled == value)
                {
                    return;
                }
                this.isMasterEnabled = value;
                OnPropertyChanged("IsMasterEnabled");
            }
        }

        public bool IsWDEnabled
        {
            get
            {
                return this.isWDEnabled;
            }
            set
            {
                if (this.isWDEnabled == value)
                {
                    return;
                }
                this.isWDEnabled = value;
                OnPropertyChanged("IsWDEnabled");
            }
        }

        public bool IsMasterBtnChecked
        {
            get { return this.isMasterBtnChecked; }
            set
            {
                if (this.isMasterBtnChecked == value)
                {
                    return;
                }
                if (value)
                {
                    IsMasterEnabled = true;
                }
                else
                {
                    IsMasterEnabled = false;
                }
                // The field must change before the opposite flag is set, because that setter calls
                // back into this one with the same value, hits the equality guard and stops the
                // recursion. Example: setting this to true while WD is checked sets
                // IsMasterEnabled true, then sets IsWDBtnChecked false. That sets IsWDEnabled
                // false, and its call back here returns through the guard.
                this.isMasterBtnChecked = value;
                IsWDBtnChecked = !value;

                OnPropertyChanged("IsMasterBtnChecked");
            }
        }

        public bool IsWDBtnChecked
        {
            get { return this.isWDBtnChecked; }
            set
            {
                if (this.isWDBtnChecked == value)
                {
                    return;
                }
                

                // The same ordering rule as IsMasterBtnChecked applies: the field changes before
                // IsMasterBtnChecked is set to the opposite value, so the call back returns early.
                this.isWDBtnChecked = value;
                if (value)
                {
                    IsWDEnabled = true;
                }
                else
                {
                    IsWDEnabled = false;
                }
                this.isWDBtnChecked = value;
                IsMasterBtnChecked = !value;

                OnPropertyChanged("IsWDBtnChecked");
            }
        }

        public bool IsMasterBtnEnabled
        {
            get { return this.isMasterBtnEnabled; }
            set
            {
                if (this.isMasterBtnEnabled == value)
                {
                    return;
                }
                this.isMasterBtnEnabled = value;
                OnPropertyChanged("IsMasterBtnEnabled");
            }
        }

        public bool IsWDBtnEnabled
        {
            get { return this.isWDBtnEnabled; }
            set
            {
                if (this.isWDBtnEnabled == value)
                {
                    return;
                }
                this.isWDBtnEnabled = value;
                OnPropertyChanged("IsWDBtnEnabled");
            }
        }

        public ObservableCollection<Master> MasterList
        {
            get
            {
                // Each read builds a new collection from masterList, so changes to the returned
                // collection do not reach masterList. The read throws if masterList is null.
                return new ObservableCollection<Master>(masterList);
            }
            set
            {
                // Stores a List copy of the given items.
                this.masterList = value.ToList<Master>();
           
                NotifyPropertyChanged(() => this.MasterList);
            }
        }


        public Master SelectedMaster
        {
            get
            {
                return selectedMaster;
            }
            set
            {
                selectedMaster = value;
               
                NotifyPropertyChanged(() => this.SelectedMaster);
            }
        }

        public int SelectedMasterIndex
        {
            get
            {
                return selectedMasterIndex;
            }
            set
            {
                selectedMasterIndex = value;
                
                NotifyPropertyChanged(() => this.SelectedMasterIndex);
            }
        }


        #region Commands
        public RelayCommand ShowHelpCommand
        {
            get
            {
                // Each command is created on first access and cached, so bindings share one
                // instance.
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
                {
                    ShowHelp();
                }));
            }
        }

        public RelayCommand OKButtonCommand
        {
            get
            {
                return okButtonCommand ?? (okButtonCommand = new RelayCommand(() =>
                {
                    OKButtonClick();
                }));
            }
        }

        public RelayCommand FolderPathDblClkCommand
        {
            get
            {
                return folderPathDblClkCommand ?? (folderPathDblClkCommand = new RelayCommand(() =>
                {
                    OpenFolderPath();
                }));
            }
        }

        public RelayCommand WindowLoaded
        {
            get
            {
                return windowLoaded ?? (windowLoaded = new RelayCommand(() =>
                {
                    WinLoaded();
                }));
            }
        }

        #endregion //Commands

        #region Methods
        public void LoadMasters()
        {
            // Selects the last master flagged IsDefaultMaster, because the loop does not stop at
            // the first match. Example: masters A, B (default) and C give SelectedMaster B and
            // SelectedMasterIndex 1. With no default, both keep their previous values.
            masterList = masterRepository.GetAll();
            MasterList = new ObservableCollection<Master>(masterList);

            int idx = 0;
            foreach (Master m in masterList)
            {
                if (m.IsDefaultMaster)
                {
                    SelectedMaster = m;
                    SelectedMasterIndex = idx;
                }
                idx++;
            }
        }

        /// <summary>
        /// Setup runs only while WinTitle is empty. A title assigned by the caller beforehand
        /// therefore also keeps the label and radio states as they were, and a second call only
        /// replaces the stored parameters.
        /// </summary>
        public void ParameterInfo(WindowParameterPasser p)
        {
            parentWindowInfo = p;

            if (string.IsNullOrEmpty(WinTitle))
            {
                // Sections may go to either a master or a working directory, with the working
                // directory checked by default. SI documents are limited to working directories,
                // with both radio buttons locked.
                if (parentWindowInfo.SectionorSIDoc == "Section")
                {
                    WinTitle = "Copy Section Template ";
                    this.LblText = "Template Name:";
                    this.IsWDEnabled = true;
                    this.IsWDBtnChecked = true;
                    this.IsWDBtnEnabled = true;

                    this.IsMasterEnabled = false;
                    this.IsMasterBtnChecked = false;
                    this.IsMasterBtnEnabled = true;
                }
                else
                {
                    // IsVisible must be set before this call, because it decides between the
                    // rename wording and the copy wording.
                    if (IsVisible)
                    {
                        WinTitle = "Rename SI Document ";
                        this.LblText = "New Name:";
                    }
                    else
                    {
                        WinTitle = "Copy SI Document Template ";
                        this.LblText = "Template Name:";
                    }
                    this.IsWDEnabled = true;
                    this.IsWDBtnChecked = true;
                    this.IsWDBtnEnabled = false;
                    this.IsMasterEnabled = false;
                    this.IsMasterBtnChecked = false;
                    this.IsMasterBtnEnabled = false;
                }
            }

        }

        /// <summary>
        /// Walks the list in order. A default directory is selected and ends the loop, while a
        /// directory whose path is contained in the selected project's path is selected without
        /// stopping. Example: [W1 matching, W2 default] ends on W2, and [W1 default, W2 matching]
        /// ends on W1. With no default, the last matching entry wins.
        /// </summary>
        private void WinLoaded()
        {
            if (this.WorkingDirectoryList != null)
            {
                foreach (WorkingDirectory w in WorkingDirectoryList)
                {
                    if (w.IsDefaultDirectory)
                    {
                        SelectedWorkingDirectory = w;
                        break;
                    }
                    else
                    {
                        // The null checks skip a missing project or path. Contains is an ordinal
                        // substring test, so a directory path appearing anywhere in the project
                        // path counts as a match.
                        if(parentWindowInfo.SelectedProject != null && parentWindowInfo.SelectedProject.Path != null && parentWindowInfo.SelectedProject.Path.Contains(w.Path))
                        {
                            SelectedWorkingDirectory = w;
                        }
                    }
                }
            }


        }

        private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }

        /// <summary>
        /// Collects every problem before showing one combined box, so a bad name and a missing
        /// directory are reported together.
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();
            string fileNameMsg = string.Empty;
            
            //validate file name
            fileNameMsg = Extensions.ValidateFileName(TemplateName);

            if (!string.IsNullOrEmpty(fileNameMsg))
            {
                listMsgs.Add(new Msg(fileNameMsg, MsgCategory.Error));
            }
            // A working directory is required only when the master destination is not chosen.
            if (!this.isMasterBtnChecked && SelectedWorkingDirectory == null)
            {
                listMsgs.Add(new Msg("Please select a working directory.", MsgCategory.Error));
            }


            string msg = string.Empty;
            // A newline follows each message once the text is non-empty; for example, two messages
            // A and B give "A\nB\n".
            foreach (Msg m in listMsgs)
            {
                msg += m.Message;
                if (msg.Length > 0)
                {
                    msg += "\n";
                }
            }

            if (!string.IsNullOrEmpty(msg))
            {
                dialogService.ShowMessageBox(this, msg, "Copy Template", MessageBoxButton.OK,
                                 MessageBoxImage.Error);
            }


            // Returns true only when neither check added a message; OKButtonClick ignores the
            // returned list.
            return listMsgs.Count <= 0;
        }

        private void OKButtonClick()
        {
            // In rename mode OK closes at once with true. Otherwise the dialog stays open unless
            // both validation and the copy succeed.
            if (!IsVisible)
            {
                List<Msg> listMsgs = new List<Msg>();
                if (ValidateData(out listMsgs))
                {

                    if (CopyFile())
                    {
                        OnRequestClose(true);
                    }
                }
            }
            else
                OnRequestClose(true);
        }

        /// <summary>
        /// Returns false without doing anything when ParameterInfo has not supplied parent info.
        /// </summary>
        private bool CopyFile()
        {
            bool bCopied = false;
            if (parentWindowInfo != null)
            {
                bCopied = true;
                string sourceTemplateName = parentWindowInfo.JoborMasterName;
                string sourceTemplatePath = parentWindowInfo.JoborMasterPath;

                string dstDir = string.Empty;
                string dstFile = string.Empty;
                // With a master destination, the file goes straight into the master's folder. With
                // a working directory, it goes under Template\wSection for sections or
                // Template\wFormat otherwise.
                if (this.isMasterBtnChecked)
                {
                    dstDir = SelectedMaster.Path;
                    dstFile = this.TemplateName;
                }
                else
                {
                     dstDir = SelectedWorkingDirectory.Path;
                     dstFile = "Template\\" + ((parentWindowInfo.SectionorSIDoc == "Section") ? "wSection\\" : "wFormat\\") + this.TemplateName;
                }


                //get extension, if not there, add .tpl
                int pos = TemplateName.IndexOf(".tpl", StringComparison.CurrentCultureIgnoreCase);
                // The ".tpl" test searches anywhere in the name and ignores case. "Wall.TPL" is
                // kept as is, "Wall" becomes "Wall.tpl", and a name such as "a.tplx" also counts
                // as already having the extension.
                if (pos < 0)
                {
                    dstFile = dstFile + ".tpl";
                }

                // Example: working directory path WD, a section and the name "Wall" give
                // WD\Template\wSection\Wall.tpl.
                string templateDstPath = Path.Combine(dstDir, dstFile);

                // The result of the checks overwrites bCopied, so the earlier true only recorded
                // that parent info was present.
                bCopied = CheckFiles(sourceTemplateName, sourceTemplatePath, templateDstPath);
                if (bCopied)
                {
                    TemplateRepository tr = new TemplateRepository();
                    bCopied = tr.CopyTemplate(sourceTemplatePath, templateDstPath);
                    if (bCopied)
                    {
                        // Success is confirmed to the user only when settings exist and
                        // ConfirmFileOps is on.
                        if (parentWindowInfo.ApplicationSettings != null && parentWindowInfo.ApplicationSettings.ConfirmFileOps)
                        {
                            string msg = string.Format("SpecsIntact copied template\n{0}\nto:\n{1}.", sourceTemplateName, templateDstPath);
                            dialogService.ShowMessageBox(this, msg, "Template Copied", MessageBoxButton.OK,
                                             MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        string msg = string.Format("SpecsIntact could not copy template from:\n{0}\nto:\n{1}.\n\nPlease make sure that you have write access to both folders.", sourceTemplatePath, templateDstPath);
                        bCopied = false;
                    }
                }
            }

            return bCopied;

        }

        /// <summary>
        /// Both checks always run, so a missing source and an existing target each show their own
        /// error box. The result is false if either check fails.
        /// </summary>
        private bool CheckFiles(string sourceName, string sourcePath, string destPath)
        {
            bool bretVal = true;
            FileInfo sourceFileInfo = new FileInfo(sourcePath);
            if (!sourceFileInfo.Exists)
            {
                //alert user
                bretVal = false;
                string strmsg = "Template " + sourceName + " is missing, and cannot be copied from path\n" + sourcePath;
                dialogService.ShowMessageBox(this, strmsg, "Cannot Copy Template", MessageBoxButton.OK,
                                 MessageBoxImage.Error);
            }

            //alert if Destination File already exists
            FileInfo destFileInfo = new FileInfo(destPath);
            // An existing destination file is refused, not overwritten.
            if (destFileInfo.Exists)
            {
                bretVal = false;
                string strmsg = "A template named ";
                strmsg += this.TemplateName + " already exists in the destination Working Directory " + SelectedWorkingDirectory.Path;
                strmsg += "\n\nPlease enter a different template name or choose a different Working Directory.";
                dialogService.ShowMessageBox(this, strmsg, "Cannot Copy Template", MessageBoxButton.OK,
                                 MessageBoxImage.Error);
            }
            return bretVal;
        }

        private void ShowHelp()
        {
            try
            {
                HelpRepository hr = new HelpRepository();
                // The help topic depends on the kind and on the first four characters of the
                // title: "Copy" selects the copy topic, anything else the rename topic. Any
                // exception, including one from a missing parentWindowInfo, is shown in an error
                // box.
                string left4 = Extensions.Left(WinTitle, 4);
                if (parentWindowInfo.SectionorSIDoc == "Section")
                {
                    if (left4 == "Copy")
                        hr.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.WSCopySectionTemplate);
                    else
                        hr.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.WSRenameSectionTemplate);
                }
                else
                {
                    if (left4 == "Copy")
                        hr.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.CopySITemplate);
                    else
                        hr.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.RenameSITemplate);
                }
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK,
                                 MessageBoxImage.Error);
            }
        }

        private void OpenFolderPath()
        {
            // Opens the selected working directory's folder through the shell, so a directory must
            // be selected.
            System.Diagnostics.Process.Start(SelectedWorkingDirectory.Path);
        }
        #endregion // Methods
    }
}
