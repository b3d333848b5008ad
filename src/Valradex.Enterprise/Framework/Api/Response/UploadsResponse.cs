/*
 * Plain reply shapes with no [DataContract] on any class. When Json.NET reads them, as Api<T>
 * does, each public property binds by its own name, matched without regard to case, so most names
 * copy the snake_case JSON keys.
 */
using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Api.Response
{
    /// <summary>
    /// A success flag plus one template record.
    /// </summary>
    public class MessagetempViewmodel
    {
        public bool success { get; set; }
        public template template { get; set; }
    }

    /// <summary>
    /// Timestamps such as created_at and last_used_at stay strings, so no date parsing happens when
    /// a reply is read. A JSON null for any int or bool field makes Json.NET throw, and the request
    /// code reports that as a failure.
    /// </summary>
    public class template
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public string account_id { get; set; }
        public string folder_id { get; set; }
        public string layout_id { get; set; }
        /// <summary>
        /// securables and fields are kept as raw strings; nothing here parses them further.
        /// </summary>
        public string securables { get; set; }
        public string key { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string subject { get; set; }
        public string body { get; set; }
        public string fields { get; set; }
        public int used_count { get; set; }
        public int opened_count { get; set; }
        public int clicked_count { get; set; }
        public int replied_count { get; set; }
        public string last_used_at { get; set; }
        public bool defaults { get; set; }
        public bool deleted { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public bool favourite { get; set; }
        public string meeting_template_id { get; set; }
    }


    public class ConversationResponce
    {
        public string key { get; set; }
    }

    /// <summary>
    /// Without [DataContract] on the class, Json.NET ignores these DataMember names. items_count
    /// binds to the key "items_count", not "children".
    /// </summary>
    public class foldermodel
    {
        [DataMember(Name = "key")]
        public string key { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "children")]
        public int items_count { get; set; }

    }

    public class MyUploadResponse
    {
        public String ThumbnailUrl { get; set; }

        public myDocument Document { get; set; }

    }

    /// <summary>
    /// The DataMember names here also take effect only on a [DataContract] class. Under Json.NET,
    /// IsPresentation binds by its own name and does not match "is_presentation".
    /// </summary>
    public class myDocument
    {

        [DataMember(Name = "key")]
        public String Key { get; set; }
        public string Filename { get; set; }
        public string DisplayName { get; set; }
        public string Icon { get; set; }
        [DataMember(Name = "is_presentation")]
        public bool IsPresentation { get; set; }
        public bool IsVideo { get; set; }
        public bool IsBlob { get; set; }
        public string thumbnail_url { get; set; }
    }


    /// <summary>
    /// The reply nests the fields under "data", so this wrapper is needed to reach email and
    /// billing_admin.
    /// </summary>
    public class SigninResponseModel
    {
        public datamodel data { get; set; }

    }
    public class datamodel
    {
        public string email { get; set; }
        public bool billing_admin { get; set; }
    }

    /// <summary>
    /// A single flag read from a reply; if the key is absent it stays false.
    /// </summary>
    public class bootjsonmodel
    {
        public bool engage_enabled { get; set; }
    }

    /// <summary>
    /// A summary row for a template, with counts, a favourite flag and a layout name. Its
    /// timestamps stay strings, as in template.
    /// </summary>
    public class TemplateResponseViewModel
    {
        public string key { get; set; }
        public string name { get; set; }
        public string subject { get; set; }
        public int used_count { get; set; }
        public int opened_count { get; set; }
        public int clicked_count { get; set; }
        public int replied_count { get; set; }
        public bool favourite { get; set; }
        public string created_at { get; set; }
        public string layout { get; set; }
    }

}
