/*
 * Runs Star, the game-window test, through the menu's Start button. Menu writes a .def from
 * Common, the feedback folder and each test's lines, writes a small feedback picture, loads the
 * .def and shows the menu. Start clicks btnStart and takes the newest Star form. Answer waits for
 * the response timer, clicks a category button and waits for timer3 to stop. Key delivers
 * keystrokes to the game window. Finish closes Star, checks that the menu is visible again and
 * returns the result and .dat text for the assertions on rows, summaries, buffers and dialogs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using StarGame;
using Xunit;

namespace SelvaLix.Tests
{
    /// <summary>Star runs started from the menu's Start button, answered through the game window's buttons.</summary>
    public class StarTests
    {
        /// <summary>
        /// A folder of its own, apart from the one StarAudioTests uses.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "selvalix-star-tests");

        // short tones and delays, so each run takes a few seconds (Star waits 2 s before the first trial)
        static readonly string[] Common = {
            "nDelay=50", "nTimer=60000", "nGameDelayType=1", "bSingleScreen=True",
            "Feedback=pic.png", "FeedbackLoc=0,0", "FeedbackSize=80,60" };

        static string Tone(int freq, string desired, string extra = "")
        {
            // extra is appended after the defaults. The catch-floor test passes nOrigin:-20 this
            // way, and its assertion shows the later value is the one used.
            return "strType:tone|nFreq:" + freq + "|nLength:60|nRise:5|nFall:5|nOrigin:60|strEar:both|AmpType:Peak|strDesiredResponse:" + desired + extra;
        }

        static string Btn(string cat, int x)
        {
            // Text and category are both cat. Y 70 puts the button below the 60-pixel-high
            // feedback picture at 0,0.
            return "Buttons=Text:" + cat + "|strCat:" + cat + "|X:" + x + "|Y:70|Width:40|Height:30";
        }

        /// <summary>A menu holding the .def made of lines, its result file in the test folder.</summary>
        static Form1 Menu(string name, params string[] lines)
        {
            Directory.CreateDirectory(Dir);
            // The 8x6 PNG is what Feedback=pic.png in strFeedbackDir points to.
            using (var pic = new Bitmap(8, 6))
                pic.Save(Path.Combine(Dir, "pic.png"), ImageFormat.Png);
            string def = Path.Combine(Dir, name + ".def");
            File.WriteAllLines(def, Common.Concat(new[] { "strFeedbackDir=" + Dir }).Concat(lines));
            var menu = new Form1();
            menu.txtResultFile.Text = Path.Combine(Dir, name + ".txt");
            // Deleting any earlier file makes the text read in Finish come from this run only.
            File.Delete(menu.txtResultFile.Text);
            Assert.True(menu.ReadInitFile(def));
            // The menu must be shown: Star hides it on start, and Finish checks that it is visible
            // again.
            menu.Show();
            return menu;
        }

        /// <summary>Presses Start (the Ready? box is answered by the caller) and returns the running Star.</summary>
        static Star Start(Form1 menu)
        {
            ((Button)menu.Controls["btnStart"]).PerformClick();
            // Last picks the newest Star, since earlier tests' forms may still be listed.
            return Application.OpenForms.OfType<Star>().Last();
        }

        internal static void WaitUntil(Func<bool> done)
        {
            // 20 s deadline for every wait in these tests.
            DateTime until = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                Assert.True(DateTime.Now < until, "timed out");
                // DoEvents lets Star's timers and windows run while the test waits on the same
                // thread.
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        static void Click(Form1 menu, string cat)
        {
            // The button's Tag is a ButtonTag carrying its category. First throws if no button has
            // cat.
            menu.def.Buttons.Cast<Button>().First(b => ((ButtonTag)b.Tag).strCat == cat).PerformClick();
        }

        /// <summary>Waits for the trial to be presented (the response timer runs), clicks the button of category cat
        /// and waits until the answer is scored (timer3 waits for the end of the stimulus).</summary>
        static void Answer(Form1 menu, Star star, string cat)
        {
            WaitUntil(() => star.timer.Enabled);
            Click(menu, cat);
            WaitUntil(() => !star.timer3.Enabled);
        }

        /// <summary>A key pressed in the child's game window.</summary>
        static void Key(char c)
        {
            Form game = Application.OpenForms.OfType<GameForm>().Last();
            // OnKeyPress is protected, so it is called through reflection on the game form, which
            // runs its KeyPress handling as if the key had been typed.
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(game, new object[] { new KeyPressEventArgs(c) });
        }

        /// <summary>Closes Star (the menu shows again) and returns the result file and the .dat file.</summary>
        static string[] Finish(Form1 menu, Star star)
        {
            star.Close();
            Assert.True(menu.Visible);
            menu.Close();
            // The .dat path is the result path with ".dat" appended, not with its extension
            // replaced.
            return new[] { File.ReadAllText(menu.txtResultFile.Text), File.ReadAllText(menu.txtResultFile.Text + ".dat") };
        }

        [Fact]
        public void FixedRunScoresAnswersAgainstTheDesiredResponsesAndWritesRowsAndSummary()
        {
            // perf neither first nor second in listRes: the summary columns and its Perf figure follow the names
            Form1 menu = Menu("fixed", "nAdaptType=0", "bRandom=False",
                "listRes=primarystim", "listRes=ear", "listRes=perf",
                "PrimaryStims=" + Tone(500, "low"), "PrimaryStims=" + Tone(2000, "high"),
                Btn("low", 0), Btn("high", 50));
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                Assert.False(menu.Visible);
                // Both answers are "low": right for the 500 Hz tone and wrong for the 2000 Hz
                // tone.
                Answer(menu, star, "low");
                Answer(menu, star, "low");
            });
            Assert.Equal(new[] { "Ready?", "Done" }, boxes);
            string[] files = Finish(menu, star);

            Assert.Contains("%FIXED", files[0]);
            // Each row holds the frequency, level 60, and then the desired and actual answers with
            // 1 or 0 for correct: low,low,1 and then high,low,0.
            Assert.Matches(@"\n500,60,[^\n]*,low,low,1,9,9,3\r?\n2000,60,[^\n]*,high,low,0,9,9,3\r?\n", files[0]);
            // The summary is taken from the second row onward.
            string summary = files[0].Substring(files[0].IndexOf("2000,60"));
            Assert.Contains("%Primary Stim,Ear,PERF,", summary);
            Assert.Contains("2 Items in list", summary);
            // 500 Hz scores 100.0 percent. 2000 Hz scores 0, which the pattern accepts written as
            // 0 or .0.
            Assert.Contains("%,tone 500,both,100.0", summary);
            Assert.Matches(@"%,tone 2000,both,\.?0\r?\n", summary);
            // the .dat pairs each answer with the desired response of the stimulus answered
            Assert.Matches(@"Actual,Desired,Correct\r?\nlow,low,Correct\r?\nlow,high,Incorrect", files[1]);
        }

        [Fact]
        public void AdaptiveRunEndsItsTrackWithTheMeanOfTheFinalPhaseLevels()
        {
            // 50% track, 10 dB then 5 dB after the first reversal, ended by 2 more reversals; a right answer lowers
            // the level (bBandwidth). With a cue before each trial.
            Form1 menu = Menu("adaptive", "nAdaptType=1", "Methods=1", "bBandwidth=True", "bRandom=False",
                "nPrimaryStep=10", "nSecondaryStep=5", "nChangeReversals=1", "nStopMode=1", "nStopReversals=2",
                "bCue=True", "nIntervalSpace=50", "listRes=primarystim", "listRes=perf",
                "PrimaryStims=" + Tone(1000, "1"), Btn("1", 0), Btn("0", 50));
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                // The desired answer is 1, so the answers alternate right and wrong: 60 correct,
                // 50 wrong, 55 correct, 50 wrong, 55 correct.
                foreach (string cat in new[] { "1", "0", "1", "0", "1" })
                    Answer(menu, star, cat);
            });
            Assert.Equal(new[] { "Ready?", "Done" }, boxes);
            string[] files = Finish(menu, star);

            string[] rows = files[0].Split('\n').Where(l => l.StartsWith("1000,")).ToArray();
            // The levels step down 10 once and then move in 5 dB steps after the first reversal.
            Assert.Equal(new[] { "60", "50", "55", "50", "55" }, rows.Select(r => r.Split(',')[1]));
            // The ninth column marks each trial; the last one carries C.
            Assert.Equal(new[] { "+", "-", "+", "-", "C" }, rows.Select(r => r.Split(',')[8]));
            // 52.5 equals the mean of 50, 55, 50 and 55.
            Assert.Contains("%,tone 1000,Threshold: 52.5  SD: 5", files[0]);
            // The .dat lines read actual, desired, correct.
            Assert.Matches(@"1,1,Correct\r?\n0,1,Incorrect\r?\n1,1,Correct", files[1]);
        }

        [Fact]
        public void AnAdaptAcrossPrimariesTrackIsListedUnderItsPrimary()
        {
            // The same settings and answers as the adaptive test, with nAdaptType 3. The summary
            // line must still appear under tone 1000.
            Form1 menu = Menu("across", "nAdaptType=3", "Methods=1", "bBandwidth=True", "bRandom=False",
                "nPrimaryStep=10", "nSecondaryStep=5", "nChangeReversals=1", "nStopMode=1", "nStopReversals=2",
                "listRes=primarystim", "PrimaryStims=" + Tone(1000, "1"), Btn("1", 0), Btn("0", 50));
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                foreach (string cat in new[] { "1", "0", "1", "0", "1" })
                    Answer(menu, star, cat);
            });
            Assert.Equal(new[] { "Ready?", "Done" }, boxes);
            Assert.Contains("%,tone 1000,Threshold: 52.5  SD: 5", Finish(menu, star)[0]);
        }

        [Fact]
        public void AFixedRunWithCatchTrialsPresentsALevelBelowTheFloor()
        {
            // no catch trial is drawn (nCatchFreq 0); the -20 dB level is below the -15 floor of an adaptive track
            Form1 menu = Menu("catchfloor", "nAdaptType=0", "bRandom=False", "bCatchTrial=True", "nCatchFreq=0",
                "listRes=primarystim", "PrimaryStims=" + Tone(500, "a", "|nOrigin:-20"), Btn("a", 0));
            // the first trial is presented before Start returns; a fault there ends the run with an "Error:" box
            Assert.Equal(new[] { "Ready?" }, Dialogs.Answer("OK", () => ((Button)menu.Controls["btnStart"]).PerformClick()));
            Star star = Application.OpenForms.OfType<Star>().Last();
            // The single answer ends the one-stimulus run, so only "Done" appears in this second
            // dialog batch.
            Assert.Equal(new[] { "Done" }, Dialogs.Answer("OK", () => Answer(menu, star, "a")));
            // The row's level is -20, below the adaptive floor.
            Assert.Matches(@"\n500,-20,", Finish(menu, star)[0]);
        }

        [Fact]
        public void APressDuringACatchTrialBeforeAnyToneHasPlayedIsAFalsePositive()
        {
            // every trial may be a catch trial (never two in a row), so the first one is
            Form1 menu = Menu("catch", "nAdaptType=0", "bRandom=False", "bCatchTrial=True", "nCatchFreq=100",
                "nCatchLength=60000", "listRes=primarystim", "PrimaryStims=" + Tone(500, "a"), Btn("a", 0));
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                // timerCatch running means the catch trial is under way.
                WaitUntil(() => star.timerCatch.Enabled);
                Click(menu, "a");
                // The real tone that follows is then answered normally.
                Answer(menu, star, "a");
            });
            Assert.Equal(new[] { "Ready?", "Done" }, boxes);
            string result = Finish(menu, star)[0];
            // The press scores no catch and one false positive.
            Assert.Contains("Catches: 0", result);
            Assert.Contains("False Positives: 1", result);
        }

        [Fact]
        public void AToneMaskerPlaysAtTheAmplitudeOfItsThreshold()
        {
            Form1 menu = Menu("masker", "nAdaptType=0", "listRes=primarystim", "PrimaryStims=" + Tone(500, "a"), Btn("a", 0),
                "Masker=strType:tone|nFreq:250|nLength:1000|nRise:20|nFall:50|fThreshold:50|strEar:both|AmpType:Peak");
            Star star = null;
            Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                Answer(menu, star, "a");
            });
            byte[] bytes = menu.def.Masker.buffer.ms.ToArray();
            // Samples are read as 4-byte ints; peak is the largest absolute value over both
            // channels.
            int peak = Enumerable.Range(0, bytes.Length / 4).Max(i => Math.Abs(BitConverter.ToInt32(bytes, i * 4)));
            // The peak must lie between 99% and 100% of MaxAmplitude × 10^((50 - CalDb) / 20).
            Assert.InRange(peak, 0.99 * menu.MaxAmplitude * Math.Pow(10, (50 - menu.CalDb) / 20), menu.MaxAmplitude * Math.Pow(10, (50 - menu.CalDb) / 20));
            Finish(menu, star);
        }

        [Fact]
        public void TwoWayRandomPairingPresentsEachPairOnceThenEnds()
        {
            // each primary paired with one secondary (bRandom): two pairs, two trials
            Form1 menu = Menu("leibold", "nAdaptType=0", "bRandom=True", "strSecondaryOrder=random", "listRes=primarystim",
                "PrimaryStims=" + Tone(500, "a"), "PrimaryStims=" + Tone(2000, "a"),
                "SecondaryStims=" + Tone(250, "1"), "SecondaryStims=" + Tone(4000, "1"), Btn("a", 0));
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                Answer(menu, star, "a");
                Answer(menu, star, "a");
            });
            // After two trials the run shows "Done", so no pair is played a second time.
            Assert.Equal(new[] { "Ready?", "Done" }, boxes);
            Finish(menu, star);

            // the full cross product pairs every presentation level of the primary (fixed range: 60 and 50 dB)
            menu = Menu("crossed", "nAdaptType=0", "bRandom=False", "strSecondaryOrder=random", "nRange=10", "nStepSize=10",
                "listRes=primarystim", "PrimaryStims=" + Tone(500, "a"), "SecondaryStims=" + Tone(250, "1"), Btn("a", 0));
            Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                Answer(menu, star, "a");
                Answer(menu, star, "a");
            });
            string[] rows = Finish(menu, star)[0].Split('\n').Where(l => l.StartsWith("500,")).ToArray();
            // The levels are sorted before comparing, because the pair order is random.
            Assert.Equal(new[] { "50", "60" }, rows.Select(r => r.Split(',')[1]).OrderBy(l => l));
        }

        [Fact]
        public void IntervalRunMovesToTheNextSecondaryBlockAndEnds()
        {
            // Block order with two secondaries: the run plays one block per secondary.
            Form1 menu = Menu("interval", "nAdaptType=0", "bRandom=False", "bInterval=True", "nIntervalLen=60",
                "nIntervalSpace=50", "strSecondaryOrder=block", "listRes=primarystim", "PrimaryStims=" + Tone(500, "0"),
                "SecondaryStims=" + Tone(250, "1"), "SecondaryStims=" + Tone(4000, "1"),
                Btn("0", 0), Btn("1", 50), Btn("respond", 100));
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                // One answer per block, given once the respond button turns green.
                for (int i = 0; i < 2; i++)
                {
                    // the respond button lights green once the intervals have played
                    WaitUntil(() => menu.def.Buttons.Cast<Button>().Last().BackColor == Color.Green);
                    Click(menu, "0");
                }
            });
            Assert.Equal(new[] { "Ready?", "Done" }, boxes);
            string[] rows = Finish(menu, star)[0].Split('\n').Where(l => l.StartsWith("500,")).ToArray();
            // The third column names the secondary, and block order puts 250 Hz before 4000 Hz.
            Assert.Equal(new[] { "tone 250", "tone 4000" }, rows.Select(r => r.Split(',')[2]));
        }

        [Fact]
        public void PauseBetweenTrialsThenContinueGoesOnToTheNextTrial()
        {
            // nDelay 300 leaves a gap between trials while timer2 runs.
            Form1 menu = Menu("pause", "nAdaptType=0", "bRandom=False", "nDelay=300", "listRes=primarystim",
                "PrimaryStims=" + Tone(500, "a"), "PrimaryStims=" + Tone(2000, "a"), Btn("a", 0));
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                Answer(menu, star, "a");
                // After the first answer, timer2 runs: the run is between trials.
                Assert.True(star.timer2.Enabled);
                // 'p' pauses the run, which stops timer2.
                Key('p');
                Assert.False(star.timer2.Enabled);
                // 'c' continues.
                Key('c');
                // the pause came between trials: the next trial is presented, no answer is awaited yet
                Assert.True(star.timer2.Enabled);
                Assert.False(star.timer.Enabled);
                Answer(menu, star, "a");
            });
            Assert.Equal(new[] { "Ready?", "Done" }, boxes);
            // Both trials are recorded, one row each.
            Assert.Equal(2, Finish(menu, star)[0].Split('\n').Count(l => l.StartsWith("500,") || l.StartsWith("2000,")));
        }

        [Fact]
        public void SkipOnTheLastPrimaryOfASecondaryTrackGoesOnToTheNextSecondary()
        {
            // nAdaptType 2 runs a track for each secondary, with a single primary in each.
            Form1 menu = Menu("skip", "nAdaptType=2", "Methods=1", "bRandom=False", "strSecondaryOrder=block",
                "listRes=primarystim", "PrimaryStims=" + Tone(500, "a"),
                "SecondaryStims=" + Tone(250, "1"), "SecondaryStims=" + Tone(4000, "1"), Btn("a", 0));
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                star = Start(menu);
                WaitUntil(() => star.timer.Enabled);
                // 's' skips the pending trial, and the run moves on to the next secondary's track.
                Key('s');
                WaitUntil(() => star.timer.Enabled);
                Key('s');
            });
            Assert.Equal(new[] { "Ready?", "Done" }, boxes);
            // Two rows for 500 Hz carry the S marker, one per secondary.
            Assert.Equal(2, Finish(menu, star)[0].Split('\n').Count(l => l.StartsWith("500,") && l.Contains(",S,")));
        }

        [Fact]
        public void AStimulusThatFailsToLoadReturnsToTheMenuWithAMessage()
        {
            Form1 menu = Menu("missing", "nAdaptType=0", "listRes=primarystim", "strStimDirectory=" + Dir,
                "PrimaryStims=strType:wave|strFile:nothere.wav|strEar:both|AmpType:Peak", Btn("a", 0));
            // frequency shaping reads the wave file while the stimuli are made
            menu.txtFreqShape.Text = Path.Combine(Dir, "flat.shp");
            File.WriteAllText(menu.txtFreqShape.Text, "LFreqs=0,16384\nLAtten=0,0\nRFreqs=0,16384\nRAtten=0,0\n");
            // OK answers every box, including the parse error.
            List<string> boxes = Dialogs.Answer("OK", () => ((Button)menu.Controls["btnStart"]).PerformClick());
            Assert.Contains("Parse Error", boxes);
            // The run stops before "Ready?", and no Star, GameForm or Progress window stays open.
            Assert.DoesNotContain("Ready?", boxes);
            Assert.True(menu.Visible);
            Assert.Empty(Application.OpenForms.OfType<Star>());
            Assert.Empty(Application.OpenForms.OfType<GameForm>());
            Assert.Empty(Application.OpenForms.OfType<Progress>());
            menu.Close();
        }
    }
}
