/*
 * A page with no state of its own: it only logs load and unload, and its Back, Next and Cancel
 * buttons pass the matching exit to the Model's PageExit.
 */
using System.Windows;
using System.Windows.Controls;
using Torlatix.Vantage.Setup.UI.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// Interaction logic for ReadyToInstallPage.xaml
    /// </summary>
    public partial class ReadyToInstallPage : UserControl
    {
        public ReadyToInstallPage()
        {
            Loaded += Page_Loaded;
            Unloaded += (sender, e) => this.Log(LogLevel.Standard, "Unloaded");
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "Loaded");
        }

        /// <summary>
        /// Resolved through App.Current on each use, not cached.
        /// </summary>
        private App App { get { return App.Current; } }

        private Model Model { get { return App.Model; } }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "BackButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Back);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "NextButton_Click");
            // Next does nothing beyond reporting the exit; what follows depends on how PageExit
            // handles it.
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "CancelButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }
    }
}
