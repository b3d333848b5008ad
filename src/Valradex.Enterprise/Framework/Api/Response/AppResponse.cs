/*
 * Response shapes read from API JSON. Because these classes carry [DataContract], Json.NET reads
 * only [DataMember] properties, taking the JSON key from Name where one is given. Otherwise it
 * matches the property name without regard to case. JoinedApiResponse gathers many optional
 * entities in one shape; any that the reply omits stay null or default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Api.Response
{
    [DataContract]
    public class JoinedApiResponse : ApiResponse
    {
        [DataMember]
        public String Slug { get; set; }

        [DataMember]
        public String SignalUrl { get; set; }

        /// <summary>
        /// The JSON key is "object", a C# keyword, so the Name mapping binds it to a differently
        /// named property.
        /// </summary>
        [DataMember(Name = "object")]
        public Entities.CrmObject CrmObject { get; set; }

        [DataMember]
        public Entities.PreflightData Emails { get; set; }

        [DataMember]
        public Entities.Document Document { get; set; }

        [DataMember]
        public Entities.Pitch Pitch { get; set; }

        [DataMember]
        public Entities.Slide Slide { get; set; }

        [DataMember]
        public Entities.MessageTemplate Template { get; set; }

        [DataMember]
        public Entities.Schedule Schedule { get; set; }

        /// <summary>
        /// DateTime is not nullable, so an absent timestamp stays DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime SentAt { get; set; }

        [DataMember]
        public DateTime FinishedAt { get; set; }

        [DataMember(Name = "stream_token")]
        public String StreamToken { get; set; }

        [DataMember]
        public String Body { get; set; }

        /// <summary>
        /// This value is computed on each read and, having no DataMember, is never read from JSON.
        /// For example, SentAt 10:00:00 and FinishedAt 10:00:02.5 give 2.5. If either timestamp is
        /// missing, MinValue makes the result huge or negative.
        /// </summary>
        public Double Elapsed => (FinishedAt - SentAt).TotalSeconds;
    }

    [DataContract]
    public class UploadResponse : ApiResponse
    {
        [DataMember(Name = "thumbnail_url")]
        public String ThumbnailUrl { get; set; }

        [DataMember(Name = "document")]
        public Entities.Document Document { get; set; }
    }

    [DataContract]
    public class VerifyResponse : ApiResponse
    {
        [DataMember(Name = "document")]
        public String Document { get; set; }

        [DataMember(Name = "presigned_url")]
        public String PresignedUrl { get; set; }

        [DataMember(Name = "post_process")]
        public Boolean PostProcess { get; set; }

        /// <summary>
        /// Null when the reply has no "presigned_fields" key; otherwise a string-to-string map
        /// taken as sent.
        /// </summary>
        [DataMember(Name = "presigned_fields")]
        public Dictionary<String, String> PresignedFields { get; set; }
    }
}
