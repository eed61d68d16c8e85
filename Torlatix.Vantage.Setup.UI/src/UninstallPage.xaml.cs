/*
 * Confirmation page with no logic of its own; both buttons hand the choice to Model.PageExit.
 */
using Torlatix.Vantage.Setup.UI.Utility;

using System.Windows;
using System.Windows.Controls;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// UninstallPage.xaml 的交互逻辑
    /// </summary>
    public partial class UninstallPage : UserControl
    {
        public UninstallPage()
        {
            this.Loaded += (sender, e) => { this.Log(LogLevel.Verbose, "Loaded"); };
            this.Unloaded += (sender, e) => { this.Log(LogLevel.Verbose, "Unloaded"); };

            // 加载布局
            InitializeComponent();
        }

        private App App => App.Current;
        private Model Model => App.Model;

        /// <summary>
        /// 点击下一步时执行，通过PageExit交给UiStateProcessor决定转到哪个页面。
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "NextButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "CancelButton_Click");
            // Cancel goes through the same PageExit path, so the state processor decides what
            // cancelling leads to.
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }
    }
}
