/*
 * Shows the error message held in Model and offers to open the bundle log. The constructor hides
 * the log link after a cancel; otherwise it fills Model.LastLogFile from the WixBundleLog variable
 * if it is still empty. On load the page calls Model.OnErrorPageLoaded before reading
 * ErrorMessage, then requests an automatic exit. Cancel exits with PageExit.Cancel.
 */
using Torlatix.Vantage.Setup.UI.Utility;

using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// Error.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorPage : UserControl
    {
        public ErrorPage()
        {
            this.Loaded += ErrorPage_Loaded;
            this.Unloaded += (sender, e) => { this.Log(LogLevel.Verbose, "Unloaded"); };

            InitializeComponent();

            if (Model.IsCancelled)
            {
                LogFile.Visibility = Visibility.Collapsed;
            }
            else if (string.IsNullOrEmpty(Model.LastLogFile))
            {
                // WixBundleLog is the Burn variable holding the bundle's log path; OpenLog_Click
                // later opens whatever this leaves in LastLogFile.
                Model.LastLogFile = App.Current.Engine.StringVariables["WixBundleLog"];
            }
        }

        private void ErrorPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "ErrorPage_Loaded");
            // This runs before ErrorMessage is read, so the text shown is whatever the call leaves
            // in Model.
            Model.OnErrorPageLoaded();
            StatusTextBlock.Text = Model.ErrorMessage;

            Model.PageExit(this, UiStateProcessor.PageExit.NextAuto);
        }

        Model Model => App.Current.Model;

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "CancelButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }

        private void OpenLog_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "OpenLog_Click");
            // With UseShellExecute set, the shell opens the log file with its associated program
            // instead of trying to run it as an executable.
            Process.Start(new ProcessStartInfo()
            {
                FileName = Model.LastLogFile,
                UseShellExecute = true
            });
        }
    }
}
