/*
 * Attaches a "Valradex" task pane holding a ConversationHostControl to one Outlook Inspector and
 * keeps that pane fed with data. Whenever the pane becomes visible, the wrapper reads the
 * conversation property from the inspector's current mail item and assigns it to the hosted
 * ConversationControl, which starts that control's reload. On every show or hide it then raises
 * VisibilityChanged. That public event keeps at most one handler, because adding a handler removes
 * all earlier ones.
 */
using PrivaVan;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrivaVan.Controls
{
    class InspectorWrapper
    {
        public InspectorWrapper(Inspector inspector)
        {
            _inspector = inspector;
            _delegates = new List<EventHandler<EventArgs>>();

            CustomTaskPane = Globals.ThisAddIn.CustomTaskPanes.Add(new ConversationHostControl(), "Valradex", inspector);
            CustomTaskPane.VisibleChanged += TaskPane_VisibleChanged;
        }

        public CustomTaskPane CustomTaskPane { get; private set; }

        public event EventHandler<EventArgs> VisibilityChanged
        {
            add
            {
                // Drops earlier handlers first, so a second subscriber replaces the first instead
                // of joining it.
                ClearDelegates();
                InternalVisibilityChanged += value;
                _delegates.Add(value);
            }
            remove
            {
                InternalVisibilityChanged -= value;
                _delegates.Remove(value);
            }
        }

        public bool IsVisible
        {
            get
            {
                return CustomTaskPane.Visible;
            }
        }

        private void TaskPane_VisibleChanged(object sender, EventArgs e)
        {
            if (CustomTaskPane.Visible)
            {
                MailItem mailItem = _inspector.CurrentItem;
                var host = (ConversationHostControl) CustomTaskPane.Control;
                // The pane's host must wrap a ConversationControl in its ElementHost for this cast
                // to succeed.
                var control = (ConversationControl) host.ElementHost.Child;
                var conversation = Framework.MessageProperties.GetPropertyFromMailItem<string>(mailItem, Framework.Constants.ConversationProp);
                control.Conversation = conversation;
            }

            OnInternalVisibilityChanged();
        }

        protected virtual void OnInternalVisibilityChanged()
        {
            InternalVisibilityChanged?.Invoke(this, EventArgs.Empty);
        }

        void ClearDelegates()
        {
            foreach (var d in _delegates)
                InternalVisibilityChanged -= d;
            _delegates.Clear();
        }

        Inspector _inspector;
        /// <summary>
        /// Records the handlers added through VisibilityChanged so that ClearDelegates can
        /// unsubscribe them.
        /// </summary>
        readonly List<EventHandler<EventArgs>> _delegates;
        private event EventHandler<EventArgs> InternalVisibilityChanged;

    }
}
