/*
 * Code-behind for the Connect Masters window; it only builds the XAML-defined content and sets no
 * DataContext or logic of its own.
 */
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.WPFView.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ConnectMastersView.xaml
    /// </summary>
    public partial class ConnectMastersView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectMastersView()
        {
            InitializeComponent();
        }
    }
}
