namespace Torlatix.Vantage.Setup.UI {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Torlatix.Vantage.Setup.UI.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        private static string GetResourceParameterValue(string name)
        {
            if (name.Equals("DisplayProductName"))
            {
                return App.Current.BootstrapperApplicationData.GetBundleDisplayName();
            }
            if (name.Equals("ShortName"))
            {
                return App.Current.Engine.StringVariables["ShortName"];
            }
            return Resource.ResourceManager.GetString(name, resourceCulture);
        }

        public static string GetString(string strId)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(Resource.ResourceManager.GetString(strId, resourceCulture));
            foreach (string param in GetFormattedParams(sb.ToString()))
            {
                string val = GetResourceParameterValue(param);
                if (val != null)
                {
                    sb.Replace("{" + param + "}", val);
                }
            }
            return sb.ToString();
        }

        private static System.Collections.Generic.List<string> GetFormattedParams(string str)
        {
            System.Collections.Generic.List<string> lstParam = new System.Collections.Generic.List<string>();
            int start = 0, end = 0;
            do
            {
                start = str.IndexOf('{', end);
                end = start >= 0 ? str.IndexOf('}', start) : -1;
                if (start >= 0 && end >= 0)
                {
                    string prm = str.Substring(start + 1, end - start - 1);
                    int parse;
                    if (!int.TryParse(prm, out parse) && !lstParam.Contains(prm))
                    {
                        lstParam.Add(prm);
                    }
                }
            }
            while (end > 0);
            return lstParam;
        }
        
        public static string AppNotFound_Title0 {
            get {
                return GetString("AppNotFound_Title_0");
            }
        }
        
        public static string AppNotFound_Title1 {
            get {
                return GetString("AppNotFound_Title_1");
            }
        }
        
        public static string AppNotFound_Hint_Close {
            get {
                return GetString("AppNotFound_Hint_Close");
            }
        }
        
        public static string AppNotFound_Hint_Continue {
            get {
                return GetString("AppNotFound_Hint_Continue");
            }
        }
        
        public static string RelatedApp_AdditionalActionHint {
            get {
                return GetString("RelatedApp_AdditionalActionHint");
            }
        }

        public static string Another_Product_Version_Installed
        {
            get { return GetString("Another_Product_Version_Installed"); }
        }

        public static string Apply_Acquire {
            get {
                return GetString("Apply_Acquire");
            }
        }
        
        public static string Apply_Acquire_Error {
            get {
                return GetString("Apply_Acquire_Error");
            }
        }
        
        public static string Apply_Begin {
            get {
                return GetString("Apply_Begin");
            }
        }
        
        public static string Apply_Cancel {
            get {
                return GetString("Apply_Cancel");
            }
        }
        
        public static string Apply_Complete {
            get {
                return GetString("Apply_Complete");
            }
        }
        
        public static string Apply_Error {
            get {
                return GetString("Apply_Error");
            }
        }

        public static string Apply_Error_Package {
            get {
                return GetString("Apply_Error_Package");
            }
        }

        public static string Apply_Package_Install {
            get {
                return GetString("Apply_Package_Install");
            }
        }
        
        public static string Apply_Package_Uninstall {
            get {
                return GetString("Apply_Package_Uninstall");
            }
        }
        
        public static string Apply_Page_Install_Title_0 {
            get {
                return GetString("Apply_Page_Install_Title_0");
            }
        }
        
        public static string Apply_Page_Install_Title_1 {
            get {
                return GetString("Apply_Page_Install_Title_1");
            }
        }
        
        public static string Apply_Page_Uninstall_Title_0 {
            get {
                return GetString("Apply_Page_Uninstall_Title_0");
            }
        }
        
        public static string Apply_Page_Uninstall_Title_1 {
            get {
                return GetString("Apply_Page_Uninstall_Title_1");
            }
        }
        
        public static string Apply_Verify {
            get {
                return GetString("Apply_Verify");
            }
        }
        
        public static string Browse_Path_Button {
            get {
                return GetString("Browse_Path_Button");
            }
        }

        public static string Change_Property
        {
            get { return GetString("Change_Property"); }
        }
        
        public static string Common_AdminGuide_Open {
            get {
                return GetString("Common_AdminGuide_Open");
            }
        }
        
        public static string Common_Button_Back {
            get {
                return GetString("Common_Button_Back");
            }
        }
        
        public static string Common_Button_Cancel {
            get {
                return GetString("Common_Button_Cancel");
            }
        }

        public static string Common_Button_Close {
            get {
                return GetString("Common_Button_Close");
            }
        }
        
        public static string Common_Button_Install {
            get {
                return GetString("Common_Button_Install");
            }
        }
        
        public static string Common_Button_Next {
            get {
                return GetString("Common_Button_Next");
            }
        }

        public static string Common_Button_OK {
            get {
                return GetString("Common_Button_OK");
            }
        }
        
        public static string Common_Button_Continue {
            get {
                return GetString("Common_Button_Continue");
            }
        }
        
        public static string Common_Button_Repair {
            get {
                return GetString("Common_Button_Repair");
            }
        }
        
        public static string Common_Button_Uninstall {
            get {
                return GetString("Common_Button_Uninstall");
            }
        }

        public static string Common_Button_Update {
            get {
                return GetString("Common_Button_Update");
            }
        }
        
        public static string Common_CancelConfirm_Description {
            get {
                return GetString("Common_CancelConfirm_Description");
            }
        }
        
        public static string Common_CancelConfirm_Title {
            get {
                return GetString("Common_CancelConfirm_Title");
            }
        }
        
        public static string Common_Hint_Acquiring {
            get {
                return GetString("Common_Hint_Acquiring");
            }
        }
        
        public static string Common_Hint_Installing_Package {
            get {
                return GetString("Common_Hint_Installing_Package");
            }
        }
        
        public static string Common_Hint_Installtion_Complete {
            get {
                return GetString("Common_Hint_Installtion_Complete");
            }
        }
        
        public static string Common_Hint_Starting {
            get {
                return GetString("Common_Hint_Starting");
            }
        }
        
        public static string Common_Hint_Status {
            get {
                return GetString("Common_Hint_Status");
            }
        }
        
        public static string Common_Hint_Verifying {
            get {
                return GetString("Common_Hint_Verifying");
            }
        }
        
        public static string Common_Hint_Waiting {
            get {
                return GetString("Common_Hint_Waiting");
            }
        }
        
        public static string Common_Language_DE {
            get {
                return GetString("Common_Language_DE");
            }
        }
        
        public static string Common_Language_EN {
            get {
                return GetString("Common_Language_EN");
            }
        }
        
        public static string Common_Language_FR {
            get {
                return GetString("Common_Language_FR");
            }
        }
        
        public static string Common_Language_Group {
            get {
                return GetString("Common_Language_Group");
            }
        }
        
        public static string Common_Language_RU {
            get {
                return GetString("Common_Language_RU");
            }
        }
        
        public static string Detect_Begin {
            get {
                return GetString("Detect_Begin");
            }
        }
        
        public static string Detect_Complete {
            get {
                return GetString("Detect_Complete");
            }
        }
        
        public static string Detect_Error {
            get {
                return GetString("Detect_Error");
            }
        }
        
        public static string Detect_Location {
            get {
                return GetString("Detect_Location");
            }
        }
        
        public static string Detect_Nothing_Install {
            get {
                return GetString("Detect_Nothing_Install");
            }
        }
        
        public static string Detect_Package_Begin {
            get {
                return GetString("Detect_Package_Begin");
            }
        }
        
        public static string Detect_Package_Complete {
            get {
                return GetString("Detect_Package_Complete");
            }
        }
        
        public static string Detect_Package_Feature {
            get {
                return GetString("Detect_Package_Feature");
            }
        }
        
        public static string Detect_Page_Title_0 {
            get {
                return GetString("Detect_Page_Title_0");
            }
        }
        
        public static string Detect_Page_Title_1 {
            get {
                return GetString("Detect_Page_Title_1");
            }
        }
        
        public static string Detect_Related_Bundle {
            get {
                return GetString("Detect_Related_Bundle");
            }
        }
        
        public static string Detect_Related_Package {
            get {
                return GetString("Detect_Related_Package");
            }
        }
        
        public static string Detect_Update {
            get {
                return GetString("Detect_Update");
            }
        }
        
        public static string Detect_Version {
            get {
                return GetString("Detect_Version");
            }
        }
        
        public static string Disallow_Downgrade_Text {
            get {
                return GetString("Disallow_Downgrade_Text");
            }
        }
        
        public static string End_Page_Title_Install_Completed_0 {
            get {
                return GetString("End_Page_Title_Install_Completed_0");
            }
        }
        
        public static string End_Page_Title_Install_Completed_1 {
            get {
                return GetString("End_Page_Title_Install_Completed_1");
            }
        }
        
        public static string End_Page_Title_Removal_Completed_0 {
            get {
                return GetString("End_Page_Title_Removal_Completed_0");
            }
        }
        
        public static string End_Page_Title_Removal_Completed_1 {
            get {
                return GetString("End_Page_Title_Removal_Completed_1");
            }
        }
        
        public static string End_Page_Title_Repairing_Completed_0 {
            get {
                return GetString("End_Page_Title_Repairing_Completed_0");
            }
        }
        
        public static string End_Page_Title_Repairing_Completed_1 {
            get {
                return GetString("End_Page_Title_Repairing_Completed_1");
            }
        }
        
        public static string Error_Page_Description {
            get {
                return GetString("Error_Page_Description");
            }
        }
        
        public static string Error_Page_Title_0 {
            get {
                return GetString("Error_Page_Title_0");
            }
        }
        
        public static string Error_Page_Title_1 {
            get {
                return GetString("Error_Page_Title_1");
            }
        }
        
        public static string Error_Page_OpenLog_Left {
            get {
                return GetString("Error_Page_OpenLog_Left");
            }
        }
        
        public static string Error_Page_OpenLog_Text {
            get {
                return GetString("Error_Page_OpenLog_Text");
            }
        }
        
        public static string Error_Page_OpenLog_Right {
            get {
                return GetString("Error_Page_OpenLog_Right");
            }
        }

        public static string EULA
        {
            get { return Resource.GetString("EULA"); }
        }
        
        public static string EULA_Page_Button_Accept {
            get {
                return GetString("EULA_Page_Button_Accept");
            }
        }
        
        public static string EULA_Page_Button_Decline {
            get {
                return GetString("EULA_Page_Button_Decline");
            }
        }
        
        public static string EULA_Page_Check_Accept {
            get {
                return GetString("EULA_Page_Check_Accept");
            }
        }
        
        public static string EULA_Page_Check_PrivacyPolicy_Left {
            get {
                return GetString("EULA_Page_Check_PrivacyPolicy_Left");
            }
        }
        
        public static string EULA_Page_Check_PrivacyPolicy_Right {
            get {
                return GetString("EULA_Page_Check_PrivacyPolicy_Right");
            }
        }
        
        public static string EULA_Page_Check_PrivacyPolicy_Text {
            get {
                return GetString("EULA_Page_Check_PrivacyPolicy_Text");
            }
        }
        
        public static string EULA_Page_Title_0 {
            get {
                return GetString("EULA_Page_Title_0");
            }
        }
        
        public static string EULA_Page_Title_1 {
            get {
                return GetString("EULA_Page_Title_1");
            }
        }
        
        public static string Destination_Folder_Page_Title_0 {
            get {
                return GetString("Destination_Folder_Page_Title_0");
            }
        }
        
        public static string Destination_Folder_Page_Title_1 {
            get {
                return GetString("Destination_Folder_Page_Title_1");
            }
        }

        public static string Destination_Folder_Page_Title_1_Trial {
            get {
                return GetString("Destination_Folder_Page_Title_1_Trial");
            }
        }
                
        public static string InvalidCommandLine_Error {
            get {
                return GetString("InvalidCommandLine_Error");
            }
        }
        
        public static string InvalidLocation_Page_Text {
            get {
                return GetString("InvalidLocation_Page_Text");
            }
        }
        
        public static string InvalidLocation_Page_Title {
            get {
                return GetString("InvalidLocation_Page_Title");
            }
        }
        
        public static string Modify_Page_Modify {
            get {
                return GetString("Modify_Page_Modify");
            }
        }
        
        public static string Modify_Page_Modify_Hint {
            get {
                return GetString("Modify_Page_Modify_Hint");
            }
        }
        
        public static string Modify_Page_Options {
            get {
                return GetString("Modify_Page_Options");
            }
        }
        
        public static string Modify_Page_Repair {
            get {
                return GetString("Modify_Page_Repair");
            }
        }
        
        public static string Modify_Page_Repair_Hint {
            get {
                return GetString("Modify_Page_Repair_Hint");
            }
        }
        
        public static string Modify_Page_Title_0 {
            get {
                return GetString("Modify_Page_Title_0");
            }
        }
        
        public static string Modify_Page_Title_1 {
            get {
                return GetString("Modify_Page_Title_1");
            }
        }
        
        public static string Modify_Page_Uninstall {
            get {
                return GetString("Modify_Page_Uninstall");
            }
        }
        
        public static string Modify_Page_Uninstall_Hint {
            get {
                return GetString("Modify_Page_Uninstall_Hint");
            }
        }
        
        public static string Destination_Folder_Page_Browse {
            get {
                return GetString("Destination_Folder_Page_Browse");
            }
        }

        public static string Destination_Folder_Page_Connector_Folder
        {
            get { return GetString("Destination_Folder_Page_Connector_Folder"); }
        }

        public static string Destination_Folder_Page_Group {
            get {
                return GetString("Destination_Folder_Page_Group");
            }
        }
        
        public static string InstallDir_Not_Empty_Page_Title_0 {
            get {
                return GetString("InstallDir_Not_Empty_Page_Title_0");
            }
        }
        
        public static string InstallDir_Not_Empty_Page_Title_1 {
            get {
                return GetString("InstallDir_Not_Empty_Page_Title_1");
            }
        }
        
        public static string InstallDir_Not_Empty_Page_Text {
            get {
                return GetString("InstallDir_Not_Empty_Page_Text");
            }
        }
        
        public static string OutOfSpace_Page_Info {
            get {
                return GetString("OutOfSpace_Page_Info");
            }
        }
        
        public static string OutOfSpace_Page_Title_0 {
            get {
                return GetString("OutOfSpace_Page_Title_0");
            }
        }
        
        public static string Process_Checker_Page_Title_0 {
            get {
                return GetString("Process_Checker_Page_Title_0");
            }
        }
        
        public static string Process_Checker_Page_Title_1 {
            get {
                return GetString("Process_Checker_Page_Title_1");
            }
        }

        public static string OutOfSpace_Page_Title_1 {
            get {
                return GetString("OutOfSpace_Page_Title_1");
            }
        }
        
        public static string Plan_Page_Title_0 {
            get {
                return GetString("Plan_Page_Title_0");
            }
        }
        
        public static string Plan_Page_Title_1 {
            get {
                return GetString("Plan_Page_Title_1");
            }
        }
        
        public static string Repair_Page_Hint_Cancel {
            get {
                return GetString("Repair_Page_Hint_Cancel");
            }
        }
        
        public static string Repair_Page_Hint_Repair {
            get {
                return GetString("Repair_Page_Hint_Repair");
            }
        }
        
        public static string Repair_Page_Title_0 {
            get {
                return GetString("Repair_Page_Title_0");
            }
        }

        public static string Repair_Page_Title_0_Update
        {
            get { return GetString("Repair_Page_Title_0_Update"); }
        }
        
        public static string Repair_Page_Title_1 {
            get {
                return GetString("Repair_Page_Title_1");
            }
        }

        public static string Repair_Page_Title_1_Update
        {
            get { return GetString("Repair_Page_Title_1_Update"); }
        }

        public static string Start_Page_Install {
            get {
                return GetString("Start_Page_Install");
            }
        }
        
        public static string Start_Page_Install_Hint {
            get {
                return GetString("Start_Page_Install_Hint");
            }
        }
        
        public static string Start_Page_Manage {
            get {
                return GetString("Start_Page_Manage");
            }
        }
        
        public static string Start_Page_Manage_Hint {
            get {
                return GetString("Start_Page_Manage_Hint");
            }
        }
        
        public static string Start_Page_Install_LicenseServer {
            get {
                return GetString("Start_Page_Install_LicenseServer");
            }
        }
        
        public static string Start_Page_Install_LicenseServer_Hint {
            get {
                return GetString("Start_Page_Install_LicenseServer_Hint");
            }
        }
        
        public static string Start_Page_Options {
            get {
                return GetString("Start_Page_Options");
            }
        }
        
        public static string Start_Page_Title_0 {
            get {
                return GetString("Start_Page_Title_0");
            }
        }
        
        public static string Start_Page_Title_1 {
            get {
                return GetString("Start_Page_Title_1");
            }
        }
        
        public static string ReadyToInstall_Page_Title_0_Install {
            get {
                return GetString("ReadyToInstall_Page_Title_0_Install");
            }
        }
        
        public static string ReadyToInstall_Page_Title_0_Modify {
            get {
                return GetString("ReadyToInstall_Page_Title_0_Modify");
            }
        }
        
        public static string ReadyToInstall_Page_Title_0_Repair {
            get {
                return GetString("ReadyToInstall_Page_Title_0_Repair");
            }
        }
        
        public static string ReadyToInstall_Page_Title_1 {
            get {
                return GetString("ReadyToInstall_Page_Title_1");
            }
        }
        
        public static string ReadyToInstall_Page_Text_1 {
            get {
                return GetString("ReadyToInstall_Page_Text_1");
            }
        }
        
        public static string ReadyToInstall_Page_Text_2 {
            get {
                return GetString("ReadyToInstall_Page_Text_2");
            }
        }
        
        public static string RepairOrUninstall_Page_Title_0 {
            get {
                return GetString("RepairOrUninstall_Page_Title_0");
            }
        }
        
        public static string RepairOrUninstall_Page_Title_1 {
            get {
                return GetString("RepairOrUninstall_Page_Title_1");
            }
        }
        
        public static string Success_Page_Title_0_Install {
            get {
                return GetString("Success_Page_Title_0_Install");
            }
        }
        
        public static string Success_Page_Title_1_Install {
            get {
                return GetString("Success_Page_Title_1_Install");
            }
        }
        
        public static string Success_Page_Title_2_Install {
            get {
                return GetString("Success_Page_Title_2_Install");
            }
        }
        
        public static string Success_Page_Warning_Title {
            get {
                return GetString("Success_Page_Warning_Title");
            }
        }
        
        public static string Success_Page_Title_0_Uninstall {
            get {
                return GetString("Success_Page_Title_0_Uninstall");
            }
        }
        
        public static string Success_Page_Title_1_Uninstall {
            get {
                return GetString("Success_Page_Title_1_Uninstall");
            }
        }
        
        public static string Success_Page_Title_2 {
            get {
                return GetString("Success_Page_Title_2");
            }
        }
        
        public static string Uninstall_Page_Hint_Cancel {
            get {
                return GetString("Uninstall_Page_Hint_Cancel");
            }
        }
        
        public static string Uninstall_Page_Hint_Uninstall {
            get {
                return GetString("Uninstall_Page_Hint_Uninstall");
            }
        }
        
        public static string Uninstall_Page_Title_0 {
            get {
                return GetString("Uninstall_Page_Title_0");
            }
        }
        
        public static string Uninstall_Page_Title_1 {
            get {
                return GetString("Uninstall_Page_Title_1");
            }
        }
        
        public static string Update_Page_Hint_Cancel {
            get {
                return GetString("Update_Page_Hint_Cancel");
            }
        }
        
        public static string Update_Page_Hint_Uninstall {
            get {
                return GetString("Update_Page_Hint_Uninstall");
            }
        }
        
        public static string Update_Page_Title_0 {
            get {
                return GetString("Update_Page_Title_0");
            }
        }
        
        public static string Update_Page_Title_1 {
            get {
                return GetString("Update_Page_Title_1");
            }
        }
        
        public static string Upgrade_Old_Version_Warning {
            get {
                return GetString("Upgrade_Old_Version_Warning");
            }
        }

        public static string Invalid_Parameter_Value
        {
            get { return GetString("Invalid_Parameter_Value"); }
        }

        public static string Invalid_Cmd_Parameter_Value
        {
            get { return GetString("Invalid_Cmd_Parameter_Value"); }
        }

        public static string Detect_Admin_Rights_Required
        {
            get { return GetString("Detect_Admin_Rights_Required"); }
        }

        public static string Error_OSVersion_Not_Supported
        {
            get { return GetString("Error_OSVersion_Not_Supported"); }
        }

        public static string DisplayProductName
        {
            get { return GetString("DisplayProductName"); }
        }

        public static string Error_Empty_Parameter
        {
            get { return GetString("Error_Empty_Parameter"); }
        }
    }
}
