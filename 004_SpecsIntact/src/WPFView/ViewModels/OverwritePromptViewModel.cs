/*
 * Backs a confirmation dialog that asks whether to replace an existing tree item with a new one.
 * The constructor sets all of the state once. The title comes from the isOverwrite flag and a
 * file-type word, and FormattedPromptText joins that word with the original item's Name.
 */
using System;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public class OverwritePromptViewModel : DialogNoValidateViewModelBase
	{
		private TreeItem originalSection;
		private TreeItem newSection;
		private string dialogTitle;
		private string dialogText;
		private string sFileType;
		private bool isMultiSelect;

		/// <summary>
		/// Uses empty tree items and no overwrite, which gives the title "Add/Remove Section".
		/// </summary>
		public OverwritePromptViewModel() : this(new TreeItem(), new TreeItem(), String.Empty, false, false, "Section")
		{ }

		public OverwritePromptViewModel(TreeItem originalSection, TreeItem newSection, String dialogText, bool isOverwrite, bool isMultiSelect, String sFType = "Section")
		{
			OriginalSection = originalSection;
			NewSection = newSection;
			// For example, isOverwrite true with "Section" gives "Overwrite Section", while false
			// gives "Add/Remove Section".
			DialogTitle = (isOverwrite ? "Overwrite " : "Add/Remove ") + sFType;
			DialogText = dialogText;
			IsMultiSelect = isMultiSelect;
			// This writes the field directly, bypassing the FileType setter and its notifications.
			sFileType = sFType;
		}

		public TreeItem OriginalSection
		{
			get
			{
				return originalSection;
			}
			set
			{
				if (originalSection == value)
				{
					return;
				}

				originalSection = value;
				OnPropertyChanged("OriginalSection");
				// FormattedPromptText reads OriginalSection.Name, so it is refreshed whenever the
				// item changes.
				OnPropertyChanged("FormattedPromptText");
			}
		}

		public TreeItem NewSection
		{
			get
			{
				return newSection;
			}
			set
			{
				if (newSection == value)
				{
					return;
				}

				newSection = value;
				OnPropertyChanged("NewSection");
			}
		}

		public string DialogTitle
		{
			get
			{
				return dialogTitle;
			}
			private set
			{
				dialogTitle = value;
				OnPropertyChanged("DialogTitle");
			}
		}

		public string DialogText
		{
			get
			{
				return dialogText;
			}
			private set
			{
				dialogText = value;
				OnPropertyChanged("DialogText");
			}
		}

		public string FileType
		{
			get
			{
				return sFileType;
			}
			private set
			{
				sFileType = value;
				OnPropertyChanged("FileType");
				OnPropertyChanged("FormattedPromptText");
			}
		}

		public bool IsMultiSelect
		{
			get
			{
				return isMultiSelect;
			}
			private set
			{
				isMultiSelect = value;
				OnPropertyChanged("IsMultiSelect");
			}
		}

		public string FormattedPromptText
		{
			get
			{
				// For example, FileType "Section" with a Name of "A" gives "Would you like to
				// replace Section A". OriginalSection must be non-null here.
				return String.Format("Would you like to replace {0} {1}", FileType, OriginalSection.Name);
			}
		}
	}
}
