/*
 * A clickable rectangle on a slide, given by its left and top offsets and its size, with a URL and
 * a nullable Target. Target stays null when the JSON omits it.
 */
using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    [DataContract]
    public class SlideHotspot
    {
        [DataMember(Name = "left")]
        public Int32 Left { get; set; }

        [DataMember(Name = "top")]
        public Int32 Top { get; set; }

        [DataMember(Name = "width")]
        public Int32 Width { get; set; }

        [DataMember(Name = "height")]
        public Int32 Height { get; set; }

        [DataMember(Name = "url")]
        public String Url { get; set; }

        [DataMember(Name = "target")]
        public Int32? Target { get; set; }
    }
}
