/*
 * Backs a confirmation dialog that lists sections with a selected flag and shows a pair of radio
 * buttons whose meaning switches between tag removal and unit-of-measure removal. Every
 * convenience constructor funnels into the full one, which copies the given sections into an
 * observable list and sets each section's IsSelected to the select-all flag. Setting
 * RemoveMeasureUnits or RemoveFirstChangeOrEnglish calls SetRadioBtnsStrings, which relabels both
 * buttons and their group from the current unit mode. A Metric or English unit mode also disables
 * one button. ValidateData is registered as the base-class input check and blocks confirmation
 * until at least one section is selected.
 */
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;


namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ConfirmSelectionsViewModel : DialogViewModelBase
    {

        /// <summary>
        /// Default note text for every constructor except the one that takes noteContent
        /// explicitly.
        /// </summary>
        private const string NOTECONTENT = "Note:  Clicking on a section to unhighlight it will leave the section in your project unchanged.";
        /// <summary>
        /// SetRadioBtnsStrings uses these four labels in pairs: CHG and HLS in tag mode, ENGLISH
        /// and METRIC in unit mode.
        /// </summary>
        private const string CHG = "Change [CHG]";
        private const string HLS = "Highlight [HLS]";
        private const string ENGLISH = "English [ENG]";
        private const string METRIC = "Metric [MET]";

        private IHelpRepository helpRepository;
        private IDialogService dialogService;

        private RelayCommand showHelpCommand;
        private int isRemoveTagDialog;
        private bool bRemoveFirstChangeOREnglish;
        private ConfirmSelectionsUnits removeMeasureUnits;
        private string strRadioBtn1, strRadioBtn2, strRadioBtnGroup;
        private bool enableRadioBtn1, enableRadioBtn2;

        /// <summary>
        /// The parameterless form passes null sections, so SectionsList stays empty and
        /// ValidateData always reports the "select at least one item" error.
        /// </summary>
        public ConfirmSelectionsViewModel():this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>(), "Confirm Selections", "No Description", NOTECONTENT, null, ContextHelpID.None, true)
        {
        }

        public ConfirmSelectionsViewModel(string dialogTitle, string descriptionText, List<Section> sections) : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>(), dialogTitle, descriptionText, NOTECONTENT, sections, ContextHelpID.None, true)
        {

        }
        public ConfirmSelectionsViewModel(string dialogTitle, string descriptionText, List<Section> sections, ContextHelpID contextHelpId, bool bSelectAll = true) : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>(), dialogTitle, descriptionText, NOTECONTENT, sections, contextHelpId, bSelectAll)
        {
            
        }

        public ConfirmSelectionsViewModel(string dialogTitle, string descriptionText, string noteContent, List<Section> sections, ContextHelpID contextHelpId, bool bSelectAll = true) : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>(), dialogTitle, descriptionText, noteContent, sections, contextHelpId, bSelectAll)
        {
        }

        /// <summary>
        /// Full constructor with injected dependencies; every other constructor creates a
        /// HelpRepository and resolves the dialog service from ServiceLocator before calling it.
        /// </summary>
        public ConfirmSelectionsViewModel(IHelpRepository helpRepository, IDialogService dialogService, string dialogTitle, string descriptionText, string noteContent, List<Section> sections, ContextHelpID contextHelpId, bool bSelectAll)
        {
            this.dialogService = dialogService;
            this.helpRepository = helpRepository;
            this.DialogTitle = dialogTitle;
            this.Description = descriptionText;
            this.NoteContent = noteContent;
            this.ContextHelpId = contextHelpId;
            EvaluateInputData = ValidateData;
            // An empty collection is assigned first so SectionsList is never null, even when
            // sections is null.
            SectionsList = new ObservableCollection<Section>();
            if (sections != null)
            {
                // The observable collection holds the same Section objects as the caller's list,
                // so setting IsSelected below also changes the caller's sections. Example:
                // bSelectAll false with three sections leaves all three unchecked, and
                // ValidateData fails until the user checks one.
                SectionsList = new ObservableCollection<Section>(sections);
                foreach (Section s in SectionsList)
                {
                    s.IsSelected = bSelectAll;
                }
            }

            IsRemoveTagDialog = 0;
            this.bRemoveFirstChangeOREnglish = true;
            this.removeMeasureUnits = ConfirmSelectionsUnits.None;
            // Backing fields are set directly before any view is bound, so no notifications are
            // needed; the label properties go through their setters and match the None case of
            // SetRadioBtnsStrings.
            enableRadioBtn1 = true;
            enableRadioBtn2 = true;
            this.StrRadioBtn1 = CHG;
            this.StrRadioBtn2 = HLS;
            this.StrRadioBtnGroup = "Tags to Remove";

        }

        public string DialogTitle { get; set; }

        public string Description { get; set; }

        public string NoteContent { get; set; }

        public ContextHelpID ContextHelpId { get; set; }

        public ObservableCollection<Section> SectionsList { get; set; }

        public int IsRemoveTagDialog
        {
            get
            {
                return this.isRemoveTagDialog;
            }
            set
            {
                if (this.isRemoveTagDialog == value)
                {
                    return;
                }
                this.isRemoveTagDialog = value;
                OnPropertyChanged("IsRemoveTagDialog");
            }

        }

        public bool RemoveFirstChangeOrEnglish
        {
            get
            {
                return this.bRemoveFirstChangeOREnglish;
            }
            set
            {
                if (this.bRemoveFirstChangeOREnglish == value)
                {
                    return;
                }
                // The labels depend only on RemoveMeasureUnits, so this call re-applies the labels
                // for the current unit mode.
                this.bRemoveFirstChangeOREnglish = value;

                SetRadioBtnsStrings();
                OnPropertyChanged("RemoveFirstChangeOrEnglish");
            }
        }

        public Lorvavex.Solveno.SIExplorer.Common.ConfirmSelectionsUnits RemoveMeasureUnits
        {
            get
            {
                return this.removeMeasureUnits;

            }
            set
            {
                if (this.removeMeasureUnits == value)
                {
                    return;
                }
                // The new mode is stored first because SetRadioBtnsStrings reads
                // RemoveMeasureUnits. In unit mode button 1 reads English and button 2 reads
                // Metric, so the chosen unit's own button is disabled. This setter never
                // re-enables a button: going from Metric to English leaves both buttons disabled.
                this.removeMeasureUnits = value;
                if(value == ConfirmSelectionsUnits.Metric)
                {
                    Console.Write("...............................using Metric");
                    this.EnableRadioBtn2 = false;
                }
                else if (value == ConfirmSelectionsUnits.English)
                {
                    Console.Write("...............................using English");
                    this.EnableRadioBtn1 = false;
                }

                SetRadioBtnsStrings();
                OnPropertyChanged("RemoveMeasureUnits");

            }
        }


        /// <summary>
        /// The label setters skip unchanged values, so bindings are notified only on a real change.
        /// </summary>
        public string StrRadioBtn1
        {
            get
            {
                return this.strRadioBtn1;

            }
            set
            {
                if (this.strRadioBtn1 == value)
                {
                    return;
                }
                this.strRadioBtn1 = value;

                OnPropertyChanged("StrRadioBtn1");
            }
        }

        public string StrRadioBtn2
        {
            get
            {
                return this.strRadioBtn2;

            }
            set
            {
                if (this.strRadioBtn2 == value)
                {
                    return;
                }
                this.strRadioBtn2 = value;

                OnPropertyChanged("StrRadioBtn2");
            }
        }
        public string StrRadioBtnGroup
        {
            get
            {
                return this.strRadioBtnGroup;

            }
            set
            {
                if (this.strRadioBtnGroup == value)
                {
                    return;
                }
                this.strRadioBtnGroup = value;

                OnPropertyChanged("StrRadioBtnGroup");
            }
        }

        /// <summary>
        /// The enable flags start true in the constructor, and only the RemoveMeasureUnits setter
        /// turns them off.
        /// </summary>
        public bool EnableRadioBtn1
        {
            get
            {
                return this.enableRadioBtn1;
            }
            set
            {
                if (this.enableRadioBtn1 == value)
                {
                    return;
                }
                this.enableRadioBtn1 = value;

                OnPropertyChanged("EnableRadioBtn1");

            }
        }

        public bool EnableRadioBtn2
        {
            get
            {
                return this.enableRadioBtn2;
            }
            set
            {
                if (this.enableRadioBtn2 == value)
                {
                    return;
                }
                this.enableRadioBtn2 = value;

                OnPropertyChanged("EnableRadioBtn2");

            }
        }


        public RelayCommand ShowHelpCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding gets the
                // same instance.
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
                {
                    ShowHelp();
                }));
            }
        }


        /// <summary>
        /// Opens help for ContextHelpId against this dialog's window handle. Any exception from
        /// getting the handle or showing help is reported in an error box instead of propagating.
        /// </summary>
        public void ShowHelp()
        {
            try
            {
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), this.ContextHelpId);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK,
                             MessageBoxImage.Error);
            }

        }


        /// <summary>
        /// Counts the selected sections. When none are selected, it adds one error, shows it at
        /// once in a box titled with DialogTitle, and returns false. The list is filled only in
        /// that case, so a true result always comes with an empty list.
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();
            if (SectionsList.Count(y => y.IsSelected == true) == 0)
            {
                listMsgs.Add(new Msg("You must select at least one item before proceeding.", MsgCategory.Error));
                dialogService.ShowMessageBox(this, listMsgs.First().Message, this.DialogTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return (listMsgs.Count <= 0);


        }

        /// <summary>
        /// None means tag mode (Change and Highlight under "Tags to Remove"). Any other unit value
        /// switches the labels to English and Metric under "Units of Measure to Remove".
        /// </summary>
        private void SetRadioBtnsStrings()
        {
            if(this.RemoveMeasureUnits == ConfirmSelectionsUnits.None)
            {
                this.StrRadioBtn1 = CHG;
                this.StrRadioBtn2 = HLS;
                this.StrRadioBtnGroup = "Tags to Remove";
            }
            else
            {
                this.StrRadioBtn1 = ENGLISH;
                this.StrRadioBtn2 = METRIC;
                this.StrRadioBtnGroup = "Units of Measure to Remove";
            }
        }

    }
}
