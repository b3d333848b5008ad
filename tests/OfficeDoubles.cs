/*
 * In-memory versions of the Outlook interfaces that the add-in reads, so tests can build mail,
 * appointment and meeting items without Outlook. Properties live in a dictionary keyed by schema
 * name, recipients live in a list, and members the tests do not reach throw NotSupportedException.
 * FakeRibbonUI gives the ribbon an IRibbonUI whose refresh calls do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace Valradex.Tests
{
    // Test doubles of the Outlook objects that the add-in reads; only what the tests reach works.
    public class FakePropertyAccessor : PropertyAccessor
    {
        /// <summary>
        /// Public so tests can inspect or seed properties directly.
        /// </summary>
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public dynamic GetProperty(string SchemaName)
        {
            // An unknown schema name throws KeyNotFoundException instead of returning null; the
            // tests delete the SMTP property to reach this path.
            if (!Values.TryGetValue(SchemaName, out var value)) throw new KeyNotFoundException(SchemaName);
            return value;
        }

        public void SetProperty(string SchemaName, object Value) => Values[SchemaName] = Value;
        public void DeleteProperty(string SchemaName) => Values.Remove(SchemaName);
        /// <summary>
        /// Base64 of the bytes, for example {1, 2, 3} gives "AQID"; anything other than a byte
        /// array fails the cast.
        /// </summary>
        public string BinaryToString(object Value) => Convert.ToBase64String((byte[])Value);
    }

    public class FakeRecipient : Recipient
    {
        /// <summary>
        /// Same schema name that the tests delete to make a one-off recipient.
        /// </summary>
        private const string SmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

        /// <summary>
        /// Every recipient starts with its SMTP property set to the given email; entryId is null
        /// unless given.
        /// </summary>
        public FakeRecipient(string name, string email, bool resolved, string entryId = null)
        {
            Name = name;
            Address = email;
            Resolved = resolved;
            EntryID = entryId;
            ((FakePropertyAccessor)PropertyAccessor).SetProperty(SmtpAddress, email);
        }

        public string Name { get; }
        public string Address { get; }
        public string EntryID { get; }
        public bool Resolved { get; }
        public PropertyAccessor PropertyAccessor { get; } = new FakePropertyAccessor();
        /// <summary>
        /// Does no lookup and just reports the Resolved flag given to the constructor.
        /// </summary>
        public bool Resolve() => Resolved;
    }

    /// <summary>
    /// List supplies the enumeration and Count; tests add items through List.Add(Recipient) because
    /// Add(string) is not supported.
    /// </summary>
    public class FakeRecipients : List<Recipient>, Recipients
    {
        public Recipient Add(string Name) => throw new NotSupportedException();
        /// <summary>
        /// The index counts from 1, so Remove(1) drops the first item.
        /// </summary>
        public void Remove(int Index) => RemoveAt(Index - 1);
        /// <summary>
        /// Reports success whatever each recipient's Resolved flag is.
        /// </summary>
        public bool ResolveAll() => true;
    }

    public class FakeMailItem : MailItem
    {
        public string Subject { get; set; }
        public string HTMLBody { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        /// <summary>
        /// Settable here, so tests can mark a mail as sent.
        /// </summary>
        public bool Sent { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public Recipients Recipients { get; } = new FakeRecipients();
        public PropertyAccessor PropertyAccessor { get; } = new FakePropertyAccessor();
        public Inspector GetInspector => throw new NotSupportedException();
        public dynamic Copy() => throw new NotSupportedException();
        public void Send() => throw new NotSupportedException();
        public void Display(object Modal = null) => throw new NotSupportedException();
    }

    public class FakeAppointmentItem : AppointmentItem
    {
        public string Subject { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public DateTime StartUTC { get; set; }
        /// <summary>
        /// Settable here, so tests can fix an item's creation time.
        /// </summary>
        public DateTime CreationTime { get; set; }
        public OlMeetingStatus MeetingStatus { get; set; }
        public Recipients Recipients { get; } = new FakeRecipients();
        public PropertyAccessor PropertyAccessor { get; } = new FakePropertyAccessor();
    }

    public class FakeMeetingItem : MeetingItem
    {
        /// <summary>
        /// Null by default, which makes GetAssociatedAppointment return null, as for a request not
        /// yet in the calendar.
        /// </summary>
        public AppointmentItem Appointment { get; set; }
        public string MessageClass { get; set; }
        public PropertyAccessor PropertyAccessor { get; } = new FakePropertyAccessor();
        /// <summary>
        /// AddToCalendar is ignored.
        /// </summary>
        public AppointmentItem GetAssociatedAppointment(bool AddToCalendar) => Appointment;
    }

    public class FakeRibbonUI : Microsoft.Office.Core.IRibbonUI
    {
        /// <summary>
        /// Both refresh calls do nothing, so a loaded ribbon can be invalidated in tests.
        /// </summary>
        public void Invalidate() { }
        public void InvalidateControl(string ControlID) { }
    }
}
