using System.ComponentModel;
using System.IO;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// A folder or file shown when browsing the file system for Sections.
    /// </summary>
    public class DirInfo : INotifyPropertyChanged
    {
        #region Members

        private string name;
        private string path;
        private string ext;
        private bool isSelected;

        #endregion

        /// <summary>
        /// An item that is no folder or file of its own, such as "My Computer".
        /// </summary>
        public DirInfo(string name)
        {
            this.name = name;
            this.path = string.Empty;
            this.ext = string.Empty;
        }

        /// <summary>
        /// The item of a folder or file.
        /// </summary>
        public DirInfo(FileSystemInfo fileSystemInfo)
        {
            this.name = fileSystemInfo.Name;
            this.path = fileSystemInfo.FullName;

            // The type as Windows Explorer names it: "File Folder", or the extension and "File" (".sec File").
            this.ext = fileSystemInfo is DirectoryInfo ? "File Folder" : fileSystemInfo.Extension + " File";
        }

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        /// <summary>
        /// Name of the folder or file.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Full path of the folder or file.
        /// </summary>
        public string Path
        {
            get { return this.path; }
            set
            {
                if (this.path != value)
                {
                    this.path = value;
                    this.RaisePropertyChanged("Path");
                }
            }
        }

        /// <summary>
        /// Type of the item: "File Folder", or its extension and "File" (".sec File").
        /// </summary>
        public string Ext
        {
            get { return this.ext; }
            set
            {
                if (this.ext != value)
                {
                    this.ext = value;
                    this.RaisePropertyChanged("Ext");
                }
            }
        }

        /// <summary>
        /// True when the item is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }

        #endregion

        #region Private Methods

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
