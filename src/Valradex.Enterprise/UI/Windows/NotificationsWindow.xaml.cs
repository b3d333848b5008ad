/*
 * Shows at most four notifications at once, one per conversation, and queues the rest. Each
 * notification gets an increasing id that the item templates carry in their Tag, and the size and
 * click handlers use that id to find it again. Removing one promotes the oldest queued item, and
 * the window hides when nothing is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valradex.Enterprise.UI.Windows {
	public partial class NotificationsWindow {
		private const byte MAX_NOTIFICATIONS = 4;

        public ObservableCollection<Notification> Notifications { get; }
        public ObservableCollection<Notification> Buffer { get; }
		
		public event EventHandler<Notification> NotificationClicked;

        /// <summary>
        /// Source of the ids; it increases with each accepted notification and is never reset.
        /// </summary>
        int count = 0;
        public NotificationsWindow() {
			InitializeComponent();
			Notifications = new ObservableCollection<Notification>();
            Buffer = new ObservableCollection<Notification>();
			DataContext = this;
		}

		public void AddNotification(Notification notification) {
            // A notification for a conversation already on screen is dropped and gets no id.
            if (Notifications.Any(n => n.Conversation.Key == notification.Conversation.Key))
                return;

			notification.Id = count++;
            // With four already shown, the fifth goes to Buffer and appears once one of the four
            // is removed.
            if ((Notifications.Count + 1) > MAX_NOTIFICATIONS)
                Buffer.Add(notification);
            else Notifications.Add(notification);

			if (Notifications.Count > 0 && !IsActive)
				Show();
		}

	    public void RemoveNotification(Notification notification) {
		    if (Notifications.Contains(notification))
			    Notifications.Remove(notification);

		    if (Buffer.Count > 0) {
                Notifications.Add(Buffer[0]);
                Buffer.RemoveAt(0);
            }

            if (Notifications.Count < 1)
			    Hide();
	    }


		private void NotificationWindowSizeChanged(object sender, SizeChangedEventArgs e) {
			// A grid shrinking to zero height counts as dismissal of its notification.
			if (e.NewSize.Height != 0)
				return;

            Grid element = sender as Grid;
            RemoveNotification(Notifications.First(n => n.Id == int.Parse(element.Tag.ToString())));
		}
        
		protected virtual void OnNotificationClicked(Notification e) {
			NotificationClicked?.Invoke(this, e);
		}

		private void NotificationWindow_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			Grid ctrl = (Grid)sender;
			int index = (int)ctrl.Tag;
			// A click on a button inside the item removes it; any other click raises
			// NotificationClicked.
			if (e.OriginalSource is Button) {
				RemoveNotification(Notifications.First(n => n.Id == index));
				e.Handled = true;
			}
			else
				OnNotificationClicked(Notifications.First(n => n.Id == index));
		}
	}
}
