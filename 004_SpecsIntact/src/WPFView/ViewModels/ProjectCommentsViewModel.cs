using System;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public class ProjectCommentsViewModel : ViewModelBase
    {
		private string comments;
		private bool commentsAdded;

		public ProjectCommentsViewModel()
		{ }

		/// <summary>
		/// Gets or sets the project comments
		/// </summary>
		public string Comments
		{
			get
			{
				return comments;
			}
			set
			{
				comments = value;

				// CommentsAdded is only ever set to true here. Clearing the text afterwards leaves
				// it true.
				if (!String.IsNullOrEmpty(value))
				{
					CommentsAdded = true;
				}

				OnPropertyChanged("Comments");
			}
		}

		/// <summary>
		/// Gets or sets if comments were added or not
		/// </summary>
		public bool CommentsAdded
		{
			get
			{
				return commentsAdded;
			}
			set
			{
				commentsAdded = value;
				OnPropertyChanged("CommentsAdded");
			}
		}
    }
}
