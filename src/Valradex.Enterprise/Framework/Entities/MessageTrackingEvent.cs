using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// One entry of a conversation's "tracking_events".
    /// </summary>
    [DataContract]
    public class MessageTrackingEvent
    {
    }
}
