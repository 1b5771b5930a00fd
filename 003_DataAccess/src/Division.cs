/*
 * Represents one division with a name, a number plus its two-digit text form, an enabled flag and
 * a collection of specifiers with one selected. A write to NewSpecifier adds a new specifier to
 * that collection, possibly replacing a near-matching existing one, and selects it. The other
 * setters store the value and notify.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class Division : INotifyPropertyChanged
    {
        // Fields
        private string divisionName;
        private int divisionNumber;
        private string divisionNumberToString;
        private bool isEnabled;
        private Specifier selectedSpecifier;
        private ObservableCollection<Specifier> specifiers;

        // Properties
        public event PropertyChangedEventHandler PropertyChanged;

        public string DivisionName
        {
            get => divisionName;
            set
            {
                if (divisionName == value) return;
                divisionName = value;
                RaisePropertyChanged("DivisionName");
            }
        }

        public int DivisionNumber
        {
            get => divisionNumber;
            set
            {
                if (divisionNumber == value) return;
                divisionNumber = value;
                // Pads to two digits: 7 becomes "07" and 12 stays "12". The text is refreshed only
                // when the number changes, so while DivisionNumber keeps its default of 0 the text
                // stays null.
                DivisionNumberToString = value < 10 ? "0" + value.ToString() : value.ToString();
                RaisePropertyChanged("DivisionNumber");
            }
        }

        // DivisionNumber formatted as "00"
        public string DivisionNumberToString
        {
            get => divisionNumberToString;
            set
            {
                if (divisionNumberToString == value) return;
                // Raises no event of its own; the only notification nearby is the DivisionNumber
                // one that follows.
                divisionNumberToString = value;
            }
        }

        public Specifier SelectedSpecifier
        {
            get => selectedSpecifier;
            set
            {
                if (selectedSpecifier == value) return;
                selectedSpecifier = value;
                RaisePropertyChanged("SelectedSpecifier");
            }
        }

        /// <summary>
        /// Write-only. Ignored when a specifier is already selected or when the value is null or
        /// empty.
        /// </summary>
        public string NewSpecifier
        {
            set
            {
                if (SelectedSpecifier != null) return;
                if (!string.IsNullOrEmpty(value))
                {
                    foreach (var spec in specifiers)
                    {
                        // Removes the first existing specifier whose name appears inside the new
                        // value and is at most two characters shorter. With an existing "ABC", the
                        // value "ABC*" (length difference 1) replaces it, while "ABC 12"
                        // (difference 3) does not. The break right after Remove matters, because
                        // continuing a foreach over a collection that was just modified throws.
                        if (spec.Name == null || !value.Contains(spec.Name) ||
                            !(value.Length - spec.Name.Length <= 2)) continue;
                        specifiers.Remove(spec);
                        break;
                    }

                    // The loop above reads the field and this line uses the property, but both
                    // refer to the same collection; a null collection would already throw in the
                    // loop.
                    var newSpec = new Specifier { Name = value, IsNew = true };
                    DivisionSpecifiers.Add(newSpec);
                    SelectedSpecifier = newSpec;
                    RaisePropertyChanged("NewSpecifier");
                }
            }
        }

        public ObservableCollection<Specifier> DivisionSpecifiers
        {
            get => specifiers;
            set
            {
                if (specifiers == value) return;
                specifiers = value;
                RaisePropertyChanged("DivisionSpecifiers");
            }
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        // Methods
        public override string ToString()
        {
            return GetType().Name;
        }

        // Event subscribers
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;

            propertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }
    }
}
