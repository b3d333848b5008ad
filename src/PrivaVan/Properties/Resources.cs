using System.Drawing;

namespace PrivaVan.Properties
{
    /// <summary>
    /// The ribbon's images, embedded from Resources/Images. The art is missing: each is a blank
    /// placeholder of the icon's size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Icon_40 => Load("Icon_40");

        internal static Bitmap Icon_40_disabled => Load("Icon_40_disabled");

        internal static Bitmap Icon_tracked_email => Load("Icon_tracked_email");

        internal static Bitmap salesforce => Load("salesforce");

        internal static Bitmap salesforce_gray => Load("salesforce_gray");

        internal static Bitmap icon_insert_file_link => Load("icon_insert_file_link");

        internal static Bitmap icon_select_file => Load("icon_select_file");

        internal static Bitmap icon_select_template => Load("icon_select_template");

        internal static Bitmap icon_save_template => Load("icon_save_template");

        internal static Bitmap icon_send_later => Load("icon_send_later");

        private static Bitmap Load(string name)
        {
            // GDI+ reads from the stream for the bitmap's whole life, so it stays open.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("PrivaVan.Resources.Images." + name + ".png"));
        }
    }
}
