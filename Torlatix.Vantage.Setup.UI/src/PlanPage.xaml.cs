/*
 * Shows the engine's planning progress and starts planning when the page loads. Loaded subscribes
 * six App plan events and calls Engine.Plan with the model's action, and Unloaded removes the same
 * handlers, so a reloaded page does not receive each event twice. Each handler first passes the
 * event to Model, then writes a line to StatusTextBlock and appends it to SummaryTextBlock through
 * Dispatcher.Invoke, since the handlers may run off the UI thread. When planning completes it
 * enables Next and moves on with NextAuto.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Torlatix.Vantage.Setup.UI.Utility;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// Interaction logic for PlanPage.xaml
    /// </summary>
    public partial class PlanPage : UserControl
    {
        #region Constructor

        public PlanPage()
        {
            this.Loaded += PlanPage_Loaded;
            this.Unloaded += (sender, e) =>
            {
                this.Log(LogLevel.Verbose, "Unloaded");
                App.PlanBegin -= App_PlanBegin;
                App.PlanPackageBegin -= App_PlanPackageBegin;
                App.PlanMsiFeature -= App_PlanMsiFeature;
                App.PlanPackageComplete -= App_PlanPackageComplete;
                App.PlanComplete -= App_PlanComplete;
                App.PlanRelatedBundle -= App_PlanRelatedBundle;
            };
            InitializeComponent();
        }

        #endregion

        #region Inner objects

        /// <summary>
        /// Inside this class the name App means this property, so the static App.Current is reached
        /// through its full namespace.
        /// </summary>
        private App App
        {
            get
            {
                return Torlatix.Vantage.Setup.UI.App.Current;
            }
        }
        private Engine Engine
        {
            get
            {
                return App.Engine;
            }
        }
        private Model Model
        {
            get
            {
                return App.Model;
            }
        }
        #endregion

        #region Engine event handlers
        //FB-24916
        private void PlanPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "Loaded");
            App.PlanBegin += App_PlanBegin;
            App.PlanPackageBegin += App_PlanPackageBegin;
            App.PlanMsiFeature += App_PlanMsiFeature;
            App.PlanPackageComplete += App_PlanPackageComplete;
            App.PlanComplete += App_PlanComplete;
            App.PlanRelatedBundle += App_PlanRelatedBundle;

            // Planning starts only after every handler is attached, so no early plan event is
            // missed.
            Engine.Plan(Model.InstallAction);
        }

        void App_PlanBegin(object sender, PlanBeginEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_PlanBegin");
            // The model runs first so engine variables and InstallCost are set before any package
            // callback.
            Model.OnPlanBegin();

            Dispatcher.Invoke(() =>
            {
                StatusTextBlock.Text = Resource.Apply_Begin;
            });
        }


        void App_PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            this.Log(LogLevel.Verbose, $"{nameof(App_PlanPackageBegin)} package: {e.PackageId}, state: {e.State}");

            Model.OnPlanPackageBegin(e);

            Dispatcher.Invoke(() =>
            {
                // One line per package: its display name and the state the engine proposes.
                var summary = string.Format(Resource.Detect_Package_Begin, App.BootstrapperApplicationData.GetPackageDisplayName(e.PackageId))
                        + " "+ string.Format(Resource.Detect_Package_Complete, e.State) + "\r\n";
                StatusTextBlock.Text = summary;            
                SummaryTextBlock.Text += summary;
            });
        }

        void App_PlanMsiFeature(object sender,PlanMsiFeatureEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_PlanMsiFeature feature: " + e.FeatureId + ", state: " + e.State.ToString());

            Dispatcher.Invoke(() =>
            {

                var summary = string.Format(Resource.Detect_Package_Feature, e.FeatureId, e.State) +  "\r\n";
                StatusTextBlock.Text = summary;
                SummaryTextBlock.Text += summary;
            });
        }

        void App_PlanPackageComplete(object sender, PlanPackageCompleteEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_PlanPackageComplete execute: " + e.Execute.ToString());
            // Save package state to the model
            Model.OnPlanPackageComplete(e);
            // Because ErrorMessage keeps the first error, every later package also shows that same
            // message instead of its completion line.
            if (Model.HasErrors)
            {
                Dispatcher.Invoke(() =>
                {
                    var summary = Model.ErrorMessage + "\r\n";
                    StatusTextBlock.Text = summary;
                    SummaryTextBlock.Text += summary;
                });
                return;
            }
            Dispatcher.Invoke(() =>
            {
                var summary = string.Format(Resource.Detect_Complete, e.Execute) + "\r\n";
                StatusTextBlock.Text = summary;
                SummaryTextBlock.Text += summary;
            });
        }

        void App_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_PlanComplete status: " + e.Status.ToString());
            // Save package state to the model
            Model.OnPlanComplete(e);

            Dispatcher.Invoke(() =>
            {
                var summary = string.Format(Resource.Detect_Complete, Model.InstallAction) + "\r\n";
                StatusTextBlock.Text = summary;
                SummaryTextBlock.Text += summary;
                // Next is enabled so the user can move on by hand if the automatic exit below does
                // not switch pages.
                NextButton.IsEnabled = true;
            });
            // NextAuto skips parameter validation and lets UiStateProcessor choose the page after
            // planning.
            Model.PageExit(this, UiStateProcessor.PageExit.NextAuto);
        }

        void App_PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_PlanRelatedBundle bundle: " + e.BundleId + ", before plan state: " + e.State.ToString());
            // Logging before and after shows whether RelatedBundlesNewStates overrode the state
            // the engine proposed.
            Model.OnPlanRelatedBundle(e);
            this.Log(LogLevel.Verbose, "App_PlanRelatedBundle bundle: " + e.BundleId + ", after plan state: " + e.State.ToString());
        }
        #endregion

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Next validates with PlanPage's type, which has no checks in CheckCorrectParameters,
            // so only UiStateProcessor decides the next page.
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "CancelButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }
    }
}
