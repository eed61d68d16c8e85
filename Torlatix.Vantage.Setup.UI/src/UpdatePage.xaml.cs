/*
 * Wizard page that logs its load and unload and turns its Next and Cancel buttons into page exits
 * on the shared model. It asks for no automatic advance. In UiStateProcessor's table it is reached
 * on an Install that needs an upgrade, its Next leads to EulaPage, and its Cancel yields a null
 * target.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Torlatix.Vantage.Setup.UI.Utility;

namespace Torlatix.Vantage.Setup.UI
{
    public partial class UpdatePage : UserControl
    {

        private App App
        {
            get { return App.Current; }
        }

        private Model Model
        {
            get
            {
                // The model is looked up through App.Current on every access rather than stored.
                return App.Model;
            }
        }

        public UpdatePage()
        {
            Loaded += (sender, e) => this.Log(LogLevel.Verbose, "Loaded");
            Unloaded += (sender, e) => this.Log(LogLevel.Verbose, "Unloaded");
            InitializeComponent();
        }

        void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "NextButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "CancelButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }
    }
}
