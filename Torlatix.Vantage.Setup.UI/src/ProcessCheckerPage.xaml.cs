/*
 * Keeps setup from going on while processes named in the Model's StoppedProcessNames are running.
 * A snapshot taken at construction decides what happens on load: with nothing running the page
 * moves straight to Next; in silent mode the processes are stopped and the result picks Next or
 * Cancel; otherwise the list is shown and a one-second timer checks again until none remain. The
 * Next button stops the processes on request, and the timer is paused around both button actions
 * so that it cannot move the page on at the same time.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Torlatix.Vantage.Setup.UI.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// Interaction logic for ProcessCheckerPage.xaml
    /// </summary>
    public partial class ProcessCheckerPage : UserControl
    {
        public ProcessCheckerPage()
        {
            // Taken before the page is shown, so Loaded can decide at once whether to stay.
            runningProcess = ProcessExtension.GetProcessesWithName(this.Model.StoppedProcessNames);

            Loaded += ProcessCheckerPage_Loaded;
            Unloaded += (sender, e) => this.Log(LogLevel.Standard, "Unloaded");
            InitializeComponent();
        }

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so Timer_Tick can update controls directly.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        private Process[] runningProcess;

        private void DisplayRunningProcess()
        {
            string processInfo = "";
            foreach (Process proc in runningProcess)
            {
                // One line per process, for example "PID: 4120\tName: agent \r\n"; an empty array
                // clears the text.
                processInfo += string.Format("PID: {0}\tName: {1} ", proc.Id, proc.ProcessName) + "\r\n";
            }

            SummaryTextBlock.Text = processInfo;
        }

        private void ProcessCheckerPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "ProcessCheckerPage_Loaded");

            // Null and empty are treated alike: both mean there is nothing to wait for.
            if (runningProcess == null || runningProcess.Length == 0)
            {
                // There is no running process. Jump to next page automatically.
                Model.PageExit(this, UiStateProcessor.PageExit.Next);
                return;
            }

            if (Model.IsSilentMode)
            {
                // Try to force close the processes.
                ProcessExtension.StopProcessesWithName(this.Model.StoppedProcessNames).ContinueWith(res =>
                {
                    // res.Result is the outcome of the stop: true moves on and false cancels,
                    // since in silent mode no user is there to retry.
                    if (res.Result)
                    {
                        Model.PageExit(this, UiStateProcessor.PageExit.Next);
                    }
                    else
                    {
                        Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
                    }
                });

                return;
            }

            Dispatcher.Invoke(() =>
            {
                // Display process info if any.
                DisplayRunningProcess();

                // Start timer.
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += Timer_Tick;
                timer.Start();
            });
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Checked again every second, so processes the user closes are noticed without a
            // click.
            runningProcess = ProcessExtension.GetProcessesWithName(this.Model.StoppedProcessNames);
            if (runningProcess.Length == 0)
            {
                timer.Stop();
                Model.PageExit(this, UiStateProcessor.PageExit.Next);
            }
            else
            {
                DisplayRunningProcess();
            }
        }

        private App App { get { return App.Current; } }

        private Engine Engine { get { return App.Engine; } }

        private Model Model { get { return App.Model; } }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled so a second click cannot start another stop while one is still running.
            NextButton.IsEnabled = false;
            CancelButton.IsEnabled = false;

            // Paused so a tick cannot call PageExit while the stop is in progress.
            timer.Stop();

            ProcessExtension.StopProcessesWithName(this.Model.StoppedProcessNames).ContinueWith(res =>
            {
                if (res.Result)
                {
                    Model.PageExit(this, UiStateProcessor.PageExit.Next);
                }
                else
                {
                    // On failure both buttons are enabled and polling resumes; the continuation may
                    // run off the UI thread, hence the Invoke.
                    Dispatcher.Invoke(() =>
                    {
                        NextButton.IsEnabled = true;
                        CancelButton.IsEnabled = true;
                        timer.Start();
                    });
                }
            });
        }

        /// <summary>
        /// Polling stops while the cancel runs, so a tick cannot move the page on behind the
        /// confirmation; it resumes when the user chooses to stay.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
            if (!Model.IsCancelled)
            {
                timer.Start();
            }
        }
    }
}
