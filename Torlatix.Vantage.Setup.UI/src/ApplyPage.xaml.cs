/*
 * Drives and displays the apply phase: once loaded, the page subscribes to the bootstrapper's
 * cache, execute, progress, completion and error events and starts Engine.Apply. Each handler
 * first passes its event arguments to the matching Model method, then updates the stage, status,
 * summary and progress controls through Dispatcher.Invoke, so UI changes run on the page's own
 * thread whatever thread raises the event. CurrentStage and currentPackageId together decide when
 * a new summary line begins, and ApplyComplete finally enables Next and exits the page with
 * NextAuto.
 */
using Torlatix.Vantage.Setup.UI.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// Interaction logic for ApplyPage.xaml
    /// </summary>
    public partial class ApplyPage : UserControl
    {
        /// <summary>
        /// Stage marker that keeps acquire, verify and execute events from writing over one
        /// another; Starting is the default value, so a fresh page begins there.
        /// </summary>
        private enum InstallStage
        {
            Starting,
            Acquiring,
            Verifying,
            Packages,
        }
        private InstallStage CurrentStage;
        /// <summary>
        /// Starts empty, so it differs from any non-empty package id and the first acquire or
        /// verify event for a package always counts as a change.
        /// </summary>
        private string currentPackageId = string.Empty;

        public ApplyPage()
        {
            this.Loaded += this.ApplyPage_Loaded;
            this.Unloaded += (object sender, RoutedEventArgs e) => {
                this.Log(LogLevel.Verbose, "Unloaded");
            };
            InitializeComponent();
            // Uninstall only swaps the two titles here; the per-package install or uninstall text
            // is chosen later in App_ExecutePackageBegin.
            if (this.Model.InstallAction == LaunchAction.Uninstall)
            {
                this.Title0.Text = Resource.Apply_Page_Uninstall_Title_0;
                this.Title1.Text = Resource.Apply_Page_Uninstall_Title_1;
            }
        }

        private App App => App.Current;
        private Engine Engine => this.App.Engine;
        private Model Model => App.Model;

        private void ApplyPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "ApplyPage_Loaded");

            this.App.ApplyBegin += this.App_ApplyBegin;
            this.App.CacheAcquireBegin += this.App_CacheAcquireBegin;
            this.App.CacheAcquireProgress += this.App_CacheAcquireProgress;
            this.App.CacheAcquireComplete += this.App_CacheAcquireComplete;
            this.App.CacheVerifyBegin += this.App_CacheVerifyBegin;
            this.App.CacheVerifyComplete += this.App_CacheVerifyComplete;
            this.App.ExecutePackageBegin += this.App_ExecutePackageBegin;
            this.App.ExecutePackageComplete += this.App_ExecutePackageComplete;
            this.App.Progress += this.App_Progress;
            this.App.ApplyComplete += this.App_ApplyComplete;
            this.App.Error += this.App_Error;

            // All handlers are attached before Apply starts, so no early event is missed; the page
            // must sit directly in a Window, or the cast or the interop helper throws before Apply
            // is called.
            Engine.Apply(new WindowInteropHelper((Window)this.Parent).Handle);
        }

        #region App Event Handlers

        private void App_ApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            Model.OnApplyBegin(e);
            this.Dispatcher.Invoke(new Action(() => {
                this.StageTextBlock.Text = Resource.Apply_Begin;
                this.StatusTextBlock.Text = string.Empty;
                this.SummaryTextBlock.Text = Resource.Apply_Begin;
            }));
        }

        private void App_CacheAcquireBegin(object sender, CacheAcquireBeginEventArgs e)
        {
            Model.OnCacheAcquireBegin(e);
            this.Dispatcher.Invoke(new Action(() => {
                this.StageTextBlock.Text = String.Format(Resource.Apply_Acquire, this.App.BootstrapperApplicationData.GetPackageDisplayName(e.PackageOrContainerId));
                this.StatusTextBlock.Text = Path.GetFileName(e.Source);
                // The stage line is refreshed on every acquire event, but a summary line is
                // appended only when the stage or the package changes; each append first marks the
                // previous line complete, so repeated events for one package add nothing.
                if (this.CurrentStage != InstallStage.Acquiring || this.currentPackageId != e.PackageOrContainerId) {
                    this.currentPackageId = e.PackageOrContainerId;
                    this.CurrentStage = InstallStage.Acquiring;
                    this.SummaryTextBlock.Text += "  " + Resource.Apply_Complete + "\r\n" + this.StageTextBlock.Text;
                }
            }));
        }

        private void App_CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            Model.OnCacheAcquireProgress(e);
            this.Dispatcher.Invoke(new Action(() =>  {
                // Acquisition fills the first half of the bar: OverallPercentage is an int, so 37
                // becomes 18 and 100 becomes 50.
                this.StatusProgressBar.Value = e.OverallPercentage / 2;
            }));                
        }

        private void App_CacheAcquireComplete(object sender, CacheAcquireCompleteEventArgs e)
        {
            Model.OnCacheAcquireComplete(e);
            // Acquisition is over, so the verify events that follow may take over the stage.
            this.Dispatcher.Invoke(new Action(() => this.CurrentStage = InstallStage.Starting));
        }

        private void App_CacheVerifyBegin(object sender, CacheVerifyBeginEventArgs e)
        {
            Model.OnCacheVerifyBegin(e);
            this.Dispatcher.Invoke(new Action(() => {
                // Verify events that arrive while the stage is still Acquiring are ignored
                // completely, status text included.
                if (this.CurrentStage != InstallStage.Acquiring)
                {
                    if (this.CurrentStage != InstallStage.Verifying || this.currentPackageId != e.PackageId)
                    {
                        this.currentPackageId = e.PackageId;
                        this.CurrentStage = InstallStage.Verifying;
                        this.StageTextBlock.Text = String.Format(Resource.Apply_Verify, this.App.BootstrapperApplicationData.GetPackageDisplayName(e.PackageId));
                        this.SummaryTextBlock.Text += "  " + Resource.Apply_Complete + "\r\n" + this.StageTextBlock.Text;
                    }
                }
                // Within the verify stage every event, even for the same package, shows its
                // payload id.
                if (this.CurrentStage == InstallStage.Verifying)
                {
                    this.StatusTextBlock.Text = e.PayloadId;
                }
            }));
        }

        private void App_CacheVerifyComplete(object sender, CacheVerifyCompleteEventArgs e)
        {
            Model.OnCacheVerifyComplete(e);
        }

        private void App_ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            Model.OnExecutePackageBegin(e);
            this.Dispatcher.Invoke(new Action(() => {
                this.CurrentStage = InstallStage.Packages;
                string packageDisplayName = this.App.BootstrapperApplicationData.GetPackageDisplayName(e.PackageId);
                string text = string.Format(this.Model.InstallAction == LaunchAction.Uninstall ? Resource.Apply_Package_Uninstall : Resource.Apply_Package_Install, packageDisplayName);
                // Every package start appends a summary line unconditionally, unlike the cache
                // stages, which check for a change first.
                this.SummaryTextBlock.Text += "  " + Resource.Apply_Complete + "\r\n" + text;

                this.StageTextBlock.Text = text;
                this.StatusTextBlock.Text = string.Empty;
            }));
        }

        private void App_Progress(object sender, ProgressEventArgs e)
        {
            Model.OnApplyProgress(e);
            this.Dispatcher.Invoke(new Action(() => {
                // Execution fills the second half of the bar: 37 becomes 50 + 18 = 68 and 100
                // becomes 100.
                this.StatusProgressBar.Value = 50 + e.OverallPercentage / 2;
            }));
        }

        private void App_ExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            Model.OnExecutePackageComplete(e);
            // HasErrors is read right after OnExecutePackageComplete, so a failure recorded there
            // is shown at once, and the summary gets its own error line.
            if (Model.HasErrors)
                this.Dispatcher.Invoke(new Action(() => {
                    this.StatusTextBlock.Text = Model.ErrorMessage;
                    this.SummaryTextBlock.Text += "\r\n  " + Model.ErrorMessage + "\r\n";
                }));
        }
                
        private void App_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            Model.OnApplyComplete(e);
            this.Dispatcher.Invoke(new Action(() => {
                this.StatusProgressBar.Value = 100;
                this.StageTextBlock.Text = Resource.Apply_Complete;
                this.StatusTextBlock.Text = Model.ErrorMessage;
                this.SummaryTextBlock.Text += "  " + Resource.Apply_Complete + "\r\n";

                this.NextButton.IsEnabled = true;
            }));
            // Runs only after the UI update has finished, because Dispatcher.Invoke waits for its
            // delegate to complete.
            Model.PageExit(this, UiStateProcessor.PageExit.NextAuto);
        }

        private void App_Error(object sender, ErrorEventArgs e)
        {
            this.Model.OnApplyError(e);
        }
                
        #endregion

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The model decides on cancellation; once IsCancelled is set the button is disabled so
            // a second click cannot repeat the request.
            Model.CanCloseFrame();
            if(Model.IsCancelled) {
                if (sender is Button b)
                    b.IsEnabled = false;
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }
    }
}
