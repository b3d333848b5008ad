using Valradex.Enterprise.Framework.Entities;

namespace Valradex.Enterprise.UI.Windows
{
    /// <summary>
    /// One notice in the NotificationsWindow; Id is given by the window.
    /// </summary>
    public class Notification
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string ImageUrl { get; set; }

        public string Message { get; set; }

        public Conversation Conversation { get; set; }
    }
}
