/*
 * Prepares the data for a printed report of project properties. The constructor takes one array of
 * properties per category, builds the heading texts and copies the arrays into lists for binding.
 * Specifier properties are split across two lists at 25 entries. All values are set once and raise
 * no change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public class PrintPropertiesViewModel   : ViewModelBase, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// This constructor leaves every list and text null.
		/// </summary>
		public PrintPropertiesViewModel()
		{

		}

		public PrintPropertiesViewModel(ProjectProperty[] generalProperties, ProjectProperty[] specifiersProperties, ProjectProperty[] optionsProperties, ProjectProperty[] commentsProperties, ProjectProperty[] scheduleProperties, bool ismaster)
		{
			// generalProperties needs at least one element, because the first value names the
			// project and is left out of GeneralProperties.
			ProjectName = "Project " + generalProperties[0].PropertyValue;
			DateTime dateNow = DateTime.UtcNow.Date;
			// Uses the current UTC date formatted as month/day/year, so it can differ from the
			// local date near midnight.
			TodayDate = "Report as of " + dateNow.ToString("MM/dd/yyyy");
			IsMaster = ismaster;
			// Master projects get an empty schedule heading.
			ScheduleText = (IsMaster) ? String.Empty: "1.2  Schedule";
			PopulateGrids(generalProperties, specifiersProperties, optionsProperties, commentsProperties, scheduleProperties);
		}

		public List<ProjectProperty> GeneralProperties { get; private set; }

		public List<ProjectProperty> SpecifiersProperties1 { get; private set; }

		public List<ProjectProperty> SpecifiersProperties2 { get; private set; }

		public List<ProjectProperty> OptionsProperties { get; private set; }

		public List<ProjectProperty> CommentsProperties { get; private set; }

		public List<ProjectProperty> ScheduleProperties { get; private set; }

		public string ProjectName { get; private set; }

		public string TodayDate { get; private set; }

		public bool IsMaster { get; private set; }

		public string ScheduleText { get; private set; }

		private void PopulateGrids(ProjectProperty[] generalProperties, ProjectProperty[] specifiersProperties, ProjectProperty[] optionsProperties, ProjectProperty[] commentsProperties, ProjectProperty[] scheduleProperties)
		{
			// Every array argument must be non-null, or reading its Length throws.
			GeneralProperties = new List<ProjectProperty>();
			SpecifiersProperties1 = new List<ProjectProperty>();
			SpecifiersProperties2 = new List<ProjectProperty>();
			OptionsProperties = new List<ProjectProperty>();
			CommentsProperties = new List<ProjectProperty>();
			ScheduleProperties = new List<ProjectProperty>();

			//Printing Project from version 4.0 doesn't require printing the Project Name again
			for (int i = 1; i < generalProperties.Length; i++)
			{
				GeneralProperties.Add(generalProperties[i]);
			}

			
			// For example, 30 specifiers put indices 0 to 24 in the first list. With 10
			// specifiers, np is 10 and all of them go in the first list.
			int np; //number of properties to print in page 1
			if(specifiersProperties.Length<25)
			{ np =specifiersProperties.Length; }
			else
			{ np =25; }

			for (int i = 0; i< np; i++)
			{
				SpecifiersProperties1.Add(specifiersProperties[i]);
			}

			// Starting at 25 picks up only the overflow, indices 25 to 29 in the 30-item example.
			// With 25 or fewer specifiers, the loop never runs and the second list stays empty.
			for (int i = 25; i < specifiersProperties.Length; i++)
			{
				SpecifiersProperties2.Add(specifiersProperties[i]);
			}

			// The remaining categories are copied whole, in order.
			for (int i = 0; i < optionsProperties.Length; i++)
			{
				OptionsProperties.Add(optionsProperties[i]);
			}

			for (int i = 0; i < commentsProperties.Length; i++)
			{
				CommentsProperties.Add(commentsProperties[i]);
			}

			for (int i = 0; i < scheduleProperties.Length; i++)
			{
				ScheduleProperties.Add(scheduleProperties[i]);
			}
		}
	}
}
