using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace PrivaVan.Controls
{
    /// <summary>
    /// The Windows Forms face of the conversation task pane: it hosts a ConversationControl.
    /// </summary>
    public class ConversationHostControl : UserControl
    {
        public ConversationHostControl()
        {
            ElementHost = new ElementHost { Dock = DockStyle.Fill, Child = new ConversationControl() };
            Controls.Add(ElementHost);
        }

        public ElementHost ElementHost { get; }
    }
}
