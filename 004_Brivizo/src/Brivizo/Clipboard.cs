/*
 * Wraps the Windows Forms clipboard to put plain text, or plain text plus RTF and HTML forms, on
 * it and read plain text back.
 */
using System.Windows.Forms;

namespace Brivizo
{
    public static class Clipboard
    {
        public static void SetText(string text)
        {
            System.Windows.Forms.Clipboard.SetText(text);
        }

        public static void SetText(string plainText, string rtfText, string htmlText)
        {
            // CreateDataObject takes HTML first, then plain, then RTF, which differs from this
            // method's own parameter order.
            System.Windows.Forms.Clipboard.SetDataObject(Brivizo.DotNet.ClipboardHelper.CreateDataObject(htmlText, plainText, rtfText));
        }

        public static string GetText()
        {
            return System.Windows.Forms.Clipboard.GetText();
        }
    }
}
