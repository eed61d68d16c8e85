/*
 * Reports which drives lack room for the install, using the Model's OutOfDiskSpaceInfo text, and
 * lets the user go back only.
 */
using System.Windows;
using System.Windows.Controls;
using Torlatix.Vantage.Setup.UI.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    public partial class OutOfSpacePage : UserControl
    {
        public OutOfSpacePage()
        {
            this.Loaded += (sender, e) => this.Log(LogLevel.Standard, "Loaded");
            this.Unloaded += (sender, e) => this.Log(LogLevel.Standard, "Unloaded");
            InitializeComponent();
            // Set after InitializeComponent, which creates the Desc element; the text is read
            // once, at construction.
            this.Desc.Text = this.Model.OutOfDiskSpaceInfo;
        }

        private App App { get { return App.Current; } }

        private Model Model { get { return App.Model; } }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "NextButton_Click");
            // The Next button exits as Back, returning the user to the previous step instead of
            // going on.
            Model.PageExit(this, UiStateProcessor.PageExit.Back);
        }
    }
}
