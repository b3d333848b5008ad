/*
 * Hosts an embedded browser for an external OAuth sign-in. Each time the control becomes visible
 * it navigates to the sign-in page, passing a device id from LoginControl.GetMachineId. After
 * every navigation it checks the URL path: a path ending in "failure" counts as a cancel. A path
 * ending in "success" is read as a result whose query string carries the token, the user's flags
 * and URLs, and a schedule message template. A result ends in Authenticated, while a failure, an
 * unreadable result or the Cancel button ends in Cancelled.
 */
using System;
using System.Web;
using System.Windows;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;

using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;


namespace Valradex.Enterprise.UI.Views
{
    /// <summary>
    ///     Interaction logic for OAuthControl.xaml
    /// </summary>
    public partial class OAuthControl : UserControl
    {
        public OAuthControl()
        {
            InitializeComponent();
        }

        public event EventHandler<System.EventArgs> Cancelled;
        /// <summary>
        /// Raised with the token and parsed defaults once a success URL has been read without
        /// error.
        /// </summary>
        public event EventHandler<EventArgs<LoginResponse>> Authenticated;

        private void OAuthControl_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The event also fires when the control is hidden; only becoming visible starts a
            // navigation, and each showing loads the sign-in URL again.
            if (IsVisible)
            {
                var url = "https://app.presenter.example/api/auth/salesforce?name=win-presenter&device_id=" +
                          LoginControl.GetMachineId();
                Browser.Navigate(url);
            }
        }

        private void Browser_OnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Paths are matched by suffix only, so any route ending in these words counts,
            // whatever comes before it.
            if (e.Uri.AbsolutePath.EndsWith("failure"))
            {
                MessageBox.Show("Your Salesforce login has failed, please try again", "Login failed",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                OnCancelled();
            }

            if (e.Uri.AbsolutePath.EndsWith("success"))
            {
                // ParseQueryString URL-decodes the values, and a missing key yields null; that is
                // why the token is checked first and the bool fields can fail to parse.
                var result = HttpUtility.ParseQueryString(e.Uri.Query);

                if (result["token"] == null)
                {
                    MessageBox.Show("Your Salesforce login has failed, please try again", "Login failed",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                     OnCancelled();
                    return;
                }

                // bool.Parse throws on a missing value or one that is not "true" or "false"; the
                // login then fails as above. Only Token is set, not accesstoken, client or uid.
                LoginResponse loginResponse;
                // The filter catches only the two exceptions bool.Parse raises; anything else
                // thrown while building the response propagates out of this navigation handler.
                try
                {
                    loginResponse = new LoginResponse
                    {
                        Token = result["token"],
                        Defaults = new UserDefaults
                        {
                            Alert = bool.Parse(result["alert"]),
                            CanContribute = bool.Parse(result["can_contribute"]),
                            CanManage = bool.Parse(result["can_manage"]),
                            IsAdmin = bool.Parse(result["is_admin"]),
                            HasSalesforce = bool.Parse(result["has_salesforce"]),
                            RecordMeetings = bool.Parse(result["record_meetings"]),
                            Notifications = bool.Parse(result["plugin_notifications"]),
                            StreamToken = result["stream_token"],
                            SignalUrl = result["signal_url"],
                            LiveUrl = result["live_url"],
                            Templates = new UserTemplates
                            {
                                Schedule = new MessageTemplate
                                {
                                    Subject = result["templates[schedule][subject]"],
                                    Body = result["templates[schedule][body]"]
                                }
                            }
                        }
                    };
                }
                catch (Exception ex) when (ex is ArgumentNullException || ex is FormatException)
                {
                    MessageBox.Show("Your Salesforce login has failed, please try again", "Login failed",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    OnCancelled();
                    return;
                }
                // Reached only when the token exists and every flag has parsed.
                OnAuthenticated(loginResponse);
            }
        }

        /// <summary>
        /// Cancel raises the same event as a failed login, so a listener cannot tell the two apart.
        /// </summary>
        private void Cancel_Clicked(object sender, RoutedEventArgs e)
        {
            OnCancelled();
        }

        #region EventHandlers

        protected virtual void OnCancelled()
        {
            Cancelled?.Invoke(this, System.EventArgs.Empty);
        }

        protected virtual void OnAuthenticated(LoginResponse result)
        {
            Authenticated?.Invoke(this, new EventArgs<LoginResponse>(result));
        }

        #endregion
    }
}
