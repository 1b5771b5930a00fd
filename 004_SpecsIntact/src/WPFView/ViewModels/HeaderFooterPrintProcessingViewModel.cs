/*
 * Backs the header and footer page of a print-processing dialog, where each of four lines (first
 * and second header, first and second footer) is edited as a composed "left|center|right" string
 * and as three separate part fields. Setting a composed line splits it into its parts through
 * SetHeaderFooterFields, and setting any part rejoins all three through UpdateLine, so the two
 * views of a line stay in step. Re-entry ends once both sides agree. A numeric code in
 * selectedHdrFtr, set by LastUsedTextBoxCommand, records which part has focus. AddVariable and
 * RemoveVariable edit that part's text in selectedLine at CurrentCursorPosition and then write it
 * back through ShowTheUpdatedLine. Validate and SetFocusElement report the start-line error flags
 * to the owning PrintProcessingViewModel, which must be assigned to Parent before any composed
 * line or start number changes.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class HeaderFooterPrintProcessingViewModel : ViewModelBase, INotifyPropertyChanged
    {
        IApplicationSettingRepository applicationSettingRepository;
        private IDialogService dialogService;

        #region ctor

        /// <summary>
        /// Builds a new ApplicationSettingRepository and takes the dialog service from
        /// ServiceLocator, which must have an IDialogService registered before this constructor
        /// runs.
        /// </summary>
        public HeaderFooterPrintProcessingViewModel()
            : this(new ApplicationSettingRepository(), ServiceLocator.Resolve<IDialogService>())
        {
        }

        /// <summary>
        /// Sets CurrentLine and then calls LoadVariables, which replaces it with "First Header Line
        /// Left" and sets the matching focus code 11. No part or composed line is set here, so
        /// Parent is not yet needed.
        /// </summary>
        public HeaderFooterPrintProcessingViewModel(IApplicationSettingRepository applicationSettingRepository,
            IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.dialogService = dialogService;
            this.CurrentLine = "First Header Line";
            this.LoadVariables();
        }
        #endregion

        #region Notifiable Properties

        public ObservableCollection<Template> TemplateList
        {
            get;
            set;
        }

        private int headerStartLineNumber;
        /// <summary>
        /// The setter sets Parent.ResetEnabled, so Parent must be non-null whenever the value
        /// actually changes. An equal value returns first and touches nothing.
        /// </summary>
        public int HeaderStartLineNumber
        {
            get
            {
                return headerStartLineNumber;
            }
            set
            {
                if (headerStartLineNumber == value) return;
                headerStartLineNumber = value;
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("HeaderStartLineNumber");
            }
        }
        private string firstHeaderLine;
        /// <summary>
        /// The composed text is stored first and then split, and each part setter rebuilds it. For
        /// example, if the parts were "X","Y","Z" and "A|B|C" is set, the part writes produce
        /// "A|Y|Z", then "A|B|Z", then "A|B|C". Each intermediate value re-enters this setter and
        /// re-splits to the same parts, so the recursion stops. A side effect is that selectedLine
        /// ends up holding the last part that changed. Input "||" ends up stored as an empty
        /// string, because UpdateLine collapses all-blank parts.
        /// </summary>
        public string FirstHeaderLine
        {
            get
            {
                return firstHeaderLine;
            }
            set
            {
                if (firstHeaderLine == value) return;
                firstHeaderLine = value;
                SetHeaderFooterFields(value, 1);
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("FirstHeaderLine");
            }
        }
        private string firstHeaderLine1;
        public string FirstHeaderLine1
        {
            get
            {
                return firstHeaderLine1;
            }
            set
            {
                if (firstHeaderLine1 == value) return;
                firstHeaderLine1 = value;
                this.selectedLine = value;
                this.UpdateLine(1);
                OnPropertyChanged("FirstHeaderLine1");
            }
        }
        private string firstHeaderLine2;
        public string FirstHeaderLine2
        {
            get
            {
                return firstHeaderLine2;
            }
            set
            {
                if (firstHeaderLine2 == value) return;
                firstHeaderLine2 = value;
                this.selectedLine = value;
                this.UpdateLine(1);
                OnPropertyChanged("FirstHeaderLine2");
            }
        }
        private string firstHeaderLine3;
        public string FirstHeaderLine3
        {
            get
            {
                return firstHeaderLine3;
            }
            set
            {
                if (firstHeaderLine3 == value) return;
                firstHeaderLine3 = value;
                this.selectedLine = value;
                this.UpdateLine(1);
                OnPropertyChanged("FirstHeaderLine3");
            }
        }
        private string secondHeaderLine;
        /// <summary>
        /// Same split-and-rejoin round trip as FirstHeaderLine, but using line number 2 and the
        /// SecondHeaderLine1..3 parts.
        /// </summary>
        public string SecondHeaderLine
        {
            get
            {
                return secondHeaderLine;
            }
            set
            {
                if (secondHeaderLine == value) return;
                secondHeaderLine = value;
                SetHeaderFooterFields(value, 2);
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("SecondHeaderLine");
            }
        }
        private string secondHeaderLine1;
        public string SecondHeaderLine1
        {
            get
            {
                return secondHeaderLine1;
            }
            set
            {
                if (secondHeaderLine1 == value) return;
                this.secondHeaderLine1 = value;
                this.selectedLine = value;
                this.UpdateLine(2);
                OnPropertyChanged("SecondHeaderLine1");
            }
        }

        private string secondHeaderLine2;
        public string SecondHeaderLine2
        {
            get
            {
                return secondHeaderLine2;
            }
            set
            {
                if (secondHeaderLine2 == value) return;
                this.secondHeaderLine2 = value;
                this.selectedLine = value;
                this.UpdateLine(2);
                OnPropertyChanged("SecondHeaderLine2");
            }
        }
        private string secondHeaderLine3;
        public string SecondHeaderLine3
        {
            get
            {
                return secondHeaderLine3;
            }
            set
            {
                if (secondHeaderLine3 == value) return;
                secondHeaderLine3 = value;
                this.selectedLine = value;
                this.UpdateLine(2);
                OnPropertyChanged("SecondHeaderLine3");
            }
        }

        private int footerStartLineNumber;
        public int FooterStartLineNumber
        {
            get
            {
                return footerStartLineNumber;
            }
            set
            {
                if (footerStartLineNumber == value) return;
                footerStartLineNumber = value;
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("FooterStartLineNumber");
            }
        }

        private string firstFooterLine;
        /// <summary>
        /// Same round trip as FirstHeaderLine for line number 3, which maps to the
        /// FirstFooterLine1..3 parts.
        /// </summary>
        public string FirstFooterLine
        {
            get
            {
                return firstFooterLine;
            }
            set
            {
                if (firstFooterLine == value) return;
                firstFooterLine = value;
                SetHeaderFooterFields(value, 3);
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("FirstFooterLine");
            }
        }

        private string firstFooterLine1;
        public string FirstFooterLine1
        {
            get
            {
                return firstFooterLine1;
            }
            set
            {
                if (firstFooterLine1 == value) return;
                this.firstFooterLine1 = value;
                this.selectedLine = value;
                this.UpdateLine(3);
                OnPropertyChanged("FirstFooterLine1");
            }
        }
        private string firstFooterLine2;
        public string FirstFooterLine2
        {
            get
            {
                return firstFooterLine2;
            }
            set
            {
                if (firstFooterLine2 == value) return;
                this.firstFooterLine2 = value;
                this.selectedLine = value;
                this.UpdateLine(3);
                OnPropertyChanged("FirstFooterLine2");
            }
        }
        private string firstFooterLine3;
        public string FirstFooterLine3
        {
            get
            {
                return firstFooterLine3;
            }
            set
            {
                if (firstFooterLine3 == value) return;
                firstFooterLine3 = value;
                this.selectedLine = value;
                this.UpdateLine(3);
                OnPropertyChanged("FirstFooterLine3");
            }
        }

        private string secondFooterLine;
        /// <summary>
        /// Same round trip for line number 4, which maps to the SecondFooterLine1..3 parts.
        /// </summary>
        public string SecondFooterLine
        {
            get
            {
                return secondFooterLine;
            }
            set
            {
                if (secondFooterLine == value) return;
                secondFooterLine = value;
                SetHeaderFooterFields(value, 4);
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("SecondFooterLine");
            }
        }
        private string secondFooterLine1;
        public string SecondFooterLine1
        {
            get
            {
                return secondFooterLine1;
            }
            set
            {
                if (secondFooterLine1 == value) return;
                this.secondFooterLine1 = value;
                this.selectedLine = value;
                this.UpdateLine(4);
                OnPropertyChanged("SecondFooterLine1");
            }
        }

        private string secondFooterLine2;
        public string SecondFooterLine2
        {
            get
            {
                return secondFooterLine2;
            }
            set
            {
                if (secondFooterLine2 == value) return;
                this.secondFooterLine2 = value;
                this.selectedLine = value;
                this.UpdateLine(4);
                OnPropertyChanged("SecondFooterLine2");
            }
        }
        private string secondFooterLine3;
        public string SecondFooterLine3
        {
            get
            {
                return secondFooterLine3;
            }
            set
            {
                if (secondFooterLine3 == value) return;
                secondFooterLine3 = value;
                this.selectedLine = value;
                this.UpdateLine(4);
                OnPropertyChanged("SecondFooterLine3");
            }
        }

        private string currentLine;
        /// <summary>
        /// Caption naming the part that currently has focus, such as "Second Footer Line Center".
        /// LastUsedTextBox sets it, and it is emptied when an unknown focus code is seen.
        /// </summary>
        public string CurrentLine
        {
            get
            {
                return currentLine;
            }
            set
            {
                if (currentLine == value) return;
                currentLine = value;
                OnPropertyChanged("CurrentLine");
            }
        }

        private List<string> variableList;
        /// <summary>
        /// Candidate variable tokens. AddVariable compares a braced span of the line against these
        /// entries with exact string equality, so this list must be set before a variable is
        /// inserted in the middle of non-empty text.
        /// </summary>
        public List<string> VariableList
        {
            get
            {
                return this.variableList;
            }
            set
            {
                this.variableList = value;
                OnPropertyChanged("VariableList");
            }
        }

        private string selectedVariable;
        /// <summary>
        /// The value "Variable" acts as the placeholder for no selection. Any other value enables
        /// the add command, but this setter never turns it off again; only LoadVariables sets
        /// AddVariableEnabled back to false.
        /// </summary>
        public string SelectedVariable
        {
            get
            {
                return selectedVariable;
            }
            set
            {
                if (selectedVariable == value) return;
                selectedVariable = value;
                if (value != "Variable")
                    this.AddVariableEnabled = true;
                OnPropertyChanged("SelectedVariable");
            }
        }

        private string currentVariable;
        public string CurrentVariable
        {
            get
            {
                return currentVariable;
            }
            set
            {
                if (currentVariable == value) return;
                currentVariable = value;
                OnPropertyChanged("HeaderStartLineNumber");
            }
        }

        private PrintProcessingViewModel parent;
        /// <summary>
        /// No change notification is raised. Many setters write Parent.ResetEnabled, so this must
        /// be assigned before edits begin.
        /// </summary>
        public PrintProcessingViewModel Parent
        {
            get { return parent; }
            set
            {
                if (parent == value) return;
                parent = value;
            }
        }

        private Project selectedProject;
        /// <summary>
        /// When a project is assigned, the checkbox caption and hint switch between "Master" and
        /// "project" according to IsMaster. Assigning null keeps the previous texts.
        /// </summary>
        public Project SelectedProject
        {
            get { return selectedProject; }
            set
            {
                if (this.selectedProject == value)
                    return;
                this.selectedProject = value;
                this.OnPropertyChanged("SelectedProject");
                if (selectedProject != null)
                {
                    this.UseforReportsTOCText = string.Format("Use the above headers and footers for reports and {0} TOCs" , this.selectedProject.IsMaster ? "Master" : "project");
                    this.UseforReportsTOCHintText = string.Format("Select this option to use the above headers and footers for reports and {0} tables of contents.", this.selectedProject.IsMaster ? "Master" : "project");
                }
            }
        }

        /// <summary>
        /// Focus code in which the tens digit picks the line (1 first header, 2 second header, 3
        /// first footer, 4 second footer) and the units digit picks the column (1 left, 2 center, 3
        /// right). For example, 32 means first footer center.
        /// </summary>
        private int selectedHdrFtr;
        /// <summary>
        /// Working copy of the focused part's text that AddVariable and RemoveVariable edit. Every
        /// part setter also overwrites it, so it always follows the most recently written part.
        /// </summary>
        private string selectedLine;

        private int currentCursorPosition;
        /// <summary>
        /// Caret index within selectedLine. It runs from 0 (before the first character) up to
        /// selectedLine.Length (after the last character).
        /// </summary>
        public int CurrentCursorPosition
        {
            get { return currentCursorPosition; }
            set
            {
                if (currentCursorPosition == value)
                    return;
                this.currentCursorPosition = value;
                OnPropertyChanged("CurrentCursorPosition");
            }
        }

        private bool addVariableEnabled;

        /// <summary>
        /// Set to true by SelectedVariable and reset to false by LoadVariables.
        /// </summary>
        public bool AddVariableEnabled
        {
            get { return addVariableEnabled; }
            set
            {
                if (addVariableEnabled == value)
                    return;
                this.addVariableEnabled = value;
                OnPropertyChanged("AddVariableEnabled");
            }
        }
        /// <summary>
        /// Assigned only in LoadVariables and raises no notification, so a binding reads only the
        /// value present when it first binds.
        /// </summary>
        public string CenteringToolTip { get; set; }

        private bool useforReportsTOCs;
        public bool UseforReportsTOCs
        {
            get { return this.useforReportsTOCs; }
            set
            {
                if (this.useforReportsTOCs == value) return;
                this.useforReportsTOCs = value;
                OnPropertyChanged("UseforReportsTOCs");
            }
        }

        private bool useSIFirstFooterReportsTOCs;
        public bool UseSIFirstFooterReportsTOCs
        {
            get { return this.useSIFirstFooterReportsTOCs; }
            set
            {
                if (this.useSIFirstFooterReportsTOCs == value) return;
                this.useSIFirstFooterReportsTOCs = value;
                OnPropertyChanged("UseSIFirstFooterReportsTOCs");
            }
        }
        
        private string useforReportsTOCsText;
        /// <summary>
        /// Starts with the "project" wording from LoadVariables and is rewritten by SelectedProject
        /// for master projects.
        /// </summary>
        public string UseforReportsTOCText
        {
            get { return this.useforReportsTOCsText; }
            set
            {
                if (this.useforReportsTOCsText == value) return;
                this.useforReportsTOCsText = value;
                OnPropertyChanged("UseforReportsTOCText");
            }
        }

        private string useforReportsTOCsHintText;
        public string UseforReportsTOCHintText
        {
            get { return this.useforReportsTOCsHintText; }
            set
            {
                if (this.useforReportsTOCsHintText == value) return;
                this.useforReportsTOCsHintText = value;
                OnPropertyChanged("UseforReportsTOCHintText");
            }
        }

        private bool firstHeaderFocus1;
        /// <summary>
        /// One of twelve focus flags, one per part text field. ShowTheUpdatedLine clears all
        /// twelve, so that a later set to true counts as a change and raises a notification.
        /// </summary>
        public bool FirstHeaderFocus1
        {
            get { return this.firstHeaderFocus1; }
            set
            {
                if (this.firstHeaderFocus1 == value) return;
                this.firstHeaderFocus1 = value;
                OnPropertyChanged("FirstHeaderFocus1");
            }
        }

        private bool firstHeaderFocus2;
        public bool FirstHeaderFocus2
        {
            get { return this.firstHeaderFocus2; }
            set
            {
                if (this.firstHeaderFocus2 == value) return;
                this.firstHeaderFocus2 = value;
                OnPropertyChanged("FirstHeaderFocus2");
            }
        }
        private bool firstHeaderFocus3;
        public bool FirstHeaderFocus3
        {
            get { return this.firstHeaderFocus3; }
            set
            {
                if (this.firstHeaderFocus3 == value) return;
                this.firstHeaderFocus3 = value;
                OnPropertyChanged("FirstHeaderFocus3");
            }
        }

        private bool secondHeaderFocus1;
        public bool SecondHeaderFocus1
        {
            get { return this.secondHeaderFocus1; }
            set
            {
                if (this.secondHeaderFocus1 == value) return;
                this.secondHeaderFocus1 = value;
                OnPropertyChanged("SecondHeaderFocus1");
            }
        }
        private bool secondHeaderFocus2;
        public bool SecondHeaderFocus2
        {
            get { return this.secondHeaderFocus2; }
            set
            {
                if (this.secondHeaderFocus2 == value) return;
                this.secondHeaderFocus2 = value;
                OnPropertyChanged("SecondHeaderFocus2");
            }
        }
        private bool secondHeaderFocus3;
        public bool SecondHeaderFocus3
        {
            get { return this.secondHeaderFocus3; }
            set
            {
                if (this.secondHeaderFocus3 == value) return;
                this.secondHeaderFocus3 = value;
                OnPropertyChanged("SecondHeaderFocus3");
            }
        }

        private bool firstFooterFocus1;
        public bool FirstFooterFocus1
        {
            get { return this.firstFooterFocus1; }
            set
            {
                if (this.firstFooterFocus1 == value) return;
                this.firstFooterFocus1 = value;
                OnPropertyChanged("FirstFooterFocus1");
            }
        }
        private bool firstFooterFocus2;
        public bool FirstFooterFocus2
        {
            get { return this.firstFooterFocus2; }
            set
            {
                if (this.firstFooterFocus2 == value) return;
                this.firstFooterFocus2 = value;
                OnPropertyChanged("FirstFooterFocus2");
            }
        }
        private bool firstFooterFocus3;
        public bool FirstFooterFocus3
        {
            get { return this.firstFooterFocus3; }
            set
            {
                if (this.firstFooterFocus3 == value) return;
                this.firstFooterFocus3 = value;
                OnPropertyChanged("FirstFooterFocus3");
            }
        }

        private bool secondFooterFocus1;
        public bool SecondFooterFocus1
        {
            get { return this.secondFooterFocus1; }
            set
            {
                if (this.secondFooterFocus1 == value) return;
                this.secondFooterFocus1 = value;
                OnPropertyChanged("SecondFooterFocus1");
            }
        }
        private bool secondFooterFocus2;
        public bool SecondFooterFocus2
        {
            get { return this.secondFooterFocus2; }
            set
            {
                if (this.secondFooterFocus2 == value) return;
                this.secondFooterFocus2 = value;
                OnPropertyChanged("SecondFooterFocus2");
            }
        }
        private bool secondFooterFocus3;
        public bool SecondFooterFocus3
        {
            get { return this.secondFooterFocus3; }
            set
            {
                if (this.secondFooterFocus3 == value) return;
                this.secondFooterFocus3 = value;
                OnPropertyChanged("SecondFooterFocus3");
            }
        }

        private bool hasHeaderValidationError;
        /// <summary>
        /// No change notification is raised. This class only reads the flag, in Validate and
        /// SetFocusElement.
        /// </summary>
        public bool HasHeaderValidationError
        {
            get
            {
                return this.hasHeaderValidationError;
            }
            set
            {
                if (hasHeaderValidationError == value) return;
                hasHeaderValidationError = value;
            }
        }

        private bool hasFooterValidationError;
        public bool HasFooterValidationError
        {
            get
            {
                return this.hasFooterValidationError;
            }
            set
            {
                if (hasFooterValidationError == value) return;
                hasFooterValidationError = value;
            }
        }

        private bool headerStartFocus;
        /// <summary>
        /// Raised from SetFocusElement when the header start number is invalid. LoadVariables
        /// clears it.
        /// </summary>
        public bool HeaderStartFocus
        {
            get
            {
                return this.headerStartFocus;
            }
            set
            {
                if (headerStartFocus == value) return;
                headerStartFocus = value;
                OnPropertyChanged("HeaderStartFocus");
            }
        }

        private bool footerStartFocus;
        public bool FooterStartFocus
        {
            get
            {
                return this.footerStartFocus;
            }
            set
            {
                if (footerStartFocus == value) return;
                footerStartFocus = value;
                OnPropertyChanged("FooterStartFocus");
            }
        }

        #endregion

        #region Command Properties

        private RelayCommand<string> lastUsedTextBoxCommand;
        public RelayCommand<string> LastUsedTextBoxCommand
        {
            get
            {
                // The command is created on first access and then reused, so every binding shares
                // one instance.
                return this.lastUsedTextBoxCommand ?? (this.lastUsedTextBoxCommand = new RelayCommand<string>(p =>
                {
                    // p is a focus code in text form, such as "23". int.Parse inside
                    // LastUsedTextBox throws on text that is not numeric.
                    LastUsedTextBox(p);
                }));
            }
        }


        private RelayCommand addVarialbeCommand;
        public RelayCommand AddVariableCommand
        {
            get
            {
                // The lambda is created on first access and then cached, in the same way as the
                // other commands.
                return this.addVarialbeCommand ?? (this.addVarialbeCommand = new RelayCommand(() =>
                {
                    AddVariable();
                }));
            }
        }

        private RelayCommand removeVariableCommand;
        public RelayCommand RemoveVariableCommand
        {
            get
            {
                return this.removeVariableCommand ?? (this.removeVariableCommand = new RelayCommand(() =>
                {
                    RemoveVariable();
                }));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Resets the editor to its starting state: the first header left part is focused, no
        /// variable is chosen, and the report and TOC options and their texts are back to defaults.
        /// It does not clear any line text.
        /// </summary>
        public void LoadVariables()
        {
            // At construction FirstHeaderLine1 is still null, and AddVariable falls back to it in
            // that case.
            this.selectedLine = this.FirstHeaderLine1;
            this.CurrentLine = "First Header Line Left";
            // Code 11 matches the "First Header Line Left" caption set just above.
            this.selectedHdrFtr = 11;
            this.AddVariableEnabled = false;
            this.CenteringToolTip = "Use the first, second, and third text fields, to seperate left, center, and right justified text.  Example LEFT | CENTER | RIGHT";
            // The placeholder keeps AddVariableEnabled false, because the SelectedVariable setter
            // enables the command only for other values.
            this.SelectedVariable = "Variable";
            this.FirstHeaderFocus2 = false;
            this.FirstHeaderFocus3 = false;
            this.SecondHeaderFocus1 = false;
            this.SecondHeaderFocus2 = false;
            this.SecondHeaderFocus3 = false;
            this.FirstFooterFocus1 = false;
            this.FirstFooterFocus2 = false;
            this.FirstFooterFocus3 = false;
            this.SecondFooterFocus1 = false;
            this.SecondFooterFocus2 = false;
            this.SecondFooterFocus3 = false;
            this.HeaderStartFocus = false;
            this.FooterStartFocus = false;
            this.UseforReportsTOCs = false;
            this.UseSIFirstFooterReportsTOCs = false;
            this.UseforReportsTOCText = "Use the above headers and footers for reports and project TOCs";
            this.UseforReportsTOCHintText = "Select this option to use the above headers and footers for reports and project tables of contents.";
        }

        /// <summary>
        /// Returns false when either error flag is set and adds one error message for each flag, in
        /// header-then-footer order. When neither flag is set, the list is empty and the result is
        /// true.
        /// </summary>
        public bool Validate(out List<Msg> validationErrors)
        {
            var isValid = true;
            validationErrors = new List<Msg>();
            if (this.HasHeaderValidationError)
            {
                validationErrors.Add(new Msg("Invalid starting header line number (must be between 2 and 6).", MsgCategory.Error));
                isValid = false;
            }
            if (this.HasFooterValidationError)
            {
                validationErrors.Add(new Msg("Invalid starting footer line number (must be between 60 and 65).", MsgCategory.Error));
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Header focus takes priority. Footer focus is set only when HeaderStartFocus is false at
        /// that moment, which also holds if it was left true from an earlier call.
        /// </summary>
        public void SetFocusElement()
        {
            if (HasHeaderValidationError)
                HeaderStartFocus = true;
            if (HasFooterValidationError)
                FooterStartFocus = !HeaderStartFocus;
        }

        /// <summary>
        /// Records which part box the user last entered. It updates the caption and loads that
        /// part's current text into selectedLine, so later add and remove edits apply to that box.
        /// </summary>
        private void LastUsedTextBox(string p)
        {
            // The code also drives ShowTheUpdatedLine, so an unknown value here makes later
            // write-backs only clear CurrentLine.
            this.selectedHdrFtr = int.Parse(p);
            switch (this.selectedHdrFtr)
            {
                case 11:
                    this.CurrentLine = "First Header Line Left";
                    this.selectedLine = this.FirstHeaderLine1;
                    break;
                case 12:
                    this.CurrentLine = "First Header Line Center";
                    this.selectedLine = this.FirstHeaderLine2;
                    break;
                case 13:
                    this.CurrentLine = "First Header Line Right";
                    this.selectedLine = this.FirstHeaderLine3;
                    break;
                case 21:
                    this.CurrentLine = "Second Header Line Left";
                    this.selectedLine = this.SecondHeaderLine1;
                    break;
                case 22:
                    this.CurrentLine = "Second Header Line Center";
                    this.selectedLine = this.SecondHeaderLine2;
                    break;
                case 23:
                    this.CurrentLine = "Second Header Line Right";
                    this.selectedLine = this.SecondHeaderLine3;
                    break;
                case 31:
                    this.CurrentLine = "First Footer Line Left";
                    this.selectedLine = this.FirstFooterLine1;
                    break;
                case 32:
                    this.CurrentLine = "First Footer Line Center";
                    this.selectedLine = this.FirstFooterLine2;
                    break;
                case 33:
                    this.CurrentLine = "First Footer Line Right";
                    this.selectedLine = this.FirstFooterLine3;
                    break;
                case 41:
                    this.CurrentLine = "Second Footer Line Left";
                    this.selectedLine = this.SecondFooterLine1;
                    break;
                case 42:
                    this.CurrentLine = "Second Footer Line Center";
                    this.selectedLine = this.SecondFooterLine2;
                    break;
                case 43:
                    this.CurrentLine = "Second Footer Line Right";
                    this.selectedLine = this.SecondFooterLine3;
                    break;
                // For an unknown code selectedLine keeps its previous text.
                default:
                    this.CurrentLine = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Inserts SelectedVariable into the focused part at the caret and then writes the result
        /// back through ShowTheUpdatedLine. A null or empty selection does nothing.
        /// </summary>
        private void AddVariable()
        {
            if (!string.IsNullOrEmpty(this.SelectedVariable))
            {
                // If no part has been loaded yet, the first header left text is used.
                this.selectedLine = this.selectedLine ?? this.FirstHeaderLine1;
                // An empty part simply becomes the variable, which is handled in the else branch
                // below.
                if (this.selectedLine != string.Empty)
                {
                    // A caret at 0 prepends the variable. For example, "{X}" added to "abc" gives
                    // "{X}abc".
                    if (this.CurrentCursorPosition == 0)
                    {
                        this.selectedLine = this.SelectedVariable + this.selectedLine;
                        ShowTheUpdatedLine();
                        return;
                    }
                    // A caret at the end appends the variable. The Substring keeps the whole line.
                    if (this.selectedLine.Length == this.CurrentCursorPosition)
                    {
                        this.selectedLine = this.selectedLine.Substring(0, this.CurrentCursorPosition) + this.SelectedVariable;
                        ShowTheUpdatedLine();
                        return;
                    }
                    var foundIndexes = new List<int>();
                    var openBrace = 0;
                    var closeBrace = 0;
                    var openBraceIndex = 0;
                    var closeBraceIndex = 1;
                    var betweenTheBraces = string.Empty;

                    // The positions of '{' and '}' are gathered so the code can tell whether the
                    // caret sits inside a token such as "{PAGE}".
                    foundIndexes = this.FindAllIndexes('{', this.selectedLine);
                    var closeBraces = this.FindAllIndexes('}', this.selectedLine);
                    if (foundIndexes.Any())
                    { 
                        // openBrace is the last '{' before the caret. LastOrDefault yields 0 when
                        // none lies before it.
                        openBrace = foundIndexes.TakeWhile(p => p < this.CurrentCursorPosition).LastOrDefault();
                        // openBraceIndex is the ordinal of that brace among all '{' characters. It
                        // is later compared with the ordinal of the matching '}' so that the pair
                        // belong together.
                        openBraceIndex = foundIndexes.IndexOf(foundIndexes.SingleOrDefault(i => i == openBrace));
                    }
                    // First '}' at or after openBrace, converted back to an index in the full
                    // line.
                    closeBrace = this.selectedLine.Substring(openBrace).IndexOf('}') + openBrace;
                    closeBraceIndex = closeBraces.IndexOf(closeBraces.SingleOrDefault(i => i == closeBrace));
                    betweenTheBraces = this.selectedLine.Substring(openBrace, (closeBrace + 1 - openBrace));

                    // Worked example: for "Page {PAGE} of" with the caret at 7, openBrace is 5 and
                    // closeBrace is 10. The span is "{PAGE}", and both braces have ordinal 0.
                    var inVariableLists = VariableList.Any(s => s == betweenTheBraces);
                    // When the caret falls inside a listed token, the variable goes after its
                    // closing brace instead of splitting it. In the example above the result is
                    // "Page {PAGE}" + variable + " of". Otherwise the variable is inserted at the
                    // caret.
                    if ((this.CurrentCursorPosition > openBrace && this.CurrentCursorPosition <= closeBrace) && openBraceIndex == closeBraceIndex && inVariableLists)
                    {
                        this.selectedLine = this.selectedLine.Substring(0, (closeBrace + 1)) + this.SelectedVariable + this.selectedLine.Substring(closeBrace + 1);
                    }
                    else
                        this.selectedLine = this.selectedLine.Substring(0, this.CurrentCursorPosition) + this.SelectedVariable + this.selectedLine.Substring(this.CurrentCursorPosition);
                    
                }
                else
                {
                    // Covers the empty-string case excluded above.
                    this.selectedLine = this.SelectedVariable;
                }
                // The write-back may still be refused if the new text is too long.
                ShowTheUpdatedLine();
            }
        }

        /// <summary>
        /// Returns the ascending positions of c in str, or an empty list when c does not occur. For
        /// example, '{' in "a{b}{c}" gives [1, 4].
        /// </summary>
        private List<int> FindAllIndexes(char c ,string str)
        {
            var foundIndexes = new List<int>();
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == c)
                    foundIndexes.Add(i);
            }
            return foundIndexes;
        }
        /// <summary>
        /// Commits selectedLine to the part chosen by selectedHdrFtr. The part setter then rebuilds
        /// the composed line, and the composed line's setter sets Parent.ResetEnabled.
        /// </summary>
        private void ShowTheUpdatedLine()
        {
            // Texts of 64 characters or fewer are written back. Longer text only raises a message
            // box and leaves the bound part unchanged.
            if (this.selectedLine.Length < 65)
            {
                // All twelve focus flags are cleared before the write-back.
                this.FirstHeaderFocus1 = false;
                this.FirstHeaderFocus2 = false;
                this.FirstHeaderFocus3 = false;
                this.SecondHeaderFocus1 = false;
                this.SecondHeaderFocus2 = false;
                this.SecondHeaderFocus3 = false;
                this.FirstFooterFocus1 = false;
                this.FirstFooterFocus2 = false;
                this.FirstFooterFocus3 = false;
                this.SecondFooterFocus1 = false;
                this.SecondFooterFocus2 = false;
                this.SecondFooterFocus3 = false;

                // Uses the same code table as LastUsedTextBox.
                switch (this.selectedHdrFtr)
                {
                    case 11:
                        this.FirstHeaderLine1 = this.selectedLine;
                        break;
                    case 12:
                        this.FirstHeaderLine2 = this.selectedLine;
                        break;
                    case 13:
                        this.FirstHeaderLine3 = this.selectedLine;
                        break;
                    case 21:
                        this.SecondHeaderLine1 = this.selectedLine;
                        break;
                    case 22:
                        this.SecondHeaderLine2 = this.selectedLine;
                        break;
                    case 23:
                        this.SecondHeaderLine3 = this.selectedLine;
                        break;
                    case 31:
                        this.FirstFooterLine1 = this.selectedLine;
                        break;
                    case 32:
                        this.FirstFooterLine2 = this.selectedLine;
                        break;
                    case 33:
                        this.FirstFooterLine3 = this.selectedLine;
                        break;
                    case 41:
                        this.SecondFooterLine1 = this.selectedLine;
                        break;
                    case 42:
                        this.SecondFooterLine2 = this.selectedLine;
                        break;
                    case 43:
                        this.SecondFooterLine3 = this.selectedLine;
                        break;
                    default:
                        this.CurrentLine = string.Empty;
                        break;
                }
            }
            else
            {
                // The message is shown through MsgBox, which routes it to the dialog service.
                var caption = "Print Processing";
                var msg = "You have exceeded the maximum number of characters (65)";
                MessageBoxButton btns = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Asterisk;
                MsgBox(msg, caption, btns, icon);
            }
        }

        /// <summary>
        /// Removes the first occurrence of SelectedVariable from the focused part and writes the
        /// result back. Nothing happens when the part is empty or does not contain the variable.
        /// </summary>
        private void RemoveVariable()
        {
            if (!string.IsNullOrEmpty(this.selectedLine) && this.selectedLine.Contains(this.SelectedVariable))
            {
                // IndexOf finds the first match, so only the first of any repeated occurrences is
                // removed.
                var start = this.selectedLine.IndexOf(this.SelectedVariable);
                var count = this.SelectedVariable.Length;
                var firstPiece = this.selectedLine.Substring(0, start);
                var lastPiece = this.selectedLine.Substring(start + count);
                this.selectedLine = firstPiece + lastPiece;
                // A caret past the removed text moves back by its length but never before start.
                // For "AB{X}CD" with "{X}" (start 2, count 3), caret 6 becomes 3 and caret 3
                // becomes 2. A caret at or before start stays where it is.
                this.CurrentCursorPosition = this.currentCursorPosition > start ? Math.Max(start, this.currentCursorPosition - count) : this.currentCursorPosition;
                ShowTheUpdatedLine();
            }
        }

        /// <summary>
        /// Passes this view model to the dialog service with the message and returns the button the
        /// user pressed.
        /// </summary>
        private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return this.dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }

        private void UpdateLine(int line)
        {
            switch (line)
            {
                case 1:
                    // The parts are joined with "|". When the three concatenated parts are null,
                    // empty or whitespace only, the result is an empty string instead of "||". For
                    // example, "A", "", "C" gives "A||C".
                    this.FirstHeaderLine =
                        (string.IsNullOrWhiteSpace(this.FirstHeaderLine1 + this.FirstHeaderLine2 + this.FirstHeaderLine3)
                        ? string.Empty : (this.FirstHeaderLine1 + "|" + this.FirstHeaderLine2 + "|" + this.FirstHeaderLine3));
                    break;
                case 2:
                    this.SecondHeaderLine =
                        (string.IsNullOrWhiteSpace(this.SecondHeaderLine1 + this.SecondHeaderLine2 + this.SecondHeaderLine3)
                        ? string.Empty : (this.SecondHeaderLine1 + "|" + this.SecondHeaderLine2 + "|" + this.SecondHeaderLine3));
                    break;
                case 3:
                    this.FirstFooterLine =
                        (string.IsNullOrWhiteSpace(this.FirstFooterLine1 + this.FirstFooterLine2 + this.FirstFooterLine3)
                        ? string.Empty : (this.FirstFooterLine1 + "|" + this.FirstFooterLine2 + "|" + this.FirstFooterLine3));
                    break;
                case 4:
                    this.SecondFooterLine =
                        (string.IsNullOrWhiteSpace(this.SecondFooterLine1 + this.SecondFooterLine2 + this.SecondFooterLine3)
                        ? string.Empty : (this.SecondFooterLine1 + "|" + this.SecondFooterLine2 + "|" + this.SecondFooterLine3));
                    break;
            }
        }

        /// <summary>
        /// Splits a composed line into left, center and right parts and assigns them to the
        /// four-line group chosen by line (1 to 4). Null or empty input clears all three parts.
        /// </summary>
        private void SetHeaderFooterFields(string lineTxt, int line)
        {
            var lineTxt1 = string.Empty;
            var lineTxt2 = string.Empty;
            var lineTxt3 = string.Empty;
            string[] splitTxt = null;
            try
            {

                if (!string.IsNullOrEmpty(lineTxt) && lineTxt.Length > 0)
                {
                    // The count of 3 leaves any further bars in the last part, so "A|B|C|D" gives
                    // "A", "B" and "C|D". Text without a bar goes wholly to the left part.
                    splitTxt = lineTxt.Split(new char[] { '|' }, 3);
                }
                // A missing second or third piece becomes an empty string, not null.
                if (splitTxt != null && splitTxt.Count() > 0)
                {
                    lineTxt1 = splitTxt[0];
                    lineTxt2 = splitTxt.Count() > 1 ? splitTxt[1] : string.Empty;
                    lineTxt3 = splitTxt.Count() > 2 ? splitTxt[2] : string.Empty;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and the assignment below still runs with whatever parts
                // were set before the failure.
                ErrorLog.LogException(e);
            }
            // Each part setter rejoins the composed line, and equal values return early, which
            // ends the mutual recursion with the composed setter.
            switch (line)
            {
                case 1:
                    this.FirstHeaderLine1 = lineTxt1;
                    this.FirstHeaderLine2 = lineTxt2;
                    this.FirstHeaderLine3 = lineTxt3;
                    break;
                case 2:
                    this.SecondHeaderLine1 = lineTxt1;
                    this.SecondHeaderLine2 = lineTxt2;
                    this.SecondHeaderLine3 = lineTxt3;
                    break;
                case 3:
                    this.FirstFooterLine1 = lineTxt1;
                    this.FirstFooterLine2 = lineTxt2;
                    this.FirstFooterLine3 = lineTxt3;
                    break;
                case 4:
                    this.SecondFooterLine1 = lineTxt1;
                    this.SecondFooterLine2 = lineTxt2;
                    this.SecondFooterLine3 = lineTxt3;
                    break;
            }
        }
        #endregion
    }
}
