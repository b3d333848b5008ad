using System.Text;
using System.Windows;

namespace Valradex.Enterprise.Framework
{
    public static class ClipboardHelper
    {
        private const string Header =
            "Version:0.9\r\nStartHTML:{0:0000000000}\r\nEndHTML:{1:0000000000}\r\n" +
            "StartFragment:{2:0000000000}\r\nEndFragment:{3:0000000000}\r\n";
        private const string Prefix = "<html><body>\r\n<!--StartFragment-->";
        private const string Suffix = "<!--EndFragment-->\r\n</body></html>";

        /// <summary>
        /// Puts the HTML, in the clipboard's HTML format with its byte offsets, and the plain text
        /// on the clipboard, so Word's PasteSpecial pastes formatted content.
        /// </summary>
        public static void CopyToClipboard(string html, string plainText)
        {
            var headerLength = string.Format(Header, 0, 0, 0, 0).Length;
            var startFragment = headerLength + Encoding.UTF8.GetByteCount(Prefix);
            var endFragment = startFragment + Encoding.UTF8.GetByteCount(html);
            var endHtml = endFragment + Encoding.UTF8.GetByteCount(Suffix);

            var data = new DataObject();
            data.SetData(DataFormats.Html, string.Format(Header, headerLength, endHtml, startFragment, endFragment) + Prefix + html + Suffix);
            data.SetData(DataFormats.UnicodeText, plainText);
            Clipboard.SetDataObject(data, true);
        }
    }
}
