/*
 * A data contract for a hub notification: an event name under "event" and its JSON object under
 * "payload".
 */
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;

namespace PrivaVan.Framework
{
    [DataContract]
    public class NotificationMessage
    {
        [DataMember(Name = "event")]
        public string Event { get; set; }

        [DataMember(Name = "payload")]
        public JObject Payload { get; set; }
    }
}
