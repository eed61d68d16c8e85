using System;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Xml;
using System.Windows.Threading;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Torlatix.Vantage.Setup.UI.Utility;

[assembly: BootstrapperApplication(typeof(Torlatix.Vantage.Setup.UI.App))]
namespace Torlatix.Vantage.Setup.UI
{
    /// <summary>
    /// WiX custom BootstrapperApplication host.
    /// </summary>
    /// <remarks>
    /// Please see http://wix.codeplex.com/wikipage?title=Custom%20Bootstrapper%20Tutorial
    /// </remarks>
    public class App : BootstrapperApplication
    {        
        /// <summary>
        /// Gets the <see cref="App"/> object for the current AppDomain.
        /// </summary>
        internal static App Current { get; private set; }
        internal BootstrapperApplicationData BootstrapperApplicationData { get; private set; }        
        internal Model Model { get; private set; }
        internal Frame Frame { get; private set; }

        /// <summary>
        /// Entry point that is called when the bootstrapper application is ready to run.
        /// </summary>
        protected override void Run()
        {            
            // Set before anything else so pages and the model can reach the host through
            // App.Current while the UI is built.
            App.Current = this;
            try
            {
                this.Log(LogLevel.Verbose, "App is ready.");
                BootstrapperApplicationData = LoadBootstrapperApplicationData();
                Model = new Model();
                CreateFrame();
                // Passing no page with Next asks the model for the first page to show.
                Model.PageExit(null, UiStateProcessor.PageExit.Next);
                // Blocks until the dispatcher is shut down; Quit below runs only after the UI has
                // finished.
                RunMessageLoop();
                // We need to exit the application completely.
                this.Engine.Quit(this.Model.HasErrors ? -1 : 0);
            }
            catch (System.Exception ex)
            {
                this.Log(LogLevel.Error, string.Format("App failed: {0}", ex));
                // A startup condition failure also lands here, so the engine exits with that
                // exception's HResult.
                this.Engine.Quit(ex.HResult);
            }
            // Cleared on both the normal and the failure path.
            App.Current = null;
        }

        private BootstrapperApplicationData LoadBootstrapperApplicationData()
        {
            // The data file is expected beside this assembly, not in the current directory.
            string resourceFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location), "BootstrapperApplicationData.xml");
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(resourceFilePath);
            this.Log(LogLevel.Verbose, "BootstrapperApplicationData is loaded from " + resourceFilePath + ".");
            // Conditions are checked before the model exists, so a failing condition stops setup
            // before any page is built.
            ValidateStartupConditions(xmlDocument);
            return new BootstrapperApplicationData(xmlDocument); 
        }
        /// <summary>
        /// Checks the startup conditions specified in the WixBalCondition elements. 
        /// Shows the message and throws if one of the conditions is not evaluated to true. 
        /// </summary>
        /// <param name="document">BootstrapperApplicationData XML document.</param>
        private void ValidateStartupConditions(XmlDocument document)
        {
            // Find all XmlElements with the given local name (WixBalCondition belongs to the http://schemas.microsoft.com/wix/BalExtension) 
            XmlNodeList startupConditionNodes = document.SelectNodes("//*[local-name()=\'WixBalCondition\']");
            if (startupConditionNodes == null)
            {
                return;
            }
            
            for (int i = 0; i < startupConditionNodes.Count; i++)
            {
                // The null-conditional covers only a missing attribute collection; an element
                // without a Condition attribute still throws here.
                string condition = startupConditionNodes[i].Attributes?["Condition"].Value;
                string message = startupConditionNodes[i].Attributes?["Message"].Value;

                if(condition != null)
                {
                    // The engine evaluates the condition against its current variables.
                    bool result = this.Engine.EvaluateCondition(condition);
                    this.Log(LogLevel.Verbose, string.Format("Condition: {0} is evaluated to {1}", condition, result));

                    if (!result)
                    {
                        // The message is shown even in silent runs, because the frame does not
                        // exist yet.
                        System.Windows.Forms.MessageBox.Show(message);
                        // Throwing, rather than returning, is how Run is made to quit.
                        throw new System.Exception(message);
                    }
                }
            }
        }
        
        private void CreateFrame()
        {
            this.Frame = new Frame();
            if (Model.IsSilentMode) {
                // Due to hiding main window out of user sight
                // we should first minimize it and then hide. 
                // Otherwise main window will be activated 
                // and user will see it for a moment.
                this.Frame.WindowState = System.Windows.WindowState.Minimized;
                this.Frame.Show();
                this.Frame.Hide();
            } else {
                this.Frame.Show();
            }
            // Run ends when the dispatcher stops, so the frame must be shown or hidden before the
            // loop starts.
            this.Log(LogLevel.Verbose, string.Format("Frame is ready. Display = {0}.", Command.Display));
        }

        private void RunMessageLoop()
        {
            this.Log(LogLevel.Verbose, "Message loop is started.");            
            Dispatcher.Run();
            this.Log(LogLevel.Verbose, "Message loop is finished.");
        }        

        public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
        {
            DialogResult result = DialogResult.None;            
            // Invoke is synchronous, so result is set before it is returned even when called from
            // an engine thread.
            this.Frame.Dispatcher.Invoke(new Action(
              () =>
              {
                  // Wraps the WPF frame handle so the WinForms message box is modal to the frame.
                  NativeWindow owner = new NativeWindow();
                  owner.AssignHandle(new WindowInteropHelper(this.Frame).Handle);
                  result = MessageBox.Show(owner, message, caption, buttons);
                  owner.ReleaseHandle();
              }
            ));
            return result;
        }
    }
}
