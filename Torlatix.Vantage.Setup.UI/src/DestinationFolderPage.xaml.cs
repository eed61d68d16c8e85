/*
 * Lets the user edit the install folder: the text box is filled from Model.Location when the page
 * loads and written back to it before a Back or Next exit, while Cancel exits without saving, so
 * edits made on the page are dropped. A folder browser offers another way to pick the folder, with
 * the application folder name passed through FileUtils on the way in and on the way out.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Torlatix.Vantage.Setup.UI.Utility;
using System.Windows.Forms;

namespace Torlatix.Vantage.Setup.UI
{
    public partial class DestinationFolderPage : System.Windows.Controls.UserControl
    {
        public DestinationFolderPage()
        {
            this.Loaded += DestinationFolderPage_Loaded;
            this.Unloaded += (object sender, RoutedEventArgs e) => {
                this.Log(LogLevel.Verbose, "Unloaded");
            };
            this.InitializeComponent();
        }

        /// <summary>
        /// Loaded can fire more than once, and each time it reads the current Model.Location, so a
        /// value saved before Back shows again when the page returns.
        /// </summary>
        private void DestinationFolderPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "Loaded");
            this.LoadModel();
        }

        private App App => Torlatix.Vantage.Setup.UI.App.Current;
        private Engine Engine => this.App.Engine;
        private Model Model => this.App.Model;
        
        private void LoadModel()
        {
            this.InstallFolder.Text = this.Model.Location;
            this.Log(LogLevel.Verbose, "Model loaded.");
        }

        private void SaveModel()
        {
            this.Model.Location = this.InstallFolder.Text;
            this.Log(LogLevel.Verbose, "Model saved.");
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "BackButton_Click");
            this.SaveModel();
            Model.PageExit(this, UiStateProcessor.PageExit.Back);
        }
                
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "NextButton_Click");
            this.SaveModel();
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }
        
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "CancelButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }

        private void ChangeLocation_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {                
                // The dialog starts from the text box path run through FileUtils.TrimEndFolder
                // with ApplicationFolderName, and a confirmed choice goes through AddEndFolder
                // before it replaces the text; closing the dialog any other way leaves the text
                // unchanged.
                dialog.SelectedPath = FileUtils.TrimEndFolder(this.InstallFolder.Text, this.Model.ApplicationFolderName);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    this.InstallFolder.Text = FileUtils.AddEndFolder(dialog.SelectedPath, this.Model.ApplicationFolderName);
                }
            }
        }
    }
}
