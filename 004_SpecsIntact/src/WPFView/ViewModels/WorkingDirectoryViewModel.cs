/*
 * View model for a dialog that lets the user add folders as working directories, disconnect them,
 * re-activate them and pick a default. The constructor loads every entry from the working
 * directory repository into an observable collection. Edits change flags on those shared
 * WorkingDirectory objects. ValidateData, registered as the base class's EvaluateInputData,
 * enforces the minimum-directory rules and then calls SaveChanges. SaveChanges creates the
 * standard subfolders for new entries, writes the whole list through the repository, and removes
 * the masters queued in mastersToRemoveWhenWorkingDirectoryIsRemoved while a directory was being
 * disconnected.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class WorkingDirectoryViewModel : DialogViewModelBase, INotifyPropertyChanged
    {
        private IWorkingDirectoryRepository workingDirectoryRepository;
        private IHelpRepository helpRepository;
        private IDialogService dialogService;
        private WorkingDirectory defaultWorkingDirectory;
        private WorkingDirectory selectedWorkingDirectory;
        private RelayCommand showNewFolderCommand;
        private RelayCommand removeWorkingDirectory;
        private RelayCommand setdefaultdirectory;
        private RelayCommand showHelpCommand;
        private RelayCommand windowLoaded;
        private RelayCommand<WorkingDirectory> checkBoxCheckedCommand;
        private bool isOKButtonEnabled = false;
        private string errorMessage;

        private ObservableCollection<WorkingDirectory> workingDirectories;
        /// <summary>
        /// Chains to the injecting constructor with concrete repositories and a dialog service
        /// resolved from ServiceLocator.
        /// </summary>
        public WorkingDirectoryViewModel() : this(new WorkingDirectoryRepository(), new HelpRepository(), ServiceLocator.Resolve<IDialogService>())
        {
            //this constructor will be called by the variable in the XAML
        }
        public WorkingDirectoryViewModel(IWorkingDirectoryRepository workingDirectoryRepository, IHelpRepository helpRepository, IDialogService dialogService)
        {
            this.workingDirectoryRepository = workingDirectoryRepository;
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;
            // ValidateData becomes the base-class validation hook; because it ends by calling
            // SaveChanges, passing validation is also what persists the dialog's edits.
            EvaluateInputData = ValidateData;

            // Loading here means WorkingDirectories is set before any command runs; an exception
            // from the repository makes construction itself fail.
            LoadWorkingDirectories();
        }
        #region Properties
        public bool IsOKButtonEnabled
        {
            get { return isOKButtonEnabled; }
            set
            {
                isOKButtonEnabled = value;
                OnPropertyChanged("IsOKButtonEnabled");
            }
        }

        /// <summary>
        /// Computed rather than stored, so each member that changes the selection or flags raises
        /// its change notification by hand. It is true for a selected entry that is inactive or
        /// already deleted, or when at least two active, non-deleted entries exist. For example,
        /// with A active and B inactive, selecting A gives false (one active) and selecting B gives
        /// true.
        /// </summary>
        public bool IsRemoveButtonEnabled 
        {
            get {

                bool result = false;
                if (SelectedWorkingDirectory != null)
                {
                    if (!SelectedWorkingDirectory.IsActive
                    || SelectedWorkingDirectory.IsDeleted
                    || (WorkingDirectories.Where(y => (y.IsActive == true) && (y.IsDeleted == false)).Count() > 1))
                    {
                        result = true;
                    }
                }
                return result;
            }
        }

        public WorkingDirectory DefaultWorkingDirectory
        {
            get
            {
                return defaultWorkingDirectory;
            }
            set
            {
                // Reference comparison, so assigning the same object raises no notification.
                if (defaultWorkingDirectory == value)
                    return;

                defaultWorkingDirectory = value;
                OnPropertyChanged("DefaultWorkingDirectory");
            }
        }
        public WorkingDirectory SelectedWorkingDirectory
        {
            get
            {
                return selectedWorkingDirectory;
            }
            set
            {
                if (selectedWorkingDirectory == value)
                    return;
                selectedWorkingDirectory = value;
                OnPropertyChanged("SelectedWorkingDirectory");
                OnPropertyChanged("IsRemoveButtonEnabled");
            }
        }
        public ObservableCollection<WorkingDirectory> WorkingDirectories
        {
            get
            {
                return workingDirectories;
            }
            set
            {
                if (workingDirectories == value)
                    return;

                workingDirectories = value;
                OnPropertyChanged("WorkingDirectories");
            }
        }
        #endregion

        #region Commands
        public RelayCommand ShowNewFolderCommand
        {
            get
            {
                return showNewFolderCommand ??
                  (showNewFolderCommand = new RelayCommand(() => OpenFolderBrowser()));
            }
        }
        public RelayCommand RemoveSelectedFolderCommand
        {
            get
            {
                return removeWorkingDirectory ??
                  (removeWorkingDirectory = new RelayCommand(() => RemoveWorkingDirectory()));
            }
        }
        public RelayCommand SetDefaultCommand
        {
            get
            {
                return setdefaultdirectory ??
                  (setdefaultdirectory = new RelayCommand(() => SetDefaultDirectory()));
            }
        }
        public RelayCommand ShowHelpCommand
        {
            get
            {
                return showHelpCommand ??
                  (showHelpCommand = new RelayCommand(() => ShowHelp()));
            }
        }

        public RelayCommand WindowLoaded
        {
            get
            {
                return windowLoaded ??
                  (windowLoaded = new RelayCommand(() => WinLoaded()));
            }
        }

        public RelayCommand<WorkingDirectory> CheckBoxCheckedCommand
        {
            get
            {
                return checkBoxCheckedCommand ??
                  (checkBoxCheckedCommand = new RelayCommand<WorkingDirectory>(CheckBoxChecked));
            }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Masters are queued here by RemoveWorkingDirectory and CheckWorkingDirectoryForRemoval,
        /// and are only removed from the master repository, then cleared, inside SaveChanges.
        /// </summary>
        private List<Master> mastersToRemoveWhenWorkingDirectoryIsRemoved = new List<Master>();
        #endregion


        /// <summary>
        /// Replaces the whole collection. The default is the one entry flagged default, active and
        /// not deleted; SingleOrDefault gives null when none match and throws
        /// InvalidOperationException when two do.
        /// </summary>
        public void LoadWorkingDirectories()
        {
            List<WorkingDirectory> WDList = workingDirectoryRepository.GetAll();
            this.WorkingDirectories = new ObservableCollection<WorkingDirectory>(WDList);
            DefaultWorkingDirectory = WDList.SingleOrDefault(y => y.IsDefaultDirectory && y.IsActive && !y.IsDeleted) ;
        }

        private void OpenFolderBrowser()
        {
            try
            {
                // Cleared first because each later check runs only while errorMessage is still
                // empty.
                errorMessage = string.Empty;
                SIExtendWrapper siexWrapper = new SIExtendWrapper();

                // A null or empty result skips all checks; only the OK-button and notification
                // updates at the end still run.
                string folderSelected = siexWrapper.BrowseForFolder(String.Empty, false, false);
                // Its Path is set only on the new-folder branch, which is also the only branch
                // that leaves errorMessage empty, so the repository checks below always see a set
                // path.
                WorkingDirectory workingDirectory = new WorkingDirectory();

                if (!String.IsNullOrEmpty(folderSelected))
                {
                    if (folderSelected.PathPunctOK())
                    {
                        // IsWorkingDir compares paths case-insensitively against every entry,
                        // including ones flagged deleted.
                        var isWD = IsWorkingDir(folderSelected); // 0 = no - New, 1 = inactive - Change to Active, 2 = active
                        if (isWD == IsWD.nWD)
                        {
                            workingDirectory.Path = folderSelected;
                            workingDirectory.IsActive = true;
                            workingDirectory.IsNew = true;
                            workingDirectory.IsDeleted = false;
                            workingDirectory.IsDefaultDirectory = false;
                            workingDirectory.IsUnavailable = false;
                            workingDirectory.IsDefaultUnavailable = false;
                            // SaveChanges persists the collection as it stands at this point,
                            // before this entry is added to it further down.
                            SaveChanges();
                        } 
                        else if (isWD == IsWD.WD)
                        
                        {
                            errorMessage = "The folder\n" + folderSelected + "\nis already a connected SpecsIntact Working Directory.";
                        }
                        else
                        {
                            errorMessage = "The folder\n" + folderSelected + "\nis already an inactive SpecsIntact Working Directory.";
                            errorMessage = errorMessage + "\n\nCheck the box next to it to connect it.";
                        }
                    }
                    else
                    {
                        errorMessage = "Unable to connect Working Directory\n" + folderSelected + "\n\n" + "SpecsIntact does not support the punctuation used in that folder.";
                    }
                    // Each repository check returns an empty string when it passes, so the first
                    // non-empty message stops the chain and is the one shown.
                    if (errorMessage == string.Empty)
                    {
                        errorMessage = workingDirectoryRepository.CheckIfNestedOrRoot(workingDirectory.Path);
                    }

                    if (errorMessage == string.Empty)
                    {
                        errorMessage = workingDirectoryRepository.CheckForOneDrive(workingDirectory.Path);
                    }

                    if(errorMessage == string.Empty)
                    {
                        // Added only after all three checks pass; it keeps IsNew, which is what
                        // makes SaveChanges create its subfolders.
                        this.WorkingDirectories.Add(workingDirectory);
                    } else
                    {
                        dialogService.ShowMessageBox(this, errorMessage, "Unable to Add New Working Directory", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Browsing for Folder", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Runs after success, error message or exception alike. Entries flagged deleted still
            // count toward the total.
            if (WorkingDirectories.Count < 1)
            {
                IsOKButtonEnabled = false;
            }
            else
            {
                IsOKButtonEnabled = true;
            }

            OnPropertyChanged("IsRemoveButtonEnabled");
        }

        /// <summary>
        /// Upper-casing both sides makes "C:\SI" match "c:\si". The first match decides: active
        /// gives WD, otherwise iWD. An entry removed in this session is inactive, so browsing to it
        /// again reports iWD. No match returns nWD.
        /// </summary>
        private IsWD IsWorkingDir(string sPath)
        {
            var iresult = IsWD.nWD;
            foreach (WorkingDirectory w in this.WorkingDirectories)
            {
                if (w.Path.ToUpper() == sPath.ToUpper())
                {
                    if (w.IsActive)
                    { iresult = IsWD.WD; }
                    else
                    { iresult = IsWD.iWD; }
                    break;
                }
            }
            return iresult;
        }

        private void RemoveWorkingDirectory()
        {
            if (SelectedWorkingDirectory != null)
            {
                var removeWD = false;
                // Looks up the selection by reference, so this is non-null whenever the selected
                // object is in the collection.
                var wdToRemove = this.WorkingDirectories.SingleOrDefault(y => y == SelectedWorkingDirectory);
                if (wdToRemove != null)
                {
                    // May show a dialog; it is true only when no masters use this path or the user
                    // answers Yes.
                    removeWD = CheckWorkingDirectoryForRemoval(wdToRemove);
                }
                if (removeWD)
                {

                    // The entry stays in the collection, flagged deleted and inactive, and is
                    // handed to the repository with the rest in SaveChanges.
                    wdToRemove.IsDeleted = true;
                    wdToRemove.IsDefaultDirectory = false;
                    wdToRemove.IsActive = false;

                    //find the next working directory to be default
                    DefaultWorkingDirectory = this.WorkingDirectories.SingleOrDefault(y => y.IsDefaultDirectory && y.IsActive && !y.IsDeleted)
                        ?? this.WorkingDirectories.FirstOrDefault(y => y.IsActive && !y.IsDeleted);
                    // It is null only when no active, non-deleted entry remains; otherwise the
                    // chosen entry gets the default flag, which matters when it came from the
                    // FirstOrDefault fallback.
                    if (DefaultWorkingDirectory != null)
                    {
                        DefaultWorkingDirectory.IsDefaultDirectory = true;
                    }

                    // Masters returned by SearchPath for the removed path join the queue that
                    // SaveChanges empties.
                    MasterRepository MR = new MasterRepository();
                    mastersToRemoveWhenWorkingDirectoryIsRemoved.AddRange(MR.SearchPath(wdToRemove.Path));

                    // Moving the selection to the new default also raises IsRemoveButtonEnabled
                    // through the setter.
                    SelectedWorkingDirectory = DefaultWorkingDirectory;
                    OnPropertyChanged("WorkingDirectories");
                    OnPropertyChanged("IsRemoveButtonEnabled");
                }

            }

        }

        /// <summary>
        /// Clears the default flag on every entry, then sets it on the selected one, and only for
        /// an active entry; deleted entries are inactive, so they are refused too. The
        /// DefaultWorkingDirectory property is assigned after every path, including a null
        /// selection, which sets it to null.
        /// </summary>
        private void SetDefaultDirectory()
        {
            var defaultWD = this.WorkingDirectories.SingleOrDefault(y => y == SelectedWorkingDirectory);
            if (defaultWD != null)
            {
                if (defaultWD.IsActive)
                {
                    // ToList only supplies ForEach; the items are the same objects, so the flags
                    // change on the collection's entries.
                    this.WorkingDirectories.ToList().ForEach(f => f.IsDefaultDirectory = false);
                    defaultWD.IsDefaultDirectory = true;
                } else { dialogService.ShowMessageBox(this, "You cannot select this inactive Working Directory as the default.", "Working Directories", MessageBoxButton.OK, MessageBoxImage.Error); }
            }
            OnPropertyChanged("WorkingDirectories");
            DefaultWorkingDirectory = defaultWD;
        }

        /// <summary>
        /// For each IsNew entry it creates Jobs, Masters, Template, Template\wFormat and
        /// Template\wSection under the path, skipping any that exist. Directory.CreateDirectory
        /// also creates missing parents. An exception while creating them stops the method before
        /// anything is written to the repository.
        /// </summary>
        public void SaveChanges()
        {
            foreach (WorkingDirectory wd in this.WorkingDirectories.Where(y => y.IsNew == true))
            {
                if (!Directory.Exists(wd.Path + @"\Jobs"))
                {
                    Directory.CreateDirectory(wd.Path + @"\Jobs");
                }

                if (!Directory.Exists(wd.Path + @"\Masters"))
                {
                    Directory.CreateDirectory(wd.Path + @"\Masters");
                }

                if (!Directory.Exists(wd.Path + @"\Template"))
                {
                    Directory.CreateDirectory(wd.Path + @"\Template");
                }

                if (!Directory.Exists(wd.Path + @"\Template\wFormat"))
                {
                    Directory.CreateDirectory(wd.Path + @"\Template\wFormat");
                }
                if (!Directory.Exists(wd.Path + @"\Template\wSection"))
                {
                    Directory.CreateDirectory(wd.Path + @"\Template\wSection");
                }
            }

            // The full list, including entries flagged deleted or inactive, goes to the repository
            // in one call.
            workingDirectoryRepository.SaveChanges(this.WorkingDirectories.ToList());

            // the masters of a disconnected working directory are disconnected only when the change is saved
            MasterRepository MR = new MasterRepository();
            foreach (Master m in mastersToRemoveWhenWorkingDirectoryIsRemoved)
            {
                MR.Remove(m);
            }
            mastersToRemoveWhenWorkingDirectoryIsRemoved.Clear();
        }
        public void ShowHelp()
        {
            try
            {
                // The dialog's window handle comes from the dialog service and is passed to the
                // help call; any failure is shown in a message box instead of propagating.
                IntPtr hWnd = dialogService.GetWindowHandle(this);
                helpRepository.ShowHelp(hWnd, ContextHelpID.SpecsIntactOptionsWokingDirectories);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Unavailable directories only trigger a notice and never block saving. Then there must be
        /// at least one non-deleted entry and at least one active, non-deleted entry. For example,
        /// with A deleted and B inactive, only the second message is produced. All messages appear
        /// in one box, joined by newlines.
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();

            //First, notify user about unavailable working directories
            List<WorkingDirectory> allWDList = this.WorkingDirectories.ToList();
            // allWDList is a fresh list holding the same entry objects, so replacing it by ref
            // does not replace WorkingDirectories. A null result means no notice is shown.
            List<WorkingDirectory> UnaviableWDList = workingDirectoryRepository.CheckforUnavailableDirectories(ref allWDList);
            if (UnaviableWDList != null)
            {
                string unavailableMsg = workingDirectoryRepository.GetUnavailableDirectoriesMsg(ref UnaviableWDList, ref allWDList, false);
                dialogService.ShowMessageBox(this, unavailableMsg, "Working Directories", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            //then validate that you have at least 1 not deleted working directory and at least 1 active and not deleted
            if (this.WorkingDirectories.Where(y => y.IsDeleted == false).Count() < 1)
            {
                listMsgs.Add(new Msg("You must have at least 1 working directory", MsgCategory.Error));
            }
            if (this.WorkingDirectories.Where(y => (y.IsDeleted == false && y.IsActive == true)).Count() < 1)
            {
                listMsgs.Add(new Msg("You must have at least 1 active directory", MsgCategory.Error));
            }


            //concatinate error messages
            string allErrorMessages = String.Empty;
            foreach (Msg m in listMsgs)
            {
                if (allErrorMessages.Length > 0)
                {
                    allErrorMessages += "\n";
                }
                allErrorMessages += m.Message;
            }

            if (!String.IsNullOrEmpty(allErrorMessages))
            {
                dialogService.ShowMessageBox(this, allErrorMessages, "Working Directories", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Saving happens inside validation, so a true return means the changes are already
            // written.
            if (listMsgs.Count == 0)
            {
                SaveChanges();
            }

            return listMsgs.Count <= 0;
        }

        /// <summary>
        /// Applies the same OK-button rule as OpenFolderBrowser when the window loads.
        /// </summary>
        private void WinLoaded()
        {
            if (WorkingDirectories.Count < 1)
            {
                IsOKButtonEnabled = false;
            }
            else
            {
                IsOKButtonEnabled = true;
            }
        }
        /// <summary>
        /// Returns the user's button choice; CheckWorkingDirectoryForRemoval reads it for Yes.
        /// </summary>
        private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }
        /// <summary>
        /// For an entry that is now inactive, this runs the same master check as removal. If a
        /// default master blocks it or the user declines, IsActive is set back to true. On Yes, the
        /// masters are queued for removal but the entry is not flagged deleted.
        /// </summary>
        private void CheckBoxChecked(WorkingDirectory w)
        {
            if (w.IsActive == false)
            {
               var result = CheckWorkingDirectoryForRemoval(w);
               if(result == false)
               {
                    w.IsActive = true;
               }
            }
            OnPropertyChanged("IsRemoveButtonEnabled");
        }

        /// <summary>
        /// Compares each master's WorkingDirectory with the path after Trim and ToUpper, so "d:\si
        /// " matches "D:\SI". With no matching master, it returns true without asking. With exactly
        /// one default master among the matches, it shows an OK-only refusal. Otherwise it lists
        /// the master names and asks Yes or No.
        /// </summary>
        private bool CheckWorkingDirectoryForRemoval(WorkingDirectory wdToCheck)
        {
            var removeWD = false;
            string Msg = string.Empty;
            string Caption = string.Empty;
            MessageBoxButton Btns = MessageBoxButton.OKCancel;
            MessageBoxImage Img = MessageBoxImage.Exclamation;
            MasterRepository MR = new MasterRepository();
            List<Master> allMasters = MR.GetAll();

            if (allMasters != null)
            {
                if (allMasters.Count > 0)
                {
                    allMasters = allMasters.Where(m => m.WorkingDirectory.Trim().ToUpper() == wdToCheck.Path.Trim().ToUpper()).ToList();
                    if ((allMasters != null) && (allMasters.Count > 0))
                    { 
                        List<Master> defaultMaster = allMasters.Where(m => m.IsDefaultMaster == true).ToList();
                        // Only a count of exactly one takes the refusal branch; two masters
                        // flagged default fall through to the Yes/No prompt.
                        if ((defaultMaster != null) && (defaultMaster.Count == 1))
                        {
                            //You cannot delete a WD where you have a default master
                            Master m = defaultMaster.First();
                            Msg = "Cannot disconnect Working Directory " + wdToCheck.Path.Trim().ToUpper() + " because it is used by your Default Master, " + m.Name + ". Please select " +
                                "a new Primary Master in a different Working Directory before proceeding." + "";
                            Caption = "Cannot Disconnect Master";
                            Btns = MessageBoxButton.OK;

                        } else
                        {
                            //present message box to user asking to confirm
                            if (allMasters.Count == 1)
                            {
                                Msg = "Working Directory " + wdToCheck.Path.Trim().ToUpper() + " is needed for the following connected Master:" + "\n";
                                var m = allMasters.First();
                                Msg += m.Name + "\n";
                                Msg += "Disconnecting this Working Directory will also disconnect this Master \n\n Do you still want to continue?";
                            }
                            else
                            {
                                Msg = "Working Directory " + wdToCheck.Path.Trim().ToUpper() + " is needed for the following connected Masters:" + "\n";
                                foreach (Master m in allMasters)
                                {
                                    Msg += m.Name + "\n";
                                }
                                Msg += "Disconnecting this Working Directory will also disconnect these Masters \n\n Do you still want to continue?";
                            }
                            Caption = "SpecsIntact";
                            Btns = MessageBoxButton.YesNo;
                        }
                        // With OK-only buttons the result can never be Yes, so the default-master
                        // case always returns false.
                        var result = MsgBox(Msg, Caption, Btns, Img);
                        if(result == MessageBoxResult.Yes)
                        {
                            removeWD = true;
                            // The matched masters are queued here; RemoveWorkingDirectory may
                            // queue more for the same path from SearchPath.
                            mastersToRemoveWhenWorkingDirectoryIsRemoved.AddRange(allMasters);

                        }
                    } else
                    {
                        removeWD = true;

                    }
                }
            } 

            // This covers a null result from GetAll, an empty master list, and a path with no
            // matching masters, since the filter above reassigns allMasters.
            if (allMasters == null || allMasters.Count == 0)
            {
                removeWD = true;
            }

            return removeWD;
        }
    }
}
