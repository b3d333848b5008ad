/*
 * Collects a title, an optional CRM record and opportunity, and a list of selected documents, then
 * posts them as one form-encoded request to the file link create endpoint. Documents come from a
 * file picker dialog and can be removed row by row, while both CRM properties are set by the
 * caller before the window is shown. While the request runs, the input controls are disabled and a
 * loading indicator is shown. A successful reply raises FileLinkCreated with the response and
 * closes the window; a failure leaves it open with a warning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;
using Valradex.Enterprise.Framework.Interfaces;

namespace Valradex.Enterprise.UI.Windows {
	public partial class CreateFileLinkWindow : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raised only after the server reports success, just before the window closes.
		/// </summary>
		public event EventHandler<EventArgs<CreateFileLinkResponse>> FileLinkCreated;

		public ObservableCollection<Document> Documents { get; private set; }
		private CrmObject _crmObject;
		private CrmObject _opportunity;

		/// <summary>
		/// Setting this also notifies HasCrmObject, because that value is derived from it and
		/// bindings would otherwise keep showing the old state.
		/// </summary>
		public CrmObject CrmObject {
			get => _crmObject;
			set {
				_crmObject = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(HasCrmObject));
			}
		}

		public CrmObject Opportunity {
			get => _opportunity;
			set {
				_opportunity = value;
				OnPropertyChanged(nameof(Opportunity));
			}
		}

		public bool HasCrmObject => CrmObject != null;

		/// <summary>
		/// Documents is created before InitializeComponent, so XAML that reads it while loading
		/// never sees null.
		/// </summary>
		public CreateFileLinkWindow() {
			Documents = new ObservableCollection<Document>();
			InitializeComponent();
			DataContext = this;
		}

        /// <summary>
        /// Called with false before the request and with true in both the result and error
        /// callbacks, so the form becomes usable again however the request ends.
        /// </summary>
        private void EnableControls(bool enable) {
            TitleTextBox.IsEnabled = enable;
            AddFileButton.IsEnabled = enable;
            SaveButton.IsEnabled = enable;
            LoadingControl.Visibility = enable ? Visibility.Hidden : Visibility.Visible;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
			TitleTextBox.RealFocus();
		}

		private void CreateFileLinkWindow_OnPreviewKeyUp(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape)
				Close();
		}

		private void AddFileButton_Click(object sender, RoutedEventArgs e) {
			SelectFileWindow wnd = new SelectFileWindow();
			// Every document the picker reports is appended, and duplicates are not filtered out.
			wnd.DocumentSelected += (o, args) => Documents.Add(args.Value);

			wnd.ShowDialog();
		}

		private void RemoveButton_Click(object sender, RoutedEventArgs e) {
			// The clicked button's DataContext is cast to Document, so the button must sit inside
			// a row bound to a Document.
			Document document = (Document)((Button) sender).DataContext;
			Documents.Remove(document);
		}

		private void CreateButton_Click(object sender, RoutedEventArgs e) {
			// A title is required only when no CRM record is attached; with a record set, an empty
			// title is sent as an empty value.
			if (CrmObject == null && string.IsNullOrWhiteSpace(TitleTextBox.Text)) {
				MessageBox.Show("The file link title is required.", "Missing required field", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
            }

            EnableControls(false);
			Api<CreateFileLinkResponse>.PerformApiRequest("/api/file_link/create.json", request => { 
				((System.Net.HttpWebRequest)request).Accept = "application/json";
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				var appState = Container<IAppState>.Resolve();

				var parms = new Dictionary<string, string> {
					{ "title", TitleTextBox.Text },
					{ "auth_token", appState.AuthToken }
				};
				// Record fields go under bracketed keys such as prospect[id] and prospect[name].
				// Each key appears once, so Dictionary.Add never meets a duplicate.
				if (CrmObject != null) {
					parms.Add("prospect[id]", CrmObject.Id);
					parms.Add("prospect[name]", CrmObject.Name);
					parms.Add("prospect[email]", CrmObject.Email);
					parms.Add("prospect[account_id]", CrmObject.AccountId);
					parms.Add("prospect[company]", CrmObject.Company);
					parms.Add("prospect[type]", CrmObject.Type);
				}
				if (Opportunity != null) {
					parms.Add("opportunity[id]", Opportunity.Id);
					parms.Add("opportunity[name]", Opportunity.Name);
				}
				using (Stream reqStream = request.GetRequestStream()) {
					// Every document adds a repeated documents[] field, e.g. two files give
					// documents[]=k1&documents[]=k2 after the other fields. Every value is URL
					// encoded, so a title with & or = stays one field.
					byte[] bytes = Encoding.UTF8.GetBytes(string.Join("&", parms.Select(x => x.Key + "=" + System.Web.HttpUtility.UrlEncode(x.Value)).Concat(Documents.Select(d => "documents[]=" + System.Web.HttpUtility.UrlEncode(d.Key)))));
					reqStream.Write(bytes, 0, bytes.Length);
				}
			}, (result, json) => {
                EnableControls(true);
                // A reply that arrives but reports failure shows the server's message and keeps
                // the window open for another try.
                if (!result.Success) {
                    MessageBox.Show(result.Message, "Unable to create file link", MessageBoxButton.OK, MessageBoxImage.Warning);
                } else {
                    OnFileLinkCreated(result);
                    Close();
                }
			}, error => {
                EnableControls(true);
                MessageBox.Show(error, "Unable to create file link template", MessageBoxButton.OK, MessageBoxImage.Warning);
            });
		}

		protected virtual void OnFileLinkCreated(CreateFileLinkResponse response) {
			FileLinkCreated?.Invoke(this, new EventArgs<CreateFileLinkResponse>(response));
		}

		protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
