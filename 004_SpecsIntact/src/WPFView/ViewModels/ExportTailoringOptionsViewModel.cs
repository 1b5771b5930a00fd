/*
 * View model for a dialog that exports a job's or master's tailoring options to a comma-delimited
 * .txt file, a web .htm file, or both, in a chosen folder, and can mail the results through MAPI.
 * ParameterInfo must run first: it stores the parent window info and loads application settings.
 * WindowLoaded then fills defaults from those settings, so the order of these two calls matters.
 * The OK command saves the file name and options, validates them, and calls CreateFile. CreateFile
 * hands every option to the export repository, asks before overwriting existing files, writes the
 * chosen formats, reports the result and can send the files by email. The fields overwrite and
 * folderChanged carry state from CheckFileExistence and DestinationPathSelect into CreateFile and
 * FilesCreatedmsg.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
  /// <summary>
  /// Checkbox and radio state is kept in the fields below, and the relay commands call the private
  /// routines in the Subroutines region.
  /// </summary>
  public class ExportTailoringOptionsViewModel : DialogViewModelBase
  {
    private string winTitle;
    IHelpRepository helpRepository;
    IDialogService dialogService;
    IExportTailoingRepository exportRepository;


    /// <summary>
    /// Parameterless constructor that builds the concrete repositories and resolves the dialog
    /// service from ServiceLocator.
    /// </summary>
    public ExportTailoringOptionsViewModel()
      : this(new ExportTailoringRepository(), new HelpRepository(), ServiceLocator.Resolve<IDialogService>())
    {
    }

    //ctor
    public ExportTailoringOptionsViewModel(IExportTailoingRepository exportRepository, IHelpRepository helpRepository,
      IDialogService dialogService)
    {
      this.exportRepository = exportRepository;
      this.helpRepository = helpRepository;
      this.dialogService = dialogService;
      // Registers ValidateData as the base class's input-evaluation delegate, the same check that
      // OKButtonClick runs before exporting.
      EvaluateInputData = ValidateData;
    }

  private bool createWebFileChecked;
    private bool useColorNone;
    private bool useColorChecked;
    private bool useColor;
    private bool isDoNotColorRows;
    private bool isBySectionNumber;
    private bool isEveryNumRow;
    private bool commaDelimitedFileChecked;
    private bool emailFileChecked;
    private string tailoringOptionData;
    private string folderPath;
    private int rowNumber;
    private RelayCommand destinationPathCommand;
    private RelayCommand showHelpCommand;
    private RelayCommand okButtonCommand;
    private RelayCommand windowLoaded;
    private RelayCommand folderPathDblClkCommand;
    private WindowParameterPasser parentWindowInfo;
    /// <summary>
    /// Set by CheckFileExistence and read by CreateFile right after it; Cancel means no file is
    /// written and the dialog stays open.
    /// </summary>
    private MessageBoxResult overwrite;
    private bool specifyFileName;
    private string emailVisibility;
    /// <summary>
    /// Becomes true only after the user browses to a different folder; FilesCreatedmsg uses it to
    /// choose between "the exported files folder" and "the folder".
    /// </summary>
    private bool folderChanged;
    /// <summary>
    /// Loaded in ParameterInfo and read by SetDialogOptions during WinLoaded, so ParameterInfo must
    /// be called before the window loads.
    /// </summary>
    private ApplicationSettings appSettings;
    #region Accessors
    private MainWindowViewModel parent;
    /// <summary>
    /// The getter is private; within this class the parent is only used as the owner of the "Some
    /// Files Not Sent" warning.
    /// </summary>
    public MainWindowViewModel Parent
    {
      private get { return parent; }
      set
      {
        if (parent == value)
          return;
        parent = value;
      }
    }

    public bool CreateWebFileChecked
    {
      get { return createWebFileChecked; }
      set
      {
        if (createWebFileChecked == value)
          return;
        createWebFileChecked = value;
        OnPropertyChanged("CreateWebFileChecked");
        // IsWebOrCVSSelected is computed and has no setter, so each format checkbox setter must
        // raise its change notice itself.
        NotifyPropertyChanged(() => IsWebOrCVSSelected);
      }
    }

    public bool UseColorNone
    {
      get { return useColorNone; }
      set
      {
        if (useColorNone == value)
          return;
        // UseColorNone and UseColor act as a radio pair over the single UseColorChecked flag; only
        // a switch to true changes that flag, and setting this one to false leaves it alone.
        if (value)
          UseColorChecked = false;
        useColorNone = value;
        OnPropertyChanged("UseColorNone");
      }
    }

    public bool UseColorChecked
    {
      get { return useColorChecked; }
      set
      {
        if (useColorChecked == value)
          return;
        useColorChecked = value;
        OnPropertyChanged("UseColorChecked");
      }
    }

    public bool UseColor
    {
      get { return useColor; }
      set
      {
        if (useColor == value)
          return;
        // Turning coloring on sets the flag that CreateFile and SaveSettings actually read.
        if (value)
          UseColorChecked = true;
        useColor = value;
        OnPropertyChanged("UseColor");
      }
    }

    public bool CommaDelimitedFileChecked
    {
      get { return commaDelimitedFileChecked; }
      set
      {
        if (commaDelimitedFileChecked == value)
          return;
        commaDelimitedFileChecked = value;
        OnPropertyChanged("CommaDelimitedFileChecked");
        NotifyPropertyChanged(() => IsWebOrCVSSelected);
      }
    }

    public bool EmailFileChecked
    {
      get { return emailFileChecked; }
      set
      {
        if (emailFileChecked == value)
          return;
        emailFileChecked = value;
        OnPropertyChanged("EmailFileChecked");
      }
    }

    public bool IsDoNotColorRows
    {
      get { return isDoNotColorRows; }
      set
      {
        if (isDoNotColorRows == value)
          return;
        isDoNotColorRows = value;
        OnPropertyChanged("IsDoNotColorRows");
      }
    }

    public bool IsBySectionNumber
    {
      get { return isBySectionNumber; }
      set
      {
        if (isBySectionNumber == value)
          return;
        // Choosing a row-coloring pattern implies coloring, so it also sets UseColorChecked.
        if(value)
          UseColorChecked = true;
        isBySectionNumber = value;
        OnPropertyChanged("IsBySectionNumber");
      }
    }

    public bool IsEveryNumRow
    {
      get { return isEveryNumRow; }
      set
      {
        if (isEveryNumRow == value)
          return;
        // Same as IsBySectionNumber: picking "every N rows" turns coloring on.
        if(value)
          UseColorChecked = true;
        isEveryNumRow = value;
        OnPropertyChanged("IsEveryNumRow");
      }
    }

    public string TailoringOptionData
    {
      get { return tailoringOptionData; }
      set
      {
        if (tailoringOptionData == value)
          return;
        tailoringOptionData = value;
        OnPropertyChanged("TailoringOptionData");
      }
    }

    public string FolderPath
    {
      get { return folderPath; }
      set
      {
        if (folderPath == value)
          return;
        folderPath = value;
        OnPropertyChanged("FolderPath");
      }
    }

    public string WinTitle
    {
      get { return winTitle; }
      set
      {
        if (winTitle == value)
          return;
        winTitle = value;
        OnPropertyChanged("WinTitle");
      }
    }

    public int RowNumber
    {
      get { return rowNumber; }
      set
      {
        if (rowNumber == value)
          return;
        // Values below 1 are stored as 1; for example -3 or 0 becomes 1. The equality test uses
        // the raw value, so setting 0 while the field is already 1 still raises PropertyChanged,
        // and the view shows 1 again.
        rowNumber = Math.Max(1, value);
        OnPropertyChanged("RowNumber");
      }
    }

    /// <summary>
    /// True when at least one output format is chosen.
    /// </summary>
    public bool IsWebOrCVSSelected
    {
      get { return CreateWebFileChecked || CommaDelimitedFileChecked; }
    }

    public bool SpecifyFileName
    {
      get { return specifyFileName; }
      set
      {
        if (specifyFileName == value) return;
        specifyFileName = value;
        OnPropertyChanged("SpecifyFileName");
      }
    }

    /// <summary>
    /// Holds the text "Visible" or "Hidden", set in WinLoaded from the email type.
    /// </summary>
    public string EmailVisibility
    {
      get { return emailVisibility; }
      set
      {
        if (emailVisibility == value)
          return;
        emailVisibility = value;
        NotifyPropertyChanged(() => EmailVisibility);
      }
    }
    #endregion

    #region Relay Command Properties
    /// <summary>
    /// Each command is created on first access and cached, so every binding gets the same instance.
    /// </summary>
    public RelayCommand DestinationPathCommand
    {
      get
      {
        return destinationPathCommand ??
               (destinationPathCommand = new RelayCommand(() => DestinationPathSelect()));
      }
    }

    public RelayCommand OKButtonCommand
    {
      get
      {
        return okButtonCommand ??
               (okButtonCommand = new RelayCommand(() => OKButtonClick()));
      }
    }

    public RelayCommand ShowHelpCommand
    {
      get
      {
        return showHelpCommand ??
               (showHelpCommand = new RelayCommand(ShowHelp));
      }
    }

    public RelayCommand WindowLoaded
    {
      get
      {
        return windowLoaded ??
               (windowLoaded = new RelayCommand(WinLoaded));
      }
    }

    public RelayCommand FolderPathDblClkCommand
    {
      get
      {
            return folderPathDblClkCommand ??
               (folderPathDblClkCommand = new RelayCommand(OpenFolderPath));
      }
    }
    #endregion

    #region Subroutines

    /// <summary>
    /// Lets the user change the output folder. The user must first confirm a warning, and an empty
    /// browse result changes nothing.
    /// </summary>
    public void DestinationPathSelect()
    {
      if (ChangeFolderWarining() == MessageBoxResult.No)
      { return; }

      SIExtendWrapper wrap;

      try
      {
        wrap = new SIExtendWrapper();
        string s = wrap.BrowseForFolder(FolderPath, false, false);

        if (!string.IsNullOrEmpty(s))
        {
          if (FolderPath != s)
          {
            // A trailing backslash is added because CheckFileExistence and the export paths join
            // the folder and file name by plain concatenation, e.g. "C:\Job\Out\" + "Name" +
            // ".txt".
            FolderPath = s + "\\";
            folderChanged = true;
          }
        }
      }
      catch (Exception ex)
      {
        // Browse errors are shown to the user, and the folder is left as it was.
        dialogService.ShowMessageBox(this, ex.Message, "Error Selecting Folder", MessageBoxButton.OK,
          MessageBoxImage.Hand);
      }
    }

    /// <summary>
    /// Called by the opener before the window loads; it sets the title, resets the row count and
    /// loads the settings that SetDialogOptions needs.
    /// </summary>
    public void ParameterInfo(WindowParameterPasser p)
    {
      parentWindowInfo = p;
      WinTitle = "Export Tailoring Options for " + parentWindowInfo.JoborMasterName;
      RowNumber = 1;
      var settings = new ApplicationSettingRepository();
      appSettings = settings.GetAll();
    }

    public void ShowHelp()
    {
      try
      {
        // Opens the help topic fixed by GetHelpId, owned by this dialog's window handle.
        helpRepository.ShowHelp(dialogService.GetWindowHandle(this), GetHelpId());
      }
      catch (Exception ex)
      {
        dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Hand);
      }
    }
    /// <summary>
    /// Collects every validation failure, shows them together in one message box, and reports
    /// success only when the list is empty.
    /// </summary>
    private bool ValidateData(out List<Msg> listMsgs)
    {
      listMsgs = new List<Msg>();
      string message = string.Empty;

      //do file name checking
      message = CheckFileName(TailoringOptionData);
      // A non-empty result from CheckFileName is always treated as Critical.
      if (!string.IsNullOrEmpty(message))
        listMsgs.Add(new Msg(message, MsgCategory.Critical));

      //check row number
      if (IsEveryNumRow && RowNumber < 1)
        listMsgs.Add(new Msg("SpecsIntact cannot alternate color every 0 rows.  Please specify a positive number of rows.",
          MsgCategory.Critical));

      //build a newline-delimited list of the validation messages
      string msg = string.Empty;
      foreach(Msg m in listMsgs)
      {
        msg += m.Message;
        // Each message is followed by a newline, so two messages "A" and "B" are shown as
        // "A\nB\n".
        if (msg.Length > 0) { msg += "\n"; }
      }
      if (!string.IsNullOrEmpty(msg))
        dialogService.ShowMessageBox(this, msg, "Export Tailoring Options", MessageBoxButton.OK, MessageBoxImage.Hand);

      return listMsgs.Count > 0 ? false : true;
    }

    /// <summary>
    /// Returns an empty string when the name is usable; otherwise it returns the text shown to the
    /// user.
    /// </summary>
    private string CheckFileName(string testName)
    {
      string returnString = string.Empty;
      string errorChars = string.Empty;

      // Rejects a null or empty name, or one with a dot after its first character, so "Report.txt"
      // fails. A dot at index 0 is not caught by this test.
      if (string.IsNullOrEmpty(testName) || testName.IndexOf('.') > 0)
      {
        returnString = "You must enter a File Name with no extension.";
        return returnString;
      }

      // The check inside the loop returns as soon as one bad character is found. Only one
      // character is listed: the first in the order GetInvalidFileNameChars returns them.
      foreach (Char c in Path.GetInvalidFileNameChars())
      {
        if (testName.IndexOf(c) >= 0)
        {
          returnString = "There are invalid characters in your file name.\n";
          errorChars = string.IsNullOrEmpty(errorChars) ? c.ToString() : errorChars + ", " + c.ToString();
        }
        if (errorChars.Length > 0)
        {
          returnString += errorChars;
          return returnString;
        }
      }

      return returnString;
    }

    private ContextHelpID GetHelpId()
    {
      return ContextHelpID.Export_Tailoring_Options;
    }

    /// <summary>
    /// The file name and options are saved before validation, so they persist even when the input
    /// is rejected. A false result from CreateFile leaves the dialog open.
    /// </summary>
    private void OKButtonClick()
    {
      UIHelper.SetBusyState();
      SpecifyFileName = false;

      var valList = new List<Msg>();
      FileNameChanged();
      SaveSettings();

      if (ValidateData(out valList))
      {
        if (CreateFile())
          OnRequestClose(true);
      }
      else
      {
        // Flags the file name for the view when validation fails.
        SpecifyFileName = true;
      }
      UIHelper.SetBusyState(false);
    }

    /// <summary>
    /// Runs through the WindowLoaded command and depends on ParameterInfo having set
    /// parentWindowInfo and appSettings.
    /// </summary>
    private void WinLoaded()
    {
      //folder
      FolderPath = Path.Combine(parentWindowInfo.JoborMasterPath, "Exports");
      // The trailing backslash is needed for the string concatenation used when building file
      // paths.
      FolderPath += "\\";
      // Calls the CreateDirectory string extension on the default Exports folder.
      FolderPath.CreateDirectory();

      //other defaults
      RowNumber = 1;
      //file name
      string oldFileName =  new ApplicationSettingRepository().GetSingleSetting("Output File Name Without Extension").ToString();
      // When no name is stored, the default "TailoringOptionData" is used.
      TailoringOptionData = string.IsNullOrEmpty(oldFileName) ? "TailoringOptionData" : oldFileName;

      //get email related
      if (Email.GetEmailType() == "MAPI")
        EmailVisibility = "Visible";
      else
        EmailVisibility = "Hidden";

      // Runs last so the saved options override the defaults set above.
      SetDialogOptions();
    }

    private bool CreateFile()
    {
      bool shouldClose = true;
      IsDoNotColorRows = useColorChecked;

      string msg = string.Empty;
      const string msgCap = "SpecsIntact";
      MessageBoxButton buttons = MessageBoxButton.OKCancel;
      MessageBoxImage icon = MessageBoxImage.Question;
      // Every option is handed to the repository first; CreateCSVFile and CreateWebFile take no
      // options of their own here.
      exportRepository.ParameterInfo(parentWindowInfo,
        CommaDelimitedFileChecked, FolderPath, TailoringOptionData, UseColorChecked, IsDoNotColorRows,
        IsBySectionNumber, IsEveryNumRow, rowNumber);

      //see if the comma-delimited option was selected
      var csvCreated = false;
      var htmlCreated = false;
      // Reset to None so that a Cancel from an earlier OK press doesn't carry over;
      // CheckFileExistence leaves it as None when no target file exists.
      overwrite = MessageBoxResult.None;
      CheckFileExistence();
      if (overwrite != MessageBoxResult.Cancel)
      {
        List<string> outputList = new List<string>();
        if (CommaDelimitedFileChecked)
        {
          try
          {
            // Only files the repository reports as created are added to outputList, which becomes
            // the list of files to email.
            csvCreated = exportRepository.CreateCSVFile(null);
            if (csvCreated)
              outputList.Add(TailoringOptionData + ".txt");
          }
          catch (Exception ex)
          {
            // An error here stops the export before the web file is attempted and keeps the dialog
            // open. "The process" in the exception text is replaced with "SpecsIntact".
            msg = ex.Message.Replace("The process", "SpecsIntact");
            buttons = MessageBoxButton.OK;
            icon = MessageBoxImage.Hand;
            MsgBox(msg, msgCap, buttons, icon);
            return false;
          }
        }

        //see if the web file option was selected
        if (CreateWebFileChecked)
        {
          try
          {
            htmlCreated = exportRepository.CreateWebFile();
            if (htmlCreated)
              outputList.Add(TailoringOptionData + ".htm");
          }
          catch (Exception ex)
          {
            msg = ex.Message.Replace("The process", "SpecsIntact");
            buttons = MessageBoxButton.OK;
            icon = MessageBoxImage.Hand;
            MsgBox(msg, msgCap, buttons, icon);
            return false;
          }
        }

        // FilesCreatedmsg also closes the dialog, so with confirmations on, the close happens
        // there as well as in OKButtonClick.
        if (parentWindowInfo.ApplicationSettings.ConfirmFileOps)
          FilesCreatedmsg(csvCreated, htmlCreated);

        // MAPImail returns a number that is compared with the file count; if fewer than all listed
        // files are reported, a warning is shown, but the dialog still closes.
        if (EmailFileChecked)
          if (Email.MAPImail(FolderPath, outputList) < outputList.Count)
            dialogService.ShowMessageBox(Parent,
              "SpecsIntact was unable to send all files.  One or more files may be missing.",
              "Some Files Not Sent", MessageBoxButton.OK, MessageBoxImage.Warning);
      }
      else
      {
        // The user cancelled overwriting, or a delete failed; the dialog stays open so the name
        // can be changed.
        shouldClose = false;
      }

      return shouldClose;
    }

    /// <summary>
    /// Gathers every chosen output file that already exists and asks once whether to overwrite them
    /// all. The answer is stored in overwrite for CreateFile.
    /// </summary>
    private void CheckFileExistence()
    {
      string message = string.Empty;
      string txtFilePath = FolderPath + TailoringOptionData + ".txt";
      string htmFilePath = FolderPath + TailoringOptionData + ".htm";
      
      if (CommaDelimitedFileChecked)
      {
        if (File.Exists(txtFilePath))
        {
          message = TailoringOptionData + ".txt already exists.\n";
        }
      }

      if (CreateWebFileChecked)
      {
        if (File.Exists(htmFilePath))
        {
          if (string.IsNullOrEmpty(message))
            message = TailoringOptionData + ".htm already exists.\n";
          else
            message = message + TailoringOptionData + ".htm already exists.\n";
        }
      }

      if (!string.IsNullOrEmpty(message))
      {
        // OK means overwrite and Cancel means go back; the MessageBoxResult is stored as-is.
        message += "\nPress OK to continue and overwrite this file or Cancel to change the file name.";
        const string msgCap = "SpecsIntact";
        MessageBoxButton buttons = MessageBoxButton.OKCancel;
        MessageBoxImage icon = MessageBoxImage.Question;
        overwrite = MsgBox(message, msgCap, buttons, icon);
        if (overwrite == MessageBoxResult.Cancel)
          return;
        
        //user chose to overwrite, so delete the file(s)
        try
        {
          // Every checked format's path is deleted, even if only the other file existed.
          // File.Delete does not throw for a missing file.
          if (CommaDelimitedFileChecked)
            File.Delete(txtFilePath);
          if (CreateWebFileChecked)
            File.Delete(htmFilePath);
        }
        catch(Exception e)
        {
          ErrorLog.LogException(e.Message);
          // A failed delete counts as Cancel, so CreateFile writes nothing and keeps the dialog
          // open.
          overwrite = MessageBoxResult.Cancel;
          message = e.Message.Replace("The process", "SpecsIntact");
          buttons = MessageBoxButton.OK;
          icon = MessageBoxImage.Hand;
          MsgBox(message, msgCap, buttons, icon);
          return;
        }        
      }
    }

    /// <summary>
    /// Builds one report line per chosen format, with success or failure, then shows it and closes
    /// the dialog.
    /// </summary>
    private void FilesCreatedmsg(bool csvCreated, bool htmlCreated)
    {
      string msg = string.Empty;

      if (CommaDelimitedFileChecked)
      {
        msg = msg + "Comma Delimited file " + TailoringOptionData + ".txt ";
        if (csvCreated)
          msg += string.Format("successfully created in {0} {1}.\n", (!folderChanged ? "the exported files folder" : "the folder"), FolderPath);
        else
          msg += "NOT created!  Please try again, and if this condition persists, please contact SpecsIntact technical support.\n";
      }

      if (CreateWebFileChecked)
      {
        // The web line ends its file name with a newline while the CSV line does not, so the
        // status text falls on the next line for web output.
        msg = msg + "Web file " + TailoringOptionData + ".htm\n";
        if (htmlCreated)
          msg += string.Format("successfully created in {0} {1}.\n", (!folderChanged ? "the exported files folder" : "the folder"), FolderPath);
        else
          msg += "NOT created!  Please try again, and if this condition persists, please contact SpecsIntact technical support.\n";
      }

      const string msgCap = "SpecsIntact";
      MessageBoxButton buttons = MessageBoxButton.OK;
      MessageBoxImage icon = MessageBoxImage.Asterisk;
      MsgBox(msg, msgCap, buttons, icon);
      OnRequestClose(true);
    }

    private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
    {
      return dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
    }

    private void OpenFolderPath()
    {
      // Hands the folder path to Process.Start so the shell opens it.
      System.Diagnostics.Process.Start(FolderPath);
    }

    private void FileNameChanged()
    {
      var settings = new ApplicationSettingRepository();
      // Saves the name under the key that WinLoaded reads back on the next open.
      settings.SaveSingleSetting("Output File Name Without Extension", tailoringOptionData);
    }

    /// <summary>
    /// The two format flags are stored as 1/0 integers, and DoNotColorRowsForWeb is the negation of
    /// UseColorChecked. SetDialogOptions reverses both conversions.
    /// </summary>
    private void SaveSettings()
    {
      var tailorSettings = new ExportTailorSubmittalSettings
      {
        ColorEveryOtherRowForWeb = IsEveryNumRow,
        ColorRowsbySectionNumberForWeb = IsBySectionNumber,
        CreateCommaDelimitedFile = CommaDelimitedFileChecked ? 1 : 0,
        CreateWebFile = CreateWebFileChecked ? 1 : 0,
        DoNotColorRowsForWeb = !UseColorChecked,
        NumberOfrowsPerColorForWeb = RowNumber,
        OutputFileNameWithoutExtension = TailoringOptionData,
        UseColorForWeb = UseColorChecked
      };

      var settings = new ApplicationSettingRepository();
      settings.SaveExportSettings(tailorSettings, @"Software\SpecsIntact\FrontEnd\Export Tailoring Options");
    }

    /// <summary>
    /// The order matters because these setters change UseColorChecked. If the saved settings have
    /// DoNotColorRowsForWeb=true and ColorEveryOtherRowForWeb=true, UseColorNone clears the flag,
    /// UseColor=false leaves it, and IsEveryNumRow sets it again, so coloring ends up on.
    /// </summary>
    private void SetDialogOptions()
    {
      UseColorNone = appSettings.ExportTailoringSettings.DoNotColorRowsForWeb;
      UseColor = !appSettings.ExportTailoringSettings.DoNotColorRowsForWeb;
      IsEveryNumRow = appSettings.ExportTailoringSettings.ColorEveryOtherRowForWeb;
      IsBySectionNumber = appSettings.ExportTailoringSettings.ColorRowsbySectionNumberForWeb;
      CommaDelimitedFileChecked = (appSettings.ExportTailoringSettings.CreateCommaDelimitedFile == 1);
      CreateWebFileChecked = (appSettings.ExportTailoringSettings.CreateWebFile == 1);
      // A stored value of 0 or less becomes 1 through the RowNumber setter.
      RowNumber = appSettings.ExportTailoringSettings.NumberOfrowsPerColorForWeb;
    }

    /// <summary>
    /// Asks Yes/No before a folder change; only No stops DestinationPathSelect.
    /// </summary>
    private MessageBoxResult ChangeFolderWarining()
    {
      const string msgCap = "Export Tailoring Options";
      string msg = @"If you change the folder your exported files will not appear in the SI Exported Files folder." + "\n" +
        @"You may open the folder, however, by double clicking the folder path in the Export Tailoring Options dialog." + "\n\n" +
        @"Are you sure you want to continue?";
      MessageBoxButton buttons = MessageBoxButton.YesNo;
      MessageBoxImage icon = MessageBoxImage.Warning;

      return MsgBox(msg, msgCap, buttons, icon);
    }
    #endregion  // Subroutines
  }
}
