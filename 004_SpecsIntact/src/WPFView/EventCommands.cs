using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Runs a view model's command when its window is loaded or is closing, or when an item of a tree
    /// is expanded, e.g. &lt;Window wpf:EventCommands.LoadedCommand="{Binding WindowLoaded}"&gt;.
    /// </summary>
    public static class EventCommands
    {
        #region Attached Properties

        /// <summary>
        /// The command run when the element is loaded.
        /// </summary>
        public static readonly DependencyProperty LoadedCommandProperty = DependencyProperty.RegisterAttached(
            "LoadedCommand", typeof(ICommand), typeof(EventCommands), new PropertyMetadata(null, OnLoadedCommandChanged));

        /// <summary>
        /// The command run when the window is closing.
        /// </summary>
        public static readonly DependencyProperty ClosingCommandProperty = DependencyProperty.RegisterAttached(
            "ClosingCommand", typeof(ICommand), typeof(EventCommands), new PropertyMetadata(null, OnClosingCommandChanged));

        /// <summary>
        /// The command run, with the event's arguments, when an item of the tree is expanded.
        /// </summary>
        public static readonly DependencyProperty ExpandedCommandProperty = DependencyProperty.RegisterAttached(
            "ExpandedCommand", typeof(ICommand), typeof(EventCommands), new PropertyMetadata(null, OnExpandedCommandChanged));

        #endregion Attached Properties

        #region Public Methods

        /// <summary>
        /// Gets the command run when the element is loaded.
        /// </summary>
        public static ICommand GetLoadedCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(LoadedCommandProperty);
        }

        /// <summary>
        /// Sets the command run when the element is loaded.
        /// </summary>
        public static void SetLoadedCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(LoadedCommandProperty, value);
        }

        /// <summary>
        /// Gets the command run when the window is closing.
        /// </summary>
        public static ICommand GetClosingCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(ClosingCommandProperty);
        }

        /// <summary>
        /// Sets the command run when the window is closing.
        /// </summary>
        public static void SetClosingCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(ClosingCommandProperty, value);
        }

        /// <summary>
        /// Gets the command run when an item of the tree is expanded.
        /// </summary>
        public static ICommand GetExpandedCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(ExpandedCommandProperty);
        }

        /// <summary>
        /// Sets the command run when an item of the tree is expanded.
        /// </summary>
        public static void SetExpandedCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(ExpandedCommandProperty, value);
        }

        #endregion Public Methods

        #region Privates

        private static void OnLoadedCommandChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null && e.OldValue == null)
            {
                frameworkElement.Loaded += (sender, args) => Execute(GetLoadedCommand(frameworkElement));
            }
        }

        private static void OnClosingCommandChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            Window window = element as Window;
            if (window != null && e.OldValue == null)
            {
                window.Closing += (sender, args) => Execute(GetClosingCommand(window));
            }
        }

        private static void OnExpandedCommandChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            UIElement tree = element as UIElement;
            if (tree != null && e.OldValue == null)
            {
                tree.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler((sender, args) => Execute(GetExpandedCommand(tree), args)));
            }
        }

        private static void Execute(ICommand command, object parameter = null)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        #endregion Privates
    }
}
