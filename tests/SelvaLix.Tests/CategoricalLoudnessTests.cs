/*
 * End-to-end tests of the categorical loudness test, driven through the main menu window. Run
 * writes a .def file, loads it and presses Start, then answers on the listener's panel each time
 * its prompt turns yellow, with a simulated listener built on Rate. The tests check the minimum,
 * maximum and level-rating table in the results file, the ceiling calibration sets for the
 * maximum, the played level of each stimulus, that closing during the delay shows nothing more,
 * and that a graph file of twelve runs loads without an exception.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SelvaLix.Tests
{
    public class CategoricalLoudnessTests
    {
        /// <summary>
        /// The stimulus line the tests share; each test appends the ear, and may add further fields
        /// after a |.
        /// </summary>
        const string Tone = "PrimaryStims=strType:tone|nFreq:1000|nLength:20|nRise:5|nFall:5|nOrigin:60|AmpType:Peak|strEar:";

        /// <summary>The button (0 too loud … 10 not heard) a listener gives a level: heard from threshold,
        /// too loud from tooLoud, rated from 5 to 45 units in between.</summary>
        static int Rate(double level, double threshold, double tooLoud)
        {
            // Example with threshold 30 and tooLoud 90: level 57.5 gives 5 + 27.5 × 40 / 55 = 25
            // units and button 10 − 5 = 5, and level 30 gives 5 units and button 9.
            if (level < threshold) return 10;
            if (level >= tooLoud) return 0;
            double units = Math.Min(45, 5 + (level - threshold) * 40 / 55);
            return 10 - (int)Math.Round(units / 5);
        }

        /// <summary>Starts the .def from the menu's Start button and answers on the listener's panel with
        /// listener(level) until done() holds; returns the test's window and the results file.</summary>
        static CategoricalLoudness Run(Form1 menu, string defText, Func<double, int> listener, Func<CategoricalLoudness, bool> done, out string result)
        {
            string dir = Path.Combine(Path.GetTempPath(), "selvalix-tests");
            Directory.CreateDirectory(dir);
            string def = Path.Combine(dir, "cl.def");
            File.WriteAllText(def, "bCL=True\nbRandom=False\nnDelay=10\n" + defText);
            result = Path.Combine(dir, "cl-result.txt");
            File.Delete(result);
            menu.txtResultFile.Text = result;
            Assert.True(menu.ReadInitFile(def));
            menu.Show();
            CategoricalLoudness cl = null;
            Dialogs.Answer("OK", () =>
            {
                ((Button)menu.Controls["btnStart"]).PerformClick();
                cl = Application.OpenForms.OfType<CategoricalLoudness>().Last();
                Assert.False(menu.Visible);
                var panel = Application.OpenForms.OfType<CatLoudUser>().Last();
                var respond = panel.Controls["lblRespond"];
                var level = cl.Controls["txtLevel"];
                // done is checked before each answer, so a predicate that already holds ends the
                // run with no answer given. Reaching 200 answers fails the test instead of looping
                // without end.
                for (int answers = 0; !done(cl); answers++)
                {
                    Assert.True(answers < 200, "the run does not end");
                    var wait = Stopwatch.StartNew();
                    // DoEvents keeps the window's messages flowing while the loop waits up to 5 s
                    // for lblRespond to turn yellow, the sign that an answer is wanted.
                    while (respond.BackColor != Color.Yellow && wait.ElapsedMilliseconds < 5000)
                        Application.DoEvents();
                    Assert.Equal(Color.Yellow, respond.BackColor);
                    int answer = listener(double.Parse(level.Text, CultureInfo.CurrentCulture));
                    // Each answer button carries its number as an int Tag, and Single requires
                    // exactly one button to match the listener's answer.
                    panel.Controls.OfType<Button>().Single(b => (int)b.Tag == answer).PerformClick();
                }
            });
            return cl;
        }

        [Fact]
        public void Phase0FindsMinAndMaxAndTheResultsGetTheLevelRatingTable()
        {
            // The listener hears from 30 dB on the first ascent and from 32.5 dB after: the minimum is the
            // level two of the three readings agree on.
            int ascents = 0;
            bool lastNotHeard = false;
            Func<double, int> listener = level =>
            {
                int b = Rate(level, ascents == 0 ? 30 : 32.5, 90);
                // A heard answer right after a not-heard one ends an ascent; after the first
                // ascent the threshold moves from 30 to 32.5.
                if (lastNotHeard && b != 10) ascents++;
                lastNotHeard = b == 10;
                return b;
            };
            var menu = new Form1();
            string result;
            // The run is over once the results writer is closed and its BaseStream is null; by
            // then the menu must show again.
            var cl = Run(menu, Tone + "both\n", listener, c => c.output.BaseStream == null, out result);
            cl.Close();
            Assert.True(menu.Visible);

            string[] lines = File.ReadAllLines(result);
            Assert.Contains("Min: 32.5, Max: 87.5", lines);
            int table = Array.IndexOf(lines, "Signal Level (dB),Loudness Assigned (1-50)");
            Assert.Equal("%Stim complete: 1000  tone", lines[table - 1]);
            var rows = lines.Skip(table + 1).TakeWhile(l => l.Length > 0)
                .Select(l => l.Split(',').Select(x => double.Parse(x, CultureInfo.CurrentCulture)).ToArray()).ToArray();
            // the ends come from phase 0, with 5 and 45 units; phase 1 adds four levels and phase 2 their midpoints
            Assert.Equal(new[] { 32.5, 5 }, rows.First());
            Assert.Equal(new[] { 87.5, 45 }, rows.Last());
            Assert.True(rows.Length >= 11);
            Assert.Equal(rows.Select(r => r[0]).OrderBy(x => x), rows.Select(r => r[0]));
            // With threshold 32.5 and tooLoud 90, Rate gives 32.5 button 9 (5 units) and 87.5
            // button 1 (45 units), the two end rows. Each inner row must hold (10 − button) × 5
            // for its level.
            foreach (var r in rows.Skip(1).Take(rows.Length - 2))
                Assert.Equal((10 - Rate(r[0], 32.5, 90)) * 5, r[1]);
        }

        [Fact]
        public void MaxStopsAtTheCeilingOfTheStimulusEarsCalibrationElseAtCalDb()
        {
            // Right ear calibrated up to about 78.26 dB at 1000 Hz, left up to about 95.2 dB; without a
            // calibration the ceiling is CalDb. This listener never says too loud.
            var menu = new Form1();
            // Cal gives an ear the same value for every index 0 to 1000. The right ear's result is
            // compared with GetMax(1000) formatted as a float, and a menu without calibration must
            // stop at its CalDb.
            menu.LeftCal = Cal(-42);
            menu.RightCal = Cal(-58.9);
            Assert.Equal(((float)menu.RightCal.GetMax(1000)).ToString(), FindMax(menu, "right"));
            Assert.Equal("95.7", FindMax(new Form1 { CalDb = 95.7 }, "left"));
        }

        [Fact]
        public void EachStimulusPlaysAtItsOwnAmplificationTypeAndAttenuation()
        {
            // The second tone is RMS with 10 dB attenuation: each time it plays, its samples' RMS is
            // the amplitude of its level less 10 dB, as the first (Peak, unattenuated) tone is rated.
            var menu = new Form1();
            var ratios = new System.Collections.Generic.List<double>();
            Func<double, int> listener = level =>
            {
                var cl = Application.OpenForms.OfType<CategoricalLoudness>().Last();
                if (cl.Controls["txtPrimary"].Text.StartsWith("2000"))
                    ratios.Add(Rms(cl.player.Signals[0].ms) / menu.GetV2(level - 10, 2000, "both"));
                return Rate(level, 30, 90);
            };
            string second = Tone.Replace("1000", "2000").Replace("Peak", "RMS") + "both|attenuation:10\n";
            string result;
            Run(menu, Tone + "both\n" + second, listener, c => ratios.Count >= 3, out result).Close();
            foreach (double ratio in ratios)
                Assert.InRange(ratio, 0.98, 1.02);
        }

        [Fact]
        public void ClosingTheWindowDuringTheDelayPlaysNothingMore()
        {
            int answers = 0;
            string result;
            // After one answer Run returns, and the window is closed during its delay. Pumping
            // messages for 1 s gives any pending step the chance to run, and the test expects
            // nothing to be shown.
            var cl = Run(new Form1(), "nDelay=300\n" + Tone + "both\n", level => { answers++; return 5; }, c => answers == 1, out result);
            var shown = Dialogs.Answer("OK", () =>
            {
                cl.Close();
                var wait = Stopwatch.StartNew();
                while (wait.ElapsedMilliseconds < 1000)
                    Application.DoEvents();
            });
            Assert.Empty(shown);
        }

        static double Rms(MemoryStream ms)
        {
            byte[] b = ms.ToArray();
            double sum = 0;
            int n = 0;
            // Samples are read as 4-byte integers, and zeros are skipped so silence does not lower
            // the RMS. A stream with no nonzero sample gives 0 / 0, which is NaN.
            for (int i = 0; i + 4 <= b.Length; i += 4)
            {
                double v = BitConverter.ToInt32(b, i);
                if (v != 0) { sum += v * v; n++; }
            }
            return Math.Sqrt(sum / n);
        }

        [Fact]
        public void LoadGraphDrawsAGraphFileOfMoreThanTenRuns()
        {
            string grp = Path.Combine(Path.GetTempPath(), "selvalix-tests", "twelve.grp");
            Directory.CreateDirectory(Path.GetDirectoryName(grp));
            // Twelve blocks, each a blank line followed by three level,value lines; in the last
            // line the value runs from 40 to 51.
            File.WriteAllText(grp, string.Concat(Enumerable.Range(0, 12).Select(k => "\n40,10\n60,25\n80," + (40 + k) + "\n")));
            var errors = new System.Collections.Generic.List<Exception>();
            // Exceptions raised in the window's event handlers reach ThreadException rather than
            // the test, so they are collected here and checked afterwards.
            System.Threading.ThreadExceptionEventHandler caught = (s, e) => errors.Add(e.Exception);
            Application.ThreadException += caught;
            try
            {
                string result;
                var cl = Run(new Form1(), Tone + "both\n", level => 10, c =>
                {
                    // The done predicate presses Load Graph with this file chosen and returns
                    // true, so the run ends before any answer is given.
                    Dialogs.ChooseFile(grp, () => ((Button)c.Controls["btnLoadGraph"]).PerformClick());
                    return true;
                }, out result);
                cl.Close();
            }
            finally { Application.ThreadException -= caught; }
            Assert.Empty(errors);
        }

        static string FindMax(Form1 menu, string ear)
        {
            string result;
            // tooLoud 200 is never reached, so only the ceiling can set the maximum; the run ends
            // once txtMax is filled.
            var cl = Run(menu, Tone + ear + "\n", level => Rate(level, 30, 200), c => c.Controls["txtMax"].Text.Length > 0, out result);
            Assert.Equal("30", cl.Controls["txtMin"].Text);
            string max = cl.Controls["txtMax"].Text;
            cl.Close();
            return max;
        }

        static ChirpCal Cal(double db)
        {
            var cal = new ChirpCal();
            cal.Init();
            for (int f = 0; f <= 1000; f++)
                cal.Cal.Add(db);
            return cal;
        }
    }
}
