/*
 * A page with no logic of its own: it logs load and unload, and its Back, Next and Cancel buttons
 * each pass the matching exit to the Model's PageExit, which decides where the wizard goes next.
 */
using System.Windows;
using System.Windows.Controls;
using Torlatix.Vantage.Setup.UI.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    public partial class InstallDirNotEmptyPage : UserControl
    {
        public InstallDirNotEmptyPage()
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
        /// Looked up on each access rather than cached, so the page always works with the current
        /// App's Model.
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
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is logged like the other buttons before the exit is handed over.
            this.Log(LogLevel.Standard, "CancelButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }
    }
}
