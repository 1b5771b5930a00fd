/*
 * Holds the application's fixed settings in one static class: numeric limits and flags, bare file
 * names, registry subkey paths, web address templates, and dictionaries of default values for icon
 * colours, column layouts, registry entries and editor INI entries. Every member is static and is
 * set up when the type is first touched. As a result, building the icon-colour dictionary runs
 * Extensions.HashtagColor during type initialisation, and any exception there would surface as a
 * TypeInitializationException on first use of Defaults. Fields that are not const are writable and
 * shared, so any caller's change to a field, a dictionary entry or an array element is seen
 * everywhere in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    public static class Defaults
    {
        #region Constants

        public const int READ_NONE = 0;
        public const int READ_EDITOR = 1;
        public const int READ_COMMENTSANDEDITOR = 2;
        /// <summary>
        /// Sizes both generated collections below: DEFAULTSPECIFIERS gets exactly this many entries
        /// and DISABLEDDIVISIONSMF95 gets this many consecutive numbers, so changing it changes
        /// both.
        /// </summary>
        public const int NUMBEROFDIVISIONS = 50;
        public const int MAXSECTIONNAMELENGTH = 14;
        public const int MAXFAILURECOUNT = 5;
        public const short MasterType = 0;
        public const short JobType = 1;

        /// <summary>
        /// The classic Windows path length limit of 260 characters, counting the terminating null.
        /// </summary>
        public const uint MAX_PATH = 260;
        public const int MAX_PSTILL_MESSAGE_BUF = 16382;

        public const int MAX_SEC_TITLE = 299;

        public const int REC_SEC_TITLE = 64;
        public const int MAX_SEC_SUMMARY = 100;

        public const int EXPLORER_COLUMN_COUNT = 12;

        /// <summary>
        /// Plain file names with no directory part, so they must be joined with a folder before
        /// they can be opened.
        /// </summary>
        public const string WORDSPEC_FILE_NAME = "WrdSpc_4_G.dot";    
        public const string MYCOMPUTER = "My Computer";
        public const string LASTPRINT = "lastprnt.dft";
        public const string JOBPRINTFILE = "wjob.dft";
        public const string MSTRPRINTFILE = "wmaster.dft";
        public const string LOCALSUPPADDRFILE = "suppAddr.ref";
        public const string LOCALSUPPREFFILE = "supp.ref";        
        public const string InstalledViaMSIFile = "MSIInstall.txt";        
        public const string InstalledViaExeFile = "SIExeInstall.txt";        
        public const string InstallSILiteFile = "SILite.txt";
        public const string SIEULA = "SiEULA.rtf";        
        public const string SILiteUserAgree = "SILiteVersion";
        public const string PDFFileLocator = "SiPDFDir.hdr";
        public const string WordFileLocator = "SiWSPDir.hdr";

        /// <summary>
        /// Registry subkey paths written as verbatim strings so the backslashes stay literal; none
        /// includes a root key, so whoever opens them must supply one.
        /// </summary>
        public const string ApplicationSettingHive = @"Software\SpecsIntact\FrontEnd\Settings";
        public const string FindJobsOrMastersHive = @"Software\SpecsIntact\FrontEnd\FindJobsOrMasters";
        public const string ImmutableRegistryHive = @"Software\SpecsIntact\FrontEnd\Immutable";
        public const string HKLMHive = @"Software\SpecsIntact\Settings";
        public const string WordSpecRegistryHive = @"Software\SpecsIntact\WordSpec";        
        public const string ColumnsHive = @"Software\SpecsIntact\FrontEnd\Columns";

        /// <summary>
        /// Fifteen division numbers in ascending order, each below NUMBEROFDIVISIONS; being a
        /// public array, its elements can be changed by any caller.
        /// </summary>
        public static int[] DISABLEDDIVISIONS = new int[] { 15, 16, 17, 18, 19, 20, 24, 29, 30, 36, 37, 38, 39, 47, 49 };

        /// <summary>
        /// Enumerable.Range takes a start and a count, not an end, so this yields 50 consecutive
        /// numbers from 17 through 66.
        /// </summary>
        public static int[] DISABLEDDIVISIONSMF95 = Enumerable.Range(17, Defaults.NUMBEROFDIVISIONS).ToArray();

        /// <summary>
        /// Fifty empty strings at indexes 0 to 49; the lambda ignores its argument, so every entry
        /// is string.Empty.
        /// </summary>
        public static string[] DEFAULTSPECIFIERS = Enumerable.Range(0, Defaults.NUMBEROFDIVISIONS).Select(i => { return string.Empty; }).ToArray();
        
        public static string SISectionDocType = @"SEC";
        public static string siDownloadFile = @"DownloadFile";
        public static string siDownloadFileErr = @"DownloadFileErr";
        public static string siDownloadFileSize = @"DownloadFileSize";
        public static string siDownloadDir = @"SIDownloadDir";
        /// <summary>
        /// Only a prefix: it declares windows-1252 encoding and opens a DOC root element with a
        /// schema location attribute, but has no closing tag, so content and the closing tag must
        /// be appended after it.
        /// </summary>
        public static string SI_DOC_PROLOGUE = "<?xml version=\"1.0\" encoding=\"windows-1252\"?><DOC xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"https://schemas.example/sidownloads/xml/specsintactDOC.xsd\">\n";
        /// <summary>
        /// Composite format string whose {0} placeholder is filled through string.Format.
        /// </summary>
        public static string siCountURL = "https://www.portal.example/tools/specsintact/SICount.php?specsintactuser={0}";
        public static string siVersionInfoURL = "https://www.portal.example/tools/specsintact/";
        public static string siDownloadURL = "https://www.portal.example/tools/specsintact/SIdownload.php";
        public static string siWebSiteMain = "https://www.portal.example/home/specsintact";
        public static string siHelpCenter = "https://www.portal.example/tools/specsintact/SIhelp.php";
        public static string siUFGSCCRMain = "https://www.portal.example/tools/specsintact/UFGSCCR.php";
        public static string siUFGSChangesMain = "https://www.portal.example/tools/specsintact/UFGSHistory.php";
        /// <summary>
        /// The two per-section addresses end in an open query parameter, so a value is appended
        /// directly to them.
        /// </summary>
        public static string siUFGSCCRSection = "https://www.portal.example/tools/specsintact/UFGSCCR.php?ufgs=";
        public static string siUFGSChangesSection = "https://www.portal.example/tools/specsintact/UFGSHistory.php?ufgs=";
        public static string siVersionInfoFilename = "siversion2.txt";
        public static string siVersionInfoAltFilename = "sialtversion2.txt";
        public static string siAltFileRegistryString = "UseAlternateUFGSURL";
        public static string siLastSearch = "LastSearch";
        public static string siLastFindProject = "siLastFindProject";
        public static string siLastReplace = "LastReplace";
        public static string siSearchResult = "SearchResult";
        public static string siSearchWholeWord = "Search Whole Word";
        public static string siSearchIgnoreCase = "Ignore Upper and Lower";
        public static string siSearchExRedlines = "SearchExcludeRedlines";
        public static string siSearchExNotes = "SearchExcludeNotes";
        public static string siSearchNegative = "SearchNegativeFind";
        public static string siReplaceMarkRev = "Mark Revisions";
        public static string siTagSearch = "TagSearch";
        public static string siTagReplace = "TagReplace";
        public static string siTagTextSearch = "TagTextSearch";
        public static string siTagTextReplace = "TagTextReplace";
        public static string siReplaceAll = "ReplaceAll";        
        public static string siSOLVENOEmailAddress = "helpdesk@mail.example";          
        /// <summary>
        /// Starts with a backslash so it can be concatenated straight onto a directory path without
        /// adding a separator.
        /// </summary>
        public static string siUMRLLocalDateFilewithBackslash = @"\locUMRLDate.txt";
        /// <summary>
        /// One PRINTINFO instance created at type initialisation and shared by every caller through
        /// this field.
        /// </summary>
        public static PRINTINFO printInfo = new PRINTINFO();

        #endregion Constants

        #region Dictionary-type Properties

        /// <summary>
        /// Maps each icon category to a colour string. Entries given as PictureNumbers go through
        /// the KnownColor cast and the others through Color.FromName. Both give lowercase ARGB hex,
        /// which is #ff followed by six digits for an opaque colour.
        /// </summary>
        public static Dictionary<string, string> DefaultIconColors = new Dictionary<string, string>
        {
            {"DisconnectedMastersRGB",      Extensions.HashtagColor(PictureNumbers.PIC_TURQUOISE)},
            {"ExportedFilesRGB",            Extensions.HashtagColor("Indigo")},
            {"JobFoldersRGB",               Extensions.HashtagColor("MediumSeaGreen")},
            {"MasterFoldersRGB",            Extensions.HashtagColor("CornflowerBlue")},
            {"OtherDocsRGB",                Extensions.HashtagColor("YellowGreen")},
            {"PDFFilesRGB",                 Extensions.HashtagColor("Firebrick")},
            {"PDFFoldersRGB",               Extensions.HashtagColor(PictureNumbers.PIC_FOLDER_COLOR)},
            {"PrintFilesRGB",               Extensions.HashtagColor("DarkGreen")},
            {"PRNFoldersRGB",               Extensions.HashtagColor(PictureNumbers.PIC_FOLDER_COLOR)},
            {"ReportsRGB",                  Extensions.HashtagColor("Gray")},
            {"SectionsRGB",                 Extensions.HashtagColor("DarkCyan")},
            {"TableContentsRGB",            Extensions.HashtagColor("Orchid")},
            {"WordDocsRGB",                 Extensions.HashtagColor("RoyalBlue")},
            {"WSPECFoldersRGB",             Extensions.HashtagColor(PictureNumbers.PIC_FOLDER_COLOR)}
        };

        /// <summary>
        /// Each value is a comma-separated list of alternating column title and width, so Jobs
        /// describes eight columns, Name at 130, Job Title at 350 and so on; readers must take the
        /// items two at a time, and a title containing a comma would break the pairing.
        /// </summary>
        public static Dictionary<string, string> DefaultFrontEndColumns = new Dictionary<string, string>
        {
            {"Jobs",                            "Name,130,Job Title,350,Lead Specifier,150,Date Created,100,Project Status,100,Contract,100,Location,120,Path to Project,170"},
            {"Sections",                        "Name,100,Title,300,Section Date,140,Date Modified,100"},
            {"Processed Files",                 "Name,120,Title,250,Date Modified,100"},
            {"PDF Files",                       "Name,120,Title,250,Date Modified,100"},
            {"Masters",                         "Name,130,Master Title,250,Specifier,150,Date Created,100,Path to Project,170"},
            {"Word Files",                      "Name,120,Title,250,Date Modified,100"},
            {"Result Files",                    "Name,149,Title,350,Date Modified,100,Section Date,100,Preparing Activity,100,Occurrences,75"},
            {"Exported Files",                  "Name,120,Date Modified,100"}
        };

        #endregion Dictionary-type Properties

        /// <summary>
        /// Single mail setting, stored as the text "1" rather than a number.
        /// </summary>
        public static Dictionary<string, string> DefaultFrontEndMail = new Dictionary<string, string>
        {
            {"Enabled",                         "1"},
        };

        /// <summary>
        /// Values are typed object but every one holds a string: the flags are the text "True" or
        /// "False" and the view values are digits in text, so readers must parse or compare strings
        /// rather than cast to bool or int.
        /// </summary>
        public static Dictionary<string, object> UnchangableFrontEndSettings = new Dictionary<string, object>
        {
            {"Post Files",                      "True"},
            {"Allow Drag",                      "True"},
            {"Keep16Current",                   "False"},
            {"ForceSource",                     "False"},
            {"EnableSaveAll",                   "True"},
            {"Wizards",                         "False"},
            {"Connected Masters Only",          "True"},
            {"Jobs Node",                       "True"},
            {"Masters Node",                    "True"},
            {"SpecsIntact Version",              string.Empty},
            {"AppPath",                          string.Empty},
            {"DownloadFile",                     string.Empty},
            {"DownloadFileErr",                  string.Empty},
            {"DownloadFileSize",                 string.Empty},
            {"ProjectView",                     "0"},
            {"ViewMode",                        "3"}

        };
        
        /// <summary>
        /// Single entry giving a default masters folder as an absolute path on drive C.
        /// </summary>
        public static Dictionary<string, string> DefaultLocations = new Dictionary<string, string>
        {
            {"MastersPath",        @"C:\sisgml\working\Masters"}
        };

        /// <summary>
        /// Twelve address and contact keys, each defaulting to an empty string.
        /// </summary>
        public static Dictionary<string, string> DefaultChangeRequest = new Dictionary<string, string>
        {
            {"Addr1",           string.Empty},             
            {"Addr2",           string.Empty},             
            {"City",            string.Empty},             
            {"Company",         string.Empty},            
            {"Country",         string.Empty},            
            {"EMail",           string.Empty},            
            {"Fax",             string.Empty},            
            {"Name",            string.Empty},            
            {"Office",          string.Empty},            
            {"Phone",           string.Empty},            
            {"State",           string.Empty},            
            {"Zip",             string.Empty}             
        };

        /// <summary>
        /// Mixes two boolean styles: most flags are the text "True" while the two update checks use
        /// "1", so each key must be read in its own format; the path entries default to empty.
        /// </summary>
        public static Dictionary<string, string> DefaultRegistrySettings = new Dictionary<string, string>
        {
            {"Re-Open Last",             "True"},    
            {"ConfirmFileOps",           "True"},    
            {"NoSpecsForUnusedDivs",     "True"},    
            {"KeepLastSelectedPrinter",  "True"},
            {"Check For New UFGS",       "1"},       
            {"Check For New Software",   "1"},       
            {"UMRL Path",                string.Empty},
            {"Supp Ref Path",            string.Empty},
            {"Ini Files Path",           string.Empty},
            {"PDF Work Path",            string.Empty},
            {"Last-Used Project",        string.Empty},
            {"Templates Path",           string.Empty}
        };

        /// <summary>
        /// Seven editor INI flags, each defaulting to the text "1".
        /// </summary>
        public static Dictionary<string, string> DefaultSIEditorINISettings = new Dictionary<string, string>
        {
            {"CHECKFORNEWUMRL",                           "1"},
            {"SHOWTAILORDIALOGONEDIT",                    "1"},   
            {"WarnIfProcessOnlyWithPublishSelected",      "1"},   
            {"FASTNETWORKLOAD",                           "1"},   
            {"FASTPULLNOSI4COMPAT",                       "1"},   
            {"USEXMLFORMAT",                              "1"},   
            {"CONVERTHEX14FORXML",                        "1"}    
        };

    }
}
