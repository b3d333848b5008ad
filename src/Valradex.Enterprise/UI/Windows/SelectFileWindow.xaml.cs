/*
 * Lists one scope's folders and documents from the server, filtered by the search box, and lets
 * the user open folders or pick a document. PerformSearch builds a GET request from Scope, the
 * current folder and the search text, and sends auth headers read from the application's
 * resources. It parses the JSON reply into Folder and Document objects in Results, which the
 * window binds to through DataContext. A search runs on load, on a scope change, when a folder is
 * opened, and through the debouncer while the user types. Picking a document raises
 * DocumentSelected and closes the window; a 401 reply closes it and raises Auth_Error.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;

namespace Valradex.Enterprise.UI.Windows
{
    /// <summary>
    /// Lists the folders and documents of a scope; a double-click on a document picks it.
    /// </summary>
    public partial class SelectFileWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised before Close in the double-click handler, so handlers run while the window is
        /// still open.
        /// </summary>
        public event EventHandler<Framework.EventArgs<Document>> DocumentSelected;
        /// <summary>
        /// Raised only from PerformSearch's 401 branch, after the window has closed, and carries
        /// the WebException message.
        /// </summary>
        public event EventHandler<Framework.EventArgs<string>> Auth_Error;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Built with a 700 ms span and PerformSearch as its action; every text change calls Delay
        /// on it instead of searching at once.
        /// </summary>
        private readonly Debouncer _debouncer;
        /// <summary>
        /// Starts at User, so the first load on Window_Loaded lists the root of that scope.
        /// </summary>
        private DocumentScopes _scope = DocumentScopes.User;
        /// <summary>
        /// Null means the scope's root: the URL then carries an empty folder parameter
        /// ("&amp;folder="). Only a folder double-click sets it, and only the Scope setter clears
        /// it.
        /// </summary>
        private Folder _folder;

        /// <summary>
        /// Registered as a dependency property with a default of false; PerformSearch sets it true
        /// for the request and false on every exit path.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(SelectFileWindow), new PropertyMetadata(false));

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public SelectFileWindow()
        {
            InitializeComponent();
            _debouncer = new Debouncer(TimeSpan.FromMilliseconds(700), PerformSearch);
            // Typed as object because it holds Folder and Document items side by side.
            Results = new ObservableCollection<object>();
            // Makes the window its own binding source, so Results, Scope, ScopeTitle and IsLoading
            // resolve against these properties.
            DataContext = this;
        }

        /// <summary>
        /// Changing scope lists the root of the new scope.
        /// </summary>
        public DocumentScopes Scope
        {
            get { return _scope; }
            set
            {
                // There is no equality check, so assigning the current scope again still
                // re-queries the root.
                _scope = value;
                // Cleared before PerformSearch, which reads _folder and the Scope getter, so the
                // query goes to the new scope's root and not to a folder of the old scope.
                _folder = null;
                PerformSearch();
                OnPropertyChanged();
                // ScopeTitle has no setter of its own, so its change is announced here.
                OnPropertyChanged(nameof(ScopeTitle));
            }
        }

        public string ScopeTitle => _scope.GetEnumDescription();

        public ObservableCollection<object> Results { get; private set; }

        private void PerformSearch()
        {
            // Results is emptied before the request, so a failed request leaves the list empty
            // rather than showing the old results.
            IsLoading = true;
            Results.Clear();

            try
            {
                // Example: Scope User, no folder and search text "q a" give ApiUrl +
                // "/documents.json?scope=user&folder=&q=q+a", because HttpUtility.UrlEncode turns
                // a space into "+".
                var url = Api<JoinedApiResponse>.ApiUrl + "/documents.json?scope=" + Scope.ToString().ToLower() +
                          "&folder=" + _folder?.Key + "&q=" + HttpUtility.UrlEncode(SearchTextBox.Text);
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.ContentType = "application/json";
                // The header values come from entries in the application's resources under these
                // keys ("clint" included), so they must be in place before the window searches.
                request.Headers.Add("access-token", Application.Current.Resources["Token"].ToString());
                request.Headers.Add("client", Application.Current.Resources["clint"].ToString());
                request.Headers.Add("uid", Application.Current.Resources["uid"].ToString());
                request.Headers.Add("token-type", Application.Current.Resources["tokentype"].ToString());
                request.Headers.Add("expiry", Application.Current.Resources["expiry"].ToString());

                // GetResponse throws a WebException for an error status, which sends a 401 to the
                // first catch and any other status to the second.
                using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    var root = JObject.Parse(reader.ReadToEnd());
                    // Cleared as soon as the body is parsed, before the items are added.
                    IsLoading = false;
                    // Folders list before documents.
                    foreach (var token in root["folders"])
                    {
                        // Each folder entry is read into foldermodel and copied into a Folder;
                        // items_count becomes Children.
                        var folder = JsonConvert.DeserializeObject<foldermodel>(token.ToString());
                        Results.Add(new Folder { Key = folder.key, Name = folder.name, Children = folder.items_count });
                    }
                    // A reply without a "documents" array makes this foreach throw, which ends in
                    // the general error box with the folders already listed.
                    foreach (var token in root["documents"])
                    {
                        var document = JsonConvert.DeserializeObject<documentviewmodel>(token.ToString());
                        Results.Add(new Document
                        {
                            Key = document.key,
                            Filename = document.filename,
                            IsPresentation = document.is_presentation,
                            IsVideo = document.is_video,
                            thumbnail_url = document.thumbnail_url
                        });
                    }
                }
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Order: stop loading, close the window, notify Auth_Error listeners, then tell
                // the user to sign in again.
                IsLoading = false;
                Close();
                OnAuth_Error(e.Message);
                MessageBox.Show("You need to sign in or sign up before continuing.", "Session Expire", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            catch (Exception)
            {
                // Any other failure, including non-401 HTTP errors and malformed JSON, leaves the
                // window open so the user can retry.
                IsLoading = false;
                MessageBox.Show("An error has occured while executing your request, please try again", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SearchTextBox.RealFocus();
            PerformSearch();
        }

        private void SelectFileWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the window without raising DocumentSelected.
            if (e.Key == Key.Escape) Close();
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _debouncer.Delay();
        }

        /// <summary>
        /// A document is picked and the window closes; a folder is opened in the same scope.
        /// </summary>
        private void ListItem_DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext is the bound list item; an item that is neither
            // Document nor Folder does nothing.
            var item = ((FrameworkElement)e.OriginalSource).DataContext;
            if (item is Document document)
            {
                OnDocumentSelected(document);
                Close();
            }

            if (item is Folder folder)
            {
                // Opening a folder stays in the current scope and keeps the search text, because
                // PerformSearch reads both again.
                _folder = folder;
                PerformSearch();
            }
        }

        protected virtual void OnDocumentSelected(Document document)
        {
            DocumentSelected?.Invoke(this, new Framework.EventArgs<Document>(document));
        }

        protected virtual void OnAuth_Error(string error)
        {
            Auth_Error?.Invoke(this, new Framework.EventArgs<string>(error));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the caller's name, so the bare call in the Scope setter
            // announces "Scope".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
