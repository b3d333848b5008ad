/*
 * Holds string identifiers for a source, pitch, session, document, schedule and CRM record, plus a
 * Parsed flag that starts as false.
 */
using System;

namespace Valradex.Enterprise.Framework.Entities
{
    public class Ticket
    {
        public String Source { get; set; }

        public String Pitch { get; set; }

        public String Session { get; set; }

        public String Document { get; set; }

        public String Schedule { get; set; }

        public String CrmId { get; set; }

        public String CrmObject { get; set; }

        public Boolean Parsed { get; set; }
    }
}
