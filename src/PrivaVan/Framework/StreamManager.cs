/*
 * Holds a SignalR hub connection to the configured URL and forwards "Notification" messages from
 * the hub as NotificationReceived events. It also shows the connection state to WPF bindings
 * through INotifyPropertyChanged. Connection callbacks arrive off the UI thread, and every state
 * update and event is queued onto the application dispatcher at Input priority. Connect must run
 * before Emit, because Emit uses the Proxy that Connect creates.
 */
using Microsoft.AspNet.SignalR.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Valradex.Enterprise.Framework;

namespace PrivaVan.Framework
{
    public class StreamManager : INotifyPropertyChanged
    {
        /// <summary>
        /// This is read on each use from the current WPF application. ConnectionStateChanged
        /// returns early when there is no application, which keeps this from being read then.
        /// </summary>
        public Dispatcher Dispatcher => Application.Current.Dispatcher;

        public AppState AppState => AppState.Current;

        private bool _isConnected;
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            private set
            {
                _isConnected = value;
                // IsConnecting is derived from IsConnected, so both get change notices.
                OnPropertyChanged("IsConnected");
                OnPropertyChanged("IsConnecting");
            }
        }
        /// <summary>
        /// Set by the Reconnecting event or state and cleared only when the state becomes
        /// Connected. While it is set, a Disconnected state skips the reset branch.
        /// </summary>
        private bool _isReconnecting;
        private bool _isResetting;

        public bool IsConnecting
        {
            get
            {
                return !IsConnected;
            }
        }

        public HubConnection Connection { get; set; }
        public IHubProxy Proxy { get; set; }

        /// <summary>
        /// Nothing happens when no URL is configured. A hub that can't be reached leaves the
        /// connection disconnected; its state change reports that, so the failure from Start is
        /// not thrown on.
        /// </summary>
        public async void Connect()
        {
            if (Properties.Settings.Default.SignalUrl != null
                && Properties.Settings.Default.SignalUrl != "")
            {
                // These are sent as query-string values with every request of the connection.
                Dictionary<string, string> dict = new Dictionary<string, string>()
                {
                    {"token", Properties.Settings.Default.StreamToken},
                    {"client", "outlook"}
                };

                var url = new Uri(Properties.Settings.Default.SignalUrl);

                // The false argument keeps the URL as given instead of adding the default SignalR
                // path. Each call builds a new connection and proxy and overwrites both
                // properties.
                Connection = new HubConnection(url.AbsoluteUri, dict, false);

                Connection.Reconnecting += () =>
                {
                    _isReconnecting = true;
                };
                Connection.StateChanged += ConnectionStateChanged;
                Connection.Error += ConnectionError;
                
                Proxy = Connection.CreateHubProxy("AppHub");
                // Messages the hub sends as "Notification" are deserialized into
                // NotificationMessage and passed to the handler.
                Proxy.On<NotificationMessage>("Notification", Notification);

                try
                {
                    await Connection.Start();
                }
                catch (Exception)
                {
                }
            }
        }

        private void Notification(NotificationMessage notification)
        {
            // Queues the event onto the UI thread, so subscribers can touch WPF objects and the
            // SignalR receive path is not blocked by them.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                OnNotificationReceived(new EventArgs<NotificationMessage>(notification));
            }));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<System.EventArgs> LostConnection;
        public event EventHandler<EventArgs<NotificationMessage>> NotificationReceived;

        /// <summary>
        /// Invokes a hub method with no arguments. Proxy is null until Connect has run.
        /// </summary>
        public System.Threading.Tasks.Task Emit(string method)
        {
            return Proxy.Invoke(method);
        }

        /// <summary>
        /// The single argument and the expected result share the type T.
        /// </summary>
        public System.Threading.Tasks.Task<T> Emit<T>(string method, T param)
        {
            return Proxy.Invoke<T>(method, param);
        }

        public void Disconnect()
        {
            // Stop waits up to 10 seconds. It also ends a connection that is still starting or
            // reconnecting; nothing is done before the first Connect.
            if (Connection != null)
                Connection.Stop(TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// On Disconnected or Reconnecting, LostConnection is queued before IsConnected is set to
        /// false. Both go at the same priority and run in order, so LostConnection handlers still
        /// see IsConnected as true.
        /// </summary>
        private void ConnectionStateChanged(StateChange obj)
        {
            // Dispatcher comes from Application.Current, so with no application nothing can be
            // queued.
            if (Application.Current == null) return;

            if (obj.NewState == ConnectionState.Connected)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    // Clearing the flag here lets a later Disconnected state reach the reset check
                    // again.
                    _isReconnecting = false;
                    IsConnected = true;
                }));
            }
            else if (obj.NewState == ConnectionState.Disconnected || obj.NewState == ConnectionState.Reconnecting)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(OnLostConnection));

                if (obj.NewState == ConnectionState.Reconnecting)
                {
                    _isReconnecting = true;
                }

                // Only a disconnect that no reconnect attempt has preceded since the last
                // Connected state reaches this check.
                if (obj.NewState == ConnectionState.Disconnected && !_isReconnecting)
                {
                    if (_isResetting)
                    {
                        Connect();
                    }
                }

                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    IsConnected = false;
                }));
            }
        }

        private void ConnectionError(Exception ex)
        {
            if (ex is HubException)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                }));
            }
        }

        /// <summary>
        /// CallerMemberName supplies the caller's name when none is given. IsConnected passes its
        /// names explicitly so that it can also raise IsConnecting.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnLostConnection()
        {
            // ConnectionStateChanged raises this through the dispatcher, so handlers run on the UI
            // thread.
            LostConnection?.Invoke(this, System.EventArgs.Empty);
        }

        protected virtual void OnNotificationReceived(EventArgs<NotificationMessage> e)
        {
            // Called only from the dispatcher action queued in Notification.
            NotificationReceived?.Invoke(this, e);
        }
    }
}
