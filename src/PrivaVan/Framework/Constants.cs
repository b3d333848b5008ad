/*
 * Builds fixed identifier strings, each made by joining one base URI, one GUID and a per-property
 * name with slashes. The public fields share the two private values and differ only in that last
 * segment.
 */
namespace PrivaVan.Framework
{
    static class Constants
    {
        /// <summary>
        /// Static fields initialise in textual order, so these two must stay above the fields that
        /// format them, or those fields would take null parts.
        /// </summary>
        static readonly string baseUri = "http://schemas.microsoft.com/mapi/string";
        static readonly string valradexGuid = "{2BCBA8B5-6559-4B59-BCE5-838AC8B87440}";

        /// <summary>
        /// Gives the base URI, then the braced GUID, then Track, each joined by a slash.
        /// </summary>
        public static readonly string TrackProp = string.Format("{0}/{1}/Track", baseUri, valradexGuid);
        public static readonly string SalesforceLoggingProp = string.Format("{0}/{1}/SalesforceLogging", baseUri, valradexGuid);
        public static readonly string PitchProp = string.Format("{0}/{1}/Pitch", baseUri, valradexGuid);
        public static readonly string ConversationProp = string.Format("{0}/{1}/Conversation", baseUri, valradexGuid);
        public static readonly string ScheduleProp = string.Format("{0}/{1}/ScheduleProp", baseUri, valradexGuid);
        public static readonly string MessageProp = string.Format("{0}/{1}/Message", baseUri, valradexGuid);
        public static readonly string TemplateProp = string.Format("{0}/{1}/Template", baseUri, valradexGuid);
        public static readonly string AlertProp = string.Format("{0}/{1}/Alert", baseUri, valradexGuid);
        public static readonly string BulkEmailsProp = string.Format("{0}/{1}/BulkEmails", baseUri, valradexGuid);
    }
}
