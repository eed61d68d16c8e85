/*
 * Final page whose texts are chosen from Model in the constructor, before the page is shown. It
 * switches to uninstall titles, shows a hint about files to copy when a required app is missing
 * after install, and shows warnings. The only button exits with PageExit.Next.
 */
using Torlatix.Vantage.Setup.UI.Utility;

using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// Success.xaml 的交互逻辑
    /// </summary>
    public partial class SuccessPage : UserControl
    {
        public SuccessPage()
        {
            this.Loaded += (sender, e) => { this.Log(LogLevel.Verbose, "Loaded."); };
            this.Unloaded += (sender, e) => { this.Log(LogLevel.Verbose, "Unloaded."); };
            InitializeComponent();

            if (Model.InstallAction == LaunchAction.Uninstall)
            {
                Title_0.Text = Resource.Success_Page_Title_0_Uninstall;
                Title_1.Text = Resource.Success_Page_Title_1_Uninstall;
            }

            //显示需要手动复制文件的提示
            if (Model.InstallAction == LaunchAction.Install
                 && Model.RequiredApp.IsRequired
                 && !Model.RequiredApp.IsInstalled
                 && Model.RequiredApp.CopiedFiles.Count() > 0)
            {
                // The hint is filled with the copied files joined by ", " (for example "a.dll,
                // b.dll"), then the app name and its default installation path.
                CopyFileToRelatedApp.Visibility = System.Windows.Visibility.Visible;
                CopyFileToRelatedAppHint.Text = string.Format(Resource.RelatedApp_AdditionalActionHint,
                    string.Join(", ", Model.RequiredApp.CopiedFiles), Model.RequiredApp.AppName, Model.RequiredApp.DefaultInstallationPath);
            }

            //更新警告日志
            if (Model.HasWarnings)
            {
                WarningPanel.Visibility = System.Windows.Visibility.Visible;
                WarningTextBlock.Text = Model.Warnings;
                // Warnings change the second title only outside uninstall, so an uninstall keeps
                // the uninstall title set above.
                if (Model.InstallAction != LaunchAction.Uninstall)
                {
                    Title_1.Text = Resource.Success_Page_Title_2_Install;
                }
            }
        }

        private Model Model => App.Current.Model;


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Verbose, "CancelButton_Click");
            // This button reports Next rather than Cancel, because the work is already finished.
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }
    }
}
