using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// One recipient of a tracked conversation, with the tracking link of its own copy.
    /// </summary>
    [DataContract]
    public class Addressed
    {
        [DataMember(Name = "email")]
        public String Email { get; set; }

        [DataMember(Name = "name")]
        public String Name { get; set; }

        [DataMember(Name = "tracking_url")]
        public String TrackingUrl { get; set; }
    }
}
