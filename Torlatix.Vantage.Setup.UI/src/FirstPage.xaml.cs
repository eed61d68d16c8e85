/*
 * Wizard start page whose code only forwards page exits to the shared model. It asks for an
 * automatic advance as soon as it loads, and its Next and Cancel buttons ask for the matching
 * exits.
 */
using System.Windows.Controls;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Torlatix.Vantage.Setup.UI.Utility;

using System.Windows;
using System.Windows.Threading;

namespace Torlatix.Vantage.Setup.UI
{
    public partial class FirstPage : UserControl
    {

        private Model Model
        {
            get
            {
                return App.Current.Model;
            }
        }

        public FirstPage()
        {
            Loaded += Page_Loaded;
            InitializeComponent();
        }

        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "Loaded");
            // In UiStateProcessor's table, this NextAuto keeps FirstPage shown unless
            // model.AutoGoNext is set. When it is set, the page goes to ErrorPage if errors exist
            // and to DetectPage otherwise.
            Model.PageExit(this, UiStateProcessor.PageExit.NextAuto);
        }

        void NextButton_Click(object sender, RoutedEventArgs e)
        {
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "CancelButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }

    }



}
