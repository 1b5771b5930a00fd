/*
 * Shows a specifier choice for each division of a job, loaded from a division repository using the
 * current specifier names and a master-format flag. LoadSpecifiers rebuilds the division list and
 * subscribes to its change events, which record the last changed row. IsNewSpecifier checks that
 * row, or the selected row, for a specifier flagged as new. Adding a specifier first copies the
 * current choices back into the names array, then stores the specifier and reloads this list and
 * the optional general view model.
 */
using System;
using System.Collections.Generic;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using Lorvavex.Solveno.SIExplorer.Data;
using System.Collections.Specialized;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ProjectSpecifiersViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// Uses the default specifier names, no general view model and the current master format.
        /// </summary>
        public ProjectSpecifiersViewModel() : this(new DivisionRepository(), new SpecifierRepository(), Defaults.DEFAULTSPECIFIERS, null, true) { }

        public ProjectSpecifiersViewModel(string[] specifiers, ProjectGeneralViewModel newJobGeneralViewModel, bool isCurrentMasterFormat) : this(new DivisionRepository(), new SpecifierRepository(), specifiers, newJobGeneralViewModel, isCurrentMasterFormat) { }
        #endregion


        #region Constructor
        /// <summary>
        /// Repositories, names and the format flag must be set before LoadSpecifiers, which reads
        /// them; both indexes then start at -1, meaning no row.
        /// </summary>
        public ProjectSpecifiersViewModel(IDivisionRepository divisionRepository, ISpecifierRepository specifierRepository, string[] specifiers, ProjectGeneralViewModel newJobGeneralViewModel, bool isCurrentMasterFormat)
        {
            this.divisionRepository = divisionRepository;
            this.specifierRepository = specifierRepository;
            this.specifiers = specifiers;
            this.NewJobGeneralVM = newJobGeneralViewModel;
            this.IsCurrentMasterFormat = isCurrentMasterFormat;
            LoadSpecifiers();
            iLastModifiedNdx = -1;
            iSelectedIndex = -1;
        }
        #endregion

        #region Properties

        /// <summary>
        /// SaveSpecifiers writes into this array in place when it has at least 50 entries, so an
        /// array passed to the constructor is changed too.
        /// </summary>
        string[] specifiers;
        public string[] SelectedSpecifiers
        {
            get { return specifiers; }
            set
            {
                if (specifiers == value) return;
                specifiers = value;
                OnPropertyChanged("SelectedSpecifiers");
            }
        }


        public TrulyObservableCollection<Data.Division> DivisionSpecifiersList
        {
            get;
            set;
        }

        Data.Division selectedDivision;
        public Data.Division SelectedDivision
        {
            get { return selectedDivision; }
            set
            {
                if (selectedDivision == value) return;
                selectedDivision = value;
                OnPropertyChanged("SelectedDivision");
            }
        }
        public ProjectGeneralViewModel NewJobGeneralVM
        {
            get;
            set;
        }

        public bool IsCurrentMasterFormat
        {
            get;
            set;
        }

        public bool IsNewSpecifier
        {
            get {
                // Falls back to the last changed row when nothing is selected, e.g. SelectedIndex
                // -1 and last change at 3 checks row 3.
                var index = SelectedIndex > -1 ? SelectedIndex : iLastModifiedNdx;
                return index > -1
                    && DivisionSpecifiersList[index].SelectedSpecifier != null
                    && DivisionSpecifiersList[index].SelectedSpecifier.IsNew;
            }
        }

        int iSelectedIndex;
        public int SelectedIndex
        {
            get { return iSelectedIndex; }
            set
            {
                if (iSelectedIndex == value) return;
                iSelectedIndex = value;
                OnPropertyChanged("SelectedIndex");
                // IsNewSpecifier depends on SelectedIndex, so bindings to it must be refreshed
                // here.
                OnPropertyChanged(nameof(IsNewSpecifier));
            }
        }

        RelayCommand<int> addSelectedCommand;
        public RelayCommand<int> AddSelectedCommand
        {
            get
            {
                // Created on first access and then reused for every later get.
                return addSelectedCommand ?? (addSelectedCommand = new RelayCommand<int>((int index) =>
                {
                    AddSelectedSpecifier(index);
                }));
            }
        }

        RelayCommand modifySpecifiersCommand;
        public RelayCommand ModifySpecifiersCommand
        {
            get
            {
                return modifySpecifiersCommand ?? (modifySpecifiersCommand = new RelayCommand(() =>
                {
                    ModifySpecifiers();
                }));
            }
        }
        #endregion

        #region Methods
        private IDivisionRepository divisionRepository;
        private ISpecifierRepository specifierRepository;


        int iLastModifiedNdx;


        public void DivisionSpecifiersList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e != null)
            {
                // For change kinds with no new items, such as removals, this index is -1, so
                // IsNewSpecifier then uses only the selected row.
                iLastModifiedNdx = e.NewStartingIndex;
                OnPropertyChanged(nameof(IsNewSpecifier));
            }
        }

        public void AddSelectedSpecifier(int index)
        {
            // A negative index means the last changed row; if that is also negative, nothing
            // happens.
            if (index < 0) index = iLastModifiedNdx;
            if (index >= 0)
            { 
                // Saving first keeps the user's choices, because LoadSpecifiers rebuilds the list
                // from SelectedSpecifiers.
                SaveSpecifiers();
                var specifier = DivisionSpecifiersList[index].SelectedSpecifier;
                if (specifier != null && specifier.IsNew)
                {
                    specifierRepository.AddNew(specifier);
                    LoadSpecifiers();
                    // The general view model reloads too, so it can show the newly stored
                    // specifier.
                    if (NewJobGeneralVM != null) NewJobGeneralVM.LoadSpecifiers();
                }
            }
        }

        public void ModifySpecifiers()
        {
            SaveSpecifiers();
            var vm = new SetupOptionsViewModel();
            vm.SelectedTab = vm.TabList[1];
            ServiceLocator.Resolve<IDialogService>().ShowDialog(this, vm);
            var result = vm.WindowCloseResult;
            // The dialog result is a nullable bool; the list reloads only when it is true, not on
            // false or null.
            if (result.GetValueOrDefault() && result.HasValue)
            {
                LoadSpecifiers();
            }
        }

        public void LoadSpecifiers()
        {
            // The whole collection is replaced rather than updated, so the property change must be
            // raised for bindings to see it.
            DivisionSpecifiersList = new TrulyObservableCollection<Data.Division>(divisionRepository.GetDivisionSpecifiersForJob(SelectedSpecifiers, IsCurrentMasterFormat));
            DivisionSpecifiersList.CollectionChanged += DivisionSpecifiersList_CollectionChanged;
            NotifyPropertyChanged(() => DivisionSpecifiersList);
        }

        public void SaveSpecifiers()
        {
            // An array shorter than 50 is replaced by a fresh one, losing its old names; entries
            // past index 49 in a longer array are left untouched.
            if (SelectedSpecifiers.Length < 50)
                SelectedSpecifiers = new string[50];
            // The division list must hold at least 50 rows; a row with no selection is stored as
            // an empty string.
            for (int i = 0; i < 50; i++)
            {
                // remove the superscript character before sending back the selected specifier
                SelectedSpecifiers[i] = DivisionSpecifiersList[i].SelectedSpecifier != null ? DivisionSpecifiersList[i].SelectedSpecifier.Name.Replace("^", "") : string.Empty;
            }
        }
        #endregion
    }
}
