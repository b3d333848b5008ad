/*
 * Scheduled meeting data. Only Key, Prospect and Opportunity are data members, so Date, Duration
 * and Timezone are not filled from a reply.
 */
using System;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    [DataContract]
    public class Schedule
    {
        [DataMember]
        public String Key { get; set; }
        public DateTime Date { get; set; }
        public int Duration { get; set; }
        public String Timezone { get; set; }

        [DataMember]
        public CrmObject Prospect { get; set; }

        [DataMember]
        public CrmObject Opportunity { get; set; }
    }
}
