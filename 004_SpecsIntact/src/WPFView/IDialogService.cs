using System;
using System.Windows;
using TaskDialogInterop;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Shows dialogs and message boxes for view models, without the view models knowing their windows.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows a message box over the window of the owner view model and returns the button pressed.
        /// </summary>
        MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// Shows a message box over the window of the owner view model, with a default button, and returns the button pressed.
        /// </summary>
        MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);

        /// <summary>
        /// Shows the window of the view model as a modal dialog owned by the window of the owner view model;
        /// returns the dialog result.
        /// </summary>
        bool? ShowDialog(object ownerViewModel, object viewModel);

        /// <summary>
        /// Shows a task dialog over the owner (a view model or a window).
        /// </summary>
        void ShowTaskDialog(object owner, TaskDialogOptions options);

        /// <summary>
        /// Shows a task dialog over the owner (a view model or a window) and hands the result to the callback.
        /// </summary>
        void ShowTaskDialog(object owner, TaskDialogOptions options, Action<TaskDialogResult> callback);

        /// <summary>
        /// Returns the window handle of the view model's window (the main window's when it has none shown).
        /// </summary>
        IntPtr GetWindowHandle(object viewModel);

        /// <summary>
        /// True when the view model's window is the active window.
        /// </summary>
        bool IsWindowActive(object viewModel);

        /// <summary>
        /// Plays the default system beep.
        /// </summary>
        void MessageBeep();

        /// <summary>
        /// Shows an open-file dialog with the settings of openFileDialog and, on OK, copies the chosen files back into it.
        /// </summary>
        System.Windows.Forms.DialogResult ShowOpenFileDialog(object ownerViewModel, IOpenFileDialog openFileDialog);
    }
}
