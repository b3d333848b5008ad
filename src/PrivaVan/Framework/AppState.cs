/*
 * Holds the add-in's single shared session state. A static constructor creates the one instance
 * and registers it with Container<IAppState>, and Current exposes it. Login status comes from the
 * saved Token setting: Startup decrypts that setting into AuthToken, and ApplySettings copies
 * server defaults into the settings. Authenticate, ApplySettings and Logout raise the
 * Authenticated, StateLoaded and LoggedOut events. RegisterPlugin calls boot.json and then
 * register_plugin.json, sending session headers read from application resources. InsertDocument,
 * ApplyTemplate and OpenEmailItem act on the active Outlook inspector, putting HTML on the
 * clipboard and pasting it into its Word editor.
 */
using PrivaVan.Properties;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;
using Valradex.Enterprise.Framework.Interfaces;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using Valradex.Enterprise.Framework;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Valradex.Enterprise.Framework.Api;
using RestSharp;
using Settings = PrivaVan.Properties.Settings;
using App = System.Windows.Application;

namespace PrivaVan.Framework
{
    public class AppState : IAppState
    {
        private static readonly AppState _current;
        /// <summary>
        /// COM optional parameters are passed by ref below, and ref needs an assignable variable,
        /// so System.Type.Missing is kept in a field rather than a constant.
        /// </summary>
        private object missing = System.Type.Missing;

        /// <summary>
        /// Runs once, before the type is first used, so the instance is registered with the
        /// container as soon as Current or any static member is touched.
        /// </summary>
        static AppState()
        {
            _current = new AppState();
            Container<IAppState>.Register(_current);
        }

        public static AppState Current { get { return _current; } }

        public StreamManager StreamManager { get; private set; }
        public string AuthToken { get; private set; }
        public string ClientName { get { return "Outlook Plugin"; } }

        /// <summary>
        /// Only checks that some token string is stored; the token is not decrypted or validated
        /// here.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                var settings = Settings.Default;
                return !string.IsNullOrEmpty(settings.Token);
            }
        }

        private AppState()
        {
            StreamManager = new StreamManager();
        }

        /// <summary>
        /// Overwrites every listed setting with the server defaults and always forces Track on. The
        /// schedule template fields change only when both Templates and Schedule are non-null;
        /// otherwise their previous values remain. Settings are saved before StateLoaded is raised,
        /// so handlers read the persisted values.
        /// </summary>
        internal void ApplySettings(Settings settings, UserDefaults defaults)
        {
            settings.accesstoken = defaults.accesstoken;
            settings.uid = defaults.uid;
            settings.client = defaults.client;
            settings.Alert = defaults.Alert;
            settings.CanContribute = defaults.CanContribute;
            settings.CanManage = defaults.CanManage;
            settings.IsAdmin = defaults.IsAdmin;
            settings.HasSalesforce = defaults.HasSalesforce;
            settings.StreamToken = defaults.StreamToken;
            settings.SignalUrl = defaults.SignalUrl;
            settings.LiveUrl = defaults.LiveUrl;
            settings.Notifications = defaults.Notifications;
            settings.tokentype = defaults.tokentype;
            settings.expiry = defaults.expiry;
            settings.Track = true;
            if (defaults.Templates != null && defaults.Templates.Schedule != null)
            {
                settings.ScheduleTemplateSubject = defaults.Templates.Schedule.Subject;
                settings.ScheduleTemplateBody = defaults.Templates.Schedule.Body;
            }
            settings.Save();
            OnStateLoaded();
        }

        /// <summary>
        /// When a token is stored, it is decrypted into AuthToken. If the application resources
        /// lack "Token" or "clint", the stored token is cleared, so IsLoggedIn turns false.
        /// AuthToken keeps the decrypted value, and no LoggedOut event is raised.
        /// </summary>
        public void Startup()
        {
            if (this.IsLoggedIn)
            {
                AuthToken = Valradex.Enterprise.Framework.Crypto.DecryptStringAES(Settings.Default.Token, Valradex.Enterprise.Framework.Crypto.Seed);
                if (System.Windows.Application.Current.Resources["Token"] == null || System.Windows.Application.Current.Resources["clint"] == null)
                {
                    var settings = Settings.Default;
                    settings.Token = null;
                    settings.Save();
                }
            }
        }

        /// <summary>
        /// Sets only the in-memory token; Settings.Token is not written, so IsLoggedIn does not
        /// change.
        /// </summary>
        public void Authenticate(string token)
        {
            AuthToken = token;
            OnAuthenticated();
        }

        /// <summary>
        /// Clears and saves the stored token, then notifies LoggedOut subscribers; AuthToken is
        /// left as it was.
        /// </summary>
        public void Logout()
        {
            var settings = Settings.Default;
            settings.Token = null;
            settings.Save();
            OnLoggedOut();
        }

        public Inspector ActiveInspector()
        {
            Microsoft.Office.Interop.Outlook.Application application = Globals.ThisAddIn.Application;
            var item = application.ActiveInspector();
            return item;
        }

        /// <summary>
        /// The resources "uid", "clint", "Token", "tokentype" and "expiry" must all be present,
        /// since each is read with ToString for both requests. Both calls use the synchronous
        /// Execute and block the calling thread.
        /// </summary>
        public void RegisterPlugin(string key)
        {
            var baseUrl = Api<JoinedApiResponse>.ApiUrl.ToString();
            var url = "/env/boot.json";
            var requestUrl = baseUrl + url;
            var bootClient = new RestClient(requestUrl);
            var bootRequest = new RestRequest(Method.GET);
            bootRequest.AddHeader("uid", App.Current.Resources["uid"].ToString());
            bootRequest.AddHeader("client", App.Current.Resources["clint"].ToString());
            bootRequest.AddHeader("access-token", App.Current.Resources["Token"].ToString());
            bootRequest.AddHeader("token-type", App.Current.Resources["tokentype"].ToString());
            bootRequest.AddHeader("expiry", App.Current.Resources["expiry"].ToString());

            IRestResponse bootResponse = bootClient.Execute(bootRequest);
            // The body is parsed before the status check; a reply that is not JSON, or none at
            // all, is reported and ends the registration.
            JObject bootContent;
            try
            {
                bootContent = Newtonsoft.Json.Linq.JObject.Parse(bootResponse.Content);
            }
            catch (JsonReaderException)
            {
                MessageBox.Show(bootResponse.ErrorMessage ?? bootResponse.StatusDescription, "Unable to initialize Valradex plugin", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Only HTTP 200 continues to the success check; every other status goes to the error
            // branch below.
            if (bootResponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var success = bootContent["success"].ToString();
                // A JSON boolean true stringifies as "True", so {"success": true} passes, while a
                // string value "true" does not.
                if (success == "True")
                {
                    // The plugin is registered only when the boot object's engage_enabled is
                    // exactly true.
                    var boot = Newtonsoft.Json.JsonConvert.DeserializeObject<bootjsonmodel>(bootContent["boot"].ToString());
                    if (boot.engage_enabled == true)
                    {
                        var plugBaseUrl = Valradex.Enterprise.Framework.Api.Api<JoinedApiResponse>.ApiUrl.ToString();
                        var plugUrl = "/users/register_plugin.json";
                        var plugRequestUrl = plugBaseUrl + plugUrl;
                        var plugClient = new RestClient(plugRequestUrl);
                        var plugRequest = new RestRequest(Method.POST);
                        plugRequest.AddHeader("uid", App.Current.Resources["uid"].ToString());
                        plugRequest.AddHeader("client", App.Current.Resources["clint"].ToString());
                        plugRequest.AddHeader("access-token", App.Current.Resources["Token"].ToString());
                        plugRequest.AddHeader("token-type", App.Current.Resources["tokentype"].ToString());
                        plugRequest.AddHeader("expiry", App.Current.Resources["expiry"].ToString());
                        // The key, a fixed plugin version and the source name are sent as request
                        // parameters of the POST.
                        plugRequest.AddParameter("id", key);
                        plugRequest.AddParameter("pluginVersion", "2.0");
                        plugRequest.AddParameter("source", "outlook-plugin");

                        IRestResponse plugResponse = plugClient.Execute(plugRequest);
                        if (plugResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                        }
                        else
                        {
                            // Any non-200 reply to the registration shows a warning box titled
                            // "Unable to initialize Valradex plugin".
                            MessageBox.Show("", "Unable to initialize Valradex plugin", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
            else
            {
                // On a non-OK status the first entry of "errors", or else the status text, is shown;
                // the sign-in text is matched exactly and also ends the local session.
                var errors = bootContent["errors"];
                // If "errors" is missing or an empty array, First yields null and the status text
                // is used. For example, {"errors":["Invalid key"]} gives "Invalid key".
                var error = errors?.First?.ToString() ?? bootResponse.StatusDescription;
                if (error == "You need to sign in or sign up before continuing.")
                {

                    // Logout runs before the dialog, so LoggedOut handlers have already run when
                    // the user sees it.
                    this.Logout();
                    MessageBox.Show(error, "Session Expire", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// The link base is built from MessageProperties.Pitch. The thumbnail defaults to the
        /// document's own thumbnail_url. Documents that are neither presentations nor videos lose
        /// the thumbnail and get only a text link.
        /// </summary>
        public void InsertDocument(Document doc, string thumbUrl = null)
        {
            var pitch = MessageProperties.Pitch;
            var fileUrl = string.Format("https://workflow.v4.example//p/{0}", pitch);
            if (thumbUrl == null)
                thumbUrl = doc.thumbnail_url;

            if (!doc.IsPresentation && !doc.IsVideo)
                thumbUrl = null;
            CopyInsertionTemplate(fileUrl, doc.Filename, thumbUrl, doc.Key);
        }

        public void ApplyTemplate(MessageTemplate value)
        {
            // A body equal to this exact error text means the template could not be fetched. The
            // session is ended, a warning is shown, and the current item's COM reference is
            // released without editing anything.
            if (value.Body == "The remote server returned an error: (401) Unauthorized.")
            {
                Current.Logout();
                MessageBox.Show("You need to sign in or sign up before continuing.", "Session Expire", MessageBoxButton.OK, MessageBoxImage.Warning);
                dynamic currentInspector = ActiveInspector().CurrentItem;
                Marshal.ReleaseComObject(currentInspector);
                return;
            }
            dynamic item = ActiveInspector().CurrentItem;

            try
            {
                
                // The lazy .+? makes each placeholder match separately, even when several share a
                // line. Example: {{thumb:k1}} becomes an image of the thumbnail URL for k1,
                // wrapped in a link to the file URL for k1. {{file:k1}} becomes just the file URL
                // for k1.
                var thumbPattern = new Regex(@"\{\{thumb:(.+?)\}\}", RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.IgnoreCase);
                var filePattern = new Regex(@"\{\{file:(.+?)\}\}", RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.IgnoreCase);

                var pitch = MessageProperties.Pitch;
                var fileThumbTemplate = string.Format("{0}/t/{1}/", ApiEndpoints.ApiUrl, pitch);
                var fileTemplate = string.Format("{0}/p/{1}/", ApiEndpoints.ApiUrl, pitch);
                // The caller's MessageTemplate is modified in place; its Body holds the expanded
                // HTML afterwards.
                value.Body = thumbPattern.Replace(value.Body, string.Format("<a href=\"{0}/$1\"><img src=\"{1}/$1\" border=\"0\" width=\"200\" /></a>", fileTemplate, fileThumbTemplate));
                value.Body = filePattern.Replace(value.Body, string.Format("{0}/$1", fileTemplate));

                item.Subject = value.Subject;
                if (string.IsNullOrWhiteSpace(item.Subject) || item.Subject == Settings.Default.ScheduleTemplateSubject)
                {
                    item.Subject = value.Subject;
                }

                // The body replaces the whole message. WholeStory selects everything, Delete
                // clears it, and PasteSpecial inserts the clipboard HTML. Any failure in the Word
                // editor is swallowed, so the template key is still stored.
                ClipboardHelper.CopyToClipboard(value.Body, value.Body);
                Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
                try
                {
                    Microsoft.Office.Interop.Word.Document oDoc = inspector.WordEditor;
                    Microsoft.Office.Interop.Word.Selection selection = oDoc.Application.Selection;
                    selection.WholeStory();
                    selection.Delete(ref missing, ref missing);
                    selection.PasteSpecial(ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                    selection.MoveStart(ref missing, ref missing);
                }
                catch (System.Exception)
                {
                }

                if (!string.IsNullOrWhiteSpace(value.Key))
                {
                    // Tags the item with the template key as a named property; this only happens
                    // when the key is non-blank.
                    item.PropertyAccessor.SetProperty(Constants.TemplateProp, value.Key);
                }
            }
            finally
            {
                // Runs even when an earlier step throws, so the item's COM reference is always
                // released.
                Marshal.ReleaseComObject(item);
            }
        }

        /// <summary>
        /// The message text is not used; any auth error simply ends the session.
        /// </summary>
        public void ApplyAuthError(string value)
        {
            this.Logout();
        }

        protected virtual void OnAuthenticated()
        {
            // Copying the delegate to a local first means that a subscriber removed after the null
            // check cannot leave a null delegate to be invoked.
            var handler = this.Authenticated;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnStateLoaded()
        {
            var handler = this.StateLoaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void OnLoggedOut()
        {
            var handler = this.LoggedOut;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> Authenticated;
        public event EventHandler<EventArgs> StateLoaded;
        public event EventHandler<EventArgs> LoggedOut;

        /// <summary>
        /// Builds an optional thumbnail link and then a text link, each preceded by a line break,
        /// both pointing to fileUrl/key. Only displayText is HTML-encoded, so a filename such as
        /// "a&amp;b" shows literally. Unlike ApplyTemplate, the paste goes at the current selection
        /// without clearing the message first. The selection and document references are released
        /// afterwards.
        /// </summary>
        private void CopyInsertionTemplate(string fileUrl, string displayText, string thumbUrl = null, string key = null)
        {
            var sb = new StringBuilder();
            if (thumbUrl != null)
            {
                sb.Append(@"<br />");
                sb.AppendFormat(@"<a href=""{0}/{2}"" ><img src=""{1}"" border=""0""  width=""200"" /></a>", fileUrl, thumbUrl, key);
                sb.Append(@"");
                sb.Append(@"");
            }
            sb.Append(@"<br />");
            sb.AppendFormat(@"<a href=""{0}/{2}"" >{1}</a>", fileUrl, WebUtility.HtmlEncode(displayText), key);
            sb.Append(@"");
            sb.Append(@"");

            ClipboardHelper.CopyToClipboard(sb.ToString(), fileUrl);
            Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
            Microsoft.Office.Interop.Word.Document oDoc = inspector.WordEditor;
            var selection = oDoc.Application.Selection;
            selection.PasteSpecial(ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
            Marshal.ReleaseComObject(selection);
            Marshal.ReleaseComObject(oDoc);
        }

        /// <summary>
        /// Searches Sent Items for a mail whose conversation property equals the conversation key.
        /// The 0000001f suffix marks that property as a Unicode string in the DASL tag. Find
        /// returns the first match. When nothing matches, the method does nothing.
        /// </summary>
        public void OpenEmailItem(Valradex.Enterprise.Framework.Entities.Conversation conversation)
        {
            Microsoft.Office.Interop.Outlook.MAPIFolder folder = Globals.ThisAddIn.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            var filter = string.Format(@"@SQL=(""{0}/0000001f"" = '{1}')", Constants.ConversationProp, conversation.Key);
            var mail = folder.Items.Find(filter) as Microsoft.Office.Interop.Outlook.MailItem;
            if (mail != null)
            {
                mail.Display(missing);
                // Displaying the mail opens its window, and Activate brings that window to the
                // front.
                mail.GetInspector.Activate();
                Marshal.ReleaseComObject(mail);
            }
        }
    }
}
