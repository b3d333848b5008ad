/*
 * Supplies the Outlook ribbon XML and the public callbacks Office invokes for its controls.
 * Getters pick icons, labels, and enabled, pressed or visible states from the login state and
 * per-message flags. Click handlers flip those flags, open dialogs, create items or toggle the
 * task pane. The compose ribbon handle is received in ComposeRibbon_Load and kept, and Invalidate
 * is called on it after login, logout, state load or a toggle, so Office queries the getters
 * again. GetCustomUI hands over the XML first, and the load callback has to run before any handler
 * or toggle uses the stored handle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using RestSharp;
using System.Collections.Generic;
using System.Net;
using PrivaVan.Framework;
using Valradex.Enterprise.UI.Windows;
using Valradex.Enterprise.Framework;
using PrivaVan.Controls;

using System.Windows;
using PrivaVan.Windows;
using Microsoft.Office.Tools;
using System.Net.Mail;
using Valradex.Enterprise.Framework.Entities;
using Newtonsoft.Json.Linq;
using Valradex.Enterprise.Framework.Api;
using Newtonsoft.Json;
using System.Net.Http;
using Valradex.Enterprise.Framework.Api.Response;


namespace PrivaVan
{
    /// <summary>
    /// COM visibility is what lets Office reach IRibbonExtensibility and the callback methods
    /// through COM.
    /// </summary>
    [ComVisible(true)]
    public class ValradexRibbon : IRibbonExtensibility
    {
        /// <summary>
        /// Null until ComposeRibbon_Load runs; every Invalidate and InvalidateControl call below
        /// relies on that load having happened first.
        /// </summary>
        private IRibbonUI _composeRibbon;

        /// <summary>
        /// Both properties are read on every use, so they always reflect the current shared state
        /// and the default settings instance.
        /// </summary>
        public AppState AppState => AppState.Current;
        private Properties.Settings Settings => Properties.Settings.Default;

        /// <summary>
        /// The three handlers only invalidate the stored ribbon, so these events must not fire
        /// before ComposeRibbon_Load has stored it.
        /// </summary>
        public ValradexRibbon()
        {
            // subscribe to any events we need
            AppState.Authenticated += AppState_Authenticated;
            AppState.LoggedOut += AppState_LoggedOut;
            AppState.StateLoaded += AppState_StateLoaded;
        }


        /// <summary>
        /// Invalidate makes Office query every getter again, so tabs, icons and enabled states
        /// follow the newly loaded state.
        /// </summary>
        void AppState_StateLoaded(object sender, EventArgs e)
        {
            _composeRibbon.Invalidate();
        }

        void AppState_Authenticated(object sender, EventArgs e)
        {
            _composeRibbon.Invalidate();
        }

        void AppState_LoggedOut(object sender, EventArgs e)
        {
            _composeRibbon.Invalidate();
        }

        #region Ribbon XML
        public Bitmap GetImage(IRibbonControl control)
        {
            return Properties.Resources.Icon_40;
        }

        public Bitmap GetBulkEmailImage(IRibbonControl control)
        {
            return Properties.Resources.Icon_tracked_email;
        }

        /// <summary>
        /// A failed read of Track counts as tracked. A tracked message shows Icon_40_disabled and
        /// an untracked one shows Icon_40.
        /// </summary>
        public Bitmap GetValradexImage(IRibbonControl control)
        {
            bool track = false;
            try
            {

                track = MessageProperties.Track;
            }
            catch
            {
                track = true;
            }

            return track
                    ? Properties.Resources.Icon_40_disabled
                    : Properties.Resources.Icon_40;
                
        }

        /// <summary>
        /// A failed read counts as not bulk, so the label falls back to "Disable Tracking".
        /// </summary>
        public string GetDisableTrackingLabel(IRibbonControl control)
        {
            bool tracked = false;
            try
            {
                tracked = MessageProperties.BulkEmails;
            }
            catch
            {
                tracked = false;
            }

            return tracked ? "Bulk Email" : "Disable Tracking";
        }

        public Bitmap GetSalesforceLoggingImage(IRibbonControl control)
        {
            return MessageProperties.SalesforceLogging ? Properties.Resources.salesforce : Properties.Resources.salesforce_gray;
        }

        /// <summary>
        /// Finds the task pane wrapper for the active inspector. An inspector with no wrapper gets
        /// the same disabled icon as a hidden pane.
        /// </summary>
        public Bitmap GetPaneImage(IRibbonControl control)
        {

            var inspector = AppState.ActiveInspector();
            if (Globals.ThisAddIn.InspectorWrappers.ContainsKey(inspector))
            {
                var wrapper = Globals.ThisAddIn.InspectorWrappers[inspector];
                var pane = wrapper.CustomTaskPane;

                return pane.Visible
                            ? Properties.Resources.Icon_40
                            : Properties.Resources.Icon_40_disabled;
            }
            return Properties.Resources.Icon_40_disabled;
        }

        /// <summary>
        /// The toggle's pressed state mirrors the pane's visibility, and is false when no wrapper
        /// exists for the active inspector.
        /// </summary>
        public bool GetPaneButtonPressed(IRibbonControl sender)
        {
            var inspector = AppState.ActiveInspector();
            if (Globals.ThisAddIn.InspectorWrappers.ContainsKey(inspector))
            {
                var wrapper = Globals.ThisAddIn.InspectorWrappers[inspector];
                var pane = wrapper.CustomTaskPane;
                return pane.Visible;
            }
            return false;
        }

        public Bitmap GetFilesImage(IRibbonControl control)
        {
            return Properties.Resources.icon_insert_file_link;
        }

        public Bitmap GetFilesUploadImage(IRibbonControl control)
        {
            return Properties.Resources.icon_select_file;
        }

        public Bitmap GetSelectTemplateImage(IRibbonControl control)
        {
            return Properties.Resources.icon_select_template;
        }

        public Bitmap GetSaveTemplateImage(IRibbonControl control)
        {
            return Properties.Resources.icon_save_template;
        }

        public Bitmap GetScheduleImage(IRibbonControl control)
        {
            return Properties.Resources.icon_send_later;
        }

        /// <summary>
        /// Always true, so any control bound to this callback stays enabled.
        /// </summary>
        public bool DebugEnabled(IRibbonControl control)
        {
            return true;
        }


        /// <summary>
        /// Enabled only for a logged-in user on a tracked message; a failed Track read counts as
        /// tracked.
        /// </summary>
        public bool ValradexEnabled(IRibbonControl control)
        {
            bool flag = false;
            try
            {
                flag = MessageProperties.Track;
            }
            catch (System.Exception)
            {
                flag = true;
            }

            return AppState.IsLoggedIn & flag;
        }

    /// <summary>
    /// Runs a blocking GET to the API root plus "/env/boot.json" each time Office asks for this
    /// state. Session headers come from WPF application resources. It returns boot.engage_enabled
    /// only when the status is OK and "success" is true. Every other reply returns false, and most
    /// of them show a message box.
    /// </summary>
    public bool FilebuttonsEnabled(IRibbonControl control)
        {


            string Root = Valradex.Enterprise.Framework.Api.Api<JoinedApiResponse>.ApiUrl.ToString();

            string ProviderUrl = "/env/boot.json";
            string path = Root + ProviderUrl;

            var bootClient = new RestClient(path);
            var request = new RestRequest(Method.GET);

            // All five keys ("uid", "clint", "Token", "tokentype", "expiry") must already be in
            // Application.Current.Resources; a missing key yields null and ToString throws.
            var uidvalue = System.Windows.Application.Current.Resources["uid"].ToString();
            var clientvalue = System.Windows.Application.Current.Resources["clint"].ToString();
            var tokenvalue = System.Windows.Application.Current.Resources["Token"].ToString();
            var tokentypevalue = System.Windows.Application.Current.Resources["tokentype"].ToString();
            var expirevalue = System.Windows.Application.Current.Resources["expiry"].ToString();

            request.AddHeader("uid", uidvalue);
            request.AddHeader("client", clientvalue);
            request.AddHeader("access-token", tokenvalue);
            request.AddHeader("token-type", tokentypevalue);
            request.AddHeader("expiry", expirevalue);

            IRestResponse response = bootClient.Execute(request);
            // Content is parsed before the status check; a response that is not JSON, or none at
            // all, leaves the file buttons disabled.
            JObject joResponse;
            try
            {
                joResponse = JObject.Parse(response.Content);
            }
            catch (JsonReaderException)
            {
                return false;
            }

            HttpStatusCode Statuscode = response.StatusCode;

            // An OK reply can still carry errors instead of "success", so both branches below
            // handle the same error shapes.
            if (Statuscode == HttpStatusCode.OK)
            {
                if (joResponse["success"] != null)
                {
                    var status = joResponse["success"].ToString();

                    // A JSON true renders as "True" through JToken.ToString, while a JSON string
                    // "true" would not match and would disable the buttons.
                    if (status == "True")
                    {
                        // Only the engage_enabled flag of the deserialized "boot" object decides
                        // the result.
                        var model = JsonConvert.DeserializeObject<bootjsonmodel>(joResponse["boot"].ToString());
                        return model.engage_enabled;

                    }
                    // "success" present but not true gives false without any message.
                    return false;

                }
                else

                {
                    JToken errors = joResponse["errors"];
                    // Only the first error entry is shown; a reply with neither "success" nor
                    // "errors" shows the status text.
                    String error = errors?.First?.ToString() ?? response.StatusDescription;
                    // Only this exact message text logs the user out and titles the box "Session
                    // Expire"; any other text is shown as a plain error.
                    if (error == "You need to sign in or sign up before continuing.")
                    {

                        AppState.Current.Logout();
                        MessageBox.Show(error, "Session Expire", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    else
                    {
                        MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                }
            }
            else
            {
                // A non-OK status takes the same path as an OK reply without "success": first
                // error entry, or the status text when none exists.
                JToken errors = joResponse["errors"];
                String error = errors?.First?.ToString() ?? response.StatusDescription;
                if (error == "You need to sign in or sign up before continuing.")
                {

                    AppState.Current.Logout();
                    MessageBox.Show(error, "Session Expire", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                else
                {
                    MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
        }

        /// <summary>
        /// Only meeting appointments (MeetingStatus olMeeting) with a logged-in user enable this;
        /// mail items and plain appointments give false.
        /// </summary>
        public bool ValradexMeetingEnabled(IRibbonControl control)
        {
            if (AppState.Current.ActiveInspector().CurrentItem is AppointmentItem item && item.MeetingStatus == OlMeetingStatus.olMeeting)
            {
                return AppState.IsLoggedIn;
            }
            return false;
        }
    

    /// <summary>
    /// Mirror of ValradexEnabled: a failed read counts as tracking on, which disables this control.
    /// </summary>
    public bool ValradexNotEnabled(IRibbonControl control)
        {
            bool flag = true;
            try
            {
                flag = MessageProperties.Track;
            }
            catch (System.Exception)
            {
                flag = true;
            }
            // With a successful read, exactly one of ValradexEnabled and this callback is true for
            // a logged-in user.
            return AppState.IsLoggedIn && !flag;
        }

        /// <summary>
        /// Login tab and global tab are complementary, so exactly one is visible at any time.
        /// </summary>
        public bool LoginTabVisible(IRibbonControl control)
        {
            return !AppState.IsLoggedIn;
        }

        public bool GlobalTabVisible(IRibbonControl control)
        {
            return AppState.IsLoggedIn;
        }

        /// <summary>
        /// Always true, so the track button itself never greys out.
        /// </summary>
        public bool IsTrackButtonEnabled(IRibbonControl control)
        {
            return true;
        }

        /// <summary>
        /// Both Salesforce callbacks require HasSalesforce. With it set, exactly one of them is
        /// true; without it, neither is.
        /// </summary>
        public bool IsSalesforceLoggingEnabled(IRibbonControl control)
        {
            return Settings.HasSalesforce && MessageProperties.SalesforceLogging;
        }

        public bool IsSalesforceLoggingDisabled(IRibbonControl control)
        {
            return Settings.HasSalesforce && !MessageProperties.SalesforceLogging;
        }

        /// <summary>
        /// A failed read of Alert counts as checked.
        /// </summary>
        public bool IsAlertChecked(IRibbonControl control)
        {
            bool flag = false;
            try
            {
                flag = MessageProperties.Alert;
            }
            catch
            {
                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// Maps each Outlook ribbon ID to an embedded XML resource. Appointments and any unlisted
        /// ID fall through to null, so they get no custom XML from this class.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            switch (ribbonID)
            {
                case "Microsoft.Outlook.Explorer":
                    return GetResourceText("PrivaVan.Resources.Ribbons.ValradexExplorerRibbon.xml");
                case "Microsoft.Outlook.Mail.Compose":
                    return GetResourceText("PrivaVan.Resources.Ribbons.ValradexComposeRibbon.xml");
                case "Microsoft.Outlook.Mail.Read":
                    return GetResourceText("PrivaVan.Resources.Ribbons.ValradexReadRibbon.xml");
                
                case "Microsoft.Outlook.Appointment":
                    //disable
                    break;
            }
            return null;
        }
       
        #endregion

        /// <summary>
        /// Show is non-modal, so the ribbon callback returns at once; the login result reaches the
        /// ribbon through AppState's Authenticated event.
        /// </summary>
        public void ShowAuthWindow()
        {
            AuthWindow window = new AuthWindow();
            window.Show();
        }

        #region Ribbon Callback

        /// <summary>
        /// Office passes the IRibbonUI once the ribbon loads; it is kept for every later
        /// invalidation.
        /// </summary>
        public void ComposeRibbon_Load(IRibbonUI ribbonUI)
        {
            _composeRibbon = ribbonUI;
        }

        /// <summary>
        /// One button both logs in and logs out depending on the state. Either outcome raises the
        /// AppState events that invalidate the ribbon.
        /// </summary>
        public void AuthButton_Click(IRibbonControl sender)
        {
            if (AppState.IsLoggedIn)
            {
                AppState.Logout();
            }
            else
            {
                ShowAuthWindow();
            }
        }

        /// <summary>
        /// Both properties are set before Display, so the compose ribbon reads the new item as bulk
        /// and tracked on its first query.
        /// </summary>
        public void BulkEmailsButton_Click(IRibbonControl sender)
        {
            var mailItem = (MailItem)Globals.ThisAddIn.Application.CreateItem(OlItemType.olMailItem);
            mailItem.PropertyAccessor.SetProperty(Framework.Constants.BulkEmailsProp, true);
            mailItem.PropertyAccessor.SetProperty(Framework.Constants.TrackProp, true);

            // Show the Message window
            mailItem.Display();
        }

        /// <summary>
        /// Flips Track, saves the new value to settings, and for a tracked meeting fills in the
        /// saved logging choice, the live URL location and the schedule template.
        /// </summary>
        public void ToggleValradexButton_Click(IRibbonControl sender)
        {
            try
            {
                MessageProperties.Track = !MessageProperties.Track;

                Settings.Track = MessageProperties.Track;
                Settings.Save();

                if (AppState.Current.ActiveInspector().CurrentItem is AppointmentItem item && MessageProperties.Track)
                {
                    MessageProperties.SalesforceLogging = Settings.SalesforceLogging;
                    item.Location = Settings.LiveUrl;

                    // "{{meeting_date}}" is replaced with the meeting start, formatted as full
                    // weekday name, abbreviated month, day, and 12-hour time with an AM/PM marker.
                    string body = Settings.ScheduleTemplateBody.Replace("{{meeting_date}}", item.Start.ToString("dddd MMM d, hh:mm tt"));
                    AppState.ApplyTemplate(new MessageTemplate()
                    {
                        Subject = Settings.ScheduleTemplateSubject,
                        Body = body
                       
                    });
                }

                _composeRibbon.Invalidate();
            }
            catch (System.Exception ex)
            {
                // Any exception skips the invalidation. A Track change made before the failure
                // stays in place.
                MessageBox.Show(ex.Message, "Unable to change tracking", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
       
        }

        /// <summary>
        /// Sends an HTML report over SMTP on port 587 with SSL. The report holds the given message,
        /// a fixed version text and Settings.uid, and is sent with Settings.SmtpPassword. The
        /// result is the string "true" on success, and any exception gives "false".
        /// </summary>
        public string SendEmail(string message, string subject)
        {
            try
            {
                string emailTo = "developer1@mail.example,developer2@mail.example";
                string from, pass;
                using MailMessage messages = new MailMessage();
                from = "tester@mail.example";
                pass = Settings.SmtpPassword;
                string host = "smtp.gmail.com";
                string port = "587";
                string emailToto = "developer3@mail.example";
                var displayName = subject + " ValraDex";

                MailAddress address = new MailAddress(from, displayName);

                messages.From = address;
                messages.To.Add(emailToto);
                // MailAddressCollection.Add accepts a comma-separated list, so both CC addresses
                // come from the one string.
                messages.CC.Add(emailTo);

                messages.Subject = subject + " File Board Tracking Button issue";

                messages.IsBodyHtml = true;

                // Body starts empty on a new MailMessage, so += only sets it.
                messages.Body += "<span>" + message  +
                                "<br/>" + 
                                "   Verson : 2.3 " + 
                                "User : " + 
                                Settings.uid +
                                "</span>"
                                + "<br/>";
                messages.Priority = MailPriority.Normal;

                // Note: only doing this for Gmail SMTP servers
                using SmtpClient smtp = new SmtpClient();
                smtp.Credentials = new NetworkCredential(from, pass);
                smtp.Host = host;
                smtp.Port = Convert.ToInt32(port);


                smtp.EnableSsl = true;


                smtp.Send(messages);
                return "true";
                
            }
            catch (System.Exception)
            {
                return "false";
            }
        }


        /// <summary>
        /// No try here: a failed property read or write propagates, and nothing is saved or
        /// invalidated.
        /// </summary>
        public void ToggleSalesforceLoggingButton_Click(IRibbonControl sender)
        {
            MessageProperties.SalesforceLogging = !MessageProperties.SalesforceLogging;
            Settings.SalesforceLogging = MessageProperties.SalesforceLogging;
            Settings.Save();

            _composeRibbon.Invalidate();
        }


        /// <summary>
        /// The window is modal. Each chosen document is inserted with a null thumbnail, and auth
        /// errors are forwarded to AppState.
        /// </summary>
        public  void FilesButton_Clicked(IRibbonControl sender)
        {
            SelectFileWindow window = new SelectFileWindow();
            window.DocumentSelected += (o, args) => AppState.InsertDocument(args.Value, null);
            window.Auth_Error += (o, args) => AppState.ApplyAuthError(args.Value);
            window.ShowDialog();
        }

        public  void UploadButton_Clicked(IRibbonControl sender)
        {
            // Unlike the select window, uploads supply their own thumbnail URL through
            // UploadFilesWindow_FilesSelected.
            UploadFileWindow window = new UploadFileWindow();
            window.FilesSelected += UploadFilesWindow_FilesSelected;
            window.Auth_Error += (o, args) => AppState.ApplyAuthError(args.Value);
            window.ShowDialog();
        }

        void UploadFilesWindow_FilesSelected(object sender, EventArgs<List<UploadFile>> e)
        {
            // Each uploaded file must carry an UploadResponse; documents are inserted in list
            // order.
            e.Value.ForEach(f => AppState.InsertDocument(f.UploadResponse.Document, f.UploadResponse.ThumbnailUrl));
        }

        public void SelectTemplate_Click(IRibbonControl sender)
        {
            SelectTemplateWindow window = new SelectTemplateWindow();

            // Meeting invites limit the window to schedule-meeting templates; other items keep the
            // window's default type.
            var meeting = AppState.Current.ActiveInspector().CurrentItem is AppointmentItem item && item.MeetingStatus == OlMeetingStatus.olMeeting;
            if (meeting)
            {
                window.Type = MessageTemplateTypes.ScheduleMeetingInvite;
            }

         
            window.Auth_Error += (o, args) => AppState.ApplyAuthError(args.Value);
            window.MessageTemplateSelected += (o, args) => 
            {
                AppState.ApplyTemplate(args.Value);
            };
            window.ShowDialog();
        }


        /// <summary>
        /// Reads the subject and HTML body through late-bound COM and strips Word markup before
        /// showing the dialog. The COM item is released in finally even when a read throws.
        /// </summary>
        public void SaveTemplate_Click(IRibbonControl sender)
        {
            Properties.Settings settings = Properties.Settings.Default;
            Valradex.Enterprise.UI.Windows.SaveTemplateWindow window = new Valradex.Enterprise.UI.Windows.SaveTemplateWindow();
            window.CanManage = settings.CanManage;
            window.IsAdmin = settings.IsAdmin;

            window.Auth_Error += (o, args) => AppState.ApplyAuthError(args.Value);

            dynamic mailItem = AppState.ActiveInspector().CurrentItem;

            try
            {
                window.Subject = mailItem.Subject;
                window.Body = Valradex.Enterprise.Framework.Utils.CleanWordHtml(mailItem.HTMLBody);
            }
            finally
            {
                Marshal.ReleaseComObject(mailItem);
            }

            window.ShowDialog();
        }

        /// <summary>
        /// Uses Office's pressed argument instead of negating the property, so the control already
        /// shows the right state and no invalidation is needed.
        /// </summary>
        public void ToggleAlertButton_Click(IRibbonControl sender, bool pressed)
        {
            MessageProperties.Alert = pressed;


            Settings.Alert = pressed;
            Settings.Save();
        }



        /// <summary>
        /// Shows or hides the inspector's pane to match the toggle. An inspector without a wrapper
        /// ignores the click.
        /// </summary>
        public void PaneButton_Clicked(IRibbonControl sender, bool pressed)
        {
            var inspector = AppState.ActiveInspector();
            if (Globals.ThisAddIn.InspectorWrappers.ContainsKey(inspector))
            {
                var wrapper = Globals.ThisAddIn.InspectorWrappers[inspector];
                var pane = wrapper.CustomTaskPane;
                pane.Visible = pressed;
                // Adding a handler drops the one added before (see InspectorWrapper), so repeated
                // clicks keep a single invalidation.
                wrapper.VisibilityChanged += (o, args) => 
                {
                    _composeRibbon.InvalidateControl("PaneToggleButton");
                };

                // Invalidated at once as well, so GetPaneImage and GetPaneButtonPressed are
                // re-read right after the click.
                _composeRibbon.InvalidateControl("PaneToggleButton");
            }
        }


        #endregion


        #region Helpers

        /// <summary>
        /// Matches the embedded resource names case-insensitively and returns the first match's
        /// text. No match gives null, which GetCustomUI passes on to Office.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            foreach (string name in resourceNames)
            {
                if (string.Compare(resourceName, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(name)))
                    {
                        return resourceReader.ReadToEnd();
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
