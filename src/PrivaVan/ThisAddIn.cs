/*
 * Connects the add-in to Outlook. Startup builds shared app state, a notifications window and an
 * activity task pane, and hooks new editor windows and outgoing items. When a mail or meeting
 * editor opens, AttachValradexToItem writes tracking properties onto the unsent item. On send,
 * Application_ItemSend reads them and either lets the item go as is, or cancels the send and runs
 * the preflight and tracking dialogs, which send copies carrying a tracking image in their HTML.
 * Meeting edits and cancellations are posted to the server as form fields. After authentication
 * the stream connects, and its view and open events become clickable notifications that reopen the
 * mail.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;
using Valradex.Enterprise.Framework.Extensions;
using Valradex.Enterprise.Framework.Interfaces;
using Valradex.Enterprise.UI;
using Valradex.Enterprise.UI.Windows;
using PrivaVan.Controls;
using PrivaVan.Framework;
using PrivaVan.Properties;
using PrivaVan.Windows;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Newtonsoft.Json;
using Outlook = Microsoft.Office.Interop.Outlook;
using Conversation = Valradex.Enterprise.Framework.Entities.Conversation;

namespace PrivaVan
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        /// <summary>
        /// Reads AppState.Current on every access, so this and StreamManager always follow whatever
        /// instance is current at call time rather than one captured at startup.
        /// </summary>
        public AppState AppState => AppState.Current;
        public StreamManager StreamManager => AppState.StreamManager;

        /// <summary>
        /// Created once in ThisAddIn_Startup and reused for every incoming notification, so the
        /// stream handler depends on Startup having run first.
        /// </summary>
        private NotificationsWindow _notificationsWindow;
        // Kept in a field: Outlook drops the events of an Inspectors object that nothing holds.
        private Inspectors _inspectors;

        /// <summary>
        /// Order matters here: WPF resources and AppState.Startup come before any window or control
        /// is built, and event handlers are attached before the task pane is shown.
        /// </summary>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // Called before NotificationsWindow and ActivityControl are constructed below, so both
            // are built after this setup step.
            WpfCompatibility.EnsureApplicationResources();
            // The Authenticated handler is attached only further down, so an Authenticated raised
            // synchronously inside this call would not reach AppState_Authenticated.
            AppState.Startup();

            _notificationsWindow = new NotificationsWindow();
            _notificationsWindow.NotificationClicked += Notifications_NotificationClicked;

            // The stream is not connected here; it connects only when Authenticated fires, so no
            // notifications arrive before login.
            AppState.Authenticated += AppState_Authenticated;
            StreamManager.NotificationReceived += StreamManager_NotificationReceived;

            _inspectors = Application.Inspectors;
            _inspectors.NewInspector += Inspectors_NewInspector;
            // ItemSend fires for every outgoing item, and its handler may set cancel to stop
            // Outlook sending the original.
            Application.ItemSend += Application_ItemSend;

            // The activity pane in Outlook's main window.
            var activityHost = new System.Windows.Forms.UserControl();
            // Custom task panes take a WinForms UserControl, so the WPF ActivityControl is wrapped
            // in an ElementHost that fills that control.
            activityHost.Controls.Add(new System.Windows.Forms.Integration.ElementHost { Dock = System.Windows.Forms.DockStyle.Fill, Child = new ActivityControl() });
            // The pane is attached to the explorer that is active at startup and shown at once;
            // explorer windows opened later get no pane from this code.
            CustomTaskPanes.Add(activityHost, "Valradex Activity", Application.ActiveExplorer()).Visible = true;
        }

        /// <summary>
        /// Disconnects the stream before WPF is shut down, so notifications stop before the WPF
        /// side goes away.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            StreamManager.Disconnect();
            WpfCompatibility.Shutdown();
        }

        /// <summary>
        /// Dispatches on the event name; any name other than the two handled here is ignored. Each
        /// payload entry is turned back into JSON text with ToString and deserialized again into a
        /// typed object, so both events need a "conversation" entry and the viewed event also needs
        /// an "event" entry.
        /// </summary>
        private void StreamManager_NotificationReceived(object sender, EventArgs<NotificationMessage> e)
        {
            var data = e.Value;

            switch (data.Event)
            {
                case "conversation_link_viewed":
                    // For example, a payload whose "conversation" holds an object with a subject
                    // becomes a Conversation whose Subject is used in the message text.
                    var conversation = JsonConvert.DeserializeObject<Conversation>(data.Payload["conversation"].ToString());
                    var viewer = JsonConvert.DeserializeObject<Viewer>(data.Payload["event"].ToString());

                    // The viewer's avatar becomes the notification image. A subject of "Q3 offer"
                    // gives the message "The link in your e-mail <Q3 offer> was just viewed."
                    _notificationsWindow.AddNotification(new Notification
                    {
                        Title = "Link viewed",
                        ImageUrl = viewer.AvatarUrl,
                        Message = $"The link in your e-mail <{conversation.Subject}> was just viewed.",
                        Conversation = conversation
                    });
                    break;

                // Unlike the viewed event, only the conversation is read here, so this
                // notification carries no image.
                case "conversation_message_opened":
                    var openedConversation = JsonConvert.DeserializeObject<Conversation>(data.Payload["conversation"].ToString());

                    _notificationsWindow.AddNotification(new Notification
                    {
                        Title = "E-mail opened",
                        Message = $"Your e-mail <{openedConversation.Subject}> was just opened.",
                        Conversation = openedConversation
                    });
                    break;
            }
        }

        /// <summary>
        /// Clicking a notification reopens the mail behind the conversation it was built with.
        /// </summary>
        private void Notifications_NotificationClicked(object sender, Notification e)
        {
            AppState.OpenEmailItem(e.Conversation);
        }

        /// <summary>
        /// Only mail and appointment items are handled; any other item type opened in an inspector
        /// is left untouched.
        /// </summary>
        private void Inspectors_NewInspector(Inspector inspector)
        {
            if (inspector.CurrentItem is Outlook.MailItem)
            {
                var item = ((Outlook.MailItem) inspector.CurrentItem);

                // A sent mail only gets the protection indicator when the conversation property
                // holds a non-blank string. It is never re-stamped, since AttachValradexToItem is
                // only reached for unsent items.
                if (item.Sent)
                {
                    // try to get protection status property, this will fail if protection status not initialized on conversation
                    try {
                        var propertyValue = item.PropertyAccessor.GetProperty(Constants.ConversationProp);

                        // The "as string" cast turns a non-string value into null, so only a
                        // non-blank string adds a wrapper. Dictionary.Add throws if this inspector
                        // is already a key, and the empty catch absorbs that as well.
                        if (!string.IsNullOrWhiteSpace(propertyValue as string))
                        {
                            // show the protection status indicator
                            InspectorWrappers.Add(inspector, new InspectorWrapper(inspector));
                        }
                    } catch {}

                    return;
                }

                // Every unsent mail gets fresh tracking properties when its editor opens, with the
                // tracking default taken from the Track setting.
                AttachValradexToItem(item, Settings.Default.Track);
            }
            else if (inspector.CurrentItem is AppointmentItem)
            {
                var item = ((AppointmentItem) inspector.CurrentItem);

                // Only real meetings that already existed more than 5 seconds before the editor
                // opened are stamped. For example, an item created 3 seconds before this check is
                // skipped, while one created 7 seconds before is stamped.
                if (item.MeetingStatus == OlMeetingStatus.olMeeting && item.CreationTime < DateTime.Now.Subtract(TimeSpan.FromSeconds(5)))
                {
                    // Meetings are stamped with track set to false, so a new meeting starts
                    // untracked unless TrackProp is later set to true.
                    AttachValradexToItem(item, false);
                }
            }
        }

        /// <summary>
        /// The notification stream is opened only from here, once login succeeds.
        /// </summary>
        private void AppState_Authenticated(object sender, EventArgs e)
        {
            StreamManager.Connect();
        }

        /// <summary>
        /// Maps each inspector showing a sent, tracked mail to its wrapper. Add allows one wrapper
        /// per inspector.
        /// </summary>
        internal Dictionary<Inspector, InspectorWrapper> InspectorWrappers = new Dictionary<Inspector, InspectorWrapper>();

        /// <summary>
        /// Mails are either sent unchanged or cancelled and replaced by tracked copies. Meetings
        /// are never cancelled here: a new meeting request may run preflight, a known schedule is
        /// updated, and a cancellation is reported to the server.
        /// </summary>
        void Application_ItemSend(object item, ref bool cancel)
        {
            if (item is MailItem)
            {
                // For an untracked mail, cancel stays false, so Outlook sends the original mail
                // unchanged.
                if (!MessageProperties.Track)
                {
                    Marshal.ReleaseComObject(item);
                    return;
                }
                
                // Stops Outlook from sending the original. Only the copies sent from
                // DeliverConversation go out, so if either dialog is cancelled nothing is sent at
                // all.
                cancel = true;

                PerformPreflightForMailItem((MailItem)item);
            }
            else if (item is MeetingItem)
            {
                MeetingItem meetingItem = (MeetingItem) item;
                // Passing false asks Outlook for the associated appointment without adding it to
                // the calendar.
                AppointmentItem appointmentItem = meetingItem.GetAssociatedAppointment(false);

                // The message class tells a new or updated request apart from a cancellation; any
                // other meeting message only has its COM objects released.
                if (meetingItem.MessageClass == "IPM.Schedule.Meeting.Request")
                {
                    // A missing schedule id means the meeting has not been scheduled on the server
                    // yet, so it takes the preflight path; an existing id means it is sent as an
                    // update.
                    var scheduleId = MessageProperties.GetPropertyFromAppointmentItem<string>(appointmentItem, Constants.ScheduleProp);

                    if (scheduleId == null)
                    {
                        if (!MessageProperties.GetPropertyFromAppointmentItem<bool>(appointmentItem, Constants.TrackProp))
                        {
                            Marshal.ReleaseComObject(item);
                            return;
                        }

                        // The meeting send goes ahead while this dialog runs, because cancel is
                        // never set for meetings.
                        PerformPreflightForMeetingItem(appointmentItem);
                    }
                    else
                    {
                        PerformUpdateForMeetingItem(appointmentItem, scheduleId);
                    }
                } 
                else if (meetingItem.MessageClass == "IPM.Schedule.Meeting.Canceled")
                {
                    var scheduleId = MessageProperties.GetPropertyFromAppointmentItem<string>(appointmentItem, Constants.ScheduleProp);

                    // A cancellation is reported only for meetings that were scheduled earlier;
                    // others need no server call.
                    if (scheduleId != null)
                        PerformCancelForMeetingItem(scheduleId);
                }

                // Both COM references are released once every branch above has finished with them.
                Marshal.ReleaseComObject(meetingItem);
                Marshal.ReleaseComObject(appointmentItem);
            }
        }

        /// <summary>
        /// Shows the optional preflight dialog, then the tracking dialog through
        /// DeliverConversation. On Cancel the mail is only released, and because ItemSend already
        /// cancelled the send, the draft is not sent.
        /// </summary>
        private void PerformPreflightForMailItem(MailItem item)
        {
            // Without Salesforce logging, the preflight dialog is skipped and the result stays
            // Skip. Tracking still continues.
            var result = PreflightWindow.PreflightResult.Skip;

            var preflightWindow = new PreflightWindow();
            // The preflight dialog opens only when both flags checked here are true; otherwise the
            // result stays Skip and tracking goes on without it.
            if (Settings.Default.HasSalesforce && MessageProperties.SalesforceLogging) {
                preflightWindow.Contacts.AddRange(item.GetResolvedContacts());

                preflightWindow.ShowDialog();

                result = preflightWindow.Result;
            }

            // Both Skip and Continue reach the tracking dialog; only Cancel ends the flow here.
            if (result != PreflightWindow.PreflightResult.Cancel)
            {
                var preflightData = preflightWindow.PreflightData;
                var crmObject = preflightWindow.CrmObject;

                // The tracking dialog gets the mail's subject, HTML body, address lines and
                // resolved contacts, so it works from the draft as it was when Send was pressed.
                var window = new TrackEmailWindow {
                    Subject = item.Subject,
                    Body = item.HTMLBody,
                    To = item.To,
                    Cc = item.CC,
                    Bcc = item.BCC,
                    AllContacts = item.GetResolvedContacts()
                };
                
                // On Skip, the preflight window was either never shown or the user skipped CRM
                // logging, so no preflight data or CRM object is passed on. Only Continue carries
                // them.
                if (result != PreflightWindow.PreflightResult.Skip)
                {
                    window.PreflightData = preflightData;
                    window.CrmObject = crmObject;
                }

                // Shows the tracking dialog and, if a conversation comes back, sends the tracked
                // copies and closes the draft.
                DeliverConversation(window, item);
            }

            // Released only after DeliverConversation, because the copies are made from this item.
            Marshal.ReleaseComObject(item);
        }

        /// <summary>
        /// Same preflight pattern as for mail, but the To line is built from resolved contacts
        /// joined with "; ", and a schedule object describes when the meeting takes place.
        /// </summary>
        private void PerformPreflightForMeetingItem(AppointmentItem appointment)
        {
            var result = PreflightWindow.PreflightResult.Skip;

            var preflightWindow = new PreflightWindow();
            if (Settings.Default.HasSalesforce && MessageProperties.SalesforceLogging) {
                preflightWindow.Contacts.AddRange(appointment.GetResolvedContacts());

                preflightWindow.ShowDialog();

                result = preflightWindow.Result;
            }

            if (result != PreflightWindow.PreflightResult.Cancel)
            {
                var preflightData = preflightWindow.PreflightData;
                var crmObject = preflightWindow.CrmObject;

                // Duration is the difference between End and Start in whole minutes, and the cast
                // drops any fraction. For example, a start at 14:00 and an end at 15:30 gives 90,
                // and 45.5 minutes gives 45. The timezone is "UTC" because the date is taken from
                // StartUTC.
                var window = new TrackEmailWindow {
                    Subject = appointment.Subject,
                    To = appointment.GetResolvedContacts().Join("; "),
                    AllContacts = appointment.GetResolvedContacts(),
                    ScheduleObject = new Schedule {
                        Date = appointment.StartUTC,
                        Timezone = "UTC",
                        Duration = (int)((appointment.End - appointment.Start).TotalMinutes)
                    }
                };
                
                if (result != PreflightWindow.PreflightResult.Skip)
                {
                    window.PreflightData = preflightData;
                    window.CrmObject = crmObject;
                }

                // The meeting flow shows the tracking dialog itself and sends no copies, because
                // the meeting request continues to be sent by Outlook.
                window.ShowDialog();

                // When the dialog leaves a schedule, it is stored on the appointment together with
                // the conversation, so a later send of this meeting finds ScheduleProp and takes
                // the update or cancel path instead of preflight.
                if (window.Schedule != null)
                {
                    appointment.PropertyAccessor.SetProperty(Constants.ScheduleProp, window.Schedule);
                    appointment.PropertyAccessor.SetProperty(Constants.ConversationProp, window.Conversation);
                }
            }
        }

        /// <summary>
        /// Reads start and duration from the appointment at send time, so an edited time reaches
        /// the server. The POST runs through PerformApiRequest with three callbacks: one builds the
        /// request, one handles the result and one handles errors.
        /// </summary>
        private void PerformUpdateForMeetingItem(AppointmentItem appointment, string schedule)
        {
            // For example, a start of 14:30 UTC produces a date written as four-digit year, month
            // and day, a time of "02:30 PM" because "hh" is a 12-hour clock with "tt" adding the
            // AM or PM marker, and the timezone "UTC".
            var date = appointment.StartUTC;
            var duration = (int)((appointment.End - appointment.Start).TotalMinutes);

            Api<LoginResponse>.PerformApiRequest("/api/scheduled_meeting/update.json", (request) =>
            {
                ((System.Net.HttpWebRequest)request).Accept = "application/json";
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                // The auth token is read from the app state resolved at request time, so it is the
                // current login's token when the body is written.
                var app = Valradex.Enterprise.Framework.Container<IAppState>.Resolve();

                var data = new Dictionary<string, string>()
                {
                    {"schedule", schedule},
                    {"date", date.ToString("yyyy-MM-dd")},
                    {"time", date.ToString("hh:mm tt")},
                    {"timezone", "UTC"},
                    {"duration", duration.ToString()},
                    {"auth_token", app.AuthToken}
                };

                // The body is written inside the request callback, and disposing the stream at the
                // end of the using block finishes the body before the request is sent.
                using (var requestStream = request.GetRequestStream())
                {
                    // Each value is URL encoded, so one containing '&', '=' or '+' stays one field.
                    var bytes = System.Text.Encoding.UTF8.GetBytes(string.Join("&", data.Select((x) => $"{x.Key}={System.Web.HttpUtility.UrlEncode(x.Value)}")));
                    requestStream.Write(bytes, 0, bytes.Length);
                }
            }, (result, json) =>
            {
                // A server reply with Success false shows its own message, while transport errors
                // reach the third callback; both use the same warning title.
                if (!result.Success)
                {
                    MessageBox.Show(result.Message, "Unable to update meeting in Valradex", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }, (error) =>
            {
                MessageBox.Show(error, "Unable to update meeting in Valradex", MessageBoxButton.OK, MessageBoxImage.Warning);
            });
        }

        /// <summary>
        /// The cancel request sends only the schedule id and the auth token, and otherwise follows
        /// the same POST and error handling as the update.
        /// </summary>
        private void PerformCancelForMeetingItem(string schedule)
        {
            Api<LoginResponse>.PerformApiRequest("/api/scheduled_meeting/delete.json", (request) =>
            {
                ((System.Net.HttpWebRequest)request).Accept = "application/json";
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                var app = Valradex.Enterprise.Framework.Container<IAppState>.Resolve();

                var data = new Dictionary<string, string>()
                {
                    {"schedule", schedule},
                    {"auth_token", app.AuthToken}
                };

                using (var requestStream = request.GetRequestStream())
                {
                    // For example, a schedule value of "a&b" is written as "schedule=a%26b", so
                    // the server still reads it as one field.
                    var bytes = System.Text.Encoding.UTF8.GetBytes(string.Join("&", data.Select((x) => $"{x.Key}={System.Web.HttpUtility.UrlEncode(x.Value)}")));
                    requestStream.Write(bytes, 0, bytes.Length);
                }
            }, (result, json) =>
            {
                if (!result.Success)
                {
                    MessageBox.Show(result.Message, "Unable to cancel meeting in Valradex", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }, (error) =>
            {
                MessageBox.Show(error, "Unable to cancel meeting in Valradex", MessageBoxButton.OK, MessageBoxImage.Warning);
            });
        }

        /// <summary>
        /// Shows the tracking dialog modally. A non-null Conversation afterwards means delivery
        /// went ahead. If it stays null, nothing is sent and the draft's inspector stays open.
        /// </summary>
        private void DeliverConversation(TrackEmailWindow window, MailItem mail)
        {
            window.ShowDialog();

            /* Pitch was delivered */
            if (window.Conversation != null)
            {
                // With bulk mode on, each addressed recipient gets a separate copy with its own
                // tracking URL; otherwise a single copy keeps every recipient and shares one URL.
                // In both cases the active inspector is then closed and the draft discarded,
                // because the original was never sent.
                if (MessageProperties.BulkEmails) {
                    foreach (var addressed in window.Addressed)
                    {
                        CreateAndSendMailCopyForRecipient(mail, window.Conversation, addressed);
                    }
                } else {
                    CreateAndSendMailCopy(mail, window.Conversation, window.TrackingUrl);
                }

                // Close inspector
                AppState.ActiveInspector().Close(OlInspectorClose.olDiscard);
            }
        }

        /// <summary>
        /// Copies the draft, removes recipients one at a time at index 1 (Outlook collections start
        /// at 1) until none remain, and then adds the single addressed recipient. The copy takes
        /// the original's pitch, the conversation, and a message id that is the last path segment
        /// of the tracking URL. For example, ".../t/abc123" gives "abc123".
        /// </summary>
        private void CreateAndSendMailCopyForRecipient(MailItem mail, string conversation, Addressed addressed) {
            var imgPixelTag = $"<img id=\"fb_trck\" src=\"{addressed.TrackingUrl}\" width=\"1\" height=\"1\" />";

            // Create mail copy with tracking pixel
            var newMail = (MailItem)mail.Copy();

            // Clear existing recipients
            while (newMail.Recipients.Count > 0) newMail.Recipients.Remove(1);

            // Add the specific recipient
            var recipient = newMail.Recipients.Add(addressed.Email);
            // Resolving checks the single address against Outlook's address book before the copy
            // is sent.
            recipient.Resolve();

            // Assign tracking properties
            var message = addressed.TrackingUrl.Split('/').Last();

            // The pitch written when the editor opened is carried over, so every copy shares the
            // original draft's pitch.
            newMail.PropertyAccessor.SetProperty(Constants.PitchProp, mail.PropertyAccessor.GetProperty(Constants.PitchProp));
            newMail.PropertyAccessor.SetProperty(Constants.ConversationProp, conversation);
            newMail.PropertyAccessor.SetProperty(Constants.MessageProp, message);

            // Apply tracking pixel
            var html = newMail.HTMLBody;

            // The image is added by replacing "</body>". Replace is case-sensitive, so a body with
            // only "</BODY>" or no closing tag is sent without the image, and each lower-case
            // "</body>" gets one image.
            newMail.BodyFormat = OlBodyFormat.olFormatHTML;
            newMail.HTMLBody = html.Replace("</body>", imgPixelTag + "</body>");

            // Send mail copy
            newMail.Send();

            // Release mail copy
            Marshal.ReleaseComObject(newMail);
        }

        /// <summary>
        /// Sends one copy to all original recipients. Unlike the per-recipient copy, no MessageProp
        /// is set, and the body format is switched to HTML before HTMLBody is read.
        /// </summary>
        private void CreateAndSendMailCopy(MailItem mail, string conversation, string trackingUrl) {
            var imgPixelTag = $"<img id=\"fb_trck\" src=\"{trackingUrl}\" width=\"1\" height=\"1\" />";

            // Create mail copy with tracking pixel
            var newMail = mail.Copy();
            
            // Assign tracking properties
            newMail.PropertyAccessor.SetProperty(Constants.PitchProp, mail.PropertyAccessor.GetProperty(Constants.PitchProp));
            newMail.PropertyAccessor.SetProperty(Constants.ConversationProp, conversation);
            newMail.BodyFormat = OlBodyFormat.olFormatHTML;

            // Apply tracking pixel
            var html = newMail.HTMLBody;
            newMail.HTMLBody = html.Replace("</body>", imgPixelTag + "</body>");

            // Send mail copy
            newMail.Send();

            // Release mail copy
            Marshal.ReleaseComObject(newMail);
        }

        /// <summary>
        /// The item is dynamic so the same code can stamp both MailItem and AppointmentItem through
        /// their PropertyAccessor. Pitch, template, alert and logging are rewritten every time an
        /// editor opens.
        /// </summary>
        private void AttachValradexToItem(dynamic item, bool track)
        {
            // Assign tracking properties
            var pitch = Utils.RandomString(8, true);

            item.PropertyAccessor.SetProperty(Constants.PitchProp, pitch);
            item.PropertyAccessor.SetProperty(Constants.TemplateProp, "");
            item.PropertyAccessor.SetProperty(Constants.AlertProp, Settings.Default.Alert);
            item.PropertyAccessor.SetProperty(Constants.SalesforceLoggingProp, Settings.Default.SalesforceLogging);

            // GetProperty throws when the property is absent, so the catch writes BulkEmails and
            // Track only the first time. On later opens of the same item, the earlier choices for
            // both are kept.
            try {
                item.PropertyAccessor.GetProperty(Constants.BulkEmailsProp);
            }
            catch {
                item.PropertyAccessor.SetProperty(Constants.BulkEmailsProp, false);
                item.PropertyAccessor.SetProperty(Constants.TrackProp, track);
            }

            // The pitch is registered only for a logged-in user; otherwise it is stored on the
            // item alone.
            if (AppState.IsLoggedIn) AppState.RegisterPlugin(pitch);
        }

        #region VSTO generated code
        /// <summary>
        /// Office calls this once to get the ribbon that the add-in adds to its UI.
        /// </summary>
        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new ValradexRibbon();
        }

        /// <summary>
        /// Hooks the startup and shutdown handlers. FinishInitialization calls this before
        /// OnStartup, so the handlers are attached before Startup is raised.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion


        /// <summary>
        /// Stores the factory in Globals.Factory, which InitializeControls later uses to create the
        /// task pane collection.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, IServiceProvider serviceProvider): base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            Globals.Factory = factory;
        }

        // Required by generator - do not modify
        // the following code.
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            base.Initialize();
            // Application is set here before ThisAddIn_Startup runs, and it is used there for
            // inspectors, ItemSend and the active explorer.
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.ThisAddIn = this;

            global::System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            // Creates CustomTaskPanes, which ThisAddIn_Startup fills later and OnShutdown
            // disposes.
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            // Handlers must be attached before OnStartup raises Startup, or ThisAddIn_Startup
            // would never run.
            this.InternalStartup();
            this.OnStartup();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            // BeginInit and EndInit bracket BindToData, which is empty here.
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        #region Cache read and write methods for the ThisAddIn class

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            // Without a data host there is nothing to fill, and a data host is filled only once
            // its cache is initialized.
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        /// <summary>
        /// This and the other caching helpers below pass this add-in and the member name straight
        /// to the data host.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        #endregion

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            // Ends in the reverse order of BeginInitialization, so the task panes finish before
            // the add-in itself.
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            // Task panes, including the activity pane added at startup, are disposed before base
            // shutdown runs.
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }
    }
}
