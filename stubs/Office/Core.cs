// Stand-in for Office's core interop assembly (Microsoft.Office.Core): the ribbon interfaces that
// Office calls on an add-in and hands to it. Only what the add-in uses.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
    }
}
