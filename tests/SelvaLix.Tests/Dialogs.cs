using System.Collections.Generic;
using System.Windows.Forms;

// Windows Forms objects are made and answered on one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SelvaLix.Tests
{
    /// <summary>Answers the message boxes that the code under test shows, so a test does not block.</summary>
    static class Dialogs
    {
        /// <summary>Runs action; each message box it shows is answered with the button whose text holds
        /// answer (closed when there is none). Returns the captions of the boxes shown.</summary>
        public static List<string> Answer(string answer, System.Action action)
        {
            var captions = new List<string>();
            var t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (!f.GetType().FullName.Contains("MessageBox"))
                        continue;
                    captions.Add(f.Text);
                    foreach (Control c in f.Controls)
                        if (c is Button && c.Text.Replace("&", "") == answer)
                        {
                            ((Button)c).PerformClick();
                            return;
                        }
                    f.Close();
                    return;
                }
            };
            t.Start();
            try { action(); }
            finally { t.Stop(); t.Dispose(); }
            return captions;
        }

        /// <summary>Runs action; each file dialog it shows gets path as its file name and is answered
        /// with its Save/Open button (Mono's dialog is a form of plain controls).</summary>
        public static void ChooseFile(string path, System.Action action)
        {
            var t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (!f.GetType().FullName.Contains("DialogForm"))
                        continue;
                    Button ok = null;
                    foreach (Control c in f.Controls)
                    {
                        var name = c as ComboBox;
                        if (name != null && name.DropDownStyle == ComboBoxStyle.DropDown)
                            name.Text = path;
                        if (c is Button && (c.Text == "Save" || c.Text == "Open"))
                            ok = (Button)c;
                    }
                    ok.PerformClick();
                    return;
                }
            };
            t.Start();
            try { action(); }
            finally { t.Stop(); t.Dispose(); }
        }
    }
}
