/*
 * A WPF view model for the general section properties: it holds the section and specifier lists,
 * the current selections and the text and tooltip strings that the view binds to, and raises
 * change notifications when they are set. It reads state from, and calls back into, a parent
 * SectionPropertiesMainViewModel: choosing a non-null section asks the parent to load that
 * section's information. Selecting a specifier also updates the bound index and text so the view
 * stays in step. The two save methods write an edited title or scope into the section file at
 * FullFilePath through Launch. Parent must be set before selecting a section or saving.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;


namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Bindable state for one section's general properties; change events come from ViewModelBase,
    /// through either a string name or a property expression.
    /// </summary>
    public class SectionPropertiesGeneralViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Only this class reads the parent, because the Parent getter is private; other classes
        /// can only assign it.
        /// </summary>
        private SectionPropertiesMainViewModel parent;

        private ObservableCollection<Section> sectionList;
        private Section selectedSection;

        private ObservableCollection<Specifier> specifierList;
        private Specifier selectedSpecifier;
        private string selectedSpecifierText;
        private int selectedSpecifierIndex;

        private string jobMasterHeaderText;
        private string jobMasterNameTooltip;
        private string jobMasterTitleTooltip;
        private string jobMasterDateTooltip;
        private string divisionSpecifierTooltip;
        private string fullFilePath;
        private string sectionScope;
        private string sectionTitle;
        private string sectionSpecifier;
        private string sectionSource;
        #endregion

        #region Public Properties

        /// <summary>
        /// Assigning the same parent again does nothing, and no change notification is raised
        /// either way.
        /// </summary>
        public SectionPropertiesMainViewModel Parent
        {
            private get
            {
                return this.parent;
            }
            set
            {
                if (this.parent == value) return;

                this.parent = value;
            }
        }

        public Project SelectedProject
        {
            get
            {
                // Gives null instead of throwing while no parent has been attached.
                if (Parent == null) return null;
                return Parent.SelectedProject;
            }
        }

        /// <summary>
        /// The setter raises a notification on every assignment, even when the same collection is
        /// assigned again.
        /// </summary>
        public ObservableCollection<Section> SectionList
        {
            get
            {
                return this.sectionList;
            }

            set
            {
                this.sectionList = value;
                this.OnPropertyChanged("SectionList");
            }
        }

        public Section SelectedSection
        {
            get
            {
                return this.selectedSection;
            }
            set
            {
                // Re-selecting the current section returns early, so the parent does not reload
                // the same information.
                if (this.selectedSection == value) return;
                this.selectedSection = value;
                // A non-null selection makes the parent reload before listeners are told of the
                // change, so bound fields are already refreshed when the notification fires.
                // Clearing the selection to null skips the reload and leaves the loaded fields as
                // they were.
                if (value != null) Parent.LoadSectionInformation();
                this.OnPropertyChanged("SelectedSection");
            }
        }

        public ObservableCollection<Specifier> SpecifierList
        {
            get
            {
                return this.specifierList;
            }

            set
            {
                this.specifierList = value;
                this.OnPropertyChanged("SpecifierList");
            }
        }

        /// <summary>
        /// Keeps SelectedSpecifierIndex and SelectedSpecifierText consistent with the chosen
        /// specifier.
        /// </summary>
        public Specifier SelectedSpecifier
        {
            get
            {
                return this.selectedSpecifier;
            }
            set
            {
                this.selectedSpecifier = value;
                if (this.selectedSpecifier != null)
                {
                    // The specifier's Id, cast to int, becomes the index. For example, an Id of 3
                    // sets the index to 3.
                    this.SelectedSpecifierIndex = (int)this.SelectedSpecifier.Id;
                    // The text is written only when it differs, which avoids a redundant change
                    // notification for an unchanged name.
                    if (this.SelectedSpecifierText != this.SelectedSpecifier.Name)
                    {
                        this.SelectedSpecifierText = this.SelectedSpecifier.Name;
                    }
                }
                else
                {
                    // -1 marks "no specifier". In that case the text keeps its previous value.
                    this.SelectedSpecifierIndex = -1;    // this section does not have a specifier associated with it
                }
                this.NotifyPropertyChanged(() => this.SelectedSpecifier);
                return;
            }
        }

        /// <summary>
        /// Unlike the string properties below, this setter and SelectedSpecifierText notify on
        /// every assignment, even when the value is unchanged.
        /// </summary>
        public int SelectedSpecifierIndex
        {
            get
            {
                return this.selectedSpecifierIndex;
            }
            set
            {
                this.selectedSpecifierIndex = value;
                this.NotifyPropertyChanged(() => this.SelectedSpecifierIndex);
            }
        }

        public string SelectedSpecifierText
        {
            get
            {
                return this.selectedSpecifierText;
            }
            set
            {
                this.selectedSpecifierText = value;
                this.NotifyPropertyChanged(() => this.SelectedSpecifierText);
            }
        }
        /// <summary>
        /// Each string property from here on returns early when the value is unchanged, so bindings
        /// are notified only of real changes.
        /// </summary>
        public string JobMasterHeaderText
        {
            get
            {
                return this.jobMasterHeaderText;
            }
            set
            {
                if (this.jobMasterHeaderText == value) return;
                this.jobMasterHeaderText = value;
                this.OnPropertyChanged("JobMasterHeaderText");
            }
        }

        public string JobMasterNameTooltip
        {
            get
            {
                return this.jobMasterNameTooltip;
            }
            set
            {
                if (this.jobMasterNameTooltip == value) return;
                this.jobMasterNameTooltip = value;
                this.OnPropertyChanged("JobMasterNameTooltip");
            }
        }

        public string JobMasterTitleTooltip
        {
            get
            {
                return this.jobMasterTitleTooltip;
            }
            set
            {
                if (this.jobMasterTitleTooltip == value) return;
                this.jobMasterTitleTooltip = value;
                this.OnPropertyChanged("JobMasterTitleTooltip");
            }
        }

        public string JobMasterDateTooltip
        {
            get
            {
                return this.jobMasterDateTooltip;
            }
            set
            {
                if (this.jobMasterDateTooltip == value) return;
                this.jobMasterDateTooltip = value;
                this.OnPropertyChanged("JobMasterDateTooltip");
            }
        }

        public string DivisionSpecifierTooltip
        {
            get
            {
                return this.divisionSpecifierTooltip;
            }
            set
            {
                if (this.divisionSpecifierTooltip == value) return;
                this.divisionSpecifierTooltip = value;
                this.OnPropertyChanged("DivisionSpecifierTooltip");
            }
        }

        public string FullFilePath
        {
            get
            {
                return this.fullFilePath;
            }
            set
            {
                if (this.fullFilePath == value) return;
                this.fullFilePath = value;
                this.OnPropertyChanged("FullFilePath");
            }
        }
        public string SectionScope
        {
            get
            {
                return this.sectionScope;
            }
            set
            {
                if (this.sectionScope == value) return;
                this.sectionScope = value;
                this.OnPropertyChanged("SectionScope");
            }
        }

        public string SectionTitle
        {
            get
            {
                return this.sectionTitle;
            }
            set
            {
                if (this.sectionTitle == value) return;
                this.sectionTitle = value;
                this.OnPropertyChanged("SectionTitle");
            }
        }

        public string SectionSpecifier
        {
            get
            {
                return this.sectionSpecifier;
            }
            set
            {
                if (this.sectionSpecifier == value) return;
                this.sectionSpecifier = value;
                this.OnPropertyChanged("SectionSpecifier");
            }
        }

        public string SectionSource
        {
            get
            {
                return this.sectionSource;
            }
            set
            {
                if (this.sectionSource == value) return;
                this.sectionSource = value;
                this.OnPropertyChanged("SectionSource");
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Replaces the section's stored title with the edited SectionTitle inside the &lt;STL&gt;
        /// tag of the file at FullFilePath. It returns true only when at least one replacement was
        /// reported.
        /// </summary>
        internal bool SaveSectionTitle()
        {
            bool rv = false;
            try
            {
                // The replace settings must be stored before ReplaceTaggedText runs, because that
                // call takes no old or new text of its own. The old text comes from the parent's
                // LastSelectedSection, and the project's Revisions value is passed along with it.
                Launch.SaveSettingsForEditorReplaceTaggedText(Parent.LastSelectedSection.Title, SectionTitle, "<STL>", false, false, true, false, Parent.SelectedProject.Revisions);
                // A reported count of 0 leaves rv false. For example, a count of 2 returns true.
                if (Launch.ReplaceTaggedText(this.FullFilePath) > 0) rv = true;

            }
            catch (Exception ex) { ErrorLog.LogException(ex); }
            return rv;
        }

        // SaveSectionScope methods

        internal bool SaveSectionScope()
        {
            // This is the same two-step save as SaveSectionTitle, but it swaps the stored Scope
            // for SectionScope inside the <SCP> tag.
            bool rv = false;
            try
            {
                Launch.SaveSettingsForEditorReplaceTaggedText(Parent.LastSelectedSection.Scope, SectionScope, "<SCP>", false, false, true, false, Parent.SelectedProject.Revisions);
                // The save counts as successful only when ReplaceTaggedText reports more than zero
                // replacements in FullFilePath.
                if (Launch.ReplaceTaggedText(this.FullFilePath) > 0) rv = true;

            }
            catch (Exception ex) { ErrorLog.LogException(ex); }
            return rv;
        }

        #endregion

    }
}
