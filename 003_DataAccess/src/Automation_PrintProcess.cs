/*
 * Holds every option for one print or publish run as settable properties, and reports each real
 * change through PropertyChanged. Each setter compares the incoming value with its backing field
 * and returns early when they are equal. Otherwise it stores the value and then raises the event
 * with the property's own name, so subscribers get one notification per actual change and none for
 * repeated assignments. The class enforces no rules between properties: flags that look exclusive,
 * page ranges and folder choices are stored exactly as given, and any checking is left to the code
 * that reads the object. A new instance starts with every bool false, every int 0, and every
 * string and list null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Implementing INotifyPropertyChanged lets any subscriber, such as a data binding, follow
    /// edits to these options without polling. Every property below follows the same guard, store,
    /// notify pattern. A new option should copy that pattern so it also reports changes.
    /// </summary>
    public class PrintProcess : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as null, so the printer choice is unset until something assigns it.
        /// </summary>
        private string printer;
        public string Printer {
            get { return printer; }
            set
            {
                // String == compares by value and ordinal, so assigning "A" twice raises the event
                // only once. Null to null is treated as equal and raises nothing, while null to ""
                // counts as a change. The early return also stops a subscriber that writes the
                // same value back from setting off an endless chain of notifications.
                if (printer == value) return;
                printer = value;
                // The event fires after the field is stored, so a handler that reads Printer sees
                // the new value.
                RaisePropertyChanged("Printer");
            }
        }

        /// <summary>
        /// AllSections and PrintProcessSections are separate fields with no link between them, so
        /// both can be true or both false at once. Deciding which one wins is left to the code that
        /// reads them.
        /// </summary>
        private bool allSections;
        public bool AllSections {
            get { return allSections; }
            set
            {
                if (allSections == value) return;
                allSections = value;
                RaisePropertyChanged("AllSections");
            }
        }

        /// <summary>
        /// Setting this flag changes neither AllSections nor SelectedSections. Each of the three
        /// keeps its own value.
        /// </summary>
        private bool printProcessSections;
        public bool PrintProcessSections {
            get { return printProcessSections; }
            set
            {
                if (printProcessSections == value) return;
                printProcessSections = value;
                RaisePropertyChanged("PrintProcessSections");
            }
        }

        private bool renumberParagraphs;
        public bool RenumberParagraphs {
            get { return renumberParagraphs; }
            set
            {
                if (renumberParagraphs == value) return;
                renumberParagraphs = value;
                RaisePropertyChanged("RenumberParagraphs");
            }
        }

        /// <summary>
        /// The three reconcile flags below are independent switches. Each defaults to false, so a
        /// new instance asks for no reconciliation.
        /// </summary>
        private bool reconcileAddresses;
        public bool ReconcileAddresses {
            get { return reconcileAddresses; }
            set
            {
                if (reconcileAddresses == value) return;
                reconcileAddresses = value;
                RaisePropertyChanged("ReconcileAddresses");
            }
        }

        private bool reconcileReferences;
        public bool ReconcileReferences {
            get { return reconcileReferences; }
            set
            {
                if (reconcileReferences == value) return;
                reconcileReferences = value;
                RaisePropertyChanged("ReconcileReferences");
            }
        }

        private bool reconcileSubmitals;
        public bool ReconcileSubmitals {
            get { return reconcileSubmitals; }
            set
            {
                if (reconcileSubmitals == value) return;
                reconcileSubmitals = value;
                RaisePropertyChanged("ReconcileSubmitals");
            }
        }

        /// <summary>
        /// Null until assigned, so readers must handle a missing list as well as an empty one.
        /// </summary>
        private List<TreeItem> selectedSections;
        public List<TreeItem> SelectedSections {
            get { return selectedSections; }
            set
            {
                // For a List, == compares references, not contents. Calling Add or Remove on the
                // current list raises no event, and assigning the same instance back after
                // changing it is also silent. Only assigning a different list object notifies
                // subscribers.
                if (selectedSections == value) return;
                selectedSections = value;
                RaisePropertyChanged("SelectedSections");
            }
        }

        //Printing Reports....................................................
        private bool reportsAddressVerification;
        /// <summary>
        /// Each report flag stands alone and starts false, so a fresh instance requests no reports.
        /// Turning one on does not affect the others.
        /// </summary>
        public bool ReportsAddressVerification {
            get { return reportsAddressVerification; }
            set
            {
                if (reportsAddressVerification == value) return;
                reportsAddressVerification = value;
                // The string passed here must match the property name exactly. Subscribers that
                // filter by name, such as bindings, will miss changes if the two differ, so
                // renaming a property means updating this literal as well.
                RaisePropertyChanged("ReportsAddressVerification");
            }
        }

        private bool reportsReferenceVerification;
        public bool ReportsReferenceVerification {
            get { return reportsReferenceVerification; }
            set
            {
                if (reportsReferenceVerification == value) return;
                reportsReferenceVerification = value;
                RaisePropertyChanged("ReportsReferenceVerification");
            }
        }

        private bool reportsSubmitalVerification;
        public bool ReportsSubmitalVerification {
            get { return reportsSubmitalVerification; }
            set
            {
                if (reportsSubmitalVerification == value) return;
                reportsSubmitalVerification = value;
                RaisePropertyChanged("ReportsSubmitalVerification");
            }
        }

        private bool reportsAttachmentList;
        public bool ReportsAttachmentList {
            get { return reportsAttachmentList; }
            set
            {
                if (reportsAttachmentList == value) return;
                reportsAttachmentList = value;
                RaisePropertyChanged("ReportsAttachmentList");
            }
        }

        private bool reportsBracketVerification;
        public bool ReportsBracketVerification {
            get { return reportsBracketVerification; }
            set
            {
                if (reportsBracketVerification == value) return;
                reportsBracketVerification = value;
                RaisePropertyChanged("ReportsBracketVerification");
            }
        }

        private bool reportsSectionVerification;
        public bool ReportsSectionVerification {
            get { return reportsSectionVerification; }
            set
            {
                if (reportsSectionVerification == value) return;
                reportsSectionVerification = value;
                RaisePropertyChanged("ReportsSectionVerification");
            }
        }

        private bool reportsReferenceLocationList;
        public bool ReportsReferenceLocationList {
            get { return reportsReferenceLocationList; }
            set
            {
                if (reportsReferenceLocationList == value) return;
                reportsReferenceLocationList = value;
                RaisePropertyChanged("ReportsReferenceLocationList");
            }
        }

        private bool reportsSubmitalList;
        public bool ReportsSubmitalList {
            get { return reportsSubmitalList; }
            set
            {
                if (reportsSubmitalList == value) return;
                reportsSubmitalList = value;
                RaisePropertyChanged("ReportsSubmitalList");
            }
        }

        private bool reportsSubmitalRegister;
        public bool ReportsSubmitalRegister {
            get { return reportsSubmitalRegister; }
            set
            {
                if (reportsSubmitalRegister == value) return;
                reportsSubmitalRegister = value;
                RaisePropertyChanged("ReportsSubmitalRegister");
            }
        }

        private bool reportsTestRequirmentsList;
        public bool ReportsTestRequirmentsList {
            get { return reportsTestRequirmentsList; }
            set
            {
                if (reportsTestRequirmentsList == value) return;
                reportsTestRequirmentsList = value;
                RaisePropertyChanged("ReportsTestRequirmentsList");
            }
        }

        //TOC....................................................
        private bool projectTOCIncludewithScope;
        /// <summary>
        /// The underscore in the property name is part of the name. The literal raised below
        /// repeats it exactly, which keeps the notification matched to this property.
        /// </summary>
        public bool ProjectTOC_IncludewithScope {
            get { return projectTOCIncludewithScope; }
            set
            {
                if (projectTOCIncludewithScope == value) return;
                projectTOCIncludewithScope = value;
                RaisePropertyChanged("ProjectTOC_IncludewithScope");
            }
        }

        /// <summary>
        /// The with-scope and without-scope options are separate flags and can both be true.
        /// Nothing here requires that at least one is set.
        /// </summary>
        private bool projectTOCIncludewithoutScope;
        public bool ProjectTOC_IncludewithoutScope {
            get { return projectTOCIncludewithoutScope; }
            set
            {
                if (projectTOCIncludewithoutScope == value) return;
                projectTOCIncludewithoutScope = value;
                RaisePropertyChanged("ProjectTOC_IncludewithoutScope");
            }
        }

        private bool projectTOCIncludeDivision00;
        public bool ProjectTOC_IncludeDivision00 {
            get { return projectTOCIncludeDivision00; }
            set
            {
                if (projectTOCIncludeDivision00 == value) return;
                projectTOCIncludeDivision00 = value;
                RaisePropertyChanged("ProjectTOC_IncludeDivision00");
            }
        }

        /// <summary>
        /// Like the other table of contents flags, this starts false and is stored without
        /// reference to any other option.
        /// </summary>
        private bool projectTOCListUnusedDivisions;
        public bool ProjectTOC_ListUnusedDivisions {
            get { return projectTOCListUnusedDivisions; }
            set
            {
                if (projectTOCListUnusedDivisions == value) return;
                projectTOCListUnusedDivisions = value;
                RaisePropertyChanged("ProjectTOC_ListUnusedDivisions");
            }
        }

        private bool sectionTOCIncludewithScope;
        public bool SectionTOC_IncludewithScope {
            get { return sectionTOCIncludewithScope; }
            set
            {
                if (sectionTOCIncludewithScope == value) return;
                sectionTOCIncludewithScope = value;
                RaisePropertyChanged("SectionTOC_IncludewithScope");
            }
        }

        private bool sectionTOCIncludewithoutScope;
        public bool SectionTOC_IncludewithoutScope {
            get { return sectionTOCIncludewithoutScope; }
            set
            {
                if (sectionTOCIncludewithoutScope == value) return;
                sectionTOCIncludewithoutScope = value;
                RaisePropertyChanged("SectionTOC_IncludewithoutScope");
            }
        }

        /// <summary>
        /// This flag is stored independently of the two SectionTOC include flags above it.
        /// </summary>
        private bool sectionTOCCombineSections;
        public bool SectionTOC_CombineSections {
            get { return sectionTOCCombineSections; }
            set
            {
                if (sectionTOCCombineSections == value) return;
                sectionTOCCombineSections = value;
                RaisePropertyChanged("SectionTOC_CombineSections");
            }
        }

        //Other Options....................................................
        private bool printRTFCoverPage;
        /// <summary>
        /// The flags from here to UOM are single on or off settings. Apart from the equality guard,
        /// none of their setters has any side effect.
        /// </summary>
        public bool Print_RTFCoverPage {
            get { return printRTFCoverPage; }
            set
            {
                if (printRTFCoverPage == value) return;
                printRTFCoverPage = value;
                RaisePropertyChanged("Print_RTFCoverPage");
            }
        }

        private bool printSiDocs;
        public bool Print_SiDocs {
            get { return printSiDocs; }
            set
            {
                if (printSiDocs == value) return;
                printSiDocs = value;
                RaisePropertyChanged("Print_SiDocs");
            }
        }

        private bool printOmitHeaderFooterOtherDocs;
        public bool Print_OmitHeaderFooterOtherDocs {
            get { return printOmitHeaderFooterOtherDocs; }
            set
            {
                if (printOmitHeaderFooterOtherDocs == value) return;
                printOmitHeaderFooterOtherDocs = value;
                RaisePropertyChanged("Print_OmitHeaderFooterOtherDocs");
            }
        }

        /// <summary>
        /// This list holds Section items, while SelectedSections and SelectedWordDocs hold
        /// TreeItem. It follows the same reference-equality rule: changing its contents in place
        /// raises no event.
        /// </summary>
        private List<Section> selectedOtherDocs;
        public List<Section> SelectedOtherDocs {
            get { return selectedOtherDocs; }
            set
            {
                if (selectedOtherDocs == value) return;
                selectedOtherDocs = value;
                RaisePropertyChanged("SelectedOtherDocs");
            }
        }


        private bool showSectionDates;
        public bool ShowSectionDates {
            get { return showSectionDates; }
            set
            {
                if (showSectionDates == value) return;
                showSectionDates = value;
                RaisePropertyChanged("ShowSectionDates");
            }
        }


        private bool showNotes;
        public bool ShowNotes {
            get { return showNotes; }
            set
            {
                if (showNotes == value) return;
                showNotes = value;
                RaisePropertyChanged("ShowNotes");
            }
        }

        private bool showColor;
        public bool ShowColor {
            get { return showColor; }
            set
            {
                if (showColor == value) return;
                showColor = value;
                RaisePropertyChanged("ShowColor");
            }
        }

        private bool showRevisions;
        public bool ShowRevisions {
            get { return showRevisions; }
            set
            {
                if (showRevisions == value) return;
                showRevisions = value;
                RaisePropertyChanged("ShowRevisions");
            }
        }

        private bool showTags;
        public bool ShowTags {
            get { return showTags; }
            set
            {
                if (showTags == value) return;
                showTags = value;
                RaisePropertyChanged("ShowTags");
            }
        }

        private bool showTailorTags;
        public bool ShowTailorTags {
            get { return showTailorTags; }
            set
            {
                if (showTailorTags == value) return;
                showTailorTags = value;
                RaisePropertyChanged("ShowTailorTags");
            }
        }

        /// <summary>
        /// The value is stored without trimming or case folding. Changing "in" to "IN" therefore
        /// counts as a change and raises the event.
        /// </summary>
        private string uom;
        public string UOM {
            get { return uom; }
            set
            {
                if (uom == value) return;
                uom = value;
                RaisePropertyChanged("UOM");
            }
        }

        // Print Range
        private bool printRangeAllPages;
        /// <summary>
        /// Setting PrintRangeAllPages to true does not clear PrintRangeFrom or PrintRangeTo. Both
        /// keep their last values, and readers decide which setting applies.
        /// </summary>
        public bool PrintRangeAllPages {
            get { return printRangeAllPages; }
            set
            {
                if (printRangeAllPages == value) return;
                printRangeAllPages = value;
                RaisePropertyChanged("PrintRangeAllPages");
            }
        }

        /// <summary>
        /// No range check applies. A value of 10 for From and 3 for To is stored as given, and
        /// negative numbers are accepted too.
        /// </summary>
        private int printRangeFrom;
        public int PrintRangeFrom {
            get { return printRangeFrom; }
            set
            {
                // Because the field starts at 0, assigning 0 to a new instance raises no event.
                // The first notification comes only with a nonzero value.
                if (printRangeFrom == value) return;
                printRangeFrom = value;
                RaisePropertyChanged("PrintRangeFrom");
            }
        }

        private int printRangeTo;
        public int PrintRangeTo {
            get { return printRangeTo; }
            set
            {
                if (printRangeTo == value) return;
                printRangeTo = value;
                RaisePropertyChanged("PrintRangeTo");
            }
        }

        /// <summary>
        /// Stored independently of PrintRangeRestart. An int assignment cannot fail here, so the
        /// setter only compares, stores and notifies.
        /// </summary>
        private int printStartPageNumber;
        public int PrintStartPageNumber {
            get { return printStartPageNumber; }
            set
            {
                if (printStartPageNumber == value) return;
                printStartPageNumber = value;
                RaisePropertyChanged("PrintStartPageNumber");
            }
        }

        /// <summary>
        /// The two flags below are plain on or off options with the same guard-and-notify
        /// behaviour.
        /// </summary>
        private bool printRangeRestart;
        public bool PrintRangeRestart {
            get { return printRangeRestart; }
            set
            {
                if (printRangeRestart == value) return;
                printRangeRestart = value;
                RaisePropertyChanged("PrintRangeRestart");
            }
        }

        private bool printRangeOrphanControl;
        public bool PrintRangeOrphanControl {
            get { return printRangeOrphanControl; }
            set
            {
                if (printRangeOrphanControl == value) return;
                printRangeOrphanControl = value;
                RaisePropertyChanged("PrintRangeOrphanControl");
            }
        }

        /// <summary>
        /// Defaults to false. The setter has no link to the print range values.
        /// </summary>
        private bool printBlankPagesForDSPrinting;
        public bool PrintBlankPagesForDSPrinting {
            get { return printBlankPagesForDSPrinting; }
            set
            {
                if (printBlankPagesForDSPrinting == value) return;
                printBlankPagesForDSPrinting = value;
                RaisePropertyChanged("PrintBlankPagesForDSPrinting");
            }
        }

        /// <summary>
        /// TableBorders is a free-form string. No set of allowed values is checked, so any text,
        /// including null, is stored.
        /// </summary>
        private string tableBorders;
        public string TableBorders {
            get { return tableBorders; }
            set
            {
                if (tableBorders == value) return;
                tableBorders = value;
                RaisePropertyChanged("TableBorders");
            }
        }

        /// <summary>
        /// The default is 0, and the setter accepts zero or negative sizes. Any lower limit must be
        /// applied by the reader.
        /// </summary>
        private int tableFontSize;
        public int TableFontSize {
            get { return tableFontSize; }
            set
            {
                if (tableFontSize == value) return;
                tableFontSize = value;
                RaisePropertyChanged("TableFontSize");
            }
        }

        /// <summary>
        /// Each header and footer line is a separate nullable string. Clearing a line to null
        /// raises the event only when the stored value was not already null.
        /// </summary>
        private string headerLine1;
        public string HeaderLine1 {
            get { return headerLine1; }
            set
            {
                if (headerLine1 == value) return;
                headerLine1 = value;
                RaisePropertyChanged("HeaderLine1");
            }
        }

        private string headerLine2;
        public string HeaderLine2 {
            get { return headerLine2; }
            set
            {
                if (headerLine2 == value) return;
                headerLine2 = value;
                RaisePropertyChanged("HeaderLine2");
            }
        }

        /// <summary>
        /// Like FooterStartLine, this is an unchecked int with a default of 0.
        /// </summary>
        private int headerStartLine;
        public int HeaderStartLine {
            get { return headerStartLine; }
            set
            {
                if (headerStartLine == value) return;
                headerStartLine = value;
                RaisePropertyChanged("HeaderStartLine");
            }
        }

        private string footerLine1;
        public string FooterLine1 {
            get { return footerLine1; }
            set
            {
                if (footerLine1 == value) return;
                footerLine1 = value;
                RaisePropertyChanged("FooterLine1");
            }
        }

        private string footerLine2;
        public string FooterLine2 {
            get { return footerLine2; }
            set
            {
                if (footerLine2 == value) return;
                footerLine2 = value;
                RaisePropertyChanged("FooterLine2");
            }
        }

        private int footerStartLine;
        public int FooterStartLine {
            get { return footerStartLine; }
            set
            {
                if (footerStartLine == value) return;
                footerStartLine = value;
                RaisePropertyChanged("FooterStartLine");
            }
        }

        /// <summary>
        /// This flag and the one below are independent, so both can be true at the same time.
        /// </summary>
        private bool useHeadersFooterForReportsTOCs;
        public bool UseHeadersFooterForReportsTOCs {
            get { return useHeadersFooterForReportsTOCs; }
            set
            {
                if (useHeadersFooterForReportsTOCs == value) return;
                useHeadersFooterForReportsTOCs = value;
                RaisePropertyChanged("UseHeadersFooterForReportsTOCs");
            }
        }

        private bool useSIFirstFooterForReportsTOCs;
        /// <summary>
        /// The backing field name differs from the property name. The string raised below uses the
        /// property name, which is what subscribers match against.
        /// </summary>
        public bool UseSIFirstFooterReportsTOCs {
            get { return useSIFirstFooterForReportsTOCs; }
            set
            {
                if (useSIFirstFooterForReportsTOCs == value) return;
                useSIFirstFooterForReportsTOCs = value;
                RaisePropertyChanged("UseSIFirstFooterReportsTOCs");
            }
        }

        private bool doubleSpace;
        public bool DoubleSpace {
            get { return doubleSpace; }
            set
            {
                if (doubleSpace == value) return;
                doubleSpace = value;
                RaisePropertyChanged("DoubleSpace");
            }
        }

        // PDF Publish

        private bool publishToPDF;
        /// <summary>
        /// The PDF settings that follow are only stored here. PublishToPDF does not turn the
        /// related flags on or off when it changes.
        /// </summary>
        public bool PublishToPDF {
            get { return publishToPDF; }
            set
            {
                if (publishToPDF == value) return;
                publishToPDF = value;
                RaisePropertyChanged("PublishToPDF");
            }
        }

        /// <summary>
        /// SaveToPDFSubFolder and SaveToExternalPDFFolder are separate flags, so both or neither
        /// may be true. Each has its own folder string that keeps its value when the flag changes.
        /// </summary>
        private bool saveToPDFSubFolder;
        public bool SaveToPDFSubFolder {
            get { return saveToPDFSubFolder; }
            set
            {
                if (saveToPDFSubFolder == value) return;
                saveToPDFSubFolder = value;
                RaisePropertyChanged("SaveToPDFSubFolder");
            }
        }

        /// <summary>
        /// The text is stored as given, without any path validation or normalization. Even a change
        /// that differs only in letter case raises the event.
        /// </summary>
        private string pdfSubFolderToSaveTo;
        public string PdfSubFolderToSaveTo {
            get { return pdfSubFolderToSaveTo; }
            set
            {
                if (pdfSubFolderToSaveTo == value) return;
                pdfSubFolderToSaveTo = value;
                RaisePropertyChanged("PdfSubFolderToSaveTo");
            }
        }

        private bool saveToExternalPDFFolder;
        public bool SaveToExternalPDFFolder {
            get { return saveToExternalPDFFolder; }
            set
            {
                if (saveToExternalPDFFolder == value) return;
                saveToExternalPDFFolder = value;
                RaisePropertyChanged("SaveToExternalPDFFolder");
            }
        }

        /// <summary>
        /// Null by default. Turning SaveToExternalPDFFolder on does not fill this in.
        /// </summary>
        private string externalPDFFolderToSaveTo;
        public string ExternalPDFFolderToSaveTo {
            get { return externalPDFFolderToSaveTo; }
            set
            {
                if (externalPDFFolderToSaveTo == value) return;
                externalPDFFolderToSaveTo = value;
                RaisePropertyChanged("ExternalPDFFolderToSaveTo");
            }
        }

        private bool retainExistingPDFFiles;
        public bool RetainExistingPDFFiles {
            get { return retainExistingPDFFiles; }
            set
            {
                if (retainExistingPDFFiles == value) return;
                retainExistingPDFFiles = value;
                RaisePropertyChanged("RetainExistingPDFFiles");
            }
        }

        /// <summary>
        /// The two bookmark numbering flags below keep their values whatever BookmarkSections
        /// holds, so they may be true while BookmarkSections is false.
        /// </summary>
        private bool bookmarkSections;
        public bool BookmarkSections {
            get { return bookmarkSections; }
            set
            {
                if (bookmarkSections == value) return;
                bookmarkSections = value;
                RaisePropertyChanged("BookmarkSections");
            }
        }

        private bool bookmarkAddSectionNumberToSectionBookMark;
        public bool BookmarkAddSectionNumberToSectionBookMark {
            get { return bookmarkAddSectionNumberToSectionBookMark; }
            set
            {
                if (bookmarkAddSectionNumberToSectionBookMark == value) return;
                bookmarkAddSectionNumberToSectionBookMark = value;
                RaisePropertyChanged("BookmarkAddSectionNumberToSectionBookMark");
            }
        }

        private bool bookmarkAddSectionNumberToSectionTOC;
        public bool BookmarkAddSectionNumberToSectionTOC {
            get { return bookmarkAddSectionNumberToSectionTOC; }
            set
            {
                if (bookmarkAddSectionNumberToSectionTOC == value) return;
                bookmarkAddSectionNumberToSectionTOC = value;
                RaisePropertyChanged("BookmarkAddSectionNumberToSectionTOC");
            }
        }

        /// <summary>
        /// The two CombineToOnePDF options below do not depend on this flag in this class. Each
        /// keeps its own stored value.
        /// </summary>
        private bool combineToOnePDF;
        public bool CombineToOnePDF {
            get { return combineToOnePDF; }
            set
            {
                if (combineToOnePDF == value) return;
                combineToOnePDF = value;
                RaisePropertyChanged("CombineToOnePDF");
            }
        }

        private bool combineToOnePDFIncludeProjectTOC;
        public bool CombineToOnePDFIncludeProjectTOC {
            get { return combineToOnePDFIncludeProjectTOC; }
            set
            {
                if (combineToOnePDFIncludeProjectTOC == value) return;
                combineToOnePDFIncludeProjectTOC = value;
                RaisePropertyChanged("CombineToOnePDFIncludeProjectTOC");
            }
        }

        /// <summary>
        /// The event name repeats the property's spelling exactly. Renaming one without the other
        /// breaks name-based subscribers.
        /// </summary>
        private bool combineToOnePDFCreateSepatateTOC;
        public bool CombineToOnePDFCreateSepatateTOC {
            get { return combineToOnePDFCreateSepatateTOC; }
            set
            {
                if (combineToOnePDFCreateSepatateTOC == value) return;
                combineToOnePDFCreateSepatateTOC = value;
                RaisePropertyChanged("CombineToOnePDFCreateSepatateTOC");
            }
        }

        /// <summary>
        /// A plain flag with no side effect in its setter.
        /// </summary>
        private bool useGhostScript;
        public bool UseGhostScript {
            get { return useGhostScript; }
            set
            {
                if (useGhostScript == value) return;
                useGhostScript = value;
                RaisePropertyChanged("UseGhostScript");
            }
        }

        // Publish to Word

        private bool publishToWord;
        /// <summary>
        /// The Word settings mirror the PDF group: each flag stands alone, and PublishToWord has no
        /// effect on the others.
        /// </summary>
        public bool PublishToWord {
            get { return publishToWord; }
            set
            {
                if (publishToWord == value) return;
                publishToWord = value;
                RaisePropertyChanged("PublishToWord");
            }
        }

        private bool combineToOneDoc;
        public bool CombineToOneDoc {
            get { return combineToOneDoc; }
            set
            {
                if (combineToOneDoc == value) return;
                combineToOneDoc = value;
                RaisePropertyChanged("CombineToOneDoc");
            }
        }

        private bool includeTOCinWordDoc;
        public bool IncludeTOCinWordDoc {
            get { return includeTOCinWordDoc; }
            set
            {
                if (includeTOCinWordDoc == value) return;
                includeTOCinWordDoc = value;
                RaisePropertyChanged("IncludeTOCinWordDoc");
            }
        }

        /// <summary>
        /// This list follows the same reference-equality rule as SelectedSections. To notify
        /// subscribers about changed contents, assign a new list instance.
        /// </summary>
        private List<TreeItem> selectedWordDocs;
        public List<TreeItem> SelectedWordDocs {
            get { return selectedWordDocs; }
            set
            {
                if (selectedWordDocs == value) return;
                selectedWordDocs = value;
                RaisePropertyChanged("SelectedWordDocs");
            }
        }

        /// <summary>
        /// This is null until someone subscribes. Until then, RaisePropertyChanged does nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter calls this only after storing the new value. Because it is protected
        /// virtual, a subclass can override it to add behaviour for every property at once, and can
        /// call it for names of its own.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a call on null. The handlers that were subscribed
            // when it was read still run, synchronously, on the thread that called the setter.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
