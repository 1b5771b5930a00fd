/*
 * Holds the options and results of an open-file dialog behind IOpenFileDialog as plain properties,
 * with no dialog logic of its own.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public class OpenFileDialogViewModel : IOpenFileDialog
	{
		public OpenFileDialogViewModel()
		{
			// Defaults enable the extension and existence checks and use empty strings rather than
			// null. FileNames starts as a one-element array, so reading FileNames[0] works before
			// any dialog runs. Multiselect is left false.
			AddExtension = true;
			CheckFileExists = true;
			CheckPathExists = true;
			DefaultExt = String.Empty;
			FileName = String.Empty;
			FileNames = new String[] { String.Empty };
			Filter = String.Empty;
			InitialDirectory = String.Empty;
			Title = String.Empty;
		}

		public bool AddExtension { get; set; }

		public bool CheckFileExists { get; set; }

		public bool CheckPathExists { get; set; }

		public string DefaultExt { get; set; }

		public string FileName { get; set; }

		public string[] FileNames { get; set; }

		public string Filter { get; set; }

		public string InitialDirectory { get; set; }

		public string Title { get; set; }

        public bool Multiselect { get; set; }
    }
}
