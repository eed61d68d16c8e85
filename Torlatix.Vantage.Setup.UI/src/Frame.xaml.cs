/*
 * Main window that hosts one page at a time as its Content. SwitchPage builds the requested page
 * type on the UI thread, and a null type closes the window. ReloadCurrentPage replaces the current
 * page with a new instance of the same type. Closing can be vetoed by Model.CanCloseFrame, and
 * once the window has closed its dispatcher is shut down.
 */
using Torlatix.Vantage.Setup.UI.Utility;

using System;
using System.ComponentModel;
using System.Windows;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// Interaction logic for Frame.xaml
    /// </summary>
    public partial class Frame : Window
    {
        /**********************************************************************************************
         * 
         *   尝试理解microsoft.tool.windows.wpfbootstrapperApplication的逻辑。
         *   简单地讲，整个界面，初始化最开始都是执行detect过后，进入到install的界面。
         *   
         *   install界面具有install和取消按钮，取消按钮用于取消install操作，而install按钮用于发起install操作。
         *   发起install操作后，我们将进入到progress显示界面，显示安装进度。最后完成安装之后会进入success界面。
         *   
         *   整个界面的切换顺序是：detect界面(自动模式)->install界面(用户点击installer)->progress界面(安装中)->完成后进入success界面(自动模式)。
         *   
         ***********************************************************************************************/

        private App App => App.Current;
        private Model Model => App.Model;

        public Frame()
        {
            this.Loaded += Frame_Loaded;

            Closed += Frame_Closed;
            // Closing can still be cancelled, so the veto goes here; by the time Closed fires it
            // can no longer be stopped.
            Closing += Frame_Closing;

            this.Unloaded += (sender, e) => { this.Log(LogLevel.Verbose, "Unloaded"); };

            InitializeComponent();
        }

        private void Frame_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "Loaded");

            Title = App.BootstrapperApplicationData.GetBundleDisplayName();
        }

        private void Frame_Closed(object sender, EventArgs e)
        {
            this.Log(LogLevel.Verbose, "Closed.");
            // Shutting down the dispatcher ends the message loop of this window's thread, so no
            // queued work runs after the window is gone.
            this.Dispatcher.InvokeShutdown();
        }

        private void Frame_Closing(object sender, CancelEventArgs e)
        {
            this.Log(LogLevel.Verbose, "Cancel Closing.");
            if (!Model.CanCloseFrame())
            {
                // 无法关闭
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 转到新窗口
        /// </summary>
        public void SwitchPage(Type newPage)
        {
            if (newPage == null) // SwitchPage(null) == Close()
            {
                // 关闭应用程序
                this.Dispatcher.Invoke(new Action(this.Close));
                return;
            }

            // 主线程运行
            this.Dispatcher.Invoke(new Action(() =>
            {
                // A new instance is created only when the type changes. For example,
                // SwitchPage(typeof(DetectPage)) while DetectPage is shown does nothing, so its
                // constructor and Loaded handler, and Engine.Detect, do not run again.
                if (this.Content == null || this.Content.GetType() != newPage)
                {
                    // Activator.CreateInstance needs a public parameterless constructor, which
                    // each page shown here provides.
                    this.Content = Activator.CreateInstance(newPage);
                }
            }));
        }

        // 下载后重新加载界面
        public void ReloadCurrentPage()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // 重新加载界面
                if (this.Content != null)
                {
                    // The new instance reruns its constructor, so constructor-time reads of Model,
                    // such as SuccessPage's, are evaluated again. Swapping Content unloads the old
                    // instance, which raises its Unloaded handlers.
                    this.Content = Activator.CreateInstance(this.Content.GetType());
                }
            }));
        }
    }
}
