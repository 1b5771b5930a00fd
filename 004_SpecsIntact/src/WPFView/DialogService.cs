using System;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Interop;
using Lorvavex.Solveno.SIExplorer.WPFView.ViewModels;
using TaskDialogInterop;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Shows dialogs and message boxes for view models. A view model's window is the open window
    /// whose DataContext is the view model.
    /// </summary>
    public class DialogService : IDialogService
    {
        #region Public Methods

        /// <summary>
        /// Shows a message box over the window of the owner view model and returns the button pressed.
        /// </summary>
        public MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return this.ShowMessageBox(ownerViewModel, messageBoxText, caption, button, icon, MessageBoxResult.None);
        }

        /// <summary>
        /// Shows a message box over the window of the owner view model, with a default button, and returns the button pressed.
        /// </summary>
        public MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            Window owner = FindOwnerWindow(ownerViewModel);

            if (owner == null)
            {
                return MessageBox.Show(messageBoxText, caption, button, icon, defaultResult);
            }

            return MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult);
        }

        /// <summary>
        /// Shows the window mapped to the view model's type as a modal dialog: owned by the window of the
        /// owner view model, with the view model as DataContext, closed when the view model raises RequestClose.
        /// Returns the dialog result.
        /// </summary>
        public bool? ShowDialog(object ownerViewModel, object viewModel)
        {
            Type windowType = ServiceLocator.Resolve<IWindowViewModelMappings>().GetWindowTypeFromViewModelType(viewModel.GetType());
            Window dialog = (Window)Activator.CreateInstance(windowType);

            Window owner = FindOwnerWindow(ownerViewModel);
            if (owner != null)
            {
                dialog.Owner = owner;
            }

            dialog.DataContext = viewModel;

            DialogNoValidateViewModelBase dialogViewModel = viewModel as DialogNoValidateViewModelBase;
            EventHandler requestClose = (sender, e) =>
            {
                // Setting the result of a modal window closes it.
                dialog.Dispatcher.Invoke(() => dialog.DialogResult = dialogViewModel.WindowCloseResult);
            };

            if (dialogViewModel != null)
            {
                dialogViewModel.RequestClose += requestClose;
            }

            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                if (dialogViewModel != null)
                {
                    dialogViewModel.RequestClose -= requestClose;
                }
            }
        }

        /// <summary>
        /// Shows a task dialog over the owner (a view model or a window).
        /// </summary>
        public void ShowTaskDialog(object owner, TaskDialogOptions options)
        {
            this.ShowTaskDialog(owner, options, null);
        }

        /// <summary>
        /// Shows a task dialog over the owner (a view model or a window) and hands the result to the callback.
        /// </summary>
        public void ShowTaskDialog(object owner, TaskDialogOptions options, Action<TaskDialogResult> callback)
        {
            Window ownerWindow = owner as Window;
            options.Owner = ownerWindow != null && IsShown(ownerWindow) ? ownerWindow : FindOwnerWindow(owner);

            TaskDialogResult result = TaskDialog.Show(options);

            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// Returns the window handle of the view model's window (the main window's when it has none shown).
        /// </summary>
        public IntPtr GetWindowHandle(object viewModel)
        {
            Window window = FindOwnerWindow(viewModel);

            return window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
        }

        /// <summary>
        /// True when the view model's window is the active window.
        /// </summary>
        public bool IsWindowActive(object viewModel)
        {
            Window window = FindWindow(viewModel);

            return window != null && window.IsActive;
        }

        /// <summary>
        /// Plays the default system beep.
        /// </summary>
        public void MessageBeep()
        {
            SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Shows an open-file dialog with the settings of openFileDialog and, on OK, copies the chosen files back into it.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowOpenFileDialog(object ownerViewModel, IOpenFileDialog openFileDialog)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.AddExtension = openFileDialog.AddExtension;
            dialog.CheckFileExists = openFileDialog.CheckFileExists;
            dialog.CheckPathExists = openFileDialog.CheckPathExists;
            dialog.DefaultExt = openFileDialog.DefaultExt;
            dialog.FileName = openFileDialog.FileName;
            dialog.Filter = openFileDialog.Filter;
            dialog.InitialDirectory = openFileDialog.InitialDirectory;
            dialog.Title = openFileDialog.Title;
            dialog.Multiselect = openFileDialog.Multiselect;

            Window owner = FindOwnerWindow(ownerViewModel);
            bool? result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);

            if (result != true)
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }

            openFileDialog.FileName = dialog.FileName;
            openFileDialog.FileNames = dialog.FileNames;

            return System.Windows.Forms.DialogResult.OK;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The shown window whose DataContext is the view model; null when there is none.
        /// </summary>
        private static Window FindWindow(object viewModel)
        {
            if (viewModel == null || Application.Current == null)
            {
                return null;
            }

            return Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == viewModel && IsShown(w));
        }

        /// <summary>
        /// The window to own a dialog of the view model: its own window, else the active window, else the
        /// main window; only windows already shown can own another.
        /// </summary>
        private static Window FindOwnerWindow(object viewModel)
        {
            Window window = FindWindow(viewModel);

            if (window == null && Application.Current != null)
            {
                window = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && IsShown(w));

                if (window == null && Application.Current.MainWindow != null && IsShown(Application.Current.MainWindow))
                {
                    window = Application.Current.MainWindow;
                }
            }

            return window;
        }

        private static bool IsShown(Window window)
        {
            return new WindowInteropHelper(window).Handle != IntPtr.Zero;
        }

        #endregion
    }
}
