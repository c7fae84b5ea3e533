namespace WebMailer.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WebMailer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AOLDesc {
            get {
                return ResourceManager.GetString("AOLDesc", resourceCulture);
            }
        }
        
        internal static string AOLJPDesc {
            get {
                return ResourceManager.GetString("AOLJPDesc", resourceCulture);
            }
        }
        
        internal static string auDesc {
            get {
                return ResourceManager.GetString("auDesc", resourceCulture);
            }
        }
        
        internal static string AzetDesc {
            get {
                return ResourceManager.GetString("AzetDesc", resourceCulture);
            }
        }
        
        internal static string BIGLOBEDesc {
            get {
                return ResourceManager.GetString("BIGLOBEDesc", resourceCulture);
            }
        }
        
        internal static string DaumDesc {
            get {
                return ResourceManager.GetString("DaumDesc", resourceCulture);
            }
        }
        
        internal static string DefaultWebBrowser {
            get {
                return ResourceManager.GetString("DefaultWebBrowser", resourceCulture);
            }
        }
        
        internal static string DeleteDefaultMailer {
            get {
                return ResourceManager.GetString("DeleteDefaultMailer", resourceCulture);
            }
        }
        
        internal static string DomainName {
            get {
                return ResourceManager.GetString("DomainName", resourceCulture);
            }
        }
        
        internal static string ExciteJPDesc {
            get {
                return ResourceManager.GetString("ExciteJPDesc", resourceCulture);
            }
        }
        
        internal static string FastMailDesc {
            get {
                return ResourceManager.GetString("FastMailDesc", resourceCulture);
            }
        }
        
        internal static string GmailDesc {
            get {
                return ResourceManager.GetString("GmailDesc", resourceCulture);
            }
        }
        
        internal static string GoogleAppsDesc {
            get {
                return ResourceManager.GetString("GoogleAppsDesc", resourceCulture);
            }
        }
        
        internal static string GoogleChromeApplication {
            get {
                return ResourceManager.GetString("GoogleChromeApplication", resourceCulture);
            }
        }
        
        internal static string HotmailDesc {
            get {
                return ResourceManager.GetString("HotmailDesc", resourceCulture);
            }
        }
        
        internal static string InboxMailDesc {
            get {
                return ResourceManager.GetString("InboxMailDesc", resourceCulture);
            }
        }
        
        internal static string InfoseekDesc {
            get {
                return ResourceManager.GetString("InfoseekDesc", resourceCulture);
            }
        }
        
        internal static string InputDomain {
            get {
                return ResourceManager.GetString("InputDomain", resourceCulture);
            }
        }
        
        internal static string INTERIADesc {
            get {
                return ResourceManager.GetString("INTERIADesc", resourceCulture);
            }
        }
        
        internal static string IUADesc {
            get {
                return ResourceManager.GetString("IUADesc", resourceCulture);
            }
        }
        
        internal static string LabelBcc {
            get {
                return ResourceManager.GetString("LabelBcc", resourceCulture);
            }
        }
        
        internal static string LabelBody {
            get {
                return ResourceManager.GetString("LabelBody", resourceCulture);
            }
        }
        
        internal static string LabelCc {
            get {
                return ResourceManager.GetString("LabelCc", resourceCulture);
            }
        }
        
        internal static string LabelSubject {
            get {
                return ResourceManager.GetString("LabelSubject", resourceCulture);
            }
        }
        
        internal static string LabelTo {
            get {
                return ResourceManager.GetString("LabelTo", resourceCulture);
            }
        }
        
        internal static string livedoorDesc {
            get {
                return ResourceManager.GetString("livedoorDesc", resourceCulture);
            }
        }
        
        internal static string MailRuDesc {
            get {
                return ResourceManager.GetString("MailRuDesc", resourceCulture);
            }
        }
        
        internal static string MetaDesc {
            get {
                return ResourceManager.GetString("MetaDesc", resourceCulture);
            }
        }
        
        internal static string MSG_AccessDeletedRegistryKey {
            get {
                return ResourceManager.GetString("MSG_AccessDeletedRegistryKey", resourceCulture);
            }
        }
        
        internal static string MSG_CopyErrorMessage {
            get {
                return ResourceManager.GetString("MSG_CopyErrorMessage", resourceCulture);
            }
        }
        
        internal static string MSG_ErrorMessage {
            get {
                return ResourceManager.GetString("MSG_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string MSG_ErrorMessageWithFile {
            get {
                return ResourceManager.GetString("MSG_ErrorMessageWithFile", resourceCulture);
            }
        }
        
        internal static string MSG_InvalidRegistryKey {
            get {
                return ResourceManager.GetString("MSG_InvalidRegistryKey", resourceCulture);
            }
        }
        
        internal static string MSG_RegistryKeyDeletePermissionError {
            get {
                return ResourceManager.GetString("MSG_RegistryKeyDeletePermissionError", resourceCulture);
            }
        }
        
        internal static string MSG_RegistryKeyReadPermissionError {
            get {
                return ResourceManager.GetString("MSG_RegistryKeyReadPermissionError", resourceCulture);
            }
        }
        
        internal static string MSG_RegistryKeyWritePermissionError {
            get {
                return ResourceManager.GetString("MSG_RegistryKeyWritePermissionError", resourceCulture);
            }
        }
        
        internal static string MSG_RegistryValueDeletePermissionError {
            get {
                return ResourceManager.GetString("MSG_RegistryValueDeletePermissionError", resourceCulture);
            }
        }
        
        internal static string MyOperaDesc {
            get {
                return ResourceManager.GetString("MyOperaDesc", resourceCulture);
            }
        }
        
        internal static string NAVERDesc {
            get {
                return ResourceManager.GetString("NAVERDesc", resourceCulture);
            }
        }
        
        internal static string NotAvailableFeature {
            get {
                return ResourceManager.GetString("NotAvailableFeature", resourceCulture);
            }
        }
        
        internal static string NotInstalled {
            get {
                return ResourceManager.GetString("NotInstalled", resourceCulture);
            }
        }
        
        internal static string NotSpecified {
            get {
                return ResourceManager.GetString("NotSpecified", resourceCulture);
            }
        }
        
        internal static string OnetDesc {
            get {
                return ResourceManager.GetString("OnetDesc", resourceCulture);
            }
        }
        
        internal static string OpenMailtoLink {
            get {
                return ResourceManager.GetString("OpenMailtoLink", resourceCulture);
            }
        }
        
        internal static string OperaMailDesc {
            get {
                return ResourceManager.GetString("OperaMailDesc", resourceCulture);
            }
        }
        
        internal static string RestoreDefaultMailer {
            get {
                return ResourceManager.GetString("RestoreDefaultMailer", resourceCulture);
            }
        }
        
        internal static string RunAsAdmin {
            get {
                return ResourceManager.GetString("RunAsAdmin", resourceCulture);
            }
        }
        
        internal static string SetAsDefaultMailer {
            get {
                return ResourceManager.GetString("SetAsDefaultMailer", resourceCulture);
            }
        }
        
        internal static string SeznamDesc {
            get {
                return ResourceManager.GetString("SeznamDesc", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon WebBrowserIcon {
            get {
                object obj = ResourceManager.GetObject("WebBrowserIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string WPDesc {
            get {
                return ResourceManager.GetString("WPDesc", resourceCulture);
            }
        }
        
        internal static string YahooClassicDesc {
            get {
                return ResourceManager.GetString("YahooClassicDesc", resourceCulture);
            }
        }
        
        internal static string YahooDesc {
            get {
                return ResourceManager.GetString("YahooDesc", resourceCulture);
            }
        }
        
        internal static string YahooJDesc {
            get {
                return ResourceManager.GetString("YahooJDesc", resourceCulture);
            }
        }
        
        internal static string YandexDesc {
            get {
                return ResourceManager.GetString("YandexDesc", resourceCulture);
            }
        }
        
        internal static string YandexRuDesc {
            get {
                return ResourceManager.GetString("YandexRuDesc", resourceCulture);
            }
        }
        
        internal static string YandexUkDesc {
            get {
                return ResourceManager.GetString("YandexUkDesc", resourceCulture);
            }
        }
        
        internal static string ZohoDesc {
            get {
                return ResourceManager.GetString("ZohoDesc", resourceCulture);
            }
        }
        
        internal static string ZohoJPDesc {
            get {
                return ResourceManager.GetString("ZohoJPDesc", resourceCulture);
            }
        }
    }
}
