using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valradex.Enterprise.Framework.Entities
{
    /// <summary>
    /// How the recipients of a message stand in Salesforce: leads, contacts grouped under their
    /// accounts, and the recipients found in neither.
    /// </summary>
    [DataContract]
    public class PreflightData
    {
        [DataMember(Name = "leads")]
        public List<CrmObject> Leads { get; set; }

        [DataMember(Name = "absent")]
        public List<CrmObject> Absent { get; set; }

        [DataMember(Name = "accounts")]
        public List<CrmObject> Accounts { get; set; }
    }
}
