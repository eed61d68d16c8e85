/*
 * Offers a choice whose only forward path is uninstall. Next records LaunchAction.Uninstall on the
 * Model and then exits forward, while Cancel exits without changing the action.
 */
using System.Windows;
using System.Windows.Controls;
using Torlatix.Vantage.Setup.UI.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// Interaction logic for RepairOrUninstallPage.xaml
    /// </summary>
    public partial class RepairOrUninstallPage : UserControl
    {
        public RepairOrUninstallPage()
        {
            this.Loaded += (sender, e) => this.Log(LogLevel.Standard, "Loaded");
            this.Unloaded += (sender, e) => this.Log(LogLevel.Standard, "Unloaded");
            InitializeComponent();
        }

        private App App { get { return App.Current; } }

        private Model Model { get { return App.Model; } }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "NextButton_Click");
            // Set before PageExit, so the action is already on the Model when the exit is handled.
            Model.InstallAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall;
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "CancelButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }
    }
}
