/*
 * Signs a user in with e-mail and password, or hands the user off to an OAuth flow through
 * SalesforceLogin. A button click or Return validates the fields, locks the form behind a loading
 * overlay and starts PerformLogin. PerformLogin posts the credentials and, on a 200 reply, stores
 * the session headers in the application resources and raises Authenticated with a LoginResponse.
 * Failures show a message box and unlock the form. The static GetMachineId builds a device id from
 * hardware values and is shared with the OAuth view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Management;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;
using UserControl = System.Windows.Controls.UserControl;


namespace Valradex.Enterprise.UI.Views
{
    /// <summary>
    ///     Interaction logic for LoginControl.xaml
    /// </summary>
    public partial class LoginControl : UserControl
    {
        public LoginControl()
        {
            InitializeComponent();
        }

        public event EventHandler<System.EventArgs> SalesforceLogin;
        /// <summary>
        /// Raised only after a 200 sign-in reply, carrying the token and defaults built from that
        /// reply's headers.
        /// </summary>
        public event EventHandler<EventArgs<LoginResponse>> Authenticated;

        #region Events

        /// <summary>
        /// Focus goes through RealFocus, which queues it at input priority, so it applies after
        /// pending higher-priority dispatcher work rather than at once.
        /// </summary>
        private void LoginControl_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == Visibility.Visible)
                EmailTextBox.RealFocus();
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // These checks compare with the empty string only, so whitespace-only input passes and
            // is sent to the server.
            if (EmailTextBox.Text == string.Empty)
            {
                // If email is empty, focus it and return
                System.Windows.MessageBox.Show("Please enter a valid e-mail address to continue",
                    "Missing e-mail address", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                EmailTextBox.Focus();
                return;
            }

            if (PasswordTextBox.Password == string.Empty)
            {
                // If password is empty, focus it and return
                System.Windows.MessageBox.Show("Please enter a valid password to continue", "Missing password",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                PasswordTextBox.Focus();
                return;
            }

            // Locking the form first stops a second click or Return from starting another request;
            // PerformLogin unlocks it only on its failure paths.
            EmailTextBox.IsEnabled = false;
            PasswordTextBox.IsEnabled = false;
            LoginButton.IsEnabled = false;
            LoadingControl.Visibility = Visibility.Visible;

            var email = EmailTextBox.Text;
            var password = PasswordTextBox.Password;
            PerformLogin(email, password);
        }

        private void SalesForceButton_Click(object sender, RoutedEventArgs e)
        {
            OnSalesforceLogin();
        }

        #endregion

        /// <summary>
        /// Posts the credentials as form fields to the API base URL plus the sign-in path. Being
        /// async void, it returns to the click handler at its first await, so every failure,
        /// network errors included, has to be caught inside this method.
        /// </summary>
        private async void PerformLogin(string email, string password)
        {
            try
            {
                var applicationUrl = Api<JoinedApiResponse>.ApiUrl.ToString();
                var apiUrl = "/auth/sign_in.json";
                var url = applicationUrl + apiUrl;
                using (var client = new HttpClient())
                {
                    var values = new Dictionary<string, string>
                    {
                        {"email", email},
                        {"password", password},
                    };
                    var content = new FormUrlEncodedContent(values);
                    // Awaited, so the UI thread keeps drawing the loading overlay while the
                    // request runs.
                    var response = client.PostAsync(url, content);
                    var responseString = (await response).Content.ReadAsStringAsync();
                    var str = await responseString;
                    // Only exactly 200 counts as success; any other status, 201 included, ends in
                    // the message box below showing the reason phrase.
                    if (response.Result.StatusCode == HttpStatusCode.OK)
                    {
                        var res = new JavaScriptSerializer().Deserialize<SigninResponseModel>(str);
                        var loginResponse = new LoginResponse();
                        // HttpHeaders.GetValues throws InvalidOperationException for an absent
                        // header, so a 200 reply missing any of these four headers ends in the
                        // catch block's "Unable to connect" message.
                        var token = response.Result.Headers.GetValues("access-token");
                        var clint = response.Result.Headers.GetValues("client");
                        var uid = response.Result.Headers.GetValues("uid");
                        var expiry = response.Result.Headers.GetValues("expiry");

                        loginResponse.Token = token.FirstOrDefault();
                        // Values are stored under these exact keys, with the client value under
                        // "clint", so any code reading them must use the same names.
                        Application.Current.Resources["Token"] = token.FirstOrDefault();
                        Application.Current.Resources["clint"] = clint.FirstOrDefault();
                        Application.Current.Resources["uid"] = uid.FirstOrDefault();
                        Application.Current.Resources["tokentype"] = "Bearer";
                        Application.Current.Resources["expiry"] = expiry.FirstOrDefault();

                        // None of these values comes from the response body: permissions are fixed
                        // to false, the stream and URL fields to empty, and only Alert is true.
                        loginResponse.Defaults = new UserDefaults
                        {
                            accesstoken = token.FirstOrDefault(),
                            client = clint.FirstOrDefault(),
                            uid = uid.FirstOrDefault(),
                            Alert = true,
                            CanContribute = false,
                            HasSalesforce = false,
                            CanManage = false,
                            IsAdmin = false,
                            StreamToken = "",
                            SignalUrl = "",
                            LiveUrl = "",
                            RecordMeetings = false,
                            Notifications = false,
                            tokentype = "Bearer",
                            expiry = expiry.FirstOrDefault()
                        };
                        // Handlers run synchronously before the fields are cleared; on this path
                        // the inputs stay disabled and the loading overlay stays visible.
                        OnAuthenticated(loginResponse);

                        // Clear the fields
                        EmailTextBox.Text = string.Empty;
                        PasswordTextBox.Password = string.Empty;

                        return;
                    }
                    System.Windows.MessageBox.Show(response.Result.ReasonPhrase, "Unable to login",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    EmailTextBox.IsEnabled = true;
                    PasswordTextBox.IsEnabled = true;
                    LoginButton.IsEnabled = true;
                    LoadingControl.Visibility = Visibility.Collapsed;
                    EmailTextBox.RealFocus();
                    EmailTextBox.Focus();
                }
            }
            catch (Exception e)
            {
                // The message and the unlock are queued through the dispatcher at input priority
                // rather than run inline; the discard drops the returned DispatcherOperation.
                _ = Dispatcher.BeginInvoke(DispatcherPriority.Input,
                    new Action(delegate
                    {
                        System.Windows.MessageBox.Show(e.Message, "Unable to connect", MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                        EmailTextBox.IsEnabled = true;
                        PasswordTextBox.IsEnabled = true;
                        LoginButton.IsEnabled = true;
                        LoadingControl.Visibility = Visibility.Collapsed;
                        EmailTextBox.RealFocus();
                    }));
            }
        }

        /// <summary>
        /// Return in either box runs the same empty-field checks as the login button.
        /// </summary>
        private void TextBox_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                Button_Click(sender, e);
        }

        /// <summary>
        /// Concatenates the first processor's processorID with the C: volume serial number. It
        /// returns a new random GUID instead, which differs on every call, if WMI fails, if
        /// processorID is null so ToString throws, or if no processor instance exists.
        /// </summary>
        public static string GetMachineId()
        {
            try
            {
                using var diskId = new ManagementObject("win32_logicaldisk.deviceid=\"C:\"");
                diskId.Get();
                using var managementClass = new ManagementClass("win32_processor");
                using var instances = managementClass.GetInstances();

                foreach (var o in instances)
                {
                    var managementObject = (ManagementObject) o;
                    return managementObject.Properties["processorID"].Value.ToString() + diskId["VolumeSerialNumber"];
                }
            }
            catch (Exception)
            {
                return Guid.NewGuid().ToString();
            }

            return Guid.NewGuid().ToString();
        }

        #region EventHandlers

        protected virtual void OnSalesforceLogin()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a NullReferenceException.
            var handler = SalesforceLogin;
            if (handler != null) handler.Invoke(this, System.EventArgs.Empty);
        }

        protected virtual void OnAuthenticated(LoginResponse result)
        {
            var handler = Authenticated;
            if (handler != null) handler.Invoke(this, new EventArgs<LoginResponse>(result));
        }

        #endregion
    }
}
