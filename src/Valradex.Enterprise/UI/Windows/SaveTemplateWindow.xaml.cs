/*
 * Saves the subject and body given by the caller as a named message template, private or shared.
 * It posts a form to the templates endpoint, with session headers taken from application
 * resources. The reply is read as JSON: a true success field with status 200 shows a confirmation
 * and closes the window, and otherwise an error text is taken from the reply. One specific sign-in
 * message also closes the window and raises Auth_Error so the caller can handle an expired
 * session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;
using Newtonsoft.Json.Linq;

namespace Valradex.Enterprise.UI.Windows {
	/// <summary>
	/// Pairs a template scope with the label shown for it in the scope dropdown.
	/// </summary>
	public class ScopeSelection {
		public MessageTemplateScopes Scope { get; set; }
		public string Title { get; set; }
	}

	public partial class SaveTemplateWindow {
		public ObservableCollection<ScopeSelection> Scopes { get; private set; }
		public bool CanManage { get; set; }
		public bool IsAdmin { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public SaveTemplateWindow() {
			Scopes = new ObservableCollection<ScopeSelection>();
			InitializeComponent();
			DataContext = this;
		}

        private void EnableControls(bool enable) {
            NameTextBox.IsEnabled = enable;
            SaveTemplateComboBox.IsEnabled = enable;
            SaveButton.IsEnabled = enable;
            LoadingControl.Visibility = enable ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Scopes are filled on load, so the dropdown offers Private and then Shared.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
			Scopes.Add(new ScopeSelection {
				Scope = MessageTemplateScopes.User,
				Title = "Private"
			});
			Scopes.Add(new ScopeSelection {
				Scope = MessageTemplateScopes.Team,
				Title = "Shared"
			});
			NameTextBox.RealFocus();
		}

		private async void SaveButton_Click(object sender, RoutedEventArgs e) {
			if (string.IsNullOrWhiteSpace(NameTextBox.Text)) {
				MessageBox.Show("The template name is required.", "Missing required field", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

            var choice = "";
            var dropdownChoice = SaveTemplateComboBox.Text;

            // The scope sent comes from the dropdown's text: "Shared" gives shared, and any other
            // text, empty included, gives private. The Scope values in ScopeSelection are not read
            // here.
            if (dropdownChoice == "Shared"){
                choice = "shared";
            }
            else
            {
                choice = "private";
            }

            // The request below is awaited, so the spinner shown here keeps drawing while it runs.
            EnableControls(false);
            // The endpoint is the shared API base URL with /templates.json appended.
            var apiUrl = Api<JoinedApiResponse>.ApiUrl.ToString();

            var url = "/templates.json";
            string uri = apiUrl + url;


            try
            {
                using (var client = new HttpClient())
                {
                    var values = new Dictionary<string, string>
                    {
                        { "name", NameTextBox.Text},
                        {"scope", choice },
                        {"subject", Subject },

                        {"body",Body }

                    };

                    var content = new FormUrlEncodedContent(values);
                    // Session values are sent as headers on the form content, read from
                    // application resources under the keys shown.
                    content.Headers.Add("access-token", Application.Current.Resources["Token"].ToString());
                    content.Headers.Add("client", Application.Current.Resources["clint"].ToString());
                    content.Headers.Add("uid", Application.Current.Resources["uid"].ToString());
                    content.Headers.Add("token-type", Application.Current.Resources["tokentype"].ToString());

                    content.Headers.Add("expiry", Application.Current.Resources["expiry"].ToString());

                    var response = client.PostAsync(uri, content);
                    // The post is awaited before the body is read, so response.Result below
                    // returns at once without blocking.
                    var result = (await response).Content.ReadAsStringAsync();
                    var check = await result;


                    // The body is parsed as JSON whatever the status code, so a non-JSON reply throws
                    // here and goes to the catch below.
                    JObject parsedObj = JObject.Parse(check);
               
                    EnableControls(true);
                    if (response.Result.StatusCode == HttpStatusCode.OK)
                    {
                        if (parsedObj["success"] != null)
                        {


                            // A JSON true becomes "True" through ToString, so {"success":true}
                            // passes and false does not.
                            string IsSuccess = ((object)parsedObj["success"]).ToString();

                            if (IsSuccess == "True")
                            {



                                MessageBox.Show("Your template has been saved successfully", "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                                Close();



                            }
                            else
                            {
                                // With status 200 but a success field that is not true, the HTTP
                                // reason phrase is shown rather than anything from the body.
                                MessageBox.Show(response.Result.ReasonPhrase, "Unable to save template", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }


                        }
                        else
                        {
                            // With no success field, the first entry of errors is used as the
                            // message.
                            var ErrorResult = parsedObj["errors"];

                            string ss = ((object)ErrorResult.First()).ToString();


                            if (ss == "You need to sign in or sign up before continuing.")
                            {
                                // The window is closed before Auth_Error is raised and before the
                                // message box is shown.
                                Close();
                                OnAuth_Error(ss);

                                MessageBox.Show(ss, "Session Expire", MessageBoxButton.OK, MessageBoxImage.Warning);



                            }
                            else
                            {
                                MessageBox.Show(ss, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }


                    }
                    else
                    {
                        // Replies with any other status use the same errors lookup; only the
                        // sign-in message is shown as is, and other errors show the reason phrase
                        // instead.
                        var ErrorResult = parsedObj["errors"];

                        string ss = ((object)ErrorResult.First()).ToString();


                        if (ss == "You need to sign in or sign up before continuing.")
                        {
                            Close();
                            OnAuth_Error(ss);

                            MessageBox.Show(ss, "Session Expire", MessageBoxButton.OK, MessageBoxImage.Warning);



                        }
                        else
                        {
                            MessageBox.Show(response.Result.ReasonPhrase, "Unable to save template", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    
                    }
                

                }
            }
            catch (Exception ex)
            {
                // No connection, a reply that is not JSON or a missing session value: the
                // form comes back so the user can try again.
                EnableControls(true);
                MessageBox.Show(ex.Message, "Unable to save template", MessageBoxButton.OK, MessageBoxImage.Warning);
            }



        }

		private void SaveTemplateWindow_OnPreviewKeyUp(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape)
				Close();
		}

        public event EventHandler<EventArgs<string>> Auth_Error;
        /// <summary>
        /// Raised only when the server returns the sign-in message, after the window has closed.
        /// </summary>
        protected virtual void OnAuth_Error(string error)
        {
            Auth_Error?.Invoke(this, new EventArgs<string>(error));
        }

    }
}
