using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// Someone who viewed the content of a conversation.
    /// </summary>
    [DataContract]
    public class Viewer
    {
        [DataMember(Name = "avatar_url")]
        public String AvatarUrl { get; set; }

        [DataMember(Name = "view_stats_url")]
        public String ViewStatsUrl { get; set; }
    }
}
