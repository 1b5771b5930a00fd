/*
 * Runs release processing for a job or master given by the caller, with check boxes that choose
 * which outputs to build. The constructor sets defaults through DialogSetup, checking most options
 * for a master, and registers ValidateData with the base class as the input check. ValidateData
 * does the actual work in order: it may set the master format, asks about conflicting submittal
 * formats for a job, may delete section property files, builds a flag word and calls the project
 * repository. After that it processes the pull table for jobs and may regenerate the tailoring
 * option list for masters. Collected errors are shown together in one box; otherwise a completion
 * message appears.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ReleaseProcessingViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Flag bit ORed into the release-processing word when SubmittalList is checked.
        /// </summary>
        const uint MSTSUBREFLST = 0x20000000;
        /// <summary>
        /// ORed into the flag word whenever SetMasterFormat is checked.
        /// </summary>
        const uint FMTRELPROCSETMF = 0x04000000; //set master format

        private IDialogService dialogService;
        private IHelpRepository helpRepository;
        private RelayCommand showHelpCommand;
        private Project project;
        private string dialogTitle;
        private bool tailoringOptionList;
        
        private IStartupRepository startupRepository;

        public ReleaseProcessingViewModel() : this(
            ServiceLocator.Resolve<IDialogService>(), new HelpRepository(), new StartupRepository(), null){}

        public ReleaseProcessingViewModel(Project project) : this(ServiceLocator.Resolve<IDialogService>(),
            new HelpRepository(), new StartupRepository(), project){}

        public ReleaseProcessingViewModel(IDialogService dialogService, IHelpRepository helpRepository,
            IStartupRepository startupRepository, Project project)
        {
            this.startupRepository = startupRepository;
            this.dialogService = dialogService;
            this.helpRepository = helpRepository;
            // Hands ValidateData to the base class as the dialog's input check, which means the
            // release work itself runs inside that check.
            EvaluateInputData = ValidateData;
            this.project = project;
            // Runs after project is assigned, because DialogSetup reads SelectedProject and
            // IsMaster.
            DialogSetup();
        }

        #region DataBinded properties
        public Project SelectedProject
        {
            get { return project; }
            set
            {
                if (ReferenceEquals(project, value))
                    return;
                project = value;
                OnPropertyChanged(nameof(SelectedProject));
            }
        }

        public string DialogTitle
        {
            get { return dialogTitle; }
            set
            {
                if (dialogTitle == value)
                    return;
                dialogTitle = value;
                OnPropertyChanged(nameof(DialogTitle));
            }
        }

        /// <summary>
        /// These option flags are plain auto-properties, so setting them raises no change
        /// notification; DialogSetup assigns their starting values from the constructor.
        /// </summary>
        public bool ProjectList { get; set; }

        public bool TableWScope { get; set; }

        public bool TableWOutScope { get; set; }

        public bool ReferenceList { get; set; }

        public bool LocationList { get; set; }

        public bool SubmittalList { get; set; }
        
        public bool TailoringOptionList
        {
            get { return tailoringOptionList; }
            set
            {
                if (tailoringOptionList == value)
                    return;
                tailoringOptionList = value;
                OnPropertyChanged(nameof(TailoringOptionList));
            }
        }

        public bool SetMasterFormat { get; set; }

        public bool UnifiedSubmittalFormat { get; set; }

        public bool OldSubmittalFormat { get; set; }

        public bool DeleteSectionProperties { get; set; }
        #endregion

        #region Bool Properties
        public bool IsMaster
        {
            // True only for a Master instance, and false when no project is set.
            get { return SelectedProject != null && SelectedProject is Master; }
        }
        #endregion
        #region Command Properties
        public RelayCommand ShowHelpCommand
        {
            get {
                return showHelpCommand ?? 
                    (showHelpCommand = new RelayCommand(() =>
                    {
                        ShowHelp();
                    }));
            }
        }
        #endregion

        #region Methods
        public void ShowHelp()
        {
            try
            {
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.WindowIDReleaseProcessing);

            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void DialogSetup()
        {
            string tmpTitle = "Release Processing";
            if (SelectedProject != null)
                tmpTitle += string.Format(" for {0} {1}",IsMaster ? "Master" : "Job", (SelectedProject.Name));
            // ProjectList is checked for both jobs and masters, and DeleteSectionProperties starts
            // off. The remaining options are checked only for masters and otherwise stay false.
            ProjectList = true;
            DeleteSectionProperties = false;
            if(IsMaster)
            {
                TableWScope = true;
                TableWOutScope = true;
                ReferenceList = true;
                LocationList =true;
                SubmittalList = true;
                SetMasterFormat = true;
                TailoringOptionList = true;
            }
            DialogTitle = tmpTitle;
        }

        /// <summary>
        /// Returns an empty string on success, or the error text to show.
        /// </summary>
        private string DeleteSectionPropertiesFiles()
        {
            List<string> filesToDelete = new List<string>();
            string errMsg = string.Empty;

            if (SelectedProject != null && SelectedProject.Sections != null)
            {
                string filesPath = SelectedProject.PropertiesFilesPath;
                // Collects only property files that exist, so sections without one are skipped.
                foreach (Section sect in SelectedProject.Sections)
                {
                    string filePath = Path.Combine(filesPath, sect.PropertiesFilename);
                    if (File.Exists(filePath))
                    {
                        filesToDelete.Add(filePath);
                    }
                }
                try
                {
                    int count = 0;
                    foreach(string filename in filesToDelete)
                    {
                        // Resets the file attributes to Normal before deleting.
                        File.SetAttributes(filename, FileAttributes.Normal);
                        if (!NativeMethods.DeleteFileOperation(filename, false))
                        {
                            count++;
                            // Rewritten on each failure so it reports the running total. One
                            // failure gives "1 Section property file.  This file may be locked.";
                            // two give "2 Section property files.  These files may be locked."
                            errMsg = string.Format("SpecsIntact was unable to delete {0} Section property file{1} may be locked.", count, count == 1 ? ".  This file" : "s.  These files");
                        }
                    }                        
                }
                catch(Exception ex)
                {
                    // An exception stops the remaining deletions and replaces any count message
                    // with the general error.
                    ErrorLog.LogException(ex);
                    errMsg = "We apologize, but SpecsIntact encountered an error deleting comment and specifier files.  Please contact SpecsIntact support.";
                }
            }
            else
            {
                // Reached when there is no project or no section list.
                errMsg = "The list of sections is not available.  Cannot delete comment and specifier files.  Please contact SpecsIntact support.";
            }            
            return errMsg;
        }

        private bool ValidateData(out List<Msg> listMsgs)
        {
            ProjectRepository projectRepository = new ProjectRepository();
            JobRepository jobRepository = new JobRepository();
            bool success = true;
            uint relProc = 0;
            uint tailOpt = 0;
            // Unified wins when both boxes are set. Unified gives 1, Old alone gives 0, and
            // neither gives -1, meaning no format was chosen.
            int jobSubmFormat = UnifiedSubmittalFormat ? 1 : OldSubmittalFormat ? 0 : -1;

            listMsgs = new List<Msg>();

            // A failure here is recorded and sets success false, which skips the whole processing
            // block below.
            if(IsMaster && SetMasterFormat)
            {
                try
                {
                    projectRepository.SetMasterFormat(SelectedProject.SectionsPath);
                }
                catch(Exception ex)
                {
                    listMsgs.Add(new Msg(ex.Message, MsgCategory.Error));
                    success = false;
                }
            }

            // check for conflicting submittal type selections
            if (!IsMaster && jobSubmFormat > -1 && SelectedProject.SubType != Convert.ToBoolean(jobSubmFormat))
            {
                string message = string.Format("You are specifying {0} Submittal format for the Sections in this Job, but this disagrees with the Job Submittal format setting. Do you wish to continue?", 
                    (jobSubmFormat == 1 ? "unified" : "old"));
                if (dialogService.ShowMessageBox(this, message, "Conflicting Submittal Formats", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                    success = false;
            }

            if (success)
            {
                // For example, a CSIFormatCurrent project with both boxes checked gets 0x10000000
                // | 0x20000000 | 0x04000000 = 0x34000000.
                relProc = (uint)(SelectedProject.CSIFormatCurrent ? (uint)0x10000000 : 0);
                relProc |= (uint)(SubmittalList ? MSTSUBREFLST : 0);
                relProc |= (uint)(SetMasterFormat ? FMTRELPROCSETMF : 0);
                if(DeleteSectionProperties)
                {
                    // Deletion runs before the repository call, and a deletion error prevents that
                    // call.
                    string errMsg = DeleteSectionPropertiesFiles();
                    if(!string.IsNullOrEmpty(errMsg))
                    {
                        listMsgs.Add(new Msg(errMsg, MsgCategory.Error));
                        success = false;
                    }
                }
                // A false result here adds a message without clearing success; the message block
                // below then turns success false.
                if(success && projectRepository.ReleaseProcessing(SelectedProject.SectionsPath, SelectedProject.Name, TableWOutScope, TableWScope, ProjectList, ReferenceList, LocationList, relProc, IsMaster, jobSubmFormat))
                {
                    // Pull table and outline processing follows only for jobs with ProjectList
                    // checked.
                    if (!IsMaster && ProjectList)
                    {
                        if (!jobRepository.ProcessJobPullTableAndOutline(SelectedProject))
                        {
                            listMsgs.Add(new Msg("Unable to read pull table and write the job outline. Please contact SpecsIntact support.", MsgCategory.Error));
                            success = false;
                        }
                    }               
                }
                else
                {
                    listMsgs.Add(new Msg("Unable to perform Release Processing. Please contact SpecsIntact support.", MsgCategory.Error));                    
                }

                // do we want to update tailoring option list
                tailOpt = (uint)(TailoringOptionList ? 1 : 0);
                // Runs even after a failed deletion or repository call, as long as the earlier
                // checks passed. Its failure shows its own box and leaves success and the message
                // list unchanged.
                if (IsMaster && tailOpt > 0)
                {
                    // we must call SI-Extend routine to generate the new list

                    if (!SICreateTailoringOpts(SelectedProject.SectionsPath))
                    {
                        // unable to process the update
                        string message = string.Format(" We apologize, but SpecsIntact was unable to generate a new Tailoring Option list for Master {0}.  If this problem recurs, please contact SpecsIntact support.",
                            SelectedProject.Name);
                        dialogService.ShowMessageBox(this, message, "Release Processing", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            string message2 = string.Empty;
            foreach (Msg msg in listMsgs)
            {
                // Puts a newline only between messages, not after the last one.
                if (message2.Length > 0) message2 += "\n";
                message2 += msg.Message;
            }

            // Success with no messages shows the completion note. Any message is shown as an error
            // and forces false, which also covers the repository failure that left success true.
            if (success && string.IsNullOrEmpty(message2))
            {
                message2 = string.Format("Release processing complete for {0} {1}.", IsMaster ? "Master" : "Job", SelectedProject.Name);
                dialogService.ShowMessageBox(this, message2, "Release Processing", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else if (!string.IsNullOrEmpty(message2))
            {
                dialogService.ShowMessageBox(this, message2, "Release Processing", MessageBoxButton.OK, MessageBoxImage.Error);
                success = false;
            }
            
            return success;
        }

        /// <summary>
        /// Returns false when the wrapper throws; the exception is logged rather than shown.
        /// </summary>
        private bool SICreateTailoringOpts(string secFolder) 
        {
            bool success = false;
            try
            {
                // we need to call routine in SIExtend dll to generate the tailoring option list
                var simpleservice = new SIExtendWrapper();
                success =  simpleservice.SICreateTailoringOpts(this.SelectedProject.SectionsPath);
            }
            catch(Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return success;
        }
        #endregion
    }
}
