/*
 * Runs StarAudio audiograms from start to finish through Windows Forms, using a simulated
 * listener. Menu writes a .def file and loads it into a Form1. Audio builds a StarAudio bound to
 * that menu. Listen then pumps the message loop and presses the Heard button whenever the current
 * level reaches the listener's threshold, until a test-specific condition holds. Each run is
 * wrapped in Dialogs.Answer, which answers its message boxes and returns their texts in the order
 * shown. The tests then check level tracks, thresholds, the result and .dat files, the
 * masking-noise samples and the results window's drawing, and close the result windows with
 * CloseResults.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WaveLib;
using Xunit;

namespace SelvaLix.Tests
{
    public class StarAudioTests
    {
        /// <summary>
        /// One temp folder shared by these tests. Each test names its .def and result files after
        /// itself, so a run overwrites only its own earlier files.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "selvalix-staraudio");

        // Short tones, a short answer window and one primary reversal keep each track to a few trials.
        static Form1 Menu(string name, int method, params string[] earFreqs)
        {
            Directory.CreateDirectory(Dir);
            // Each earFreqs entry is split at its space into ear and frequency, so "left 1000"
            // becomes a tone line with strEar:left and nFreq:1000 starting at nOrigin 40. Only one
            // button is written, so Buttons[0] is always Heard.
            var lines = new[] { "Methods=" + method, "bRandom=False", "bCatchTrial=False", "nTimer=300", "nDelay=50", "nJitter=0",
                "nInitialStep=20", "nPrimaryStep=10", "nSecondaryStep=5", "nChangeReversals=1", "nStopMode=1", "nStopReversals=2",
                "nMaxLevel=90", "Feedback=none.png", "Buttons=Text:Heard|strCat:1|X:10|Y:10|Width:80|Height:40|FontSize:10|strPic:" }
                .Concat(earFreqs.Select(ef => "PrimaryStims=strType:tone|nFreq:" + ef.Split(' ')[1] + "|nLength:100|nRise:10|nFall:10|nOrigin:40|strEar:"
                    + ef.Split(' ')[0] + "|AmpType:Peak"));
            string def = Path.Combine(Dir, name + ".def");
            // WriteAllLines replaces any earlier .def of the same name.
            File.WriteAllLines(def, lines);
            var menu = new Form1();
            // Failing here stops a test whose .def does not parse, before anything reads def.
            Assert.True(menu.ReadInitFile(def));
            // Audio reads this path back as outfile, so it must be set before Audio is called.
            menu.txtResultFile.Text = Path.Combine(Dir, name + ".txt");
            return menu;
        }

        static StarAudio Audio(Form1 menu)
        {
            // outfile and strInitFile come from the menu just loaded. Listen reads audio.run right
            // after Init, so the run object has to exist already, as the next line checks.
            var audio = new StarAudio(true) { mainmenu = menu, outfile = new FileInfo(menu.txtResultFile.Text), strInitFile = menu.def.strInitFile };
            Assert.NotNull(audio.run);
            return audio;
        }

        // A listener who hears every tone at or above threshold: presses the button, else lets the answer window run out.
        static void Listen(StarAudio audio, int threshold, Func<bool> until)
        {
            // Turns a fixed threshold into a per-stimulus one that ignores the stimulus.
            Listen(audio, s => threshold, until);
        }

        static void Listen(StarAudio audio, Func<Stim, int> threshold, Func<bool> until)
        {
            var heard = (Button)audio.mainmenu.def.Buttons[0];
            // The stopwatch bounds the loop: a run that never reaches until fails with "run
            // stalled" after 60 s instead of hanging the test.
            var clock = Stopwatch.StartNew();
            while (true)
            {
                Assert.True(clock.Elapsed.TotalSeconds < 60, "run stalled");
                // DoEvents lets StarAudio's timers tick and its dialogs run on this thread;
                // without it the run would not advance while the loop polls.
                Application.DoEvents();
                // until is checked before any press, so once the condition holds no further answer
                // is given.
                if (until())
                    return;
                // A press needs an active button and a running answer timer, and the current level
                // must be at or above the threshold for the current stimulus.
                if (audio.bButtons && audio.timer.Enabled && audio.run.nCurrentLevel >= threshold(audio.run.CurrentStim))
                    heard.PerformClick();
                Thread.Sleep(5);
            }
        }

        static void CloseResults()
        {
            // ToList copies the open results windows first, because closing forms while
            // enumerating Application.OpenForms would change the collection under the enumeration.
            Application.OpenForms.OfType<StarResults>().ToList().ForEach(f => f.Close());
            Application.DoEvents();
        }

        [Fact]
        public void AudiogramRunGivesEachStimulusTheMeanOfItsFinalPhaseLevelsOrTheCeilingAndWritesThem()
        {
            // Two stimuli are heard from 30 dB and one never is, so both track endings are
            // exercised in one run.
            Form1 menu = Menu("run", 1, "left 1000", "right 2000", "left 4000");
            string result = menu.txtResultFile.Text;
            // With the old file gone, File.Exists(result) in Listen turns true only once this run
            // writes it.
            File.Delete(result);
            StarAudio audio = Audio(menu);
            var shown = Dialogs.Answer("OK", () =>
            {
                audio.Init();
                // 4000 Hz is not heard at any level
                Func<Stim, int> threshold = s => s.nFreq == 4000 ? 1000 : 30;
                // The first Listen waits for the result file. The second keeps answering until
                // both timers stop, which is when the run has finished and shown "Done".
                Listen(audio, threshold, () => File.Exists(result));
                Listen(audio, threshold, () => !audio.timer2.Enabled && !audio.timer.Enabled);
            });
            // Exactly two boxes are shown, in this order, each answered with OK.
            Assert.Equal(new[] { "Ready?", "Done" }, shown);
            // the tester's Skip (button or key) after "Test Complete" finds nothing to skip
            audio.Skip();
            // 40+ 30+ 20- (final phase, step 5) 25- 30+ 25- 30+: levels after the final-phase reversals are 25 and 30
            Stim[] stims = audio.run.Stims.Cast<Stim>().ToArray();
            // 27.5 is the mean of the final-phase reversal levels, (25 + 30) / 2.
            Assert.All(stims.Take(2), s => Assert.Equal(27.5f, s.fThreshold));
            Assert.All(stims.Take(2), s => Assert.Equal(new[] { 40, 30, 20, 25, 30, 25, 30 }, s.Levels.Cast<int>()));
            // three presentations at the ceiling (nMaxLevel 90) end the track at the ceiling + 10
            Assert.Equal(new[] { 40, 60, 80, 90, 90, 90 }, stims[2].Levels.Cast<int>());
            // 90 + 10 = 100.
            Assert.Equal(100f, stims[2].fThreshold);
            string text = File.ReadAllText(result);
            // The file holds thresholds rounded to whole dB, so 27.5 appears as 28. The count of 2
            // leaves out the 4000 Hz stimulus, whose threshold is 100.
            Assert.Equal(2, text.Split('\n').Count(l => l.Trim() == "Threshold = 28"));
            // Rows are tab separated: ear, frequency, rounded threshold, then 1. Removing \r lets
            // the checks hold with either line ending.
            Assert.Contains("left\t1000\t28\t1\n", text.Replace("\r", ""));
            Assert.Contains("right\t2000\t28\t1\n", text.Replace("\r", ""));
            Assert.Contains("left\t4000\t100\t1\n", text.Replace("\r", ""));
            CloseResults();
            // Closing the results window also disposes the StarAudio form.
            Assert.True(audio.IsDisposed);
            menu.Dispose();
        }

        [Fact]
        public void APressWhileTheTonePlaysIsScoredOnceAndLeavesNoTimeoutForTheNextTone()
        {
            Form1 menu = Menu("during", 1, "left 1000");
            // a 500 ms tone plays for about 600 ms; the answer window from one tone's end would run out in the next tone
            ((Stim)menu.def.PrimaryStims[0]).nLength = 500;
            // These values are set on def after ReadInitFile has run, so they replace what the
            // .def gave.
            menu.def.nDelay = 800;
            menu.def.nTimer = 650;
            string result = menu.txtResultFile.Text;
            File.Delete(result);
            StarAudio audio = Audio(menu);
            var heard = (Button)menu.def.Buttons[0];
            // playing holds the trial count of the tone being timed, and pressed the last trial
            // count answered, so each trial gets at most one press.
            int playing = 0, pressed = 0;
            var tone = new Stopwatch();
            // the listener hears 30 dB and up and presses 300 ms into the tone: a timer ticking in the player's wait loop
            var t = new System.Windows.Forms.Timer { Interval = 10 };
            t.Tick += (s, e) =>
            {
                // The tick acts only while ARSC playback runs, on an unanswered trial, at 30 dB or
                // above.
                if (!audio.player.ibolArscRunning || audio.run.nTrialCount <= pressed || audio.run.nCurrentLevel < 30)
                    return;
                // The first qualifying tick of a new trial starts timing that tone.
                if (playing < audio.run.nTrialCount)
                {
                    playing = audio.run.nTrialCount;
                    tone.Restart();
                }
                else if (tone.ElapsedMilliseconds >= 300)
                {
                    pressed = playing;
                    heard.PerformClick();
                }
            };
            Dialogs.Answer("OK", () =>
            {
                t.Start();
                audio.Init();
                // A threshold of 1000 keeps Listen from pressing, so every press comes from the
                // timer. Listen stops once the results are written.
                Listen(audio, 1000, () => File.Exists(result));
                // Disposing the timer inside the action stops it before Dialogs.Answer returns.
                t.Dispose();
            });
            // the track of a listener who presses after the tone (the first test)
            Assert.Equal(new[] { 40, 30, 20, 25, 30, 25, 30 }, ((Stim)audio.run.Stims[0]).Levels.Cast<int>());
            // The .dat must hold no match of this pattern for the 1000 Hz trials at the pressed
            // levels 30 or 40.
            Assert.DoesNotMatch(@"1000,(30|40),abcdef", File.ReadAllText(Path.ChangeExtension(result, ".dat")));
            CloseResults();
            menu.Dispose();
        }

        [Fact]
        public void TheMaskedRetestPlaysItsNoiseInTheOtherEarAtTenBelowTheThreshold()
        {
            Form1 menu = Menu("masked", 1, "left 1000", "right 1000");
            string result = menu.txtResultFile.Text;
            File.Delete(result);
            StarAudio audio = Audio(menu);
            // noise and threshold are captured together, the first time the player's second signal
            // slot is filled during the run.
            WaveBuffer noise = null;
            float threshold = 0;
            Dialogs.Answer("OK", () =>
            {
                audio.Init();
                // the right ear hears nothing, so the left ear is retested under masking
                Listen(audio, s => s.strEar == "left" ? 50 : 1000, () =>
                {
                    if (noise == null && audio.player.Signals[1] != null)
                    {
                        noise = audio.player.Signals[1];
                        threshold = audio.run.CurrentStim.fThreshold;
                    }
                    return File.Exists(result);
                });
            });
            Assert.Contains("left,1,1000,MASKED", File.ReadAllText(result));
            byte[] bytes = noise.ms.ToArray();
            // Each 8-byte frame holds a 32-bit left sample and then a right one. A largest
            // absolute left value of 0 means the noise is only in the right ear, the one opposite
            // the retested left.
            Assert.Equal(0, Enumerable.Range(0, bytes.Length / 8).Max(i => Math.Abs(BitConverter.ToInt32(bytes, i * 8))));
            // Zero samples are dropped so that silent frames do not lower the RMS.
            double[] right = Enumerable.Range(0, bytes.Length / 8).Select(i => (double)BitConverter.ToInt32(bytes, i * 8 + 4)).Where(v => v != 0).ToArray();
            // The expected RMS scales menu.MaxAmplitude by the dB gap between the truncated
            // threshold minus 10 and menu.CalDb. For example, a threshold of 52.5 is truncated to
            // 52 and aims at 42 dB.
            double level = menu.MaxAmplitude * Math.Pow(10, ((int)threshold - 10 - menu.CalDb) / 20);
            // The measured RMS must lie within 1% of that level.
            Assert.InRange(Math.Sqrt(right.Average(v => v * v)), 0.99 * level, 1.01 * level);
            CloseResults();
            menu.Dispose();
        }

        [Fact]
        public void TheTrialChartStaysInItsPanelWhenTheResultsWindowIsMoved()
        {
            Form1 menu = Menu("chart", 1, "left 1000");
            StarAudio audio = Audio(menu);
            // Init alone opens the results window for this StarAudio; no trial is answered.
            Dialogs.Answer("OK", () => audio.Init());
            StarResults results = Application.OpenForms.OfType<StarResults>().Single(r => r.Star == audio);
            // the tester restores the maximized window and moves it from the screen's corner
            results.WindowState = FormWindowState.Normal;
            results.Location = new Point(200, 150);
            // Refresh and DoEvents let the moved window repaint before its panel is drawn to a
            // bitmap.
            results.Refresh();
            Application.DoEvents();
            // the trial chart's panel is the one below the audiogram's
            Panel chart = results.Controls.OfType<Panel>().OrderBy(p => p.Top).Last();
            // The pixel 5 px inside the panel's lower right corner must be black.
            using (var bmp = new Bitmap(chart.Width, chart.Height))
            {
                chart.DrawToBitmap(bmp, new Rectangle(Point.Empty, chart.Size));
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(chart.Width - 5, chart.Height - 5).ToArgb());
            }
            CloseResults();
            menu.Dispose();
        }

        [Fact]
        public void AppendReadsBackAFileWrittenOnEarlyCloseWithSkippedAndUntestedStimuli()
        {
            Form1 menu = Menu("append", 2, "left 1000", "right 1000", "left 2000");
            string result = menu.txtResultFile.Text;
            File.Delete(result);
            StarAudio audio = Audio(menu);
            // True while an answer is awaited: buttons are active and the answer timer runs.
            Func<bool> pending = () => audio.bButtons && audio.timer.Enabled;
            Dialogs.Answer("OK", () =>
            {
                audio.Init();
                // the first stimulus runs to its threshold; the second is skipped after one answer
                Listen(audio, 30, () => audio.run.nCurrentStim == 1 && audio.run.Levels.Count == 2 && pending());
                // The skip happens while that second answer is pending.
                audio.Skip();
                // Runs on until the third stimulus awaits its first answer, so it ends untested.
                Listen(audio, 30, () => audio.run.nCurrentStim == 2 && pending());
                // closing early still writes the results
                CloseResults();
            });
            Assert.True(File.Exists(result));
            Stim[] first = audio.run.Stims.Cast<Stim>().ToArray();
            // The first stimulus reaches the same 27.5 as in the audiogram test.
            Assert.Equal(27.5f, first[0].fThreshold);

            // The same .def is rewritten and loaded into a new menu, now set to append.
            Form1 again = Menu("append", 2, "left 1000", "right 1000", "left 2000");
            again.chkAppend.Checked = true;
            StarAudio audio2 = Audio(again);
            // Cancel on "Ready?" ends Init after the earlier results have been read, so no further
            // box appears.
            var shown = Dialogs.Answer("Cancel", () => audio2.Init());
            Assert.Equal(new[] { "Ready?" }, shown);
            Stim[] read = audio2.run.PreviousStims.Cast<Stim>().ToArray();
            Assert.Equal(new[] { "left 1000", "right 1000", "left 2000" }, read.Select(s => s.strEar + " " + s.nFreq));
            Assert.All(read, s => Assert.Equal(2, s.nMethod));
            // The file holds rounded thresholds, so 27.5 reads back as 28. The skipped and
            // untested stimuli read back as 0.
            Assert.Equal(new[] { 28f, 0f, 0f }, read.Select(s => s.fThreshold));
            Assert.Equal(new[] { false, true, false }, read.Select(s => s.bSkipped));
            // The first stimulus's responses and levels must read back exactly as they were run.
            Assert.Equal(first[0].Responses.Cast<bool>(), read[0].Responses.Cast<bool>());
            Assert.Equal(first[0].Levels.Cast<int>(), read[0].Levels.Cast<int>());
            Assert.Single(read[1].Responses);
            Assert.Empty(read[2].Responses);
            // Appending leaves the earlier result file beside the new one, with ".old" added to
            // its name.
            Assert.True(File.Exists(result + ".old"));
            menu.Dispose();
            again.Dispose();
        }
    }
}
