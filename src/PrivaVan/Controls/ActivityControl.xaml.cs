/*
 * Shows the signed-in user's conversations in a list and keeps that list current. The list is
 * rebuilt when the control loads and again on each notification from the shared StreamManager.
 * Each rebuild clears Conversations, sets IsLoading and starts a background request, whose success
 * callback fills the collection from the JSON reply. Double-clicking a row hands its Conversation
 * to AppState to open.
 */
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;
using Valradex.Enterprise.Framework.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;

namespace PrivaVan.Controls
{
    public partial class ActivityControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to true, so the control reports loading until the first LoadConversations call
        /// settles the value.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(ActivityControl), new PropertyMetadata(true));
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<Conversation> Conversations { get; }

        /// <summary>
        /// Computed from the count and not raised by collection changes, so the load callback
        /// raises it by name once the list is filled.
        /// </summary>
        public bool HasResults => Conversations.Count > 0;

        public Framework.AppState AppState => Framework.AppState.Current;
        public Framework.StreamManager StreamManager => AppState.StreamManager;

        public ActivityControl()
        {
            InitializeComponent();
            Conversations = new ObservableCollection<Conversation>();

            StreamManager.NotificationReceived += StreamManager_NotificationReceived;            

            DataContext = this;
        }

        private void LoadConversations()
        {
            // When logged out this gives false and sends no request, which leaves an empty list
            // with no loading state.
            IsLoading = AppState.IsLoggedIn;
            Conversations.Clear();

            if (AppState.IsLoggedIn)
                Task.Factory.StartNew(LoadConversationsAsync);
        }

        

        private void LoadConversationsAsync()
        {
            // The token is URL-encoded so that characters such as + or & in it cannot break the
            // query string.
            var endpoint = string.Format("/api/conversations.json?auth_token={0}", HttpUtility.UrlEncode(AppState.AuthToken));
            Api<JoinedApiResponse>.PerformApiGetRequest(endpoint,
                (result, json) =>
                {
                    IsLoading = false;

                    // Expects a top-level "conversations" array, and each element is turned back
                    // into text and deserialized on its own.
                    foreach (var conversation in JObject.Parse(json)["conversations"])
                    {
                        Conversations.Add(JsonConvert.DeserializeObject<Conversation>(conversation.ToString()));
                    }

                    OnPropertyChanged("HasResults");
                },
                error =>
                {
                    // On failure the list stays empty, because LoadConversations cleared it before
                    // starting the request.
                    IsLoading = false;
                });
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ActivityControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadConversations();
        }

        private void StreamManager_NotificationReceived(object sender, Valradex.Enterprise.Framework.EventArgs<Framework.NotificationMessage> e)
        {
            LoadConversations();
        }



        private void ListItem_DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the element clicked inside the row template, and its DataContext
            // must be a Conversation for this cast.
            var conversation = (Conversation)((FrameworkElement)e.OriginalSource).DataContext;
            AppState.OpenEmailItem(conversation);
        }

        
    }
}
