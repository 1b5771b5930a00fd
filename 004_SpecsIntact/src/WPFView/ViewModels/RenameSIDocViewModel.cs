/*
 * Backs the dialog that renames a template or SI document: it holds the entered name, decides
 * whether OK can be used, validates the name and closes on success. The first non-empty value
 * given to TemplateName is kept as the original, and NewNameOK compares later values against it.
 * ParameterInfo must run before ShowHelp, because it stores the WindowParameterPasser whose
 * SectionorSIDoc picks the window title, the label and the help topic. ValidateData is also
 * assigned to EvaluateInputData, so the same check is reachable from outside the OK command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.Common;


namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class RenameSIDocViewModel : DialogViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        #region Global Variables
        /// <summary>
        /// Used for every message box and for the window handle that the help viewer needs.
        /// </summary>
        private IDialogService dialogService;
        private RelayCommand okButtonCommand;
        private RelayCommand showHelpCommand;
        /// <summary>
        /// Null until ParameterInfo runs; ShowHelp reads SectionorSIDoc from it.
        /// </summary>
        private WindowParameterPasser parentWindowInfo;
        private string winTitle;
        private string templateName;
        private string lblText;
        /// <summary>
        /// Baseline for NewNameOK; it stays empty until TemplateName first receives a non-empty
        /// value.
        /// </summary>
        private string sOriginalName = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// Parameterless form resolves the dialog service from ServiceLocator; the other
        /// constructor takes it directly.
        /// </summary>
        public RenameSIDocViewModel() : this(ServiceLocator.Resolve<IDialogService>())
        { }

        public RenameSIDocViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            // Hands the validation routine to the base class's EvaluateInputData hook.
            EvaluateInputData = ValidateData;
        }
        #endregion

        #region Public Properties
        public string WinTitle
        { 
            get
            {
                return winTitle;
            }
            set
            {
                if (winTitle == value) { return; }
                winTitle = value;
                OnPropertyChanged("WinTitle");
            }
        }

        public string TemplateName
        { 
            get
            {
                return templateName;
            }
            set
            {
                // The equality short-circuit keeps a repeated value from raising change events or
                // touching sOriginalName.
                if (templateName == value) { return; }
                
                // Record the original name of the file the first time the TemplateName is set.
                if(string.IsNullOrEmpty(templateName) && !string.IsNullOrEmpty(value))
                {
                    // Because the test is on the current field being empty, clearing the name and
                    // then typing "B" makes "B" the new original, so NewNameOK stays false for
                    // "B".
                    sOriginalName = value;
                }

                templateName = value;
                OnPropertyChanged("TemplateName");
                // NewNameOK is computed from TemplateName, so bindings to it only refresh when
                // this extra notification is raised.
                OnPropertyChanged("NewNameOK");
            }
        }

        public string LblText
        {
            get
            {
                return lblText;
            }
            set
            {
                if (lblText == value) { return; }
                lblText = value;
                OnPropertyChanged("LblText");
            }
        }

        public bool NewNameOK
        { 
            get
            {
                // Ordinal, case-sensitive comparison: with original "Spec1", the value "Spec1"
                // gives false, "   " gives false, and "spec1" or "Spec2" gives true.
                return ((sOriginalName != TemplateName) && !string.IsNullOrWhiteSpace(TemplateName));
            }
        }

        #endregion

        #region Command Bindings
        /// <summary>
        /// Gets the ShowHelpCommand command.
        /// </summary>
        /// <value>
        /// The show help command.
        /// </value>
        public RelayCommand ShowHelpCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding shares one
                // instance.
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() => { ShowHelp(); }));
            }
        }

        public RelayCommand OKButtonCommand
        {
            get { return okButtonCommand ?? (okButtonCommand = new RelayCommand(() => { OKButtonClick(); })); }
        }
        #endregion

        #region Public Methods
        /// <summary>  
        //  Passes the information created in the main window for section rename
        //	and load it into the view models needed for section renaming
        /// </summary>
        public void ParameterInfo(WindowParameterPasser p)
        {
            parentWindowInfo = new WindowParameterPasser();
            parentWindowInfo = p;

            // The title and label are set only while WinTitle is empty, so a second call keeps the
            // first wording.
            if (string.IsNullOrEmpty(WinTitle))
            {
                // "Section" and "Document" both get the template wording; any other value, null
                // included, gets the SI document wording.
                if (parentWindowInfo.SectionorSIDoc == "Section" || parentWindowInfo.SectionorSIDoc == "Document")
                {
                    WinTitle = "Rename Template ";
                    LblText = "Template Name:";
                }
                else
                {
                    WinTitle = "Rename SI Document ";
                    LblText = "New Name:";
                }
            }
        }
        #endregion

        #region Non-Public Functions and Methods

        private MessageBoxResult  MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }

        /// <summary>
        /// Check to see if the name has been changed to valid filename
        /// Dismiss the form if selected
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            // The out list starts fresh on each call, so only messages from this run are reported.
            listMsgs = new List<Msg>();

            string errorString = string.Empty;
            // The file-name rules live in the ValidateFileName string extension; a non-empty
            // return is its error text.
            errorString = TemplateName.ValidateFileName();
            if (!string.IsNullOrEmpty(errorString))
            {
                listMsgs.Add(new Msg(errorString, MsgCategory.Error));
            }

            string errMsg = string.Empty;
            // A newline is appended after each message once text exists, so even a single error
            // ends with a line break.
            foreach (Msg m in listMsgs)
            {
                errMsg += m.Message;
                if (errMsg.Length > 0)
                {
                    errMsg += "\n";
                }
            }

            if (!string.IsNullOrEmpty(errMsg))
            {
                dialogService.ShowMessageBox(this, errMsg, "Rename Template", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Success means no messages were collected; the message box has already been shown for
            // any failure.
            return (listMsgs.Count > 0) ? false : true;
        }

        private void OKButtonClick()
        {
            List<Msg> list = new List<Msg>();

            if (ValidateData(out list))
            { 
                // Only a valid name closes the dialog, with true as the result; on failure the
                // dialog stays open for correction.
                OnRequestClose(true);
            }        
        }

        private void ShowHelp()
        {
            try
            {
                HelpRepository repoHelp = new HelpRepository();
                // Only the exact value "Section" opens the section topic; "Document" and every
                // other value open the SI document topic.
                if (this.parentWindowInfo.SectionorSIDoc == "Section")
                {
                    // Show the Section-specific Rename Help topic
                    repoHelp.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.SpecSectionRename);
                }
                else
                {
                    // Show the Document-specific Rename Help topic
                    repoHelp.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.SIDocumentRename);
                }
            }
            catch (Exception e)
            {
                // Any failure while opening help is reported to the user instead of propagating
                // out of the command.
                dialogService.ShowMessageBox(this, e.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion Private Functions and Methods
    }
}
