/*
 * Shows the tracking events and viewers of one conversation and reloads them each time
 * Conversation is assigned, as InspectorWrapper does when its task pane opens. The setter stores
 * the id, clears both collections, sets IsLoading and starts a background request. The success
 * callback fills Results from "tracking_events" and Viewers from "content.viewers", then raises
 * HasResults. Double-clicking a viewer opens its stats page in the default handler, but only when
 * the address is an absolute web URL.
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
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;

namespace PrivaVan.Controls
{
    public partial class ConversationControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field that LoadTrackingEventsAsync reads when it builds the request path.
        /// </summary>
        private string conversation;

        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(ConversationControl), new PropertyMetadata(true));
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<MessageTrackingEvent> Results { get; }
        public ObservableCollection<Viewer> Viewers { get; }

        public bool HasResults => Results.Count > 0;

        public string Conversation
        {
            get { return conversation; }
            // Every assignment reloads, even when the id is the same, and earlier results are
            // dropped before the new request starts.
            set
            {
                conversation = value;
                IsLoading = true;
                Results.Clear();
                Viewers.Clear();
                Task.Factory.StartNew(LoadTrackingEventsAsync);
            }
        }

        public ConversationControl()
        {
            InitializeComponent();
            Results = new ObservableCollection<MessageTrackingEvent>();
            Viewers = new ObservableCollection<Viewer>();
            DataContext = this;
        }

        private void LoadTrackingEventsAsync()
        {
            // The app state comes from the Container here, while ActivityControl reads
            // AppState.Current.
            var appState = Container<IAppState>.Resolve();
            var endpoint = string.Format("/api/conversations/{0}.json?auth_token={1}", conversation, HttpUtility.UrlEncode(appState.AuthToken));
            Api<JoinedApiResponse>.PerformApiGetRequest(endpoint,
                (result, json) =>
                {
                    // The load runs on a pool thread, but Api hands this callback to the
                    // dispatcher, so IsLoading and the lists are set on the UI thread.
                    IsLoading = false;

                    // The reply is parsed once, and both arrays are read from the same root.
                    var root = JObject.Parse(json);
                    foreach (var trackingEvent in root["tracking_events"])
                    {
                        Results.Add(JsonConvert.DeserializeObject<MessageTrackingEvent>(trackingEvent.ToString()));
                    }

                    // The "content" value may be JSON null, and then only Results are filled: for
                    // example, {"tracking_events":[...],"content":null} gives events and no
                    // viewers.
                    if (root["content"].Type != JTokenType.Null)
                    {
                        foreach (var x in root["content"]["viewers"])
                        {
                            Viewers.Add(JsonConvert.DeserializeObject<Viewer>(x.ToString()));
                        }
                    }
                    OnPropertyChanged("HasResults");
                },
                error =>
                {
                    // Failure leaves both lists empty, because the setter cleared them before this
                    // request started.
                    IsLoading = false;
                });
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ListItem_DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            var viewer = (Viewer)((FrameworkElement)e.OriginalSource).DataContext;
            Uri statsUri;
            if (viewer.ViewStatsUrl != null
                && Uri.TryCreate(viewer.ViewStatsUrl, UriKind.Absolute, out statsUri)
                && (statsUri.Scheme == Uri.UriSchemeHttp || statsUri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(statsUri.AbsoluteUri);
            }
        }
    }
}
