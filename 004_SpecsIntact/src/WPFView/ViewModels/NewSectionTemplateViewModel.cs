/*
 * Collects the details of a new section template (name, title, scope, which of the three parts to
 * include, header style and target folder), checks them, and writes them as a ".tpl" file of
 * SpecsIntact markup. ParameterInfo has to run before the WindowLoaded command, because WinLoaded
 * and the later steps read the ApplicationSettings and parent window info stored there. The OK
 * command runs ValidateData, then CreateTemplate, and closes the dialog only when the file was
 * written. Validation can rewrite the title and scope fields in place, removing characters outside
 * printable ASCII before the template text is built from them.
 */
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;


namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class NewSectionTemplateViewModel:DialogViewModelBase, INotifyPropertyChanged
    {
        private IDialogService dialogService;
        private string winTitle;
        private RelayCommand okButtonCommand;
        private RelayCommand showHelpCommand;
        private RelayCommand windowLoaded;
        private WindowParameterPasser parentWindowInfo;
        /// <summary>
        /// Filled here only in the templates-folder case of WinLoaded, where it holds one synthetic
        /// entry; otherwise it holds whatever list was assigned from outside, and it may be null.
        /// </summary>
        private List<WorkingDirectory> workingDirectoryList;
        private List<string> headerStyleList;
        private WorkingDirectory selectedWorkingDirectory;
        private string sectionName;
        private string sectionTitle;
        private bool part1Checked;
        private bool part2Checked;
        private bool part3Checked;
        private string templateScope;
        private string selectedHeaderStyle;
        /// <summary>
        /// Set by ParameterInfo: true only when no templates folder is configured, so the
        /// working-directory combo box can be used.
        /// </summary>
        private bool bWorkDirsEnabled;
        private ApplicationSettings applicationSettings;
        /// <summary>
        /// Label text shown above the folder combo box; WinLoaded switches it between "Folder:" and
        /// "Working Directory:".
        /// </summary>
        private string strFolder;
        public NewSectionTemplateViewModel() : this(ServiceLocator.Resolve<IDialogService>()) { }
        public NewSectionTemplateViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            EvaluateInputData = new EvaluateInput(ValidateData);
            strFolder = "Working Directory:";
        }
        //Tags and new lines to be used when building the section template file
        string siNewLine = "<BRK/>" + Environment.NewLine;
        /// <summary>
        /// A line break in the template markup is a BRK tag followed by the platform newline;
        /// si2NewLine puts two of them together to make a blank line.
        /// </summary>
        string si2NewLine = "<BRK/>" + Environment.NewLine + "<BRK/>" + Environment.NewLine;
        /// <summary>
        /// The title on the window.
        /// </summary>
        public string WinTitle
        {
            get { return winTitle; }
            set
            {
                if (winTitle == value)
                    return;
                this.winTitle = value;
                // 'fire' the property change
                OnPropertyChanged("WinTitle");
            }
        }
        /// <summary>
        /// List of working directories to choose from on template save
        /// </summary>
        public List<WorkingDirectory> WorkingDirectoryList
        {
            get { return workingDirectoryList; }

            set
            {
                // The reference check means that changing the current list in place raises no
                // notification, so WinLoaded assigns a new list instead.
                if (workingDirectoryList == value)
                    return;

                workingDirectoryList = value;
                // 'fire' the property change
                OnPropertyChanged("WorkingDirectoryList");
            }
        }

        /// <summary>
        /// Currently selected working directory
        /// </summary>
        public WorkingDirectory SelectedWorkingDirectory
        {
            get
            {
                return selectedWorkingDirectory;
            }

            set
            {
                selectedWorkingDirectory = value;
                OnPropertyChanged("SelectedWorkingDirectory");
            }
        }
        public bool WorkingDirsEnabled
        {
            get
            {
                return bWorkDirsEnabled;
            }
            set
            {
                if (bWorkDirsEnabled == value)
                    return;
                bWorkDirsEnabled = value;
                OnPropertyChanged("WorkingDirsEnabled");
            }
        }
        /// <summary>
        /// Section Name text box value
        /// </summary>
        public string SectionName
        {
            get { return sectionName; }

            set
            {
                // NameSpecified is derived from this value, so its change is raised here as well.
                sectionName = value;
                // 'fire' the property change
                this.OnPropertyChanged("SectionName");
                this.OnPropertyChanged("NameSpecified");
            }
        }
        /// <summary>
        /// Section Title Text Box Value
        /// </summary> 
        public string SectionTitle
        {
            get { return sectionTitle; }

            set
            {
                sectionTitle = value;
                // 'fire' the property change
                this.OnPropertyChanged("SectionTitle");
            }
        }
        /// <summary>
        /// Indicates if Part 1 - General should be included in the document outline
        /// </summary>
        public bool Part1Checked
        {
            get { return part1Checked; }

            set
            {
                part1Checked = value;
                // 'fire' the property change
                this.OnPropertyChanged("Part1Checked");
            }
        }
        /// <summary>
        /// Indicates if Part 2 - Products should be included in the document outline
        /// </summary>
        public bool Part2Checked
        {
            get { return part2Checked; }

            set
            {
                part2Checked = value;
                // 'fire' the property change
                this.OnPropertyChanged("Part2Checked");
            }
        }
        /// <summary>
        /// Indicates if Part 3 - Execution should be included in the document outline
        /// </summary>
        public bool Part3Checked
        {
            get { return part3Checked; }

            set
            {
                part3Checked = value;
                // 'fire' the property change
                this.OnPropertyChanged("Part3Checked");
            }
        }
        /// <summary>
        /// The Template Scope text box value
        /// </summary>
        public string TemplateScope
        {
            get { return templateScope; }

            set
            {
                templateScope = value;
                // 'fire' the property change
                this.OnPropertyChanged("TemplateScope");
            }
        }
        /// <summary>
        /// Header Style list to select from
        /// </summary>
        public List<string> HeaderStyleList
        {
            get { return headerStyleList; }

            set
            {
                if (headerStyleList == value)
                    return;

                headerStyleList = value;
                // 'fire' the property change
                OnPropertyChanged("HeaderStyleList");
                // Replacing the items makes the combo box read the selection again, so
                // SelectedHeaderStyle is raised with the list.
                OnPropertyChanged("SelectedHeaderStyle");
            }
        }
        /// <summary>
        /// The currently selected HEader Style
        /// </summary>
        public string SelectedHeaderStyle
        {
            get
            {
                return selectedHeaderStyle;
            }

            set
            {
                selectedHeaderStyle = value;
                OnPropertyChanged("SelectedHeaderStyle");
            }
        }
        /// <summary>
        /// Used to check to see if there is a Section Name to evaluate
        /// </summary> 
        public bool NameSpecified
        {
            // True for any non-empty name, including one made only of spaces; the actual file-name
            // check happens in ValidateData.
            get { return !String.IsNullOrEmpty(SectionName); }
        }
        /// <summary>
        /// Used to hold the current application settings.
        /// Not true app settings, since this setting is only relevent when creating a new template
        /// </summary>
        public ApplicationSettings ApplicationSettings
        {
            get { return (applicationSettings); }
            set { applicationSettings = value; OnPropertyChanged("ApplicationSettings"); }
        }

        /// <summary>
        /// Used for the label for the combobox below it
        /// </summary>
        public string StrFolder
        {
            get
            {
                return strFolder;
            }

            set
            {
                if (strFolder == value)
                    return;
                strFolder = value;
                OnPropertyChanged("StrFolder");
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get
            {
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
        public void ParameterInfo(WindowParameterPasser p)
        {
            this.parentWindowInfo = new WindowParameterPasser();
            this.parentWindowInfo = p;
            WinTitle = "New Section Template";
            this.ApplicationSettings = p.ApplicationSettings;
            // When a templates folder is set, the combo box is disabled because WinLoaded gives it
            // a single fixed "Template Folder" entry.
            this.WorkingDirsEnabled = string.IsNullOrEmpty(this.ApplicationSettings.TemplatesFolderPath);
        }

        /// <summary>
        /// Resets the form on every load: all three parts are checked and the scope is cleared. It
        /// then picks the folder source and fills the header style list last, leaving
        /// SelectedHeaderStyle as it was. It needs ParameterInfo to have set ApplicationSettings
        /// first.
        /// </summary>
        private void WinLoaded()
        {
            WinTitle = "New Section Template";
            Part1Checked = true;
            Part2Checked = true;
            Part3Checked = true;
            TemplateScope = "";
                if (!String.IsNullOrEmpty(ApplicationSettings.TemplatesFolderPath))
                {
                    //Use 'Template Folder' instead of working directory when setting is defined
                    StrFolder = "Folder:";
                    var wDir = new WorkingDirectory();
                    wDir.Name = "Template Folder";
                    // For example, a TemplatesFolderPath of C:\T gives C:\T\wSection.
                    // CreateTemplate builds its save path from the setting again rather than from
                    // this entry.
                    wDir.Path = Path.Combine(ApplicationSettings.TemplatesFolderPath, "wSection");
                    WorkingDirectoryList = new List<WorkingDirectory> { wDir };
                    SelectedWorkingDirectory = wDir;
                }
                else
                {
                    //Use default working directory
                    StrFolder = "Working Directory:";
                    // Without a list there is nothing to preselect, and SelectedWorkingDirectory
                    // keeps its previous value.
                    if (WorkingDirectoryList != null)
                    {
                        //Make sure the Combo Box is preset to the Default Working Directory
                        foreach (WorkingDirectory wDir in WorkingDirectoryList)
                        {
                            // The default directory wins and ends the loop. Otherwise the last
                            // directory whose path occurs in the selected project's path is kept,
                            // but a later default directory still replaces it. Contains is a plain
                            // substring test, so C:\Work also matches a project under
                            // C:\Work2\Jobs.
                            if (wDir.IsDefaultDirectory)
                            {
                                SelectedWorkingDirectory = wDir;
                                break;
                            }
                            else if ((parentWindowInfo.SelectedProject != null) && (parentWindowInfo.SelectedProject.Path != null) && (parentWindowInfo.SelectedProject.Path.Contains(wDir.Path)))
                            {
                                SelectedWorkingDirectory = wDir;
                            }
                        }
                    }
                }

            //Populate default options
            HeaderStyleList = new List<string> {"UFGS", "[none]"};
        }
        private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons,
                                        MessageBoxImage icon)
        {
            // Passes the arguments through to the dialog service, with this view model as the
            // owner.
            return dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }
        /// <summary>
        /// Collects messages from the file-name check and from the title and scope character
        /// checks, shows them all in one box, and passes only when the box would use the
        /// Information icon. That means either no messages, or only MsgCategory.None notices that
        /// characters were removed; in the second case the box is still shown but creation goes
        /// ahead.
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();
            string msg = String.Empty;

            //Required fields
            //*************Section Name**************
            msg = Extensions.ValidateFileName(SectionName);
            if (!(String.IsNullOrEmpty(msg)))
            {
                // ValidateFileName returns an empty string for an acceptable name and a reason
                // otherwise; the reason is added as an Error.
                listMsgs.Add(new Msg(msg, MsgCategory.Error));
            }

            //ProhibitedCharacters
            var CountMsgs = listMsgs.Count();
            //*************Section Title************* 
            listMsgs.AddRange(CheckForProhibitedSectionCharacters(ref sectionTitle, "title"));
            // The check rewrote the sectionTitle field through ref, bypassing the setter, so the
            // property is raised here to make the text box show the stripped text.
            if (listMsgs.Count > CountMsgs)
            {
                OnPropertyChanged("SectionTitle");
                CountMsgs = listMsgs.Count;
            }
            //*************Template Scope*************
            listMsgs.AddRange(CheckForProhibitedSectionCharacters(ref templateScope, "scope"));
            // Same as for the title; CountMsgs is not moved on here because no check follows.
            if (listMsgs.Count > CountMsgs)
            {
                OnPropertyChanged("TemplateScope");
            }
            string outMsg = string.Empty;
            var msgCategory = MsgCategory.None;
            foreach (Msg msg2 in listMsgs)
            {
                // Each message is followed by a blank line once the text is non-empty, so the
                // joined text ends with two newlines; a leading empty message adds no separator.
                outMsg += msg2.Message;
                if (outMsg.Length > 0)
                {
                    outMsg += "\n\n";
                }
                // Severity only rises: Error overrides Warning, and any category other than None
                // or Warning counts as Error. None messages leave it unchanged.
                if (msg2.CategoryOfMsg != MsgCategory.None)
                {
                    if (msg2.CategoryOfMsg == MsgCategory.Warning)
                    {
                        if (msgCategory != MsgCategory.Error)
                        {
                            msgCategory = MsgCategory.Warning;
                        }
                    }
                    else
                    {
                        msgCategory = MsgCategory.Error;
                    }
                }
            }
            // The chosen icon also serves as the pass/fail result returned at the end.
            var messageBoxImage = MessageBoxImage.Information;
            if (!string.IsNullOrEmpty(outMsg))
            {
                switch (msgCategory)
                {
                    case MsgCategory.Warning:
                        messageBoxImage = MessageBoxImage.Exclamation;
                        break;

                    case MsgCategory.None:
                        messageBoxImage = MessageBoxImage.Information;
                        break;

                    default:
                        messageBoxImage = MessageBoxImage.Stop;
                        break;
                }
                this.dialogService.ShowMessageBox(this, outMsg, "New Section Template", MessageBoxButton.OK, messageBoxImage);
            }
            return (messageBoxImage == MessageBoxImage.Information);
        }
        /// <summary>
        /// Removes invalid special characters and tests section title/scope for forbidden special characters.
        /// Creates message(s) as appropriate.
        /// </summary>
        /// <param name="sCheck"></param>
        /// <returns></returns>
        private List<Msg> CheckForProhibitedSectionCharacters(ref string sCheck, string sType)
        {
            // sCheck is passed by ref, so the stripped text is written back to the caller's field.
            // The returned list can hold one None notice and one Warning.
            List<Msg> msgs = new List<Msg>();

            if (!string.IsNullOrEmpty(sCheck))
            {
                int iLength = sCheck.Length;
                // Removes every character outside 0x20–0x7F: control characters such as tabs and
                // newlines, and all non-ASCII letters. For example, "Café" becomes "Caf", the
                // length changes from 4 to 3, and a None-category notice is added.
                string sExpr = @"[^\x20-\x7F]";
                sCheck = Regex.Replace(sCheck, sExpr, string.Empty);
                if (sCheck.Length != iLength)
                    msgs.Add(new Msg(string.Format("SpecsIntact removed one or more invalid characters from the {0}.", sType), MsgCategory.None));

                // Look for prohibitted special characters
                char[] chk = { '&', '<', '>', '[', ']' };
                string sFound = string.Empty;
                // sFound gets each forbidden character at most once, in the order of chk rather
                // than the order in the text: "a]b&c&" gives "&]".
                foreach (char c in chk)
                {
                    if (sCheck.IndexOf(c) > -1)
                        sFound += c;
                }
                if (sFound.Length > 0)
                {
                    string sChars = string.Empty;
                    string sMsg = "The following characters are not permitted in the {0}: {1}.  Please remove them.";
                    // Get string version of list of bad chars
                    switch (sFound.Length)
                    {
                        // One character is named alone with singular wording; two are joined by
                        // "and"; for three or more, the loop puts ", " between items and " and "
                        // before the last, so "&<>" becomes "&, < and >".
                        case 1:
                            sChars = sFound;
                            sMsg = "The following character is not permitted in the {0}: {1}.  Please remove it.";
                            break;
                        case 2:
                            sChars = sFound[0].ToString() + " and " + sFound[1].ToString();
                            break;
                        default:
                            for (int n = 0; n < sFound.Length; n++)
                            {
                                sChars += sFound[n].ToString()
                                    + ((n < sFound.Length - 2) ? ", " : ((n == sFound.Length - 2) ? " and " : string.Empty));
                            }
                            break;
                    }
                    if (sFound.Length > 0)
                    {
                        // Warning category makes ValidateData fail, so the user must remove these
                        // characters before the template can be created.
                        msgs.Add(new Msg(string.Format(sMsg, sType, sChars), MsgCategory.Warning));
                    }
                }
            }

            return msgs;
        }
        /// <summary>
        /// Builds the whole template text in memory and returns true only when a new file was
        /// written. A name clash or any exception returns false, which keeps the dialog open.
        /// </summary>
        private bool CreateTemplate()
        {
            bool ret = false;

            //Nothing selected gets nothing
            string Title = string.IsNullOrEmpty(SectionTitle) ? "_____" : SectionTitle;
            // An empty title or scope becomes the "_____" placeholder in the generated text.
            string Scope = string.IsNullOrEmpty(TemplateScope) ? "_____" : TemplateScope;

            //Assemble the body of the Section Template
            string BodyText1 = @"<NTE>" + siNewLine + "<AST/>" + siNewLine + "<NPR>NOTE:  This specification covers the requirements for <SCP>[";
            // The scope text is placed between BodyText1 and BodyText2, which puts it inside the
            // bracketed SCP element of the note.
            string BodyText2 = @"]</SCP>.</NPR>" + siNewLine + "<AST/>" + siNewLine + "</NTE>" + siNewLine;
            String Part1Text = "<PRT><TTL>PART 1 GENERAL</TTL>" + si2NewLine;
            // A checked part gets only its heading, left for the user to fill; an unchecked part
            // gets a "Not Used" text paragraph.
            if (!Part1Checked)
            {
                Part1Text += "<TXT>Not Used</TXT>" + si2NewLine;
            }
            Part1Text += "</PRT>";
            String Part2Text = "<PRT><TTL>PART 2 PRODUCTS</TTL>" + si2NewLine;
            if (!Part2Checked)
            {
                Part2Text += "<TXT>Not Used</TXT>" + si2NewLine;
            }
            Part2Text += "</PRT>";
            String Part3Text = "<PRT><TTL>PART 3 EXECUTION</TTL>" + si2NewLine;
            if (!Part3Checked)
            {
                Part3Text += "<TXT>Not Used</TXT>" + si2NewLine;
            }
            Part3Text += "</PRT>";
            try
            {
                // Assembles the document in order: prologue, optional header, placeholder section
                // number, escaped title, placeholder date, note, the three parts, then the end
                // tags. The header is added only when the selected style is exactly "UFGS". Escape
                // also turns quotes and apostrophes in the title into entities.
                var docValue = parentWindowInfo.ApplicationSettings.SIXMLPrologue +
                               ((SelectedHeaderStyle == "UFGS") ? GetUFGSHeaderText() : string.Empty) + siNewLine +
                               "<SCN>00 00 00.00 00</SCN>" + si2NewLine + //Placeholder section number
                               "<STL>[" + System.Security.SecurityElement.Escape(Title) + "]</STL>" +
                               siNewLine + //Placeholder title
                               "<DTE>mm/yy</DTE>" + siNewLine + //Placeholder date
                               BodyText1 + Scope + BodyText2 + Part1Text + Part2Text + Part3Text +//Body Text
                               "<END/>" + siNewLine + "</SEC>" + Environment.NewLine; //End of document text

                //Save the template file
                if (!string.IsNullOrEmpty(docValue))
                {
                    // For example, a name of ABC with working directory C:\SI and no templates
                    // folder saves to C:\SI\Template\wSection\ABC.tpl; with a templates folder T
                    // it saves to T\wSection\ABC.tpl.
                    var filename = SectionName + ".tpl";//Concatenate template name with file extension
                    string strPath = string.Empty;
                    if (string.IsNullOrEmpty(ApplicationSettings.TemplatesFolderPath))
                    {
                        strPath = Path.Combine(SelectedWorkingDirectory.Path, @"Template\wSection", filename);
                    }
                    else
                    {
                        strPath = Path.Combine(Path.Combine(ApplicationSettings.TemplatesFolderPath, "wSection"), filename);
                    }
                    //Check if a template with this name already exists in the directory
                    if (File.Exists(strPath))
                    {
                        // An existing template is never overwritten; the user is asked for another
                        // name, and the dialog stays open.
                        string sMsg = string.Format("Section template {0} already exists in {1}.\nPlease specify a different name."
                                                           , filename, strPath);
                        dialogService.ShowMessageBox(this, sMsg, "Section Template Already Exists", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        ret = false;
                    }
                    else
                    {
                        // WriteAllText does not create missing folders, so an absent wSection
                        // folder raises an exception, which the catch below reports.
                        File.WriteAllText(strPath, docValue);
                        ret = true;
                        // Show message
                        if (this.parentWindowInfo.ApplicationSettings != null && this.parentWindowInfo.ApplicationSettings.ConfirmFileOps)
                        {
                            string sMsg = string.Format("SpecsIntact created a new Section template {0} in {1}.", filename, strPath);
                            dialogService.ShowMessageBox(this, sMsg, "Template Copied", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a null SelectedWorkingDirectory or a write error, is
                // logged and shown, and the method returns false.
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Error Creating Section Template",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                ret = false;
            }
            return ret;
        }
        private void OKButtonClick()
        {
            //Make sure the fields are complete enough
            List<Msg> valMsgs = new List<Msg>();
            var bRet = false;

            //Check if everything is valid and create the template
            if (ValidateData(out valMsgs))
            {
                bRet = CreateTemplate();
            }

            // The dialog closes only after a template file was actually written; failed validation
            // or an existing file leaves it open for corrections.
            if (bRet)
            { // close the view if the change was successful
                OnRequestClose(true);
            }
        }
        private void ShowHelp()
        {
            try
            {
                HelpRepository helpRepo = new HelpRepository();
                var hWnd = this.dialogService.GetWindowHandle(this);
                // Unlike the other dialogs, this one passes a fixed help topic instead of a
                // settable ContextHelpId property.
                helpRepo.ShowHelp(hWnd, ContextHelpID.HDP_NEW_SECTION_TEMPLATE);// 8020
            }
            catch (Exception ex)
            {
                this.dialogService.ShowMessageBox(this,ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Looks first for the configured header file in the UMRL folder, then in the application's
        /// Templates\Partial folder. The second place is tried only when a UMRL folder is
        /// configured; otherwise the built-in header is used.
        /// </summary>
        private string GetUFGSHeaderText()
        {
            string sRet = string.Empty;
            try
            {
                //Search UMRL Dir for file
                //Get from Template\Partial
                var directoryPath = this.parentWindowInfo.ApplicationSettings.UMRLFolderPath;
                if (!string.IsNullOrEmpty(directoryPath))
                {
                    var path = Path.Combine(directoryPath, this.parentWindowInfo.ApplicationSettings.UFGSTemplateHeaderName);
                    if (!File.Exists(path))
                    {
                        path = Path.Combine(this.parentWindowInfo.ApplicationPath, @"Templates\Partial", this.parentWindowInfo.ApplicationSettings.UFGSTemplateHeaderName);
                    }
                    if (File.Exists(path))
                    {
                        sRet = File.ReadAllText(path);
                    }
                }
            }
            catch (Exception ex)
            {
                // A read error is only logged; the built-in header below is used instead.
                ErrorLog.LogException(ex);
            }
            // The built-in header is also used when a header file is found but is empty.
            if (string.IsNullOrEmpty(sRet))
            {
                // These locals hide the class fields of the same name and hold the same values.
                var siNewLine = "<BRK/>" + Environment.NewLine;
                var si2NewLine = "<BRK/>" + Environment.NewLine + "<BRK/>" + Environment.NewLine;
                sRet = "<HDR><AST/>" + siNewLine +
                       "USACE / NAVFAC / AFCEC                UFGS<HLS>-[00 00 00.00 00]</HLS> (<HLS>[mmmm yyyy]</HLS>)" + siNewLine +
                       "                                      ------------------------------------" + siNewLine +
                       "Preparing Activity:  <PRA>[_____]</PRA>          [Superseding" + siNewLine +
                       "                                      UFGS<HLS>-[00 00 00.00 00]</HLS> (<HLS>[mmmm yyyy]</HLS>)]" + si2NewLine +
                       "<HL4>UNIFIED FACILITIES GUIDE SPECIFICATIONS</HL4>" + si2NewLine +
                       "<HL4>[References are in agreement with UMRL dated <HLS>[mmmm yyyy]</HLS>]</HL4>" + siNewLine +
                       "<AST/>" + siNewLine +
                       "</HDR>";
            }
            return sRet;
        }
    }
}
