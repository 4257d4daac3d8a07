/*
 * When clicked, runs the base click handling and then opens the link's target through the
 * operating system shell.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;

namespace MediaConverterPCApp.Windows
{
    public class HyperlinkWeb : Hyperlink
    {
        protected override void OnClick()
        {
            base.OnClick();
            using Process p = new Process();
            // Shell execution lets the system's default handler open a URL.
            p.StartInfo = new ProcessStartInfo()
            {
                FileName = NavigateUri.AbsoluteUri,
                UseShellExecute = true
            };
            p.Start();
        }
    }
}
