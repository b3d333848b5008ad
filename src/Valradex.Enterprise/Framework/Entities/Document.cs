using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// A file in the content library; the JSON names are those of documentviewmodel.
    /// </summary>
    [DataContract]
    public class Document
    {
        [DataMember(Name = "key")]
        public String Key { get; set; }

        [DataMember(Name = "filename")]
        public String Filename { get; set; }

        [DataMember(Name = "is_presentation")]
        public Boolean IsPresentation { get; set; }

        [DataMember(Name = "is_video")]
        public Boolean IsVideo { get; set; }

        [DataMember(Name = "thumbnail_url")]
        public String thumbnail_url { get; set; }
    }
}
