/*
 * Manages an editable list of specifiers that is loaded from and saved to a repository. One text
 * box serves both purposes: with no selection, its text is the name of a new specifier; selecting
 * a specifier copies its name in for renaming. CanAddSpecifier is recomputed whenever the text
 * changes. Add, rename, remove and undo all finish by clearing the text, and all except add also
 * clear the selection. Saving hands the repository a list copy of the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class SpecifierViewModel : ViewModelBase
    {
        private ISpecifierRepository specifierRepository;
        private Specifier selectedSpecifier;
        private Specifier editSpecifier;
        private RelayCommand removeSpecifierCommand;
        private RelayCommand addSpecifierCommand;
        private RelayCommand editSpecifierCommand;
        private RelayCommand undoSelectionCommand;
        private string addSpecifierName;
        private string textBoxTooltip;
        private bool canAddSpecifier;

        public SpecifierViewModel() : this(new SpecifierRepository())
        {
        }

        public SpecifierViewModel(ISpecifierRepository specifierRepository)
        {
            this.specifierRepository = specifierRepository;
            // Starts false because the text box is empty and nothing is selected.
            CanAddSpecifier = false;

            LoadSpecifiers();
        }

        public bool CanAddSpecifier
        {
            get { return canAddSpecifier; }
            set { canAddSpecifier = value;
                OnPropertyChanged("CanAddSpecifier");

            }
        }

        /// <summary>
        /// Computed from the selection. The SelectedSpecifier setter raises this property's change,
        /// because it has no setter of its own.
        /// </summary>
        public bool CanEditOrRemoveSpecifier
        {
            get { return SelectedSpecifier != null; }
        }

        public Specifier EditSpecifier
        {
            get { return editSpecifier; }
            set
            {
                editSpecifier = value;
                OnPropertyChanged("EditSpecifier");
            }
        }

        public Specifier SelectedSpecifier
        {
            // The field is assigned first so that CanEditOrRemoveSpecifier is already true when
            // AddSpecifierName runs below. That keeps CanAddSpecifier false while a specifier is
            // selected.
            set
            {
                selectedSpecifier = value;
                TextBoxTooltip = "Enter the name of a new specifier";
                if (SelectedSpecifier != null)
                {
                    TextBoxTooltip = "Edit the name of the selected specifier";
                    // EditSpecifier refers to the selected object itself, not a copy.
                    EditSpecifier = SelectedSpecifier;
                    AddSpecifierName = EditSpecifier.Name;
                }
  
                OnPropertyChanged("SelectedSpecifier");
                OnPropertyChanged("CanEditOrRemoveSpecifier");
                OnPropertyChanged("CanAddSpecifier");
            }

            get { return selectedSpecifier; }
        }

        public ObservableCollection<Specifier> SpecifierList { get; private set; }

        public string TextBoxTooltip
        {
            get { return textBoxTooltip; }
            set
            {
                textBoxTooltip = value;
                OnPropertyChanged("TextBoxTooltip");
            }
        }

        public string AddSpecifierName
        {
            get { return addSpecifierName; }

            // Adding is allowed only for non-empty text with no selection. For example, "Smith"
            // with nothing selected gives true, while the same text with a specifier selected
            // gives false.
            set
            {
                addSpecifierName = value;
                CanAddSpecifier = false;
                if (!string.IsNullOrEmpty(addSpecifierName)&& !CanEditOrRemoveSpecifier)
                {
                    CanAddSpecifier = true;
                }

                OnPropertyChanged("AddSpecifierName");
            }
        }

        public RelayCommand RemoveSpecifierCommand
        {
            get
            {
                return removeSpecifierCommand
                       ?? (removeSpecifierCommand = new RelayCommand(() => { RemoveSpecifier(); }));
            }
        }

        public RelayCommand AddSpecifierCommand
        {
            get
            {
                return addSpecifierCommand
                       ?? (addSpecifierCommand = new RelayCommand(() => { AddSpecifier(); }));
            }
        }

        public RelayCommand EditSpecifierCommand
        {
            get
            {
                return editSpecifierCommand
                       ?? (editSpecifierCommand = new RelayCommand(() => { AddEditSpecifier(); }));
            }
        }

        public RelayCommand UndoSelectionCommand
        {
            get
            {
                return undoSelectionCommand
                       ?? (undoSelectionCommand = new RelayCommand(() => { UndoSelectedSpecifier(); }));
            }
        }

        public void RemoveSpecifier()
        {
            // The text is cleared while the removed item is still selected, which keeps
            // CanAddSpecifier false. Clearing the selection afterwards resets the tooltip.
            SpecifierList.Remove(SelectedSpecifier);
            AddSpecifierName = string.Empty;
            SelectedSpecifier = null;
            OnPropertyChanged("SpecifierList");
        }

        public void AddSpecifier()
        {
            // Duplicates are found by exact, case-sensitive name; a match only shows a warning.
            if (SpecifierList.FirstOrDefault(y => y.Name == AddSpecifierName) == null)
            {
                SpecifierList.Add(new Specifier()
                {
                    Name = AddSpecifierName,
                    Id = SpecifierList.Any() ? SpecifierList.Max(y => y.Id) + 1 : 0,
                    IsNew = true
                });
                OnPropertyChanged("SpecifierList");
            }
            else
            {
                MessageBox.Show("Specifier Already exists.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            
            // Runs in both branches, so the text box is emptied after a duplicate warning as well
            // as after an add.
            AddSpecifierName = string.Empty;
            
        }

        public void AddEditSpecifier()
        {
            // The entry being edited is found by Id rather than by reference. If no entry has that
            // Id, only the text and selection are reset.
            var tmp = SpecifierList.FirstOrDefault(y => y.Id == EditSpecifier.Id);

            // A List copy of the item references. Renames are made through it, and it then becomes
            // the new SpecifierList.
            var tmpSpecList = SpecifierList.ToList();

            if (tmp != null)
            {
                // A duplicate is another entry with the same name. Keeping the entry's own name
                // does not count, because its Id is excluded.
                if ( SpecifierList.FirstOrDefault(y =>y.Name == AddSpecifierName && y.Id != EditSpecifier.Id) == null)
                {
                    if (string.IsNullOrEmpty(AddSpecifierName))
                    {
                        MessageBox.Show("Specifier cannot be blank");
                        // On blank text the entry's name is set back from EditSpecifier.
                        tmpSpecList.Single(y => y.Id == tmp.Id).Name = EditSpecifier.Name;
                    }
                    else
                    {
                        tmpSpecList.Single(y => y.Id == tmp.Id).Name = AddSpecifierName;
                    }

                   

                }
                else
                {
                    MessageBox.Show("Specifier Already exists.");
                    tmpSpecList.Single(y => y.Id == tmp.Id).Name = EditSpecifier.Name;
                }

            }

            AddSpecifierName = string.Empty;
            SelectedSpecifier = null;


            // The list is rebuilt as a new collection and the change is raised, so bindings read
            // the list again after the rename.
            SpecifierList = new ObservableCollection<Specifier>(tmpSpecList);
            OnPropertyChanged("SpecifierList");
        }

        public void UndoSelectedSpecifier()
        {
            // Clears the text before the selection, as RemoveSpecifier does, so CanAddSpecifier
            // stays false.
            AddSpecifierName = string.Empty;
            SelectedSpecifier = null;
        }

        public void LoadSpecifiers()
        {
            TextBoxTooltip = "Enter the name of a new specifier";

            // Called from the constructor. The list is replaced without a change notification
            // here.
            SpecifierList = new ObservableCollection<Specifier>(specifierRepository.GetAll());
        }

        public void SaveSpecifiers()
        {
            // Passes the repository a list copy of the current collection, including entries added
            // with IsNew set.
            specifierRepository.Save(SpecifierList.ToList());
        }
    }
}
