/*
 * Fills the DefEditor form through its private controls, saves the definition with its File Save
 * menu item, and reads the file back with Form1.ReadInitFile to compare the resulting Definitions
 * fields, stims and buttons. Helpers reach controls by field name through reflection and show a
 * button's tab before clicking it. The modal file dialog and the complex stim wizard are answered
 * from Windows Forms timers, which tick while the modal loop runs. The first test also loads the
 * saved file into a second editor and expects the same text from its save. The second builds a
 * two-member complex stim and checks the CL repetition and delay settings.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using StarGame;
using WaveLib;
using Xunit;

namespace SelvaLix.Tests
{
    public class DefEditorTests
    {
        /// <summary>
        /// Form1Tests writes into the same temp folder name.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "selvalix-tests");

        static T Get<T>(DefEditor ed, string name)
        {
            // The cast throws InvalidCastException when the field's type does not match T, and a
            // misspelled name gives a NullReferenceException.
            return (T)typeof(DefEditor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ed);
        }

        static void Set(DefEditor ed, params string[] nameText)
        {
            // nameText alternates field name and text, so it must have an even length; each pair
            // sets that control's Text.
            for (int i = 0; i < nameText.Length; i += 2)
                Get<Control>(ed, nameText[i]).Text = nameText[i + 1];
        }

        /// <summary>Clicks a button as the user does: on its tab, which is shown first.</summary>
        static void Click(DefEditor ed, string button)
        {
            var b = Get<Button>(ed, button);
            Control page = b.Parent;
            // Walks up the parents to the enclosing TabPage; the button must sit on one.
            while (!(page is TabPage))
                page = page.Parent;
            Get<TabControl>(ed, "tabControl1").SelectedTab = (TabPage)page;
            // Its tab is selected first because PerformClick does not click a button that cannot
            // be selected, as on a hidden tab.
            b.PerformClick();
        }

        static void Check(DefEditor ed, params string[] names)
        {
            foreach (string name in names)
                Get<CheckBox>(ed, name).Checked = true;
        }

        static void Choose(DefEditor ed, string radio)
        {
            Get<RadioButton>(ed, radio).Checked = true;
        }

        /// <summary>Runs action and answers the file dialog it opens with text in its File name box.
        /// Open is clicked after two seconds: Mono's dialog hangs when it closes while it is still making
        /// the thumbnails of pictures in its folder.</summary>
        static void PickFiles(string text, System.Action action)
        {
            // The timer ticks every 50 ms while action blocks in the modal dialog, since the modal
            // loop still dispatches timer messages.
            var t = new Timer { Interval = 50 };
            int ticks = 0;
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    // Ticks are counted only while a dialog form is open, because of the
                    // short-circuit; Open is clicked on the 40th, 40 × 50 ms = 2 seconds later.
                    if (!f.GetType().FullName.Contains("DialogForm") || ++ticks < 40)
                        continue;
                    foreach (Control c in f.Controls)
                        if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                            c.Text = text;
                    foreach (Control c in f.Controls)
                        if (c is Button && c.Text == "Open")
                        {
                            // The timer stops before the click, so no later tick acts on the
                            // dialog while it closes.
                            t.Stop();
                            ((Button)c).PerformClick();
                            return;
                        }
                }
            };
            t.Start();
            // The timer is stopped and disposed even when action throws.
            try { action(); }
            finally { t.Stop(); t.Dispose(); }
        }

        /// <summary>Saves through File, Save to file (the editor's file name, so no dialog) and reads it
        /// with the menu.</summary>
        static Form1 SaveAndRead(DefEditor ed, string file)
        {
            // Setting strFile gives FileSave a name to write to without asking.
            typeof(DefEditor).GetField("strFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ed, file);
            Get<MenuItem>(ed, "FileSave").PerformClick();
            ed.Close();
            // A fresh Form1 reads the file, so nothing carries over from the editor.
            var menu = new Form1();
            Assert.True(menu.ReadInitFile(file));
            return menu;
        }

        static void SameStims(IList expected, IList actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            // For every index, every public Stim field except the four named is compared with
            // object.Equals, which handles nulls and compares boxed values by value; the message
            // names the index and field.
            for (int i = 0; i < expected.Count; i++)
                foreach (FieldInfo f in typeof(Stim).GetFields())
                    if (f.Name != "strText" && f.Name != "buffer" && f.Name != "Responses" && f.Name != "Levels")
                        Assert.True(Equals(f.GetValue(expected[i]), f.GetValue(actual[i])), i + " " + f.Name);
        }

        [Fact]
        public void ADefinitionEnteredInTheEditorIsReadBackByTheMenuAndReloaded()
        {
            Directory.CreateDirectory(Dir);
            string file = Path.Combine(Dir, "editor.def");
            string pics = Path.Combine(Dir, "pics");
            Directory.CreateDirectory(pics);
            // Two 4 by 3 pictures serve as the feedback files chosen later.
            foreach (string pic in new[] { "a.png", "b.png" })
                new Bitmap(4, 3).Save(Path.Combine(pics, pic));

            var ed = new DefEditor();
            ed.Show();
            // The editor's texts become numbers in the file: "Across Primary" gives nAdaptType 3,
            // "70" in Method gives Methods of {2}, "Both" gives nStopMode 2, and "1 Step every X
            // Trials" gives nGameDelayType 1, as the asserts below expect.
            Set(ed, "PrimaryOrder", "Fixed", "SecondaryOrder", "RandomTrial", "MaxLevel", "90", "MaxTrials", "50",
                "GameDelayType", "1 Step every X Trials", "GameDelay", "2", "Timer", "3000", "ISI", "1500", "Jitter", "100",
                "CatchTrials", "True", "CatchLength", "400", "CatchFreq", "10", "Interval", "True", "cmbMixSecondary", "Mix",
                "Adaptive", "Across Primary", "Method", "70", "OnCorrect", "Increase Level", "PrimaryStep", "8",
                "SecondaryStep", "2", "StopMode", "Both", "StandardError", "2.25", "NumOfReversals", "3", "NumOfStopReversals", "7",
                "txtResults", "response", "txtFeedX", "20", "txtFeedY", "30", "txtFeedWid", "400", "txtFeedHgt", "300");
            Choose(ed, "ResPerf");
            // Together with txtResults these give listRes in the order perf, ear, primarystim,
            // response.
            Check(ed, "ResEar", "ResPrimary");

            Choose(ed, "rdoPsPulse");
            // For a pulse, "20/30" in PS3 splits into nRise 20 and nFall 30, PS4 becomes nInterval
            // 50, PS5 nOrigin 60, and "Left" is lowercased for strEar.
            Set(ed, "PS1txt", "1000", "PS2txt", "500", "PS3txt", "20/30", "PS4txt", "50", "PS5txt", "60", "PS6txt", "Left", "PS7txt", "2", "PS8txt", "hi");
            Click(ed, "btnPSAdd");
            Choose(ed, "rdoPsWav");
            // Choosing a wave stim shows the Browse button and hides PS5txt.
            Assert.True(Get<Button>(ed, "btnPSBrowse").Visible);
            Assert.False(Get<TextBox>(ed, "PS5txt").Visible);
            // For a wave, PS1 to PS4 hold the file, info, desired response and origin (55).
            Set(ed, "PS1txt", "ba.wav", "PS2txt", "cons", "PS3txt", "3", "PS4txt", "55", "PS6txt", "right", "tbAttenuate", "6.5");
            Choose(ed, "rdRms");
            Click(ed, "btnPSAdd");
            // The expected order, wave before pulse, shows that btnPrimaryUp moved the wave stim,
            // added second, above the pulse.
            Click(ed, "btnPrimaryUp");
            Choose(ed, "rdoSsNbn");
            // For a noise band, the single SS3 value sets both nRise and nFall to 10, and SS4 sets
            // nOctave 3.
            Set(ed, "SS1txt", "2000", "SS2txt", "300", "SS3txt", "10", "SS4txt", "3", "SS5txt", "45", "SS6txt", "both");
            Click(ed, "btnSSAdd");

            Set(ed, "BtnText", "1", "BtnResponseCat", "1", "BtnXSize", "100", "BtnYSize", "60", "BtnXLoc", "10", "BtnYLoc", "20", "BtnFontSize", "14.5");
            Click(ed, "BtnAdd");
            // The second button changes only text, category and X, so it keeps the first button's
            // size 100 by 60 and Y of 20.
            Set(ed, "BtnText", "Go", "BtnResponseCat", "respond", "BtnXLoc", "120");
            Click(ed, "BtnAdd");
            // Both quoted paths go in one File name box; the definition keeps only the file names,
            // plus the folder in strFeedbackDir.
            PickFiles("\"" + Path.Combine(pics, "a.png") + "\" \"" + Path.Combine(pics, "b.png") + "\"", () => Click(ed, "btnFeedbackAdd"));

            var menu = SaveAndRead(ed, file);
            Definitions d = menu.def;
            // "Fixed" gives bRandom false, and "RandomTrial" is stored lowercased.
            Assert.False(d.bRandom);
            Assert.Equal("randomtrial", d.strSecondaryOrder);
            Assert.Equal(new[] { 90, 50, 1, 2, 3000, 1500, 100, 400, 10 },
                new[] { d.nMaxLevel, d.nNumberOfTrials, d.nGameDelayType, d.nGameDelay, d.nTimer, d.nDelay, d.nJitter, d.nCatchLength, d.nCatchFreq });
            Assert.True(d.bCatchTrial && d.bInterval && d.bMixSecondary && d.bBandwidth);
            Assert.Equal(new[] { 3, 8, 2, 2, 3, 7 }, new[] { d.nAdaptType, d.nPrimaryStep, d.nSecondaryStep, d.nStopMode, d.nChangeReversals, d.nStopReversals });
            Assert.Equal(new ArrayList { 2 }, d.Methods);
            Assert.Equal(2.25, d.dwStdErrVal);
            Assert.Equal(new ArrayList { "perf", "ear", "primarystim", "response" }, d.listRes);
            Assert.Equal(new Point(20, 30), d.FeedbackLoc);
            Assert.Equal(new Point(400, 300), d.FeedbackSize);
            Assert.Equal(new ArrayList { "a.png", "b.png" }, d.Feedback);
            Assert.Equal(pics, d.strFeedbackDir);

            var wave = new Stim { strType = "wave", strFile = "ba.wav", strInfo = "cons", strDesiredResponse = "3", nOrigin = 55,
                strEar = "right", AmpType = AmplificationTypes.RMS, attenuation = 6.5f, strStimDirectory = "" };
            var pulse = new Stim { strType = "pulse", nFreq = 1000, nLength = 500, nRise = 20, nFall = 30, nInterval = 50, nOrigin = 60,
                strEar = "left", strDesiredResponse = "2", strInfo = "hi", strStimDirectory = "", AmpType = AmplificationTypes.Peak };
            SameStims(new[] { wave, pulse }, d.PrimaryStims);
            var nbn = new Stim { strType = "nbn", nFreq = 2000, nLength = 300, nRise = 10, nFall = 10, nOctave = 3, nOrigin = 45,
                strEar = "both", strStimDirectory = "", AmpType = AmplificationTypes.RMS };
            SameStims(new[] { nbn }, d.SecondaryStims);

            Assert.Equal(2, d.Buttons.Count);
            var one = (Button)d.Buttons[0];
            Assert.Equal("1", one.Text);
            Assert.Equal(new Rectangle(10, 20, 100, 60), one.Bounds);
            Assert.Equal(14.5f, one.Font.Size);
            var go = (Button)d.Buttons[1];
            Assert.Equal("respond", ((ButtonTag)go.Tag).strCat);
            Assert.Equal(new Rectangle(120, 20, 100, 60), go.Bounds);

            // loaded into the editor again and saved, the file is the same
            string text = File.ReadAllText(file);
            // With strInitFile set, the editor opened with mainmenu loads that file, as its
            // Adaptive text and two primary stims show.
            menu.def.strInitFile = file;
            var ed2 = new DefEditor { mainmenu = menu };
            ed2.Show();
            Assert.Equal("Across Primary", Get<ComboBox>(ed2, "Adaptive").Text);
            Assert.Equal(2, Get<ListView>(ed2, "listPrimary").Items.Count);
            // Deleting the file first means the comparison below sees a file the second editor
            // wrote.
            File.Delete(file);
            Get<MenuItem>(ed2, "FileSave").PerformClick();
            ed2.Close();
            Assert.Equal(text, File.ReadAllText(file));
            // the menu re-read the file it had loaded
            Assert.NotSame(d, menu.def);
            Assert.Equal(2, menu.def.Feedback.Count);
        }

        [Fact]
        public void AComplexStimFromTheWizardAndTheCLTabAreSavedForTheRuns()
        {
            Directory.CreateDirectory(Dir);
            string file = Path.Combine(Dir, "complex.def");
            var ed = new DefEditor();
            ed.Show();
            Get<CheckBox>(ed, "chkCL").Checked = true;
            // With chkCL checked, CLReps and CLIsi win over Reps and ISI: the file gets nReps 3
            // and nDelay 700.
            Set(ed, "CLReps", "3", "Reps", "9", "CLIsi", "700", "ISI", "2000");

            // the wizard is modal: it is filled in and closed from a timer
            var t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (!(f is ComplexWizard))
                        continue;
                    // Stopping at once keeps later ticks from acting on the wizard while it is
                    // filled in.
                    t.Stop();
                    System.Func<string, Control> w = name => (Control)typeof(ComplexWizard)
                        .GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    w("txtTotalLength").Text = "1500";
                    w("cmbList").Text = "Secondary";
                    w("txtFreq").Text = "500";
                    w("txtPhase").Text = "90";
                    w("txtStop").Text = "1500";
                    ((CheckBox)w("chkAdapt")).Checked = true;
                    ((Button)w("btnAddMember")).PerformClick();
                    // The second member changes only type, octave, start and adapt; the other
                    // boxes keep the first member's texts.
                    w("cmbType").Text = "nbn";
                    w("txtOctave").Text = "3";
                    w("txtStart").Text = "500";
                    ((CheckBox)w("chkAdapt")).Checked = false;
                    ((Button)w("btnAddMember")).PerformClick();
                    ((Button)w("btnOK")).PerformClick();
                    return;
                }
            };
            t.Start();
            // The click blocks while the wizard is open and returns after the timer presses OK.
            Click(ed, "btnComplexAdd");
            t.Dispose();
            Assert.Single(Get<TreeView>(ed, "treeComplex").Nodes);

            var menu = SaveAndRead(ed, file);
            Definitions d = menu.def;
            Assert.True(d.bCL);
            Assert.Equal(3, d.nReps);
            Assert.Equal(700, d.nDelay);
            // Assert.Single returns the only secondary stim, and IsType checks and casts it to
            // ComplexStim.
            var c = Assert.IsType<ComplexStim>(Assert.Single(d.SecondaryStims));
            Assert.Equal(1500, c.nTotalLength);
            Assert.Equal(2, c.nNumberOfStims);
            var tone = (Stim)c.listStims[0];
            var nbn = (Stim)c.listStims[1];
            Assert.Equal(new object[] { "tone", 500, 90, 0, 1500, true }, new object[] { tone.strType, tone.nFreq, tone.nInitialPhase, tone.nStart, tone.nStop, tone.bAdapt });
            Assert.Equal(new object[] { "nbn", 3, 500, false }, new object[] { nbn.strType, nbn.nOctave, nbn.nStart, nbn.bAdapt });
            Assert.True(tone.bIsComplexMember && nbn.bIsComplexMember);
        }
    }
}
