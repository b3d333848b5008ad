/*
 * Maps a Salesforce record's JSON by explicit member names; a record can nest further records of
 * the same type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// A Salesforce record: a search result, or a preflight account with its contacts.
    /// </summary>
    [DataContract]
    public class CrmObject
    {
        [DataMember(Name = "id")]
        public String Id { get; set; }

        [DataMember(Name = "name")]
        public String Name { get; set; }

        [DataMember(Name = "email")]
        public String Email { get; set; }

        /// <summary>
        /// The id of the account this record belongs to.
        /// </summary>
        [DataMember(Name = "account_id")]
        public String AccountId { get; set; }

        [DataMember(Name = "company")]
        public String Company { get; set; }

        [DataMember(Name = "type")]
        public String Type { get; set; }

        /// <summary>
        /// Holds records of this same type, so an account carries its contacts; it stays null when
        /// the JSON has no "contacts".
        /// </summary>
        [DataMember(Name = "contacts")]
        public List<CrmObject> Contacts { get; set; }
    }
}
