/*
 * Shows the license text and enables Next only while an acceptance checkbox is ticked. The
 * checkbox value lives in a static field, so it outlives any one page instance. On each load the
 * checkbox and button are restored from that field, and then the RTF text from the resources is
 * loaded into the rich text box. Next and Cancel hand control back to the Model through PageExit.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Torlatix.Vantage.Setup.UI.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    public partial class EulaPage : UserControl
    {
        /// <summary>
        /// Static, so a new page built after Back still shows the earlier choice; it starts false,
        /// so Next begins disabled.
        /// </summary>
        private static bool isAccepted = false;
        private readonly Model Model = App.Current.Model;

        public EulaPage()
        {
            Loaded += EulaPage_Loaded;
            Unloaded += (sender, e) => this.Log(LogLevel.Standard, "Unloaded");
            InitializeComponent();
        }

        private void EulaPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "Loaded");

            // 1. Restore agreement checkbox and next button state
            CheckAcceptEula.Checked += new RoutedEventHandler(OnAgreementCheckChanged);
            CheckAcceptEula.Unchecked += new RoutedEventHandler(OnAgreementCheckChanged);

            // The handlers are attached first, so restoring true raises Checked and runs the same
            // sync as a user click.
            CheckAcceptEula.IsChecked = isAccepted;
            NextButton.IsEnabled = isAccepted;

            // 2. load EULA document
            try
            {
                // The resource string is turned into bytes with the system default code page and
                // read as RTF; SelectAll makes Load replace all current content rather than insert
                // at the caret.
                using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(Resource.EULA)))
                {
                    EulaRichTextBox.SelectAll();
                    EulaRichTextBox.Selection.Load(stream, DataFormats.Rtf);
                }
            }
            catch (Exception ex)
            {
                this.Log(LogLevel.Error, string.Format("EULA load failed: {0}", ex));
                // On failure the error text is shown inside the box itself, so the user sees why
                // the agreement is missing.
                EulaRichTextBox.AppendText(string.Format(" load failed: {0}", ex));
            }
        }

        // Accept agreement
        private void OnAgreementCheckChanged(object sender, RoutedEventArgs e)
        {
            // A null (indeterminate) checkbox counts as not accepted.
            NextButton.IsEnabled = CheckAcceptEula.IsChecked.GetValueOrDefault();
            isAccepted = NextButton.IsEnabled;
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "NextButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Next);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Log(LogLevel.Standard, "CancelButton_Click");
            Model.PageExit(this, UiStateProcessor.PageExit.Cancel);
        }
    }
}
