// A replacement for the TaskDialogInterop library (a WPF task dialog), which no registry serves.
// Written from its callers in SpecsIntact: the dialog is a plain WPF window built in code.
namespace TaskDialogInterop
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Shows task dialogs.
    /// </summary>
    public static class TaskDialog
    {
        /// <summary>
        /// Shows a modal task dialog built from the options and returns what the user chose.
        /// </summary>
        public static TaskDialogResult Show(TaskDialogOptions options)
        {
            TaskDialogResult result = new TaskDialogResult();
            bool chosen = false;

            Window window = new Window();
            window.Title = options.Title ?? string.Empty;
            window.Width = 480;
            window.SizeToContent = SizeToContent.Height;
            window.ResizeMode = ResizeMode.NoResize;

            if (options.Owner != null && new WindowInteropHelper(options.Owner).Handle != IntPtr.Zero)
            {
                window.Owner = options.Owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ShowInTaskbar = false;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // Closes the window once a button has set the result.
            Action close = () =>
            {
                chosen = true;
                window.Close();
            };

            // Upper part: icon, main instruction, content, radio buttons, command buttons, details.
            StackPanel texts = new StackPanel();

            if (!string.IsNullOrEmpty(options.MainInstruction))
            {
                texts.Children.Add(new TextBlock
                {
                    Text = options.MainInstruction,
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = 15,
                    Foreground = new SolidColorBrush(Color.FromRgb(0x00, 0x33, 0x99)),
                    Margin = new Thickness(0, 0, 0, 8)
                });
            }

            if (!string.IsNullOrEmpty(options.Content))
            {
                texts.Children.Add(new TextBlock
                {
                    Text = options.Content,
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0, 0, 0, 8)
                });
            }

            List<RadioButton> radioButtons = new List<RadioButton>();
            if (options.RadioButtons != null)
            {
                for (int i = 0; i < options.RadioButtons.Length; i++)
                {
                    RadioButton radioButton = new RadioButton
                    {
                        Content = new TextBlock { Text = options.RadioButtons[i], TextWrapping = TextWrapping.Wrap },
                        IsChecked = i == 0,
                        Margin = new Thickness(0, 0, 0, 6)
                    };
                    radioButtons.Add(radioButton);
                    texts.Children.Add(radioButton);
                }
            }

            List<Button> defaultCandidates = new List<Button>();
            if (options.CommandButtons != null)
            {
                for (int i = 0; i < options.CommandButtons.Length; i++)
                {
                    int index = i;
                    string[] lines = (options.CommandButtons[i] ?? string.Empty).Split(new[] { '\n' }, 2);
                    StackPanel linkContent = new StackPanel();
                    linkContent.Children.Add(new TextBlock
                    {
                        Text = "\u2192 " + lines[0],
                        FontSize = 13,
                        FontWeight = FontWeights.SemiBold,
                        TextWrapping = TextWrapping.Wrap
                    });
                    if (lines.Length > 1)
                    {
                        linkContent.Children.Add(new TextBlock
                        {
                            Text = lines[1],
                            Margin = new Thickness(16, 2, 0, 0),
                            TextWrapping = TextWrapping.Wrap
                        });
                    }

                    Button commandButton = new Button
                    {
                        Content = linkContent,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Padding = new Thickness(8, 6, 8, 6),
                        Margin = new Thickness(0, 0, 0, 4)
                    };
                    commandButton.Click += (s, e) =>
                    {
                        result.CommandButtonResult = index;
                        close();
                    };
                    defaultCandidates.Add(commandButton);
                    texts.Children.Add(commandButton);
                }
            }

            if (!string.IsNullOrEmpty(options.ExpandedInfo))
            {
                texts.Children.Add(new Expander
                {
                    Header = "See details",
                    Margin = new Thickness(0, 4, 0, 0),
                    Content = new TextBox
                    {
                        Text = options.ExpandedInfo,
                        IsReadOnly = true,
                        TextWrapping = TextWrapping.Wrap,
                        MaxHeight = 200,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                        Margin = new Thickness(0, 4, 0, 0)
                    }
                });
            }

            Grid upper = new Grid { Margin = new Thickness(12) };
            upper.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            upper.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ImageSource iconSource = GetIcon(options.MainIcon);
            if (iconSource != null)
            {
                Image icon = new Image
                {
                    Source = iconSource,
                    Width = 32,
                    Height = 32,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0, 0, 12, 0)
                };
                upper.Children.Add(icon);
            }
            Grid.SetColumn(texts, 1);
            upper.Children.Add(texts);

            // Lower part: verification check box, custom buttons and common buttons.
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

            if (options.CustomButtons != null)
            {
                for (int i = 0; i < options.CustomButtons.Length; i++)
                {
                    int index = i;
                    Button customButton = NewPushButton(options.CustomButtons[i]);
                    customButton.Click += (s, e) =>
                    {
                        result.CustomButtonResult = index;
                        close();
                    };
                    if (options.CommandButtons == null)
                    {
                        defaultCandidates.Add(customButton);
                    }
                    buttons.Children.Add(customButton);
                }
            }

            Button okButton = null;
            bool hasCancelButton = false;
            // Only OKCancel and Close become buttons in this stub. The library turns its other
            // common-button values (YesNo, YesNoCancel, RetryCancel) into Yes, No or Retry
            // buttons, but here they add nothing. A dialog with such a value and no command or
            // custom buttons gets the lone OK button below, and its result reads Ok.
            if (options.CommonButtons == TaskDialogCommonButtons.OKCancel)
            {
                okButton = NewPushButton("OK");
                Button cancelButton = NewPushButton("Cancel");
                cancelButton.IsCancel = true;
                cancelButton.Click += (s, e) =>
                {
                    result.Result = TaskDialogSimpleResult.Cancel;
                    close();
                };
                buttons.Children.Add(okButton);
                buttons.Children.Add(cancelButton);
                hasCancelButton = true;
            }
            else if (options.CommonButtons == TaskDialogCommonButtons.Close)
            {
                Button closeButton = NewPushButton("Close");
                closeButton.IsCancel = true;
                closeButton.IsDefault = true;
                closeButton.Click += (s, e) =>
                {
                    result.Result = TaskDialogSimpleResult.Close;
                    close();
                };
                buttons.Children.Add(closeButton);
                hasCancelButton = true;
            }
            else if (defaultCandidates.Count == 0 && buttons.Children.Count == 0)
            {
                // A task dialog without any button gets an OK button.
                okButton = NewPushButton("OK");
                buttons.Children.Add(okButton);
            }

            if (okButton != null)
            {
                okButton.Click += (s, e) =>
                {
                    result.Result = TaskDialogSimpleResult.Ok;
                    close();
                };
            }

            Button defaultButton = null;
            if (options.DefaultButtonIndex.HasValue
                && options.DefaultButtonIndex.Value >= 0
                && options.DefaultButtonIndex.Value < defaultCandidates.Count)
            {
                defaultButton = defaultCandidates[options.DefaultButtonIndex.Value];
            }
            else if (okButton != null)
            {
                defaultButton = okButton;
            }
            else if (defaultCandidates.Count > 0)
            {
                defaultButton = defaultCandidates[0];
            }
            if (defaultButton != null)
            {
                defaultButton.IsDefault = true;
            }

            CheckBox verification = null;
            if (!string.IsNullOrEmpty(options.VerificationText))
            {
                verification = new CheckBox
                {
                    Content = new TextBlock { Text = options.VerificationText, TextWrapping = TextWrapping.Wrap },
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 12, 0)
                };
            }

            DockPanel lower = new DockPanel { Margin = new Thickness(12, 8, 12, 8), LastChildFill = true };
            DockPanel.SetDock(buttons, Dock.Right);
            lower.Children.Add(buttons);
            if (verification != null)
            {
                lower.Children.Add(verification);
            }

            Border footer = new Border
            {
                Background = new SolidColorBrush(Color.FromRgb(0xF0, 0xF0, 0xF0)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(0xDF, 0xDF, 0xDF)),
                BorderThickness = new Thickness(0, 1, 0, 0),
                Child = lower
            };

            DockPanel root = new DockPanel { LastChildFill = true, Background = Brushes.White };
            DockPanel.SetDock(footer, Dock.Bottom);
            root.Children.Add(footer);
            root.Children.Add(upper);
            window.Content = root;

            // Escape and the close box cancel the dialog only where a Cancel or Close button,
            // or AllowDialogCancellation, lets the user cancel.
            bool canCancel = hasCancelButton || options.AllowDialogCancellation;
            window.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape && !hasCancelButton && canCancel)
                {
                    window.Close();
                }
            };
            window.Closing += (s, e) =>
            {
                if (!chosen)
                {
                    if (canCancel)
                    {
                        result.Result = TaskDialogSimpleResult.Cancel;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            };
            window.Loaded += (s, e) =>
            {
                if (defaultButton != null)
                {
                    defaultButton.Focus();
                }
            };

            window.ShowDialog();

            for (int i = 0; i < radioButtons.Count; i++)
            {
                if (radioButtons[i].IsChecked == true)
                {
                    result.RadioButtonResult = i;
                }
            }

            if (verification != null)
            {
                result.VerificationChecked = verification.IsChecked == true;
            }

            return result;
        }

        private static Button NewPushButton(string text)
        {
            return new Button
            {
                Content = text,
                MinWidth = 75,
                Padding = new Thickness(8, 2, 8, 2),
                Margin = new Thickness(8, 0, 0, 0)
            };
        }

        /// <summary>
        /// Only Information, Warning and Error get an icon in this stub. Any other value shows no
        /// icon, including Shield, for which the library shows the shield icon.
        /// </summary>
        private static ImageSource GetIcon(VistaTaskDialogIcon mainIcon)
        {
            System.Drawing.Icon icon;
            switch (mainIcon)
            {
                case VistaTaskDialogIcon.Information:
                    icon = System.Drawing.SystemIcons.Information;
                    break;
                case VistaTaskDialogIcon.Warning:
                    icon = System.Drawing.SystemIcons.Warning;
                    break;
                case VistaTaskDialogIcon.Error:
                    icon = System.Drawing.SystemIcons.Error;
                    break;
                default:
                    return null;
            }

            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
