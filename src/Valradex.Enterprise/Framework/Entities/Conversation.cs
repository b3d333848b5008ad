using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// A tracked e-mail; Key is what the add-in stamps on the sent message.
    /// </summary>
    [DataContract]
    public class Conversation
    {
        [DataMember(Name = "key")]
        public String Key { get; set; }

        [DataMember(Name = "subject")]
        public String Subject { get; set; }
    }
}
