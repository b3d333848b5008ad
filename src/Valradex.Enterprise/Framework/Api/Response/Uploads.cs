/*
 * Reply shapes for conversation creation, document listings and file links.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Api.Response
{

    [DataContract]
    public class CreateConversationResponse : ApiResponse
    {
        [DataMember(Name = "conversation")]
        public String Conversation { get; set; }

        [DataMember(Name = "schedule")]
        public String Schedule { get; set; }

        [DataMember(Name = "tracking_url")]
        public String TrackingUrl { get; set; }

        /// <summary>
        /// The Name must match the server's key character for character, "adressed" included.
        /// Changing it would leave the list null.
        /// </summary>
        [DataMember(Name = "adressed")]
        public List<Entities.Addressed> Addressed{ get; set; }
    }

    /// <summary>
    /// Has no [DataContract], so every public property binds by its own name, which is why the
    /// names copy the snake_case JSON keys.
    /// </summary>
    public class documentviewmodel
    {
        public string key { get; set; }
        public string filename { get; set; }
        public string display_name { get; set; }
        public string icon { get; set; }
        public bool is_presentation { get; set; }
        public bool is_video { get; set; }
        public bool is_blob { get; set; }
        public string thumbnail_url { get; set; }
    }

    [DataContract]
    public class CreateFileLinkResponse : ApiResponse
    {
        [DataMember(Name = "key")]
        public String Key { get; set; }

        [DataMember(Name = "url")]
        public String Url { get; set; }
    }
}
