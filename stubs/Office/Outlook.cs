// Stand-in for Outlook's interop assembly (Microsoft.Office.Interop.Outlook), which Office
// supplies on Windows. Only the members the add-in calls, written from its calls. Outlook
// implements these objects; nothing here does. What Office hands back as a VARIANT is dynamic.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ItemSendEventHandler(object Item, ref bool Cancel);

    public delegate void NewInspectorEventHandler(Inspector Inspector);

    /// <summary>
    /// Outlook's enums have many more members; the ones given here keep Outlook's values.
    /// </summary>
    public enum OlItemType { olMailItem = 0 }

    public enum OlMeetingStatus { olMeeting = 1 }

    public enum OlInspectorClose { olDiscard = 1 }

    public enum OlBodyFormat { olFormatHTML = 2 }

    public enum OlDefaultFolders { olFolderSentMail = 5 }

    public interface Application
    {
        event ItemSendEventHandler ItemSend;
        Inspectors Inspectors { get; }
        NameSpace Session { get; }
        Inspector ActiveInspector();
        Explorer ActiveExplorer();
        dynamic CreateItem(OlItemType ItemType);
    }

    public interface Inspectors
    {
        event NewInspectorEventHandler NewInspector;
    }

    public interface Inspector
    {
        dynamic CurrentItem { get; }
        dynamic WordEditor { get; }
        void Activate();
        void Close(OlInspectorClose SaveMode);
    }

    /// <summary>
    /// Outlook's Explorer has many members; this one has none.
    /// </summary>
    public interface Explorer
    {
    }

    public interface NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface MAPIFolder
    {
        Items Items { get; }
    }

    public interface Items
    {
        dynamic Find(string Filter);
    }

    public interface PropertyAccessor
    {
        dynamic GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
        void DeleteProperty(string SchemaName);
        string BinaryToString(object Value);
    }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient Add(string Name);
        void Remove(int Index);
        bool ResolveAll();
    }

    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        string EntryID { get; }
        bool Resolved { get; }
        PropertyAccessor PropertyAccessor { get; }
        bool Resolve();
    }

    public interface MailItem
    {
        string Subject { get; set; }
        string HTMLBody { get; set; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        bool Sent { get; }
        OlBodyFormat BodyFormat { get; set; }
        Recipients Recipients { get; }
        PropertyAccessor PropertyAccessor { get; }
        Inspector GetInspector { get; }
        dynamic Copy();
        void Send();
        void Display(object Modal = null);
    }

    public interface AppointmentItem
    {
        string Subject { get; set; }
        string Location { get; set; }
        System.DateTime Start { get; set; }
        System.DateTime End { get; set; }
        System.DateTime StartUTC { get; set; }
        System.DateTime CreationTime { get; }
        OlMeetingStatus MeetingStatus { get; set; }
        Recipients Recipients { get; }
        PropertyAccessor PropertyAccessor { get; }
    }

    public interface MeetingItem
    {
        string MessageClass { get; set; }
        PropertyAccessor PropertyAccessor { get; }
        AppointmentItem GetAssociatedAppointment(bool AddToCalendar);
    }
}
