/*
 * Asks the server for preflight data about a list of contacts, shows it, and then records how the
 * user chose to proceed. The caller must fill Contacts before the window loads, because the
 * request starts from Window_Loaded and sends the whole list as one JSON string. IsLoading stays
 * true while the request runs. A CRM record can also be picked or cleared here, and the caller
 * reads Result after the window closes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;
using Valradex.Enterprise.Framework.Interfaces;
using Newtonsoft.Json;

namespace Valradex.Enterprise.UI.Windows {
	public partial class PreflightWindow : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A dependency property, so bindings see changes without a PropertyChanged call.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(PreflightWindow), new PropertyMetadata(false));

        public bool IsLoading {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

		public List<string> Contacts { get; }
		public PreflightData PreflightData { get; private set; }
		public CrmObject CrmObject { get; private set; }
		public bool HasCrmObject => CrmObject != null;
		/// <summary>
		/// Starts at Cancel, the enum's default, so closing the window in any way not handled here
		/// also reads as Cancel.
		/// </summary>
		public PreflightResult Result { get; private set; }

		public enum PreflightResult {
			Cancel,
			Skip,
			Continue
		}

        public PreflightWindow() {
			InitializeComponent();
			Contacts = new List<string>();
			DataContext = this;
		}

		private void LoadPreflight() {
            IsLoading = true;
			Api<JoinedApiResponse>.PerformApiRequest("/api/email/deliver_preflight.json", request => { 
				((System.Net.HttpWebRequest)request).Accept = "application/json";
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				var appState = Container<IAppState>.Resolve();

				// The contacts field carries the whole list as JSON; two entries give ["a","b"],
				// which is then URL encoded.
				var parms = new Dictionary<string, string> {
					{ "contacts", JsonConvert.SerializeObject(Contacts) },
					{ "auth_token", appState.AuthToken }
				};
				using (Stream reqStream = request.GetRequestStream()) {
					// Values are URL encoded, so a contact list or token holding &, = or + reaches
					// the server as sent.
					byte[] bytes = Encoding.UTF8.GetBytes(string.Join("&", parms.Select(x => x.Key + "=" + System.Web.HttpUtility.UrlEncode(x.Value))));
					reqStream.Write(bytes, 0, bytes.Length);
				}
			}, (result, json) => {
                IsLoading = false;
				PreflightData = result.Emails;
				// PreflightData has a plain setter, so the change is announced by hand for the
				// bindings.
				OnPropertyChanged(nameof(PreflightData));
			}, error => {
                IsLoading = false;
                MessageBox.Show(error, "Unable to load preflight data", MessageBoxButton.OK, MessageBoxImage.Warning);
            });
		}

		protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			LoadPreflight();
		}

		private void PreflightWindow_OnPreviewKeyUp(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape) {
				Result = PreflightResult.Cancel;
				Close();
			}
		}

		private void SelectFromSalesforceButton_Click(object sender, RoutedEventArgs e) {
			// The button works as a toggle: with a record attached it clears it, and otherwise it
			// opens the record picker.
			if (CrmObject != null) {
				CrmObject = null;
				OnPropertyChanged(nameof(CrmObject));
				OnPropertyChanged(nameof(HasCrmObject));
				return;
			}

			SelectCrmRecordWindow wnd = new SelectCrmRecordWindow();
			wnd.CrmObjectSelected += (o, args) => {
				CrmObject = args.Value;
				OnPropertyChanged(nameof(CrmObject));
				OnPropertyChanged(nameof(HasCrmObject));
			};
			wnd.ShowDialog();
		}

		private void SendButton_Click(object sender, RoutedEventArgs e) {
			Result = PreflightResult.Continue;
			Close();
		}

		private void SkipButton_Click(object sender, RoutedEventArgs e) {
			Result = PreflightResult.Skip;
			Close();
		}
	}
}
