/*
 * Lets the user search CRM records and pick one. Typing goes through a 700 ms debouncer, and
 * choosing a scope searches at once; both reach PerformSearch, which clears the list and starts a
 * background GET whose reply fills Results and raises HasResults. A double-click raises
 * CrmObjectSelected with the clicked record and closes the window, while the per-row button opens
 * the record's server link outside the app. IsLoading is set when a request starts and cleared by
 * its reply or error.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Web;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;
using Valradex.Enterprise.Framework.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valradex.Enterprise.UI.Windows
{
	/// <summary>
	/// Interaction logic for SelectCrmRecordWindow.xaml
	/// </summary>
	public partial class SelectCrmRecordWindow : INotifyPropertyChanged
	{
		private readonly Debouncer _debouncer;
		private CrmScopes _scope;

		public event EventHandler<Framework.EventArgs<CrmObject>> CrmObjectSelected;

		public static readonly DependencyProperty IsLoadingProperty =
			  DependencyProperty.Register("IsLoading", typeof(bool), typeof(SelectCrmRecordWindow), new PropertyMetadata(false));

		public bool IsLoading
		{
			get { return (bool)GetValue(IsLoadingProperty); }
			set { SetValue(IsLoadingProperty, value); }
		}

		public SelectCrmRecordWindow()
		{
			InitializeComponent();

			// PerformSearch is handed to the debouncer so that text changes do not each start a
			// request; the Scope setter calls the same method directly.
			_debouncer = new Debouncer(TimeSpan.FromMilliseconds(700), PerformSearch);
			_scope = CrmScopes.Account;
			Results = new ObservableCollection<CrmObject>();
			DataContext = this;
		}

		public CrmScopes Scope
		{
			get { return _scope; }
			set
			{
				_scope = value;

				// Changing scope searches at once, without the debounce delay, using whatever text
				// is in the box.
				PerformSearch();
			}
		}

		public bool HasResults { get { return Results.Count > 0; } }

		public ObservableCollection<CrmObject> Results { get; private set; }


		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private void PerformSearch()
		{
			var query = SearchTextBox.Text;

			// Recent and Popular are searched even with an empty box; any other scope with empty
			// text only empties the list, so Account with "" sends no request.
			if (string.IsNullOrEmpty(query) &&
				!(Scope == CrmScopes.Recent || Scope == CrmScopes.Popular))
			{
				Results.Clear();
				OnPropertyChanged("HasResults");
				return;
			}

			IsLoading = true;
			Results.Clear();

			// The query is read here and passed in, so the reply check below compares the current
			// text with the text that was actually sent.
			Task.Run(() => PerformSearchAsync(query));
		}

		private void PerformSearchAsync(string query)
		{
			var appState = Container<IAppState>.Resolve();

			// Example: scope Account and query "a b" give
			// "/api/salesforce/search/account.json?auth_token=...&q=a+b", since UrlEncode turns
			// the space into "+".
			var url = string.Format("/api/salesforce/search/{0}.json?auth_token={1}&q={2}",
				Scope.ToString().ToLower(), HttpUtility.UrlEncode(appState.AuthToken), HttpUtility.UrlEncode(query));


			Api<JoinedApiResponse>.PerformApiGetRequest(url, (result, json) =>
			{
				// The reply of a query that the user has since changed is dropped.
				if (query != SearchTextBox.Text) return;
				IsLoading = false;

				JObject obj = JObject.Parse(json);
				// Each element of the reply's "results" array becomes one CrmObject, added in
				// reply order.
				foreach (JToken child in obj["results"])
				{
					Results.Add(JsonConvert.DeserializeObject<CrmObject>(child.ToString()));
				}

				OnPropertyChanged("HasResults");
			}, error =>
			{
				// An error clears the loading flag and leaves the list empty, because it was
				// cleared before the request.
				IsLoading = false;
				MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			});
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			SearchTextBox.RealFocus();
		}

		private void SelectCrmRecordWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape) Close();
		}

		private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			_debouncer.Delay();
		}

		private void ListItem_DoubleClicked(object sender, MouseButtonEventArgs e)
		{
			// The DataContext of the element under the pointer is taken as the record, so the row
			// template must inherit its item as DataContext.
			var item = (CrmObject)((FrameworkElement)e.OriginalSource).DataContext;

			OnCrmObjectSelected(item);
			Close();
		}

		private void ViewInSalesforceButton_Click(object sender, RoutedEventArgs e)
		{
			var appState = Container<IAppState>.Resolve();
			var item = (CrmObject)((Button)sender).DataContext;

			// Because the link starts with "/", combining it with ApiUrl replaces the whole path
			// of the base and keeps only its scheme and host.
			var link = string.Format("/api/salesforce/{0}?auth_token={1}", item.Id, HttpUtility.UrlEncode(appState.AuthToken));

			var uri = new Uri(Api<JoinedApiResponse>.ApiUrl, link);
            System.Diagnostics.Process.Start(uri.ToString());

        }

		private void ScopeSelector_OnClick(object sender, RoutedEventArgs e)
		{
			// The clicked control's Tag must hold a CrmScopes name exactly, because Enum.Parse is
			// case-sensitive here and throws on an unknown name; setting Scope then runs the
			// search.
			Scope = (CrmScopes)Enum.Parse(typeof(CrmScopes), (string)((FrameworkElement)sender).Tag);
			SearchTextBox.RealFocus();
		}

		protected virtual void OnCrmObjectSelected(CrmObject obj)
		{
			// The handler is copied to a local first, so a subscriber removed between the check
			// and the call cannot cause a null invocation.
			EventHandler<Framework.EventArgs<CrmObject>> handler = CrmObjectSelected;
			if (handler != null) handler(this, new Framework.EventArgs<CrmObject>(obj));
		}
	}
}
