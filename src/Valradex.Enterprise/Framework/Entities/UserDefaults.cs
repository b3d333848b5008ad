/*
 * Maps the sign-in defaults from JSON by explicit member names. Templates nests a UserTemplates,
 * whose Schedule is a full MessageTemplate.
 */
using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// What a sign-in hands the add-in: permissions, stream settings, templates and the session
    /// values that the API takes as headers.
    /// </summary>
    [DataContract]
    public class UserDefaults
    {
        [DataMember(Name = "alert")]
        public Boolean Alert { get; set; }

        [DataMember(Name = "can_contribute")]
        public Boolean CanContribute { get; set; }

        [DataMember(Name = "can_manage")]
        public Boolean CanManage { get; set; }

        [DataMember(Name = "is_admin")]
        public Boolean IsAdmin { get; set; }

        [DataMember(Name = "has_salesforce")]
        public Boolean HasSalesforce { get; set; }

        [DataMember(Name = "record_meetings")]
        public Boolean RecordMeetings { get; set; }

        [DataMember(Name = "plugin_notifications")]
        public Boolean Notifications { get; set; }

        [DataMember(Name = "stream_token")]
        public String StreamToken { get; set; }

        [DataMember(Name = "signal_url")]
        public String SignalUrl { get; set; }

        [DataMember(Name = "live_url")]
        public String LiveUrl { get; set; }

        [DataMember(Name = "templates")]
        public UserTemplates Templates { get; set; }

        /// <summary>
        /// These five lack [DataMember], so data contract serialization skips them and they stay
        /// null unless code assigns them. Their names match the Settings properties of the same
        /// names.
        /// </summary>
        public String accesstoken { get; set; }

        public String client { get; set; }

        public String uid { get; set; }

        public String tokentype { get; set; }

        public String expiry { get; set; }
    }

    /// <summary>
    /// Wraps the templates a sign-in returns; only "schedule" is mapped, and other JSON fields are
    /// ignored.
    /// </summary>
    [DataContract]
    public class UserTemplates
    {
        [DataMember(Name = "schedule")]
        public MessageTemplate Schedule { get; set; }
    }
}
