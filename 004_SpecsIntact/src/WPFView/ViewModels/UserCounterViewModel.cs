/*
 * Backs a user-counting dialog where the user states whether they work for the government. The two
 * option strings are loaded, but none is preselected, so SelectedType stays null until a choice is
 * made. Picking the first option sets SelectedType to "government", and picking the other sets
 * "commercial". A button shows an explanation of why users are counted. Validation requires a
 * choice unless OverrideText matches a fixed override string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using Lorvavex.Solveno.SIExplorer.Data;
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class UserCounterViewModel : DialogViewModelBase
    {
        #region Constructors
        public UserCounterViewModel() : this(ServiceLocator.Resolve<IDialogService>())
        {}

        public UserCounterViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            EvaluateInputData = ValidateData;
            LoadOptions(); //load the radio button options...Government vs. commercial
        }
        #endregion

        #region Properties

        ObservableCollection<string> options;
        public ObservableCollection<string> Options
        {
            get { return options; }
            set
            {
                if (value == options) return;
                options = value;
                OnPropertyChanged("Options");
            }
        }

        string selectedOption;
        public string SelectedOption
        {
            get { return selectedOption; }
            set
            {
                if (selectedOption == value) return;
                selectedOption = value;
                OnPropertyChanged("SelectedOption");
                // Options is filled by LoadOptions in the constructor, so options[0] exists before
                // any selection. The first option maps to "government" and every other value to
                // "commercial".
                if (selectedOption == options[0])
                {
                    this.SelectedType = "government";
                }
                else
                {
                    this.SelectedType = "commercial";
                }
            }
        }

        /// <summary>
        /// SelectedType has a private setter and raises no notification. It remains null until
        /// SelectedOption is first set.
        /// </summary>
        public string SelectedType
        {
            get; private set;
        }

        string overrideText;
        public string OverrideText
        {
            get
            {
                return overrideText;
            }
            set
            {
                if (value == overrideText) return;
                overrideText = value;
                OnPropertyChanged("OverrideText");
            }
        }
        
        public bool PreviouslyCounted
        {
            get { return previouslyCounted; }
            set
            {
                if (value == previouslyCounted) return;
                previouslyCounted = value;
                OnPropertyChanged("PreviouslyCounted");
            }
        }

        IDialogService dialogService;
        bool previouslyCounted;

        #endregion

        #region Commands
        RelayCommand whatForCommand;
        public RelayCommand WhatForCommand
        {
            get
            {
                return whatForCommand ?? (whatForCommand = new RelayCommand(() =>
                {
                    ShowWhatForDialog();
                }));
            }
        }

        #endregion
        #region Methods

        public void ShowWhatForDialog()
        {
            var message = @"The SpecsIntact Interagency Configuration Control and Coordinating Board (SI-CCCB) has directed the SpecsIntact development team to count all current SpecsIntact users, and to determine how many SpecsIntact users work for the United States government as federal employees or on-site contractors.  The information we obtain will be used solely for this purpose.";
            // The two paragraphs of the message are separated by a blank line.
            message += Environment.NewLine + Environment.NewLine;
            message += "You do not need to provide us with any information about yourself, although we request that you help us by indicating whether you are an employee of either the United States government or of a federal contractor located on U.S. government property.";
            dialogService.ShowMessageBox(this, message, "SpecsIntact User Counting Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }
        //Load the options for the radio buttons
        public void LoadOptions()
        {
            List<string> list = new List<string>();
            list.Add(@"I am a civilian or military employee of the United States government, or an employee of a U.S. government contractor working on U.S. government property.");
            list.Add(@"I do not work for the United States government or for a U.S. government contractor.");
            // Unlike the license dialog, no default is selected here, so an empty selection is
            // possible when validation runs.
            Options = new ObservableCollection<string>(list);
        }

        //Validation for saving the Options
        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();
            if (string.IsNullOrEmpty(SelectedOption))
            {
                // OverrideText is upper-cased before the comparison, so any casing of the override
                // string skips the missing-choice error. A null OverrideText never skips it.
                if (this.OverrideText == null || this.OverrideText.ToUpper() != "OVERRIDE-CODE")
                {
                    listMsgs.Add(new Msg("You must select one of the two options", MsgCategory.Error));
                }
            }
            // The messages are joined with newlines, and a box is shown only when at least one
            // message exists.
            string sMsg = string.Empty;
            foreach (Msg msg in listMsgs)
            {
                if (sMsg.Length > 0) sMsg += "\n";
                sMsg += msg.Message;
            }
            if (!string.IsNullOrEmpty(sMsg))
            {
                dialogService.ShowMessageBox(this, sMsg, "Every SpecsIntact User Counts", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            // The result is true when no error was added. This happens when an option is selected,
            // or when the override text matched.
            return (listMsgs.Count <= 0);
        }

        #endregion
    }

}
