/*
 * Runs when the window is loaded and links an outgoing email to the Valradex API. It reads pitch,
 * template, alert and logging settings from message properties, and builds the contact list from
 * PreflightData or AllContacts. It pulls document keys out of the body. If there are any keys, it
 * first posts a file-links request, then posts the conversation, and then closes the window. Each
 * request carries session headers taken from application resources, and a successful conversation
 * post fills Conversation, TrackingUrl and Addressed. SendEmail is separate: it sends an HTML
 * notice over SMTP and reports the outcome as the string "true" or "false".
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;
using System.Net.Http.Headers;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace PrivaVan.Windows
{
    /// <summary>
    /// Interaction logic for TrackEmailWindow.xaml
    /// </summary>
    public partial class TrackEmailWindow
    {
        /// <summary>
        /// When set, its Leads, Absent and every account's Contacts become the tracked contacts,
        /// and AllContacts is ignored.
        /// </summary>
        public PreflightData PreflightData { get; set; }
        public CrmObject CrmObject { get; set; }
        public Schedule ScheduleObject { get; set; }
        /// <summary>
        /// Used as the contact list only when PreflightData is null, so it must be set in that case
        /// before the window loads.
        /// </summary>
        public List<string> AllContacts { get; set; }
        public string Subject { get; set; }
        public string To { get; set; }
        /// <summary>
        /// To, Cc and Bcc are read only by PerformTrackRequest, where a null or empty value gives
        /// an empty recipient list.
        /// </summary>
        public string Cc { get; set; }
        public string Bcc { get; set; }
        /// <summary>
        /// Scanned for document keys and also sent unchanged as the conversation body.
        /// </summary>
        public string Body { get; set; }
        public bool HasCrmObject => CrmObject != null;

        /// <summary>
        /// Conversation, TrackingUrl and Addressed are written only after the conversation post
        /// reports success.
        /// </summary>
        public string Conversation { get; private set; }
        public string Schedule { get; private set; }
        public string TrackingUrl { get; private set; }
        public List<Addressed> Addressed { get; private set; }

        /// <summary>
        /// Tracking starts from the Loaded handler, so all input properties must be assigned before
        /// the window is shown.
        /// </summary>
        public TrackEmailWindow()
        {
            InitializeComponent();
            Loaded += TrackEmailWindow_Loaded;
        }

        /// <summary>
        /// Example: with pitch "abc" and a body containing "/p/abc/k1", "/p/abc/k1?x" and
        /// "/p/abc/k2", the result is ["k1", "k2"], because \w+ stops at "?" and duplicates are
        /// dropped. The pitch is placed in the pattern as is, so any regex characters in it act as
        /// syntax.
        /// </summary>
        private List<string> GetDocumentKeys(string body, string pitch)
        {
            if (string.IsNullOrWhiteSpace(body)) return new List<string>();

            var temp = new List<string>();

            // A link ending right after the pitch segment has no key and adds nothing.
            var reg = new Regex(@"\/p\/" + pitch + @"\/(\w+)", RegexOptions.Compiled);

            foreach (Match match in reg.Matches(body))
            {
               temp.Add(match.Groups[1].Value);
            }

            // Distinct keeps the first occurrence of each key, so the keys stay in body order.
            return temp.Distinct().ToList();
        }
        /// <summary>
        /// Sends a fixed-recipient HTML message whose body holds the text e and whose subject and
        /// sender display name both start with subject. Any exception, including a send failure,
        /// returns "false" as a string rather than a bool.
        /// </summary>
        public string SendEmail(string e,string subject)
        {
            try
            {
                string strCc = "first.person@mail.example,second.person@mail.example";
                string From_GMAIL = "sender@mail.example";
                // The SMTP password comes from the application settings, not from the code.
                string Password_GMAIL = PrivaVan.Properties.Settings.Default.SmtpPassword;
                string stsmtpip = "smtp.gmail.com";
                string stport = "587";
                string strTO = "recipient@mail.example";
                string displayName = subject+ " ValraDex";
                using System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage();
                message.From = new System.Net.Mail.MailAddress(From_GMAIL, displayName);
                message.To.Add(strTO);
                // MailAddressCollection.Add parses a comma-separated string, so both addresses in
                // strCc become CC recipients.
                message.CC.Add(strCc);
                message.Subject = subject+ " File Board Tracking Button issue";
                message.IsBodyHtml = true;
                // The body starts empty, so += leaves just this span. The text e is inserted as
                // HTML markup.
                message.Body +="<span>" + e + "<br/>   Verson : 2.3 User : </span><br/>" ;
                message.Priority = System.Net.Mail.MailPriority.Normal;
                using System.Net.Mail.SmtpClient _smtp = new System.Net.Mail.SmtpClient();
                _smtp.Credentials = new System.Net.NetworkCredential(From_GMAIL, Password_GMAIL);
                _smtp.Host = stsmtpip;
                // The port is kept as text and converted here. A non-numeric value would throw and
                // return "false".
                _smtp.Port = System.Convert.ToInt32(stport);
                _smtp.EnableSsl = true;

                // Send blocks until the server accepts or rejects the message. A failure throws
                // into the catch below.
                _smtp.Send(message);

                return "true";
            }
            catch (Exception)
            {
                return "false";
            }
           
        }

        /// <summary>
        /// Exceptions here are not caught, for example AddRange on a null AllContacts, or a missing
        /// resource key read in PerformTrackPayload.
        /// </summary>
        private void TrackEmailWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //Grab all required parameters for the track call
            var pitch = PrivaVan.Framework.MessageProperties.Pitch;
            var salesforceLogging = PrivaVan.Framework.MessageProperties.SalesforceLogging;
            var contacts = new ArrayList();
            var documents = GetDocumentKeys(Body, pitch);
            if (PreflightData != null)
            {
                // Contacts are gathered in order: leads, absent, then account contacts. Duplicates
                // across these groups are kept.
                contacts.AddRange(PreflightData.Leads);
                contacts.AddRange(PreflightData.Absent);
                contacts.AddRange(PreflightData.Accounts.SelectMany(a => a.Contacts).ToList());
            }
            else
            {
                contacts.AddRange(AllContacts);
            }
            var template = PrivaVan.Framework.MessageProperties.Template;
            var alert = PrivaVan.Framework.MessageProperties.Alert;

            //Send the track request to the valradex api
            PerformTrackPayload(pitch, template, alert, salesforceLogging, contacts, documents);
        }
        /// <summary>
        /// Posts the email to the conversations endpoint and, on success, stores the conversation
        /// key, tracking link and one Addressed entry per recipient. Any exception, such as a
        /// network failure or an unparsable response, is shown and leaves those properties unset.
        /// </summary>
        private void PerformTrackRequest(string pitch , string template, bool alert, bool salesforceLogging, ArrayList contacts, List<string> documents)
        {
            try
            {
                // The conversation endpoint is the API base URL followed by "/conversations.json".
                var ApiUrl = Api<JoinedApiResponse>.ApiUrl.ToString();
                var controller = "/conversations.json";
                var track_url = ApiUrl + controller;
                // Recipient fields are split on ';' and trimmed, so "a@x; b@y;" gives "a@x" and
                // "b@y".
                var to = new List<string>();
                if(To != null && To != "")
                {
                    to = To.Split(';').Select(a => a.Trim()).Where(a => a != "").ToList();
                }
                var cc = new List<string>();
                if (Cc != null && Cc != "")
                {
                    cc = Cc.Split(';').Select(a => a.Trim()).Where(a => a != "").ToList();
                }
                var bcc = new List<string>();
                if (Bcc != null && Bcc != "")
                {
                    bcc = Bcc.Split(';').Select(a => a.Trim()).Where(a => a != "").ToList();
                }
                // A new HttpClient is created and disposed for each request, so the headers added
                // below apply only to this call.
                using (var client = new HttpClient())
                {
                    var payload = new
                    {
                        to = to,
                        cc = cc,
                        bcc = bcc,
                        subject = Subject,
                        body = Body,
                        check_replies = true,
                        flavor = "outlook",
                        template = template,
                        alert = alert,
                        salesforce_logging = salesforceLogging,
                        contacts = contacts
                    };
                    // Json.NET writes the anonymous object's property names as shown, and the
                    // contacts ArrayList becomes a JSON array of whatever objects it holds.
                    var postBody = JsonConvert.SerializeObject(payload);
                    var httpContent = new StringContent(postBody, Encoding.UTF8, "application/json");
                    // These session headers come from application resources; if any key is
                    // missing, ToString throws and the catch below ends the call.
                    client.DefaultRequestHeaders.Add("access-token", Application.Current.Resources["Token"].ToString());
                    client.DefaultRequestHeaders.Add("client", Application.Current.Resources["clint"].ToString());
                    client.DefaultRequestHeaders.Add("uid", Application.Current.Resources["uid"].ToString());
                    client.DefaultRequestHeaders.Add("token-type", Application.Current.Resources["tokentype"].ToString());
                    client.DefaultRequestHeaders.Add("expiry", Application.Current.Resources["expiry"].ToString());
                    // Reading .Result blocks the calling thread, which is the UI thread when
                    // called from the Loaded handler, until the reply arrives. A transport failure
                    // surfaces as an AggregateException and its message is shown by the catch.
                    var response = client.PostAsync(track_url, httpContent);
                    Task<string> content = response.Result.Content.ReadAsStringAsync();

                    string s = content.Result;
                    // The body is parsed before the status is checked, so an error response that
                    // is not JSON goes straight to the catch.
                    JObject jsonResponse = JObject.Parse(s);
                    // Only HTTP 200 counts as OK here. Other success codes, such as 201, fall to
                    // the error branch.
                    if (response.Result.StatusCode == HttpStatusCode.OK)
                    {
                        if (jsonResponse["success"] != null)
                        { 
                        // The token's text is compared, so a JSON boolean true gives "True" and
                        // passes, while a string "true" does not.
                        var Check = jsonResponse["success"].ToString();
                        
                            if (Check == "True")
                        {
                                // Only the key of the returned conversation object is used.
                                var json = JsonConvert.DeserializeObject<ConversationResponce>(jsonResponse["conversation"].ToString());
                                Conversation = json.key;
                                // The tracking link is a fixed base URL followed by the key and
                                // ".json". For a key "k9", it ends in "/c/k9.json".
                                TrackingUrl = "https://api.tracking.example/c/"+ Conversation + ".json";

                                // Entries are added Cc first, then To, then Bcc, with Name equal
                                // to Email and all sharing one TrackingUrl. For example, To "a"
                                // and Cc "b" give [b, a]. An address listed in two fields appears
                                // twice.
                                var AllAddressers = new List<Addressed>();

                                foreach (var address in cc)
                                {
                                    var addresser = new Addressed();
                                    addresser.Email = address;
                                    addresser.Name = address;
                                    addresser.TrackingUrl = TrackingUrl;
                                    AllAddressers.Add(addresser);
                                }
                                foreach (var address in to)
                                {
                                    var addresser = new Addressed();
                                    addresser.Email = address;
                                    addresser.Name = address;
                                    addresser.TrackingUrl = TrackingUrl;
                                    AllAddressers.Add(addresser);
                                }
                                foreach (var address in bcc)
                                {
                                    var addresser = new Addressed();
                                    addresser.Email = address;
                                    addresser.Name = address;
                                    addresser.TrackingUrl = TrackingUrl;
                                    AllAddressers.Add(addresser);
                                }

                                
                                // The property is replaced only after the whole list is built, so
                                // readers never see a partial list.
                                Addressed = AllAddressers;
                            }
                            else
                            {
                                // Only the first error is shown; First throws if "errors" is
                                // missing or empty, and the catch then shows that.
                                var stringJArray = jsonResponse["errors"];
                                var mm = stringJArray.First().ToString();
                                if (mm == "You need to sign in or sign up before continuing.")
                                {
                                    // Logout runs before the message box, so the session is
                                    // already cleared while the warning is shown.
                                    PrivaVan.Framework.AppState.Current.Logout();

                                    System.Windows.MessageBox.Show(mm, "Session Expire", MessageBoxButton.OK, MessageBoxImage.Warning);
                                 
                                }
                                else
                                {
                                    MessageBox.Show(mm, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }

                        }
                        else
                        {
                            // An OK response without a "success" field is handled the same way as
                            // "success" being false.
                            var stringJArray = jsonResponse["errors"];
                            var mm = stringJArray.First().ToString();
                            if (mm == "You need to sign in or sign up before continuing.")
                            {
                                PrivaVan.Framework.AppState.Current.Logout();

                                System.Windows.MessageBox.Show(mm, "Session Expire", MessageBoxButton.OK, MessageBoxImage.Warning);
                                
                            }
                            else
                            {
                                MessageBox.Show(mm, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }

                        }
                    }
                    else
                    {
                        // For a status other than OK, the session-expiry message also logs out;
                        // any other error is shown.
                        var stringJArray = jsonResponse["errors"];
                        var mm = stringJArray.First().ToString();
                        if (mm == "You need to sign in or sign up before continuing.")
                        {
                            PrivaVan.Framework.AppState.Current.Logout();

                            System.Windows.MessageBox.Show(mm, "Session Expire", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            MessageBox.Show(mm, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable to save email in Valradex", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void PerformTrackPayload(string pitch, string template, bool alert, bool salesforceLogging, ArrayList contacts, List<string> documents)
        {
            // File links are requested only when the body holds at least one document key.
            // Otherwise the step is skipped.
            if (documents.Count != 0)
            {
                var ApiUrl = Api<JoinedApiResponse>.ApiUrl.ToString();
                // The URL is the API base followed directly by "file_links", with no separator
                // added.
                var controller = "file_links";
                var fileLinksUrl = ApiUrl + controller;
                using (var client = new HttpClient())
                {
                    // The folder name joins a fixed prefix and the pitch: pitch "abc" gives
                    // "outlook-convo-abc". The keys are sent as file_link_ids.
                    var payload = new
                    {
                        folder_name = "outlook-convo-" + pitch,
                        file_link_ids = documents,
                        open = false,
                        download = false,
                        convert = true,
                        auto_ocr = true,
                        email = false,
                        call_back_url = false,
                        pitch = pitch,
                    };
                    var postBody = JsonConvert.SerializeObject(payload);
                    var httpContent = new StringContent(postBody, Encoding.UTF8, "application/json");
                    // These header reads sit outside the inner try, so a missing resource key
                    // throws out of this method and out of the Loaded handler.
                    client.DefaultRequestHeaders.Add("access-token", Application.Current.Resources["Token"].ToString());
                    client.DefaultRequestHeaders.Add("client", Application.Current.Resources["clint"].ToString());
                    client.DefaultRequestHeaders.Add("uid", Application.Current.Resources["uid"].ToString());
                    client.DefaultRequestHeaders.Add("token-type", Application.Current.Resources["tokentype"].ToString());
                    client.DefaultRequestHeaders.Add("expiry", Application.Current.Resources["expiry"].ToString());
                    // No reply, or one that is not JSON, counts as a failed file link call.
                    Task<HttpResponseMessage> response = null;
                    try
                    {
                        response = client.PostAsync(fileLinksUrl, httpContent);
                        Task<string> content = response.Result.Content.ReadAsStringAsync();
                        string s = content.Result;
                        // The parse only checks that the reply is JSON. Its result is discarded.
                        JObject.Parse(s);
                    }
                    catch (Exception)
                    {
                        response = null;
                    }
                    // Both outcomes go on to track the conversation. The only difference is the
                    // warning shown when the file link call fails.
                    if (response != null && response.Result.StatusCode == HttpStatusCode.OK)
                    {
                    PerformTrackRequest(pitch, template, alert, salesforceLogging, contacts, documents);
                        // PerformTrackRequest blocks until its request and any message box finish,
                        // so the window closes only afterwards, whether or not tracking succeeded.
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show("File link not generated", "Unable to save email in Valradex", MessageBoxButton.OK, MessageBoxImage.Warning);
                    PerformTrackRequest(pitch, template, alert, salesforceLogging, contacts, documents);

                    this.Close();
                    }
                }
            }
            else
            {
            // With no document keys, the conversation is posted directly and the window then
            // closes.
            PerformTrackRequest(pitch, template, alert, salesforceLogging, contacts, documents);
            this.Close();
            }
        }
    }
}
