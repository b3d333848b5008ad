// Stand-in for Word's interop assembly (Microsoft.Office.Interop.Word), which Office supplies on
// Windows: the editor of an Outlook inspector. Only the members the add-in calls; Word implements
// them.
namespace Microsoft.Office.Interop.Word
{
    public interface Document
    {
        Application Application { get; }
    }

    public interface Application
    {
        Selection Selection { get; }
    }

    public interface Selection
    {
        void WholeStory();
        void Delete(ref object Unit, ref object Count);
        void PasteSpecial(ref object IconIndex, ref object Link, ref object Placement, ref object DisplayAsIcon,
            ref object DataType, ref object IconFileName, ref object IconLabel);
        void MoveStart(ref object Unit, ref object Count);
    }
}
