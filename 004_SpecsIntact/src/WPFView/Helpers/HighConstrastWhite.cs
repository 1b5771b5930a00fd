/*
 * Tracks whether Windows is in high-contrast mode with a light window background, and exposes that
 * as a bindable bool. One lazily created instance subscribes to
 * SystemParameters.StaticPropertyChanged in its constructor. When the HighContrast setting
 * changes, ApplyCurrentTheme recomputes the flag from the colour of the system window brush.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Helpers
{
    public class HighConstrastWhite : DependencyObject
    {
        private static HighConstrastWhite instance;

        //singleton implementation
        private HighConstrastWhite()
        {
            //give us notifications anytime anything in the system has changed
            SystemParameters.StaticPropertyChanged += new
               PropertyChangedEventHandler(SystemParameters_StaticPropertyChanged);
        }

        /// <summary>
        /// Creating the instance is what subscribes to system changes, so notifications only start
        /// once something first reads Instance.
        /// </summary>
        public static HighConstrastWhite Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new HighConstrastWhite();
                }
                return instance;
            }
        }

        /// <summary>
        /// Defaults to false, so the flag reads false until ApplyCurrentTheme has run once.
        /// </summary>
        public static readonly DependencyProperty IsHighContrastWhiteProperty =
            DependencyProperty.Register("IsHighContrastWhite", typeof(bool), typeof(HighConstrastWhite),
                new PropertyMetadata(false));

        public bool IsHighContrastWhite
        {
            get { return (bool)this.GetValue(IsHighContrastWhiteProperty); }

            // The setter is private, so only ApplyCurrentTheme changes the value.
            private set { this.SetValue(IsHighContrastWhiteProperty, value); }
        }

        public void ApplyCurrentTheme()
        {
            if (SystemParameters.HighContrast)
            {
                SolidColorBrush windowColor = SystemColors.WindowBrush;
                var SM = new SIPrntProcWrapper();
                // The flag is true only when high contrast is on and IsColorLight reports the
                // window brush colour as light. Every other case sets it to false.
                if ( SM.IsColorLight(windowColor.Color) )
                {
                    Instance.IsHighContrastWhite = true;
                }
                else
                {
                    Instance.IsHighContrastWhite = false;
                }
            }
            else
            {
                Instance.IsHighContrastWhite = false;
            }
        }

        public void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores every other system parameter change. Only the HighContrast switch triggers a
            // recompute.
            if (e.PropertyName == "HighContrast")
            {
                ApplyCurrentTheme();
            }
        }
    }
}
