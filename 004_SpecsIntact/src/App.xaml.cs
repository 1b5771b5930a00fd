/*
 * Starts the WPF application by registering dialog services in the service locator and hooking
 * process-wide and dispatcher-level unhandled exception handlers. It then stops startup when
 * another process with the same name is already running, unless registry settings or a server OS
 * allow multiple instances. Both exception handlers break into an attached debugger and pass the
 * exception to one shared method. That method logs the details and shows them through the dialog
 * service registered at startup.
 */
using System;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // ShowUnhandledDialog resolves the dialog service registered here, so these
            // registrations come before the exception handlers are attached.
            WPFView.ServiceLocator.RegisterSingleton<WPFView.IDialogService, WPFView.DialogService>();
            WPFView.ServiceLocator.RegisterSingleton<WPFView.IWindowViewModelMappings, WPFView.WindowViewModelMappings>();

            // The AppDomain handler receives exceptions from any thread, while the dispatcher
            // handler receives those raised on the UI dispatcher.
            AppDomain.CurrentDomain.UnhandledException +=new UnhandledExceptionEventHandler(this.AppDomain_UnhandledException);
            Application.Current.Dispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            // Determine if another instance of us is already running on this machine (if so, have to shut down)

            if ( System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                // Starts by blocking a second instance, and every path below leaves either a
                // setting string or "false" here.
                string resultValue = "false";

                try
                {
                    Common.RegistryFunctions rf = new Common.RegistryFunctions();

                    // The machine-wide setting is read first and yields "false" when it is absent.
                    resultValue = rf.GetHKLMSingleKeyValue(@"Software\SpecsIntact\Settings", "AllowMultipleInstances", "false");

                    // This comparison is case-sensitive, unlike the final check, so a stored
                    // "FALSE" skips the server and second-setting lookups yet still blocks at the
                    // final check.
                    if(resultValue == "false")
                    {
                        // When the machine-wide value is exactly "false", a server OS always
                        // allows the extra instance.
                        if (Common.NativeMethods.ISServerOS())
                        {
                            resultValue = "true";
                        }
                        else
                        {
                            resultValue = rf.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", "AllowMultipleInstances", "false");
                        }
                    }

                }
                catch (Exception exc)
                {
                    // Any failure while reading the settings falls back to blocking the second
                    // instance.
                    resultValue = "false";

                    Common.ErrorLog.LogException(exc);
                }

                // Any value other than null or "false" in any casing, for example "true" or "yes",
                // lets this instance keep running.
                if (resultValue == null || resultValue.Equals("false", StringComparison.CurrentCultureIgnoreCase))
                {
                    string errorMessage = "SpecsIntact is already running. Only one instance of SpecsIntact can run at one time.";

                    Common.ErrorLog.LogException(errorMessage);

                    MessageBox.Show(errorMessage, "SpecsIntact Already Running", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    // Exit code 1 marks the refused start.
                    Shutdown(1);
                }
            }
        }

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            Exception ex = e.Exception;

            if (ex != null)
            {
                ShowUnhandledDialog(ex);  
            }
        }

        void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            Exception ex = (Exception)e.ExceptionObject;

            // Only terminating exceptions get the dialog, and non-terminating ones end after the
            // optional debugger break.
            if (ex != null && e.IsTerminating)
            {
                ShowUnhandledDialog(ex);              
            }
        }

        private void ShowUnhandledDialog(Exception ex)
        {
            TaskDialogInterop.TaskDialogOptions tdo = TaskDialogInterop.TaskDialogOptions.Default;

            // For an exception with message "X", this builds the heading, a blank line, "X", and
            // then the stack trace.
            string strDetails = "Details of this error message:" + Environment.NewLine +
                Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;

            tdo.Title = "SpecsIntact";
            tdo.MainInstruction = "An unknown error occurred";
            tdo.Content = "The application must close.  We are sorry for the inconvenience.";
            tdo.ExpandedInfo = strDetails;
            tdo.CommonButtons = TaskDialogInterop.TaskDialogCommonButtons.Close;
            tdo.MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Error;

            // The details are logged before the dialog is shown, so they are recorded before the
            // dialog waits for the user.
            Common.ErrorLog.LogException(strDetails);

            // The main window is passed as the owner of the dialog.
            WPFView.ServiceLocator.Resolve<WPFView.IDialogService>().ShowTaskDialog(this.MainWindow, tdo);
        }
    }

}
