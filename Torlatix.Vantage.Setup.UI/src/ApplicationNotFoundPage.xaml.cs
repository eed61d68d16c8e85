/*
 * Shows the page for a missing required application, built from Model.RequiredApp: both titles are
 * formatted with its AppName, and its ProceedAnyway flag decides whether a continue choice exists.
 * The page reads the model through App.Current, so it can only be constructed while App.Run has
 * that property set, or the first Model access throws.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Torlatix.Vantage.Setup.UI.Utility;

namespace Torlatix.Vantage.Setup.UI
{
    public partial class ApplicationNotFoundPage : UserControl
    {
        public ApplicationNotFoundPage()
        {
            this.Model.EnableCloseFrame();
            this.Loaded += new RoutedEventHandler(this.ApplicationNotFoundPage_Loaded);
            this.Unloaded += (object sender, RoutedEventArgs e) => {
                this.Log(LogLevel.Verbose, "Unloaded");
            };

            this.InitializeComponent();
            Title0.Text = string.Format(Resource.AppNotFound_Title0, Model.RequiredApp.AppName);
            Title1.Text = string.Format(Resource.AppNotFound_Title1, Model.GetVariableValueSafe("ShortName"), Model.RequiredApp.AppName); 
            // In silent mode nobody can press a button, so the title text goes to the log and the
            // page exits straight from its constructor, with Next when ProceedAnyway is set and
            // Cancel otherwise.
            if (Model.IsSilentMode)
            {
                this.Log(LogLevel.Error, Title1.Text); 
                if(Model.RequiredApp.ProceedAnyway)
                    Model.PageExit(this, UiStateProcessor.PageExit.Next);
                else
                    Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
            }
            // Without ProceedAnyway only the close path stays visible, in silent and interactive
            // mode alike.
            if(!Model.RequiredApp.ProceedAnyway)
            {
                this.ContinueHint.Visibility = Visibility.Collapsed;
                this.ContinueButton.Visibility = Visibility.Collapsed;
            }
        }

        private void ApplicationNotFoundPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "Loaded");
        }

        private Model Model => App.Current.Model;

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "ContinueButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "CloseButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }
    }
}
