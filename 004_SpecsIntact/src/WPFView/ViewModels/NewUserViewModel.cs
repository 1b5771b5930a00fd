/*
 * Holds a new-user dialog's choice between a government and a commercial user as the string
 * SelectedType. That value can be set from either GovernmentUser or SelectedOption, and whichever
 * was written last decides it. Construction sets GovernmentUser to true, so SelectedType starts as
 * "government". The view model also reports whether the Documents folder path contains "onedrive",
 * and its validation always passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using Lorvavex.Solveno.SIExplorer.Data;
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class NewUserViewModel : DialogViewModelBase
    {
        #region Constructors
        public NewUserViewModel() : this(ServiceLocator.Resolve<IDialogService>()) { }

        public NewUserViewModel(IDialogService dialogService)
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
                // The options collection must already hold at least one entry before
                // SelectedOption is set, because the first entry marks the government choice. Any
                // other value maps to "commercial".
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
        /// SelectedType has only a private setter and raises no change notification. It is written
        /// from the SelectedOption and GovernmentUser setters.
        /// </summary>
        public string SelectedType
        {
            get; private set;
        }

        public bool GovernmentUser
        {
            get { return governmentUser; }
            set
            {
                if (value == governmentUser) return;
                governmentUser = value;
                OnPropertyChanged(nameof(GovernmentUser));
                // SelectedType is updated only when GovernmentUser actually changes, because the
                // equality check above returns early otherwise.
                this.SelectedType = governmentUser ? "government" : "commercial";
            }
        }

        private bool governmentUser;
        
        public bool PreviouslyCounted
        {
            get { return previouslyCounted; }
            set
            {
                if (value == previouslyCounted) return;
                previouslyCounted = value;
                OnPropertyChanged(nameof(PreviouslyCounted));
            }
        }

        IDialogService dialogService;
        bool previouslyCounted;

        #endregion

        #region Methods

        //Load the options for the radio buttons
        public void LoadOptions()
        {
            // The backing field starts as false, so assigning true here passes the equality check,
            // raises the notification and sets SelectedType to "government".
            GovernmentUser = true; //set the default choice, the first radio button
        }

        public bool CheckDocumentsFolderForOneDrive()
        {
            //Check the Documents folder to see if it's been relocated to One Drive
            var docFolderPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // The path is lower-cased before the test, so the match ignores case. For example, a
            // Documents folder at "C:\Users\x\OneDrive\Documents" returns true.
            if (docFolderPath.ToLower().Contains("onedrive"))
            {
                return true;
            }
            return false;
        }

        //Validation for saving the Options
        private bool ValidateData(out List<Msg> listMsgs)
        {
            // The list is left empty and true is returned, so the OK path is never blocked by
            // validation.
            listMsgs = new List<Msg>();
            return true;
        }

        #endregion
    }
}
