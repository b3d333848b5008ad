using System;
using System.Windows;
using PrivaVan.Framework;
using PrivaVan.Properties;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api.Response;

namespace PrivaVan.Windows
{
    /// <summary>
    /// Signs in with e-mail and password, or through Salesforce in the OAuth view.
    /// </summary>
    public partial class AuthWindow
    {
        public AuthWindow()
        {
            InitializeComponent();
        }

        private void LoginControl_SalesforceLogin(object sender, System.EventArgs e)
        {
            LoginControl.Visibility = Visibility.Collapsed;
            OAuthControl.Visibility = Visibility.Visible;
        }

        private void OAuthControl_Cancelled(object sender, System.EventArgs e)
        {
            OAuthControl.Visibility = Visibility.Collapsed;
            LoginControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The token is stored encrypted; AppState.Startup decrypts it on the next start.
        /// </summary>
        private void Control_Authenticated(object sender, EventArgs<LoginResponse> e)
        {
            var response = e.Value;
            Settings.Default.Token = Crypto.EncryptStringAES(response.Token, Crypto.Seed);
            AppState.Current.ApplySettings(Settings.Default, response.Defaults);
            AppState.Current.Authenticate(response.Token);
            Close();
        }
    }
}
