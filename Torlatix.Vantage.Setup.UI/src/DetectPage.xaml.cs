/*
 * Runs the bootstrapper engine's detect phase and shows its progress as it happens. When the page
 * loads it subscribes to App's detect events and calls Engine.Detect. Each handler logs the event
 * and passes the relevant data to the shared Model. It then shows the newest line in
 * StatusTextBlock and appends that line to SummaryTextBlock. When detection completes, the page
 * reports any Model error, shows the chosen action, enables Next and calls Model.PageExit with
 * NextAuto.
 */
using Torlatix.Vantage.Setup.UI.Utility;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// Detect-page.xaml 的交互逻辑
    /// </summary>
    public partial class DetectPage : UserControl
    {
        public DetectPage()
        {
            // Handlers are attached in Loaded and detached in Unloaded, so each load has one set.
            this.Loaded += DetectPage_Loaded;
            // This must remove the same ten handlers that DetectPage_Loaded adds. A handler left
            // attached to the application-wide App would keep calling into this page after it
            // leaves the frame, and would keep the page referenced.
            this.Unloaded += (sender, e) =>
            {
                this.Log(LogLevel.Verbose, "Unloaded");
                App.DetectBegin -= App_DetectBegin;
                App.DetectPackageBegin -= App_DetectPackageBegin;
                App.DetectMsiFeature -= App_DetectMsiFeature;
                App.DetectPackageComplete -= App_DetectPackageComplete;
                App.DetectComplete -= App_DetectComplete;
                App.DetectUpdateBegin -= App_DetectUpdateBegin;
                App.DetectUpdate -= App_DetectUpdate;
                App.DetectUpdateComplete -= App_DetectUpdateComplete;
                App.DetectRelatedBundle -= App_DetectRelatedBundle;
                App.DetectRelatedMsiPackage -= App_DetectRelatedMsiPackage;
            };

            InitializeComponent();
        }

        /// <summary>
        /// App, Engine and Model are read through App.Current on each use, so the page holds no
        /// references of its own and works on the same Model as the other pages.
        /// </summary>
        private App App => App.Current;
        private Engine Engine => App.Engine;
        private Model Model => App.Model;


        /// <summary>
        /// 开始执行detect操作
        /// </summary>
        private void DetectPage_Loaded(object sender, RoutedEventArgs e)
        {
            // All subscriptions are made before Engine.Detect is called, so DetectBegin and every
            // later detect event already has a listener when the engine raises it.
            this.Log(LogLevel.Verbose, "DetectPage_LoadedLoaded");

            //1.首次加载dectect界面，向app传递event handler
            App.DetectBegin += App_DetectBegin;
            App.DetectPackageBegin += App_DetectPackageBegin;
            App.DetectMsiFeature += App_DetectMsiFeature;
            App.DetectPackageComplete += App_DetectPackageComplete;
            App.DetectComplete += App_DetectComplete;
            App.DetectUpdateBegin += App_DetectUpdateBegin;
            App.DetectUpdate += App_DetectUpdate;
            App.DetectUpdateComplete += App_DetectUpdateComplete;
            App.DetectRelatedBundle += App_DetectRelatedBundle;
            App.DetectRelatedMsiPackage += App_DetectRelatedMsiPackage;

            //2.请求app开始进行detect操作
            Engine.Detect();
        }

        private void App_DetectBegin(object sender, DetectBeginEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_DetectBegin: Installed = " + e.Installed);
            // Model gets the whole event args, including Installed, before anything is displayed.
            Model.OnDetectBegin(e);

            // Engine events can arrive off the UI thread, so the text blocks are changed only
            // inside Dispatcher.Invoke. That call blocks this handler until the update has run.
            Dispatcher.Invoke(() =>
            {
                var lines = Resource.Detect_Begin + "\r\n";
                StatusTextBlock.Text = lines;
                // The summary is assigned here rather than appended, so a new detect run starts an
                // empty transcript. Every later handler appends with +=.
                SummaryTextBlock.Text = lines;
            });
        }

        private void App_DetectPackageBegin(object sender, DetectPackageBeginEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_DetectPackageBegin:  " + e.PackageId);
            Model.OnDetectPackageBegin(e.PackageId);

            Dispatcher.Invoke(() =>
            {
                // The package id is turned into its display name for the user, while the log keeps
                // the raw id. Each line ends in "\r\n": after DetectBegin and one
                // DetectPackageBegin the summary holds two lines, but the status block shows only
                // the second.
                var lines = string.Format(Resource.Detect_Package_Begin, App.BootstrapperApplicationData.GetPackageDisplayName(e.PackageId)) + "\r\n";
                StatusTextBlock.Text = lines;
                SummaryTextBlock.Text += lines;
            });
        }

        private void App_DetectMsiFeature(object sender, DetectMsiFeatureEventArgs e)
        {
            // Feature results are only logged and displayed; no Model method is called for them.
            this.Log(LogLevel.Verbose, "App_DetectMsiFeature:  " + e.PackageId + ";" + e.FeatureId + "=" + e.State);
            Dispatcher.Invoke(() =>
            {

                var lines = string.Format(Resource.Detect_Package_Feature, e.FeatureId, e.State) + "\r\n";
                StatusTextBlock.Text = lines;
                SummaryTextBlock.Text += lines;
            });
        }

        private void App_DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_DetectPackageComplete:  " + e.PackageId + "=" + e.State);
            // Model records the detected state for each package id, and can later use it when
            // deciding the install action.
            Model.OnDetectPackageComplete(e.PackageId, e.State);

            Dispatcher.Invoke(() =>
            {
                var lines = string.Format(Resource.Detect_Package_Complete, e.State) + "\r\n";
                StatusTextBlock.Text = lines;
                SummaryTextBlock.Text += lines;
            });
        }

        private void App_DetectUpdateBegin(object sender, DetectUpdateBeginEventArgs e)
        {
            // The three update handlers only log and display what they receive; none of them calls
            // Model.
            this.Log(LogLevel.Verbose, "App_DetectUpdateBegin:  " + e.UpdateLocation);

            Dispatcher.Invoke(() =>
            {
                var lines = Resource.Detect_Update + "\r\n";
                StatusTextBlock.Text = lines;
                SummaryTextBlock.Text += lines;
            });
        }

        private void App_DetectUpdate(object sender, DetectUpdateEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_DetectUpdate:  " + e.Version);

            Dispatcher.Invoke(() =>
            {
                var lines = string.Format(Resource.Detect_Version, e.Version) + "\r\n";
                StatusTextBlock.Text = lines;
                SummaryTextBlock.Text += lines;
            });
        }

        private void App_DetectUpdateComplete(object sender, DetectUpdateCompleteEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_DetectUpdateComplete  " + e.UpdateLocation);

            Dispatcher.Invoke(() =>
            {
                var lines = string.Format(Resource.Detect_Location, e.UpdateLocation) + "\r\n";
                StatusTextBlock.Text = lines;
                SummaryTextBlock.Text += lines;
            });
        }

        private void App_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_DetectRelatedBundle version:" + e.Version + ", operation:" + e.Operation);
            // Model receives the whole related-bundle args. The displayed line uses ProductCode
            // and Operation, while the log records Version and Operation.
            Model.OnDetectRelatedBundle(e);
            Dispatcher.Invoke(() =>
            {
                var lines = string.Format(Resource.Detect_Related_Bundle, e.ProductCode, e.Operation) + "\r\n";
                StatusTextBlock.Text = lines;
                SummaryTextBlock.Text += lines;
            });
        }

        private void App_DetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            this.Log(LogLevel.Verbose, $"App_DetectRelatedMsiPackage package: {e.PackageId}, version: {e.Version}, operation: {e.Operation}");

            Dispatcher.Invoke(() =>
            {
                var lines = string.Format(Resource.Detect_Related_Package, e.PackageId, e.Operation) + "\r\n";
                StatusTextBlock.Text = lines;
                SummaryTextBlock.Text += lines;
            });

            // Here Model is updated after the UI line rather than before. Because
            // Dispatcher.Invoke is synchronous, that line is already shown when Model runs.
            Model.OnDetectRelatedMsiPackage(e);
        }

        private void App_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            this.Log(LogLevel.Verbose, "App_DetectComplete:  " + e.Status);
            // OnDetectComplete runs first, so the HasErrors, ErrorMessage and InstallAction values
            // read below are the ones it leaves.
            Model.OnDetectComplete();

            // On error two lines are appended, first the error and then the completion line, so
            // the status block ends up showing the completion text.
            if (Model.HasErrors)
            {
                Dispatcher.Invoke(() =>
                {
                    var lines = Model.ErrorMessage + "\r\n";
                    StatusTextBlock.Text = lines;
                    SummaryTextBlock.Text += lines;
                });
            }
            Dispatcher.Invoke(() =>
            {
                var lines = string.Format(Resource.Detect_Complete, Model.InstallAction) + "\r\n";
                StatusTextBlock.Text = lines;
                SummaryTextBlock.Text += lines;


                // Next stays disabled until detection has finished, which keeps a manual Next from
                // arriving before Model has the detect results.
                NextButton.IsEnabled = true;
            });

            // The page asks for its own automatic exit; Model.PageExit decides through
            // UiStateProcessor which page comes next.
            Model.PageExit(this, UiStateProcessor.PageExit.NextAuto);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // A manual Next sends the same request with PageExit.Next instead of NextAuto.
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }
    }
}
