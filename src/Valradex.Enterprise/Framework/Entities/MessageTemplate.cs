/*
 * Maps a message template's JSON onto properties.
 */
using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    [DataContract]
    public class MessageTemplate
    {
        [DataMember(Name = "key")]
        public String Key { get; set; }

        /// <summary>
        /// The JSON field "name" is read into Title, so the C# name and the wire name differ.
        /// </summary>
        [DataMember(Name = "name")]
        public String Title { get; set; }

        [DataMember(Name = "subject")]
        public String Subject { get; set; }

        [DataMember(Name = "body")]
        public String Body { get; set; }

        /// <summary>
        /// The wire name of a MessageTemplateTypes value, such as "send_email".
        /// </summary>
        [DataMember(Name = "type")]
        public String Type { get; set; }
    }
}
