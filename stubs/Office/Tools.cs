// Stand-in for the VSTO runtime (Microsoft.Office.Tools, Microsoft.Office.Tools.Outlook and
// Microsoft.VisualStudio.Tools.Applications.Runtime), which loads the add-in inside Outlook on
// Windows. Only what ThisAddIn and its panes call. The host hands in the factory and a service
// provider that holds Outlook's Application; the task panes are the host's.
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public interface CustomTaskPane
    {
        event EventHandler VisibleChanged;
        bool Visible { get; set; }
        UserControl Control { get; }
    }

    public interface CustomTaskPaneCollection : IDisposable
    {
        CustomTaskPane Add(UserControl control, string title, object window);
        void BeginInit();
        void EndInit();
    }

    /// <summary>
    /// The document cache of an add-in; Outlook add-ins have none, so DataHost is null here.
    /// </summary>
    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public interface Factory
    {
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object container,
            string primaryCookie, string identifier, object hostItem);
    }

    /// <summary>
    /// The base of ThisAddIn. The host calls Initialize, InitializeDataBindings and
    /// FinishInitialization when Outlook loads the add-in, and OnShutdown when it unloads it.
    /// </summary>
    public class OutlookAddInBase
    {
        private readonly IServiceProvider _serviceProvider;

        public OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            _serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected ICachedDataHost DataHost => null;

        protected virtual void Initialize() { }

        protected virtual void FinishInitialization() { }

        protected virtual void InitializeDataBindings() { }

        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);

        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

        protected T GetHostItem<T>(Type type, string primaryCookie) => (T)_serviceProvider.GetService(type);

        public void BeginInit() { }

        public void EndInit() { }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int ordinal) { }
    }
}
