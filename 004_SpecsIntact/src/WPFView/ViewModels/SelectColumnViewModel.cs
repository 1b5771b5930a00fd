/*
 * Backs a dialog where the user picks which columns to show for the node selected in a parent
 * tree, and in what order. When the window loads, WinLoaded uses the node's level and base type to
 * choose a registry value name and a list of candidate columns. It then reads the stored
 * comma-separated column string, or a default, and builds ColumnsList with the stored columns
 * visible first and the remaining candidates hidden after them. The move commands reorder that
 * list around SelectedIndex. OK rebuilds the string from the visible columns in list order, writes
 * it back and closes the dialog.
 */
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
  public class SelectColumnViewModel : DialogViewModelBase
  {    
    private IHelpRepository helpRepository;
    private IDialogService dialogService;
    private RelayCommand showHelpCommand;
    private RelayCommand moveColumnUpCommand;
    private RelayCommand moveColumnDownCommand;
    private RelayCommand okButtonCommand;
    private ObservableCollection<DisplayColumns> columnsList;
    private RelayCommand windowLoaded;
    private WindowParameterPasser parentWindowInfo;
    private string keyName;
    private string keyVals;
    private string winTitle;
    private int selectedIndex;
    private bool listBoxFocus;

    /// <summary>
    /// Uses a new help repository, the dialog service from the service locator, a fixed title and
    /// the SelectColumns help id.
    /// </summary>
    public SelectColumnViewModel() : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>(), "Select Columns", ContextHelpID.SelectColumns)
    {
    }

    public SelectColumnViewModel(IHelpRepository helpRepository, IDialogService dialogService, string winTitle, ContextHelpID contextHelpId)
    {
      this.dialogService = dialogService;
      this.helpRepository = helpRepository;
      WinTitle = winTitle;
      ContextHelpId = contextHelpId;
    }

    public string WinTitle
    { 
      get => winTitle;
      set 
		{
        if (winTitle == value) 
				{ 
          return; 
        }         
        winTitle = value; 
        OnPropertyChanged("WinTitle");
      }
		}
    
    public ContextHelpID ContextHelpId { get; set; }

    /// <summary>
    /// Raises no change notification. It must be assigned before WinLoaded runs, because WinLoaded
    /// dereferences its SelectedTreeItem.
    /// </summary>
    public WindowParameterPasser ParentWindowInfo
    { 
      get => parentWindowInfo;
      set 
		  {
        if (parentWindowInfo == value) 
				{ 
          return; 
        }         
        parentWindowInfo = value; 
      }
		}
        
    public ObservableCollection<DisplayColumns> ColumnsList
    {
		get => columnsList;
		set 
		{
        if (columnsList == value) 
				{ 
          return; 
        }         
        columnsList = value; 
        OnPropertyChanged("ColumnsList");
      }
		}

    public int SelectedIndex
    {
		get => selectedIndex;
		set 
		{
        if (selectedIndex == value)
				{ 
          return; 
        }         
        selectedIndex = value; 
        OnPropertyChanged("SelectedIndex");
      }
		}

    public bool ListBoxFocus
    {
      get => listBoxFocus;
      set 
	{
        if (listBoxFocus == value) 
		{ 
          return; 
        }         
        listBoxFocus = value; 
        OnPropertyChanged("ListBoxFocus");
      }
	}

    /// <summary>
    /// Each command is created on first read and then cached, so every binding gets the same
    /// instance.
    /// </summary>
    public RelayCommand ShowHelpCommand => showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
        {
          ShowHelp();
        }
      ));    

    public RelayCommand MoveColumnUpCommand => moveColumnUpCommand ?? (moveColumnUpCommand = new RelayCommand(() =>
        {
          MoveColumnUpSelect();
        }));

    public RelayCommand MoveColumnDownCommand => moveColumnDownCommand ?? (moveColumnDownCommand = new RelayCommand(() =>
        {
          MoveColumnDownSelect();
        }));

    public RelayCommand WindowLoaded => windowLoaded ?? (windowLoaded = new RelayCommand(() =>
    {
      WinLoaded();
    }
));

    public RelayCommand OKButtonCommand => okButtonCommand ?? (okButtonCommand = new RelayCommand(() =>
    {
      OKButtonClick();
    }
));


    public void ShowHelp()
    {
      try
      {
        // Any exception thrown while showing help is reported in a message box instead of
        // propagating.
        this.helpRepository.ShowHelp(this.dialogService.GetWindowHandle(this), this.ContextHelpId);
      }
      catch (Exception ex)
      {
        this.dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Hand);
      }
    }

		public void MoveColumnUpSelect()
		{	
			// Index 0 cannot move up, and -1 (no selection) is excluded as well.
			if (SelectedIndex > 0)
			{
				ColumnsList.Move(SelectedIndex, SelectedIndex - 1);
				// The setter ignores a repeated value, so the view is only notified when the flag
				// actually changes to true.
				ListBoxFocus = true;
			}
		}

		public void MoveColumnDownSelect()
		{
			// With 5 items, index 4 is the last and is skipped, while index 3 moves to 4.
			if (SelectedIndex >= 0 && SelectedIndex < ColumnsList.Count - 1)
			{
				ColumnsList.Move(SelectedIndex, SelectedIndex + 1);
				ListBoxFocus = true;
			}
		}
	    
		/// <summary>
		/// Relies on WinLoaded having run, because keyName and keyVals are only set there.
		/// </summary>
		private void OKButtonClick()
		{
			const string keyPath = @"Software\SpecsIntact\FrontEnd\Columns";
			RegistryFunctions regFunct = new RegistryFunctions();
			int widthPossition = 0;
			string[] colValues = keyVals.Split(',');
			// The first two stored fields are copied unchanged as the prefix of the new string.
			string columnVal = colValues[0] + "," + colValues[1] + ",";

			foreach (var item in ColumnsList)
				{
					if (item.Visibility)
					{
						// Maps the display name back to the stored name "Path to Project",
						// reversing the mapping done when the columns were read.
						string keyToFind = item.Name == "Working Directory" ? "Path to Project" : item.Name;
						if (keyToFind != string.Empty)
						{
            // For keyVals "20,200,Name,120,Title,300" and the item Title, the index is 4, so the
            // width is colValues[5] = "300". A column not found in the stored string gets "150".
            widthPossition = Array.IndexOf(colValues, keyToFind);
            string width = widthPossition == -1 ? "150" : colValues[widthPossition + 1];

						columnVal = columnVal + keyToFind + "," + width + ",";
				}
				}
			}

			// The written string ends with a trailing comma, e.g. "20,200,Name,120,Title,300,".
			regFunct.ModifyKey(keyPath, keyName, columnVal, RegistryValueKind.String);
			OnRequestClose(true); //Close the window and return dialogresult as true
		}

		/// <summary>
		/// Asks a Yes/No question. On No it clears keyToFind through the ref parameter and returns
		/// false. On Yes it leaves keyToFind unchanged and returns true.
		/// </summary>
		private bool ShowColumnWarning(ref string keyToFind)
		{
			bool resBool = true;

			string warningMsg = $"Selecting the '{keyToFind}' column will slow the display of Section files in SpecsIntact.\n\nAre you sure you want to use this column?";
			MessageBoxResult colWarning = dialogService.ShowMessageBox(this, warningMsg, "Select Columns", MessageBoxButton.YesNo, MessageBoxImage.Warning);

			if (colWarning == MessageBoxResult.No)
			{
				keyToFind = string.Empty;
				resBool = false;
			}

			return resBool;
		}

    public void WinLoaded()
    {
	    List<string> colSelections = new List<string>();
	    int itemLevel = parentWindowInfo.SelectedTreeItem.ItemLevel;
	    // A Result Files node is handled as level 1, whatever its real level is.
	    itemLevel = parentWindowInfo.SelectedTreeItem.BaseType == "Result Files" ? 1 : itemLevel; //Set Item Level to 1 if Result File node is selected

	    string jobMaster = parentWindowInfo.JoborMaster;

        switch (itemLevel)
        {
          case 0:
            // keyName is "Masters" only when JoborMaster equals "Masters". The column list,
            // however, is chosen by testing for "Jobs".
            keyName = jobMaster == "Masters" ? "Masters" : "Jobs";

            if (jobMaster == "Jobs")
            {
              colSelections = new List<string> { "Job Title", "Lead Specifier", "Date Created", "Working Directory", "Location"
                    , "Contract", "Project Status" };
            }
            else
            {
              colSelections = new List<string> { "Master Title", "Specifier" , "Working Directory", "Date Created", "Version" };
            }
            break;
          case 1:            
            keyName = "Sections";
            // Result Files gets its own registry value name, and its candidate list adds
            // Occurrences.
            keyName = parentWindowInfo.SelectedTreeItem.BaseType == "Result Files" ? "Result Files" : keyName;
            

            if(parentWindowInfo.SelectedTreeItem.BaseType == "Result Files")
            {
                colSelections = new List<string> { "Title", "Date Modified", "Section Date", "Preparing Activity", "Specifier", "Type", "Division"
                    , "Occurrences", "Last Edited By", "Summary" };
            }
            else
            {
                colSelections = new List<string> { "Title", "Date Modified", "Section Date", "Preparing Activity", "Specifier", "Type", "Division", "Last Edited By"
                    , "Summary" };
            }

            break;
          case 2:
          case 3:
            
            // The base type becomes the registry value name, so each file node type keeps its own
            // layout.
            keyName = parentWindowInfo.SelectedTreeItem.BaseType;

            if(keyName == "Exported Files")
            {
                colSelections = new List<string> { "Date Modified", "Type" };
            }
            else if (keyName == "PDF Files" || keyName == "Word Files")
            {
                colSelections = new List<string> { "Title", "Date Modified", "Type" };
            }
            else
            {
				colSelections = new List<string> { "Title", "Date Modified" };
            }
            break;
          default:
            
            keyName = parentWindowInfo.SelectedTreeItem.BaseType;
            colSelections = new List<string> { "Title", "Date Modified", "Type" };
            break;
        }           
     
      // This call must come first: it sets keyVals, which OK later reads, and it yields the stored
      // columns, after which the hidden candidates are appended.
      List<DisplayColumns> gridCols = GetVisibleColumns();
      ColumnsList = new ObservableCollection<DisplayColumns>(GetHiddenColumns(colSelections, gridCols));
      // For example, "Select Columns for Sections".
      WinTitle = "Select Columns for " + keyName;

    }

	/// <summary>
	/// Reads the stored string for keyName. If it is empty, it falls back to the Defaults entry for
	/// keyName, and then to "Name,120". It turns each name/width pair after the first two fields
	/// into a visible column, numbered from 1 in stored order.
	/// </summary>
	private List<DisplayColumns> GetVisibleColumns()
	{
	  List<DisplayColumns> colsInOrder = new List<DisplayColumns>();

	  const string keyPath = @"Software\SpecsIntact\FrontEnd\Columns";
	  RegistryFunctions regFunc = new RegistryFunctions();
	  string columnsValue = regFunc.GetSingleKeyValue(keyPath, keyName, "");

	  if (!string.IsNullOrEmpty(columnsValue))
	  {  //We found the columns key so set the value in KeyVals
		keyVals = columnsValue;
      }
      else if (!Defaults.DefaultFrontEndColumns.TryGetValue(keyName, out keyVals))
      {
        keyVals = "Name,120";
      }

      string[] colValues = keyVals.Split(',');
      int position = 1;

      //Start at colVal(2) because colVal(0) and colVal(1) are rows height and Tree Pane width, this is not needed in collections.
      for (int i = 2; i <= colValues.Length - 2; i++)
	  {
        // Names sit at even indices and widths follow them. For "20,200,Name,120,Title,300" the
        // loop runs i=2..4: Name/120 becomes position 1 and Title/300 becomes position 2. The
        // trailing empty field left by a final comma is never reached.
        if (i % 2 == 0)
		{
		  DisplayColumns column = new DisplayColumns();
		  // Stored "Path to Project" is shown as "Working Directory", so it matches the candidate
		  // names.
		  column.Name = colValues[i] == "Path to Project" ? "Working Directory" : colValues[i]; //Verify getting right column names for Section Nodes
		  column.Position = position;
		  column.Visibility = true;
          column.Width = colValues[i + 1];
		  column.ToolTip = "Select to display " + column.Name + " column for " + keyName;
          colsInOrder.Add(column);
          position++;
		}
      }

      return colsInOrder;
    }

	/// <summary>
	/// Appends every candidate whose name is not already in the list as a hidden column with width
	/// "100", numbering from the current count. It mutates and returns the same list it was given.
	/// Stored columns that are missing from the candidate list stay visible.
	/// </summary>
	private List<DisplayColumns> GetHiddenColumns(List<string> cols, List<DisplayColumns> colsInOrder)
	{
		int position = colsInOrder.Count();

		foreach (var col in cols)
		{
		    var existingColumn = colsInOrder.Find(x => x.Name == col);
		    if (existingColumn == null)
		    {
		        DisplayColumns column = new DisplayColumns();
		        column.Name = col == "Path to Project" ? "Working Directory" : col;
		        column.Visibility = false;
		        column.Width = "100";
		        column.Position = position;
		        column.ToolTip = "Select to display " + column.Name + " column for " + keyName;
		        position++;
		        colsInOrder.Add(column);
            }
		}

		return colsInOrder;
	}

      

  }
}
