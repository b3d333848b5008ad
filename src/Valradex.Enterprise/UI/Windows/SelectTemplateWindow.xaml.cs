/*
 * Lets the user browse and search message templates and pick one. Window_Loaded, the debounced
 * search box, the Scope setter and a double-click on a folder all call PerformSearch, which
 * empties the list and requests the folders and templates for the current scope, folder and text,
 * with headers read from application resources. A double-click on a template calls UseTemplate,
 * which fetches the full template, raises MessageTemplateSelected and closes the window. _folder
 * holds the folder being browsed and goes back to the root whenever the scope changes. A 401 on a
 * search closes the window and raises Auth_Error; a 401 in UseTemplate is reported through
 * MessageTemplateSelected instead.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.IO;
using System.Windows.Controls;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Entities;
using Valradex.Enterprise.Framework.Interfaces;
using Folder = Valradex.Enterprise.Framework.Entities.Folder;
using MessageTemplate = Valradex.Enterprise.Framework.Entities.MessageTemplate;
using Valradex.Enterprise.Framework.Api.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Web.Script.Serialization;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Valradex.Enterprise.UI.Windows
{
	/// <summary>
	/// Interaction logic for SelectTemplateWindow.xaml
	/// </summary>
	public partial class SelectTemplateWindow : INotifyPropertyChanged
	{
		public event EventHandler<Framework.EventArgs<MessageTemplate>> MessageTemplateSelected;
	    
	    private readonly Debouncer _debouncer;
		/// <summary>
		/// Starts at User, which PerformSearchAsync maps to the "private" API scope.
		/// </summary>
		private MessageTemplateScopes _scope = MessageTemplateScopes.User;
		/// <summary>
		/// Null means the root; a double-click on a folder sets it and the Scope setter clears it.
		/// </summary>
		private Folder _folder;
		public bool Flatten { get; set; }
		public string Exclude { get; set; }

		public static readonly DependencyProperty IsLoadingProperty =
			  DependencyProperty.Register("IsLoading", typeof(bool), typeof(SelectTemplateWindow), new PropertyMetadata(false));

		public bool IsLoading
		{
			get { return (bool)GetValue(IsLoadingProperty); }
			set { SetValue(IsLoadingProperty, value); }
		}

		private MessageTemplateTypes _type = MessageTemplateTypes.SendEmail;

		public SelectTemplateWindow()
		{
			InitializeComponent();
			_debouncer = new Debouncer(TimeSpan.FromMilliseconds(700), PerformSearch);
			_scope = MessageTemplateScopes.User;
			Flatten = true;
			Results = new ObservableCollection<object>();
			DataContext = this;
		}

		public MessageTemplateScopes Scope
		{
			get { return _scope; }
			set
			{
				_scope = value;
				// The old folder belongs to the previous scope, so browsing restarts at the root
				// of the new one.
				_folder = null;
				PerformSearch();
				OnPropertyChanged();
			}
		}

		public MessageTemplateTypes Type
		{
			get { return _type; }
			set
			{
				_type = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Results holds both Folder and MessageTemplate objects, so this counts either kind.
		/// </summary>
		public bool HasResults { get { return Results.Count > 0; } }

		public string ScopeTitle { get { return _scope.GetEnumDescription(); } }

		public ObservableCollection<object> Results { get; private set; }


		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private void PerformSearch()
		{
			// HasResults is raised right after clearing, so bound views hide the old list while
			// the request runs.
			IsLoading = true;
			Results.Clear();
			OnPropertyChanged("HasResults");

				// PerformSearchAsync is async void and is not awaited: it runs on this thread up
				// to its first await and then returns here.
				PerformSearchAsync();
			}
			public event EventHandler<Framework.EventArgs<string>> Auth_Error;
		protected virtual void OnAuth_Error(string error)
		{

			// Subscribers receive the exception's message text.
			Auth_Error?.Invoke(this, new Framework.EventArgs<string>(error));
		}
		/// <summary>
		/// Counts the searches started; each call takes the next number and compares it with this
		/// field once its reply arrives.
		/// </summary>
		private int _searches;
		private async void PerformSearchAsync()
		{
			// Only the newest search fills the list; the reply of one that a newer search
			// replaced is dropped.
			var search = ++_searches;
			string api = "private";
			string templateScope = Scope.ToString();
			templateScope = templateScope.ToLower();
			// Any scope other than "team" keeps the "private" default; for example Team lowercases
			// to "team" and becomes "shared".
			if (templateScope == "user")
			{
				api = "private";
			}
			if(templateScope == "team")
			{
				api = "shared";
			}
			// At the root folderKey stays null and the folder has no value, e.g.
			// "/templates.json?scope=shared&folder=&q=".
			string folderKey = null;
			if(_folder!=null)
			folderKey = _folder.Key;

			try
			{
				var appState = Container<IAppState>.Resolve();
				// Example: Team scope inside a folder with key k and text "a b" gives
				// "/templates.json?scope=shared&folder=k&q=a+b".
				var urlhelpers = "/templates.json?scope=" + api + "&folder=" + folderKey + "&q=" + HttpUtility.UrlEncode(SearchTextBox.Text);
				var url = Api<JoinedApiResponse>.ApiUrl + urlhelpers;
				var request = WebRequest.Create(url) as HttpWebRequest;
				if (request != null)
				{
					request.Method = "GET";
					request.ContentType = "application/json";
					// The five header values are read from Application.Current.Resources under the
					// keys shown, so those entries must exist before any search runs.
					request.Headers.Add("access-token", Application.Current.Resources["Token"].ToString());
					request.Headers.Add("client", Application.Current.Resources["clint"].ToString());
					request.Headers.Add("uid", Application.Current.Resources["uid"].ToString());
					request.Headers.Add("token-type", Application.Current.Resources["tokentype"].ToString());
					request.Headers.Add("expiry", Application.Current.Resources["expiry"].ToString());
					// Awaited, so the window keeps drawing the loading indicator while it waits.
					using (Stream stream = (await request.GetResponseAsync()).GetResponseStream())
					{
						using (StreamReader sr = new StreamReader(stream))
						{
							string result = await sr.ReadToEndAsync();
							// Example: typing "a" and then "ab" starts searches 1 and 2; if the
							// reply to search 1 arrives later, 1 != 2 and it returns without
							// touching the list or IsLoading.
							if (search != _searches) return;
							IsLoading = false;
							JObject root = JObject.Parse(result);
							// Folders are added before templates, so they appear first; a reply
							// that lacks "folders" or "templates" throws here and ends in the
							// catch.
							foreach (JToken token in root["folders"])
							{
								foldermodel folderModel = JsonConvert.DeserializeObject<foldermodel>(token.ToString());
								Folder folder = new Folder();
								folder.Name=folderModel.name;
								folder.Key = folderModel.key;
								// Children takes the folder's item count from the reply.
								folder.Children = folderModel.items_count;
								Results.Add(folder);

							}

							foreach (JToken token in root["templates"])
							{
								TemplateResponseViewModel templateModel = JsonConvert.DeserializeObject<TemplateResponseViewModel>(token.ToString());
								MessageTemplate messageTemplate = new MessageTemplate();
								messageTemplate.Key = templateModel.key;
								messageTemplate.Title = templateModel.name;
								messageTemplate.Subject = templateModel.subject;
								Results.Add(messageTemplate);
							}
							OnPropertyChanged("IsLoading");
							// HasResults is a plain property, so the view learns that the list is
							// filled only when this event is raised.
							OnPropertyChanged("HasResults");

						}
					}
				}
			}
			catch (Exception e)
			{
				// A failure from a search that a newer one has replaced is ignored too, so it
				// shows no message.
				if (search != _searches) return;
				string ex = e.Message.ToString();
				// A 401 is recognised by the reply's status, whatever the language of the message;
				// any other failure takes the generic branch.
				if (((e as WebException)?.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
				{
					// The window closes before Auth_Error fires, and the message box appears after
					// both.
					Close();
					OnAuth_Error(ex);
					IsLoading = false;
					OnPropertyChanged("IsLoading");
					MessageBox.Show("You need to sign in or sign up before continuing.", "Session Expire", MessageBoxButton.OK,
					MessageBoxImage.Exclamation);
				}
				else {
					IsLoading = false;
					OnPropertyChanged("IsLoading");
				
					MessageBox.Show("An error has occured while executing your request, please try again", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}
		}

		/// <summary>
		/// Fetches one template by key and hands it on; unlike the search, this request blocks the
		/// calling thread until the reply has been read.
		/// </summary>
		private void UseTemplate(MessageTemplate template)
		{
			var appState = Container<IAppState>.Resolve();

			var url = string.Format("/templates/{0}.json", template.Key);
			
				IsLoading = true;
				string api = Api<JoinedApiResponse>.ApiUrl.ToString();
				url = api + url;
				try
			{
				var request = WebRequest.Create(url) as HttpWebRequest;
				if (request != null)
				{
					request.Method = "GET";
					request.ContentType = "application/json";
					request.Headers.Add("access-token", Application.Current.Resources["Token"].ToString());
					request.Headers.Add("client", Application.Current.Resources["clint"].ToString());
					request.Headers.Add("uid", Application.Current.Resources["uid"].ToString());
					request.Headers.Add("token-type", Application.Current.Resources["tokentype"].ToString());
					request.Headers.Add("expiry", Application.Current.Resources["expiry"].ToString());
					using (Stream stream = request.GetResponse().GetResponseStream())
					{
						using (StreamReader sr = new StreamReader(stream))
						{
							string result = sr.ReadToEnd();
							IsLoading = false;
							OnPropertyChanged("IsLoading");
							// JavaScriptSerializer reads the reply into MessagetempViewmodel, and
							// the fields below come from its "template" object.
							var response = new JavaScriptSerializer().Deserialize<MessagetempViewmodel>(result);
							MessageTemplate temp = new MessageTemplate();
							temp.Body = response.template.body;
							// Title is filled from the subject rather than a name, so Title and
							// Subject carry the same text.
							temp.Title = response.template.subject;
							temp.Key = response.template.key;
							temp.Type = response.template.type;
							temp.Subject = response.template.subject;
							// Listeners receive the full template before the window closes.
							OnMessageTemplateSelected(temp);

							Close();
						}
					}
				}
				}
				catch (Exception e)
				{
					string ex = e.Message.ToString();
					IsLoading = false;
					// Any failure closes the window before the kind of error is examined.
					Close();
					OnPropertyChanged("IsLoading");
				if (((e as WebException)?.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
				{
					// On a 401, subscribers to MessageTemplateSelected receive a placeholder whose
					// every field holds the 401 message text, in place of a real template;
					// Auth_Error is not raised on this path.
					MessageTemplate templateapimodel = new MessageTemplate();
					templateapimodel.Body = "The remote server returned an error: (401) Unauthorized.";
					templateapimodel.Title = "The remote server returned an error: (401) Unauthorized.";
					templateapimodel.Key = "The remote server returned an error: (401) Unauthorized.";
					templateapimodel.Type = "The remote server returned an error: (401) Unauthorized.";
					templateapimodel.Subject = "The remote server returned an error: (401) Unauthorized.";
					OnMessageTemplateSelected(templateapimodel);
				}
				else
				{
			        // Other errors show this message after the window has already closed.
			        MessageBox.Show("An error has occured while executing your request, please try again", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}
		}

		protected virtual void OnMessageTemplateSelected(MessageTemplate obj)
		{
			EventHandler<Framework.EventArgs<MessageTemplate>> handler = MessageTemplateSelected;
			if (handler != null) handler(this, new Framework.EventArgs<MessageTemplate>(obj));
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			SearchTextBox.RealFocus();

			// The first search runs on load with an empty box and lists the root of the User
			// scope.
			PerformSearch();
		}

		private void SelectTemplateWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape) Close();
		}

		private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			_debouncer.Delay();
		}

		private void ListItem_DoubleClicked(object sender, MouseButtonEventArgs e)
		{
			var frameworkElement = (FrameworkElement)e.OriginalSource;
			var item = frameworkElement.DataContext;
			// A template closes the window through UseTemplate, a folder opens in place, and items
			// of any other type do nothing.
			if (item is MessageTemplate)
			{
				UseTemplate((MessageTemplate)item);
			}

			if (item is Folder)
			{
				// Opening a folder keeps the current scope and search text; only the folder key of
				// the next request changes.
				_folder = (Folder)item;
				PerformSearch();
			}
		}
	}
}
