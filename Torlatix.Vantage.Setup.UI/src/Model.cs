/*
 * Keeps the setup UI's state across the bootstrapper engine's detect, plan and apply phases. Each
 * engine callback arrives through an On... method and becomes flags, engine variables or a single
 * error message. Detect fills IsBundleInstalled, the upgrade flags and per-bundle overrides in
 * RelatedBundlesNewStates. OnDetectComplete then checks launch conditions and fills Location,
 * planning writes Location into engine variables and applies the bundle overrides, and apply
 * callbacks turn a user cancel into Result.Cancel. Two shared flags, set at each phase boundary,
 * decide in CanCloseFrame whether the window may close and whether to ask first, while PageExit
 * validates input before UiStateProcessor picks the next page.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Principal;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Torlatix.Vantage.Setup.UI.Utility;
using System.Windows.Forms;
using System.Text;
using System.Resources;

namespace Torlatix.Vantage.Setup.UI
{
    public class Model
    {
        #region Private Fields

        private string _location = string.Empty;

        private bool _isCancelled = false;

        /// <summary>
        /// When true, CanCloseFrame asks the user to confirm before closing. Every phase-begin
        /// handler sets it, and only OnApplyComplete, EnableCloseFrame and OnErrorPageLoaded clear
        /// it.
        /// </summary>
        private bool _needConfirmCancel = NeedConfirmCancelDefault;
        /// <summary>
        /// False while detect, plan or apply is running. CanCloseFrame never allows closing while
        /// it is false, even after the user confirms.
        /// </summary>
        private bool _canCloseFrameNow = true;       

        private const bool NeedConfirmCancelDefault = true;
        #endregion

        #region Constructor

        public Model()
        {
            // The processor gets this model, so it exists before any page can call PageExit.
            _uiStateProcessor = new UiStateProcessor(this);

            // Starts as the command-line action. OnDetectComplete later replaces anything but
            // Uninstall with Install.
            InstallAction = App.Current.Command.Action;
            this.Log(LogLevel.Verbose, "Action at start is " + InstallAction.ToString());

        }

        #endregion

        #region Inner objects and dependences

        private Engine Engine
        {
            get
            {
                return App.Current.Engine;
            }
        }
        internal InstallModel InstallModel = new InstallModel();
        public bool IsFullUIMode
        {
            get { return App.Current.Command.Display == Display.Full; }
        }
        public bool IsSilentMode
        {
            // Both None and Embedded count as silent, and IsFullUIMode needs Full, so a Passive
            // display is neither full nor silent.
            get { return App.Current.Command.Display == Display.None || App.Current.Command.Display == Display.Embedded; }
        }

        #endregion

        #region Public parameters

        public string Location
        {
            get { return _location; }
            set
            {
                this.Log(LogLevel.Standard, string.Format(Resource.Change_Property, "Location", _location, value));
                _location = value;
            }
        }
        public bool AutoGoNext
        {
            get { return true; }
        }

        public bool IsCancelled
        {
            get
            {
                return _isCancelled;
            }
            // Setting true logs and records Apply_Cancel as the error. Setting false only clears
            // the flag and leaves any recorded message in place.
            private set
            {
                _isCancelled = value;
                if (!_isCancelled)
                    return;
                this.Log(LogLevel.Verbose, "Operation cancelled");
                ErrorMessage = Resource.Apply_Cancel;
            }
        }

        /// <summary>
        /// Checks Contains before using the indexer, so a variable the engine does not define gives
        /// an empty string.
        /// </summary>
        public string GetVariableValueSafe(string variableName)
        {
            if (Engine.StringVariables.Contains(variableName))
            {
                return Engine.StringVariables[variableName];
            }
            return "";
        }

        public string StoppedProcessNames
        {
            get
            {
                return GetVariableValueSafe("StoppedProcessNames");
            }
        }

        public string ApplicationFolderName
        {
            get { return GetApplicationDefaultFolder(); }
        }
        public string Platform
        {
            get { return GetVariableValueSafe("Platform"); }
        }

        private string GetApplicationDefaultFolder()
        {
            string defaultName = GetVariableValueSafe("ApplicationFolderName");
            // Falls back to the ShortName variable when ApplicationFolderName is empty or
            // undefined. A null ShortName becomes "".
            return (String.IsNullOrEmpty(defaultName)) ? Engine.StringVariables["ShortName"] ?? "" : defaultName;
        }

        public bool IsNeedProcessChecking //FB-55397
        {
            get
            {
                return !String.IsNullOrEmpty(StoppedProcessNames);
            }
        }


        private string _errorMessage = String.Empty;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            // The first message sticks: later assignments are only logged. For example, an acquire
            // error followed by a cancel keeps the acquire text, and HasErrors stays true from the
            // first assignment on.
            private set
            {
                if (String.IsNullOrEmpty(_errorMessage))
                    _errorMessage = value;
                this.Log(LogLevel.Error, "*** ERROR: " + value);
            }
        }
        public string LastLogFile = "";
        /// <summary>
        /// Each added warning ends with CRLF, so Warnings reads as one line per warning.
        /// </summary>
        private StringBuilder WarningMessage = new StringBuilder();

        private LaunchAction installAction;
        public LaunchAction InstallAction
        {
            get { return installAction; }
            set
            {
                this.Log(LogLevel.Verbose, string.Format(Resource.Change_Property, "InstallAction", installAction, value));
                installAction = value;
            }
        }
        private bool isUnsupportedVersionInstalled;

        private bool IsUnsupportedVersionInstalled
        {
            get { return isUnsupportedVersionInstalled; }
            set
            {
                isUnsupportedVersionInstalled = value;
                if (isUnsupportedVersionInstalled)
                    this.Log(LogLevel.Verbose, Resource.Another_Product_Version_Installed);
            }
        }

        /// <summary>
        /// Set during detect when installing over a related bundle of the same product line that is
        /// a minor update, a major upgrade or the same version.
        /// </summary>
        public bool IsUpgradeRequired
        {
            get; private set;
        }
        private InstallCost InstallCost;
        public bool IsOutOfDiskSpace
        {
            get
            {
                return InstallAction != LaunchAction.Uninstall && false;
            }
        }
        public string OutOfDiskSpaceInfo
        {
            get
            {
                return InstallCost.GetOutOfDiskSpaceInfo();
            }
        }
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true for any uninstall, or for an install
        /// when the bundle is already present.
        /// </summary>
        public bool IsNeedUninstall { get { return InstallAction == LaunchAction.Uninstall || installAction == LaunchAction.Install && IsBundleInstalled; } }
        #endregion

        public IRequiredAppInfo RequiredApp { get; set; } = new NoRequiredApp();

        #region Detect Event Argument

        public bool IsBundleInstalled
        {
            get; private set;
        }

        /// <summary>
        /// Detection has started, so closing is blocked until OnDetectComplete.
        /// </summary>
        public void OnDetectBegin(DetectBeginEventArgs e)
        {
            IsBundleInstalled = e.Installed;
            _needConfirmCancel = true;
            _canCloseFrameNow = false;
        }

        /// <summary>
        /// Keyed by related bundle product code. OnDetectRelatedBundle stores None for other
        /// product lines and Absent for a same-version bundle, and OnPlanRelatedBundle copies these
        /// states into the plan.
        /// </summary>
        public IDictionary<string, RequestState> RelatedBundlesNewStates = new Dictionary<string, RequestState>();

        public void OnDetectPackageBegin(string package)
        {
            this.InstallModel.AddPackage(package);
        }

        public void OnDetectPackageComplete(string package, PackageState state)
        {
            this.InstallModel.AddPackageState(package, state);
        }

        CommandLine UserCommandLine = new CommandLine();

        private string ConnectorShortName { get { return Engine.StringVariables["ShortName"]; } }

        public void OnDetectRelatedBundle(DetectRelatedBundleEventArgs e)
        {
            // Reads the bundle's display name from its uninstall registry key, which is keyed by
            // the product code.
            string relatedBundleName = RegestryHelper.GetRegistryValue($"HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{e.ProductCode}", "DisplayName", RegistrySearchPolicy.FirstX64);
            this.Log(LogLevel.Standard, "OnDetectRelatedBundle  related bundle name: " + relatedBundleName);

            // A display name without this product's ShortName marks another product line. That
            // bundle gets RequestState.None and is left out of all upgrade checks.
            if (!relatedBundleName.Contains(ConnectorShortName))
            {
                RelatedBundlesNewStates[e.ProductCode] = RequestState.None;
                this.Log(LogLevel.Standard, "OnDetectRelatedBundle: this bundle is from other product line");
                return;
            }
            // Only during Install: a downgrade sets IsUnsupportedVersionInstalled, which
            // LaunchConditions turns into an error, while the two upgrade kinds below only set
            // IsUpgradeRequired.
            if (e.Operation == RelatedOperation.Downgrade && InstallAction == LaunchAction.Install)//Unsopported version is installed
                IsUnsupportedVersionInstalled = true;

            if (e.Operation == RelatedOperation.MinorUpdate && InstallAction == LaunchAction.Install)
                IsUpgradeRequired = true;

            if (e.Operation == RelatedOperation.MajorUpgrade && InstallAction == LaunchAction.Install)
                IsUpgradeRequired = true;
            // For a case Same
            if (e.Operation == RelatedOperation.None && InstallAction == LaunchAction.Install)
            {
                // A bundle of the same version is requested Absent, so the plan removes it while
                // this bundle installs.
                this.Log(LogLevel.Standard, "OnDetectRelatedBundle: upgrade bundle with the same version");
                IsUpgradeRequired = true;
                RelatedBundlesNewStates[e.ProductCode] = RequestState.Absent;
            }
        }

        public void OnDetectRelatedMsiPackage(DetectRelatedMsiPackageEventArgs e)
        {
            // An MSI downgrade blocks installation only for the package Constants.IsMainPackage
            // accepts. Other related MSI packages are ignored.
            if (e.Operation == RelatedOperation.Downgrade && InstallAction == LaunchAction.Install
                && Constants.IsMainPackage(e.PackageId)
                )
            {
                //Unsopported version is installed
                IsUnsupportedVersionInstalled = true;
            }
        }

        /// <summary>
        /// The order matters here. LaunchConditions sees the action that was launched, before it is
        /// reset to Install, and the command-line values are applied before defaults fill in an
        /// empty Location. A UserMessageException only records the message, while any other
        /// exception also shows a message box unless the run is silent or embedded.
        /// </summary>
        public void OnDetectComplete()
        {
            // Detection is done, so the frame may close, but a confirmation is still asked.
            _canCloseFrameNow = true;
            _needConfirmCancel = true;

            try
            {
                this.VerifyRelatedApplicationState();

                LaunchConditions();

                if (InstallAction != LaunchAction.Uninstall)
                {
                    InstallAction = LaunchAction.Install;

                    UserCommandLine.ToModel(this);
                    SetDefaultParameters();

                    if (InstallAction == LaunchAction.Install || InstallAction == LaunchAction.Modify)
                    {
                        // Without full UI there is no page to validate on, so a parameter failure
                        // becomes ErrorMessage here instead of a message box.
                        if (!IsFullUIMode)
                        {
                            CheckCorrectErrorMessage();
                        }
                    }
                }
            }
            catch (UserMessageException ex)
            {
                ErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                if (!IsSilentMode)
                    MessageBox.Show("Unhandled exception: " + ex.Message);
                ErrorMessage = ex.Message;
            }
        }

        private bool IsPlatfromInstalled { get { return Engine.StringVariables["VantageInstallState"].Equals("5"); } }

        /// <summary>
        /// Example: with ProgramFilesX86 at C:\Program Files (x86) and Platform x64, the parent C:\
        /// plus Program Files gives C:\Program Files, and adding ApplicationFolderName Foo gives
        /// C:\Program Files\Foo.
        /// </summary>
        private void SetDefaultParameters()
        {
            // Set InstallFolder parameter
            // NOTE: in the XAML binding was performed in the view, but this variables may already be
            //       installed, that would override the binding
            if (String.IsNullOrEmpty(Location))
            {
                string programPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86);
                // The comparison is exact and case-sensitive, so any other Platform value keeps
                // the x86 folder.
                if (Platform.Equals("x64"))
                {
                    programPath = Path.Combine(Directory.GetParent(programPath).FullName, "Program Files");
                }

                Location = Path.Combine(programPath, ApplicationFolderName);
            }

        }

        /// <summary>
        /// Throws on the first failing condition, in order: an unsupported version, a maintenance
        /// action with no installed bundle, then an OS version below 6.3.
        /// </summary>
        private void LaunchConditions()
        {
            this.Log(LogLevel.Verbose, "LaunchConditions evaluation started.");

            if (IsUnsupportedVersionInstalled)
            {
                throw new UserMessageException(Resource.Another_Product_Version_Installed);
            }

            if (InstallAction == LaunchAction.Uninstall || InstallAction == LaunchAction.Repair || installAction == LaunchAction.Modify)
            {
                if (!IsBundleInstalled)
                    throw new UserMessageException(Resource.Detect_Nothing_Install);

            }

            if (Environment.OSVersion.Version < new Version(6, 3)) // Windows 8.1 / Server 2012 R2
            {
                throw new UserMessageException(Resource.Error_OSVersion_Not_Supported);
            }
        }
        /// <summary>
        /// Shows the validation message and returns false, and PageExit then stays on the current
        /// page.
        /// </summary>
        public bool CheckCorrectMessageBox(Type page)
        {
            try
            {
                CheckCorrectParameters(page);
            }
            catch (UserMessageException ex)
            {
                App.Current.ShowMessage(ex.Message, ex.Caption, System.Windows.Forms.MessageBoxButtons.OK);
                return false;
            }
            return true;
        }

        private void CheckCorrectErrorMessage()
        {
            try
            {
                CheckCorrectParameters();
            }
            catch (UserMessageException ex)
            {
                ErrorMessage = ex.Message;
            }
        }
        public bool IsInstalldirNotEmpty
        {
            get; private set;
        }

        /// <summary>
        /// A null page checks everything, as in non-full UI. Among page types, only
        /// DestinationFolderPage has checks. IsInstalldirNotEmpty is updated whenever Location
        /// passes.
        /// </summary>
        public void CheckCorrectParameters(Type page = null)
        {
            if (page == typeof(DestinationFolderPage) || page == null)
            {
                if (String.IsNullOrEmpty(Location))
                {
                    // The empty-field message names the page label in full UI and the variable
                    // name InstallFolder otherwise.
                    throw new UserMessageException(string.Format(Resource.Error_Empty_Parameter, IsFullUIMode ? Resource.Destination_Folder_Page_Connector_Folder : "InstallFolder"));
                }
                IsInstalldirNotEmpty = !IsDirectoryEmptyOrNotExists(Location);
            }

        }
        private bool IsDirectoryEmptyOrNotExists(string path)
        {
            var di = new DirectoryInfo(path);
            // A missing folder counts as empty. An existing one is empty only when it holds no
            // files and no subfolders.
            return (!di.Exists) ? true : di.GetFileSystemInfos().Length == 0;
        }

        #endregion

        #region Plan 
        /// <summary>
        /// A failure to set package state only shows a message, and planning goes on. InstallCost
        /// is left unset on uninstall or when it cannot be built, and OnPlanPackageComplete then
        /// skips the disk-space plan.
        /// </summary>
        public void OnPlanBegin()
        {
            // Planning has started, so closing is blocked until OnPlanComplete.
            _canCloseFrameNow = false;
            _needConfirmCancel = true;

            try
            {
                UpdatePackages();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot set package state: " + ex.Message);
            }

            UpdateEngineVariables();

            if (InstallAction != LaunchAction.Uninstall)
            {
                try
                {
                    InstallCost = new InstallCost(Location);
                }
                catch (ArgumentException ex)
                {
                    ErrorMessage = ex.Message;
                }
            }
        }
        private void UpdatePackages()
        {
            InstallModel.SetPackageLocal("Connector", true);
        }

        private void UpdateEngineVariables()
        {
            // InstallFolder is left unchanged on uninstall.
            if (InstallAction != LaunchAction.Uninstall)
                Engine.StringVariables["InstallFolder"] = Location;

            // When the required app is installed, three variables describe a copy from Location to
            // its installation path. A file list of a.dll and b.dll is joined as "a.dll;b.dll".
            if (RequiredApp.IsInstalled)
            {
                Engine.StringVariables["RelatedApp_SrcDir"] = Location;
                Engine.StringVariables["RelatedApp_DestDir"] = RequiredApp.InstallationPath;
                Engine.StringVariables["RelatedApp_Files"] = string.Join(";", RequiredApp.CopiedFiles);
            }
        }

        /// <summary>
        /// Set by OnPlanPackageBegin and compared in OnPlanPackageComplete to catch a complete
        /// event that does not match its begin.
        /// </summary>
        string _currentPlanPackageId;

        public void OnPlanPackageBegin(PlanPackageBeginEventArgs e)
        {
            _currentPlanPackageId = e.PackageId;
        }

        public void OnPlanRelatedBundle(PlanRelatedBundleEventArgs e)
        {
            // Only bundles recorded during detect are overridden. Others keep the state the engine
            // proposed.
            if (RelatedBundlesNewStates.ContainsKey(e.BundleId))
            {
                e.State = RelatedBundlesNewStates[e.BundleId];
            }
        }

        public void OnPlanPackageComplete(PlanPackageCompleteEventArgs e)
        {
            // A mismatched package id is recorded as an error, but disk-space planning below still
            // runs.
            if (_currentPlanPackageId != e.PackageId)
            {
                ErrorMessage = string.Format(Resource.Detect_Error, e.PackageId);
            }

            // Disk space is planned only for actions that place files. Removal and no-action
            // states fall through.
            switch (e.Execute)
            {
                case ActionState.Install:
                case ActionState.Modify:
                case ActionState.Repair:
                case ActionState.MajorUpgrade:
                case ActionState.MinorUpgrade:
                    InstallCost?.PlanDiskSpaceForPackage(e.PackageId);
                    break;
            }
        }

        public void OnPlanComplete(PlanCompleteEventArgs e)
        {
            // Only outside full UI does a lack of space become ErrorMessage, with the title and
            // the detail separated by a blank line.
            if (!IsFullUIMode && IsOutOfDiskSpace)
            {
                ErrorMessage = Resource.OutOfSpace_Page_Title_1 + "\n\n" + OutOfDiskSpaceInfo;
            }

            _canCloseFrameNow = true;
            _needConfirmCancel = true;
        }
        #endregion

        #region //apply

        /// <summary>
        /// Sets Cancel only after a user cancel and otherwise leaves e.Result as the engine gave
        /// it. The cache, execute and progress callbacks call it, so a cancel takes effect at the
        /// engine's next callback.
        /// </summary>
        private void CheckIsCancelled(ResultEventArgs e)
        {
            if (IsCancelled)
            {
                e.Result = Result.Cancel;
            }
        }

        public void OnApplyBegin(ApplyBeginEventArgs e)
        {
            _needConfirmCancel = true;
            _canCloseFrameNow = false;
        }

        /// <summary>
        /// Apply is finished, so the frame closes without confirmation.
        /// </summary>
        public void OnApplyComplete(ApplyCompleteEventArgs e)
        {
            _needConfirmCancel = false;
            _canCloseFrameNow = true;
        }

        public void EnableCloseFrame()
        {
            _needConfirmCancel = false;
            _canCloseFrameNow = true;
        }

        public void OnApplyError(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            this.Log(LogLevel.Verbose, "OnApplyError()");
            // Uses the package-specific text when the engine names a package. The log variable
            // follows the same choice: package Connector reads WixBundleLog_Connector.
            ErrorMessage = string.IsNullOrEmpty(e.PackageId) ? string.Format(Resource.Apply_Error, e.ErrorMessage) : string.Format(Resource.Apply_Error_Package, e.PackageId, e.ErrorMessage);
            LastLogFile = string.IsNullOrEmpty(e.PackageId) ? Engine.StringVariables["WixBundleLog"] : Engine.StringVariables["WixBundleLog_" + e.PackageId];
        }

        public void SetApplyCancelled()
        {
            IsCancelled = true;
            ErrorMessage = Resource.Apply_Cancel;
        }

        public void OnCacheAcquireBegin(CacheAcquireBeginEventArgs e)
        {
            CheckIsCancelled(e);
        }

        public void OnCacheAcquireProgress(CacheAcquireProgressEventArgs e)
        {
            CheckIsCancelled(e);
        }

        public void OnCacheAcquireComplete(CacheAcquireCompleteEventArgs e)
        {
            // A non-zero status records the acquire error and skips the cancel check.
            if (e.Status != 0)
            {
                ErrorMessage = string.Format(Resource.Apply_Acquire_Error, e.PackageOrContainerId);
                return;
            }
            CheckIsCancelled(e);
        }

        public void OnCacheVerifyBegin(CacheVerifyBeginEventArgs e)
        {
            CheckIsCancelled(e);
        }

        public void OnCacheVerifyComplete(CacheVerifyCompleteEventArgs e)
        {
            if (e.Status != 0)
            {
                ErrorMessage = string.Format(Resource.Apply_Acquire_Error, e.PackageId);
                return;
            }
            CheckIsCancelled(e);
        }

        public void OnExecutePackageBegin(ExecutePackageBeginEventArgs e)
        {
            CheckIsCancelled(e);
        }

        public void OnExecutePackageComplete(ExecutePackageCompleteEventArgs e)
        {
            this.Log(LogLevel.Verbose, "OnExecutePackageComplete " + e.PackageId);
            if (e.Status != 0)
            {
                // A failed package is recorded, with empty detail text, only when no earlier error
                // exists.
                if (!HasErrors)
                {
                    ErrorMessage = string.Format(Resource.Apply_Error_Package, e.PackageId, "");
                }
            }
        }

        public void OnApplyProgress(ProgressEventArgs e)
        {
            CheckIsCancelled(e);
        }

        #endregion

        /// <summary>
        /// CHECK If cancelled--dont ask confirmation
        /// </summary>
        private void AskCancelConfirmation()
        {
            if (IsCancelled)
                return;
            string title = Resource.Common_CancelConfirm_Title;
            string message = Resource.Common_CancelConfirm_Description;

            // Yes sets IsCancelled, which also records Apply_Cancel as the error.
            if (App.Current.ShowMessage(message, title, System.Windows.Forms.MessageBoxButtons.YesNo)
                == System.Windows.Forms.DialogResult.Yes)
            {
                IsCancelled = true;
            }
        }

        private readonly UiStateProcessor _uiStateProcessor;

        /// <summary>
        /// Only Next with a page runs validation. NextAuto and Cancel go straight to
        /// UiStateProcessor, and failed validation leaves the current page shown.
        /// </summary>
        public void PageExit(object page, UiStateProcessor.PageExit exit)
        {
            bool callTransition = true;

            if (exit == UiStateProcessor.PageExit.Next && page != null)
            {
                callTransition = CheckCorrectMessageBox(page.GetType());
            }

            if (callTransition)
            {
                var nextPage = this._uiStateProcessor.Process(page, exit);
                App.Current.Frame.SwitchPage(nextPage);
            }
        }



        /// <summary>
        /// While confirmation is needed, the user is asked unless already cancelled. During apply a
        /// Yes still returns false, because _canCloseFrameNow is false, but IsCancelled makes the
        /// next engine callback return Cancel.
        /// </summary>
        public bool CanCloseFrame()
        {
            if (_needConfirmCancel)
            {
                AskCancelConfirmation();
                return _canCloseFrameNow && IsCancelled;
            }
            return _canCloseFrameNow;
        }

        public bool HasErrors
        {
            get { return !String.IsNullOrEmpty(ErrorMessage); }
        }
        public bool HasWarnings
        {
            get { return WarningMessage.Length > 0; }
        }
        public string Warnings
        {
            get { return WarningMessage.ToString(); }
        }
        public void AddWarningMessage(string msg)
        {
            WarningMessage.Append(msg + "\r\n");
        }

        /// <summary>
        /// Stops the confirmation prompt but leaves _canCloseFrameNow as it is.
        /// </summary>
        public void OnErrorPageLoaded()
        {
            _needConfirmCancel = false;
        }
    }

}
