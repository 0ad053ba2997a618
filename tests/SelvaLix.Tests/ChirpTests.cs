/*
 * Drives the Chirp form against a Form1 menu through reflection on its non-public members, and
 * answers its message boxes and file dialogs with the Dialogs helpers. The first test plays the
 * chirp and expects flat left and right calibrations on the menu. It checks the recorded level
 * against the played one, then saves to a temp file, clears the menu's calibrations and loads them
 * back, comparing every value. The second test expects a single error box both for a save with
 * nothing to save and for a load of a malformed file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SelvaLix.Tests
{
    public class ChirpTests
    {
        /// <summary>
        /// GetMethod returns null for an unknown name, so a misspelled method name fails with a
        /// NullReferenceException rather than an assertion.
        /// </summary>
        static void Call(Chirp chirp, string method, params object[] args)
        {
            typeof(Chirp).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chirp, args);
        }

        static object Field(Chirp chirp, string name)
        {
            return typeof(Chirp).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chirp);
        }

        /// <summary>The largest absolute sample of one channel (0 left, 1 right) of a buffer's stereo ints.</summary>
        static int Peak(WaveLib.WaveBuffer buffer, int channel)
        {
            // Each stereo frame is 8 bytes, left int then right int, so channel 1 reads offsets 4,
            // 12, 20 and so on; the loop bound drops a trailing partial int.
            byte[] b = buffer.ms.ToArray();
            int peak = 0;
            for (int i = channel * 4; i + 4 <= b.Length; i += 8)
                peak = Math.Max(peak, Math.Abs(BitConverter.ToInt32(b, i)));
            return peak;
        }

        [Fact]
        public void LoopbackChirpGivesFlatCalibrationThatSavesAndLoadsBackEqual()
        {
            var menu = new Form1();
            var chirp = new Chirp();
            // The menu is attached before Show and Init because PlayChirp leaves its calibrations
            // on mainmenu, where the asserts below read them.
            chirp.mainmenu = menu;
            chirp.Show();
            chirp.Init();

            // An empty caption list means PlayChirp showed no message box at all.
            Assert.Empty(Dialogs.Answer("OK", () => Call(chirp, "PlayChirp")));
            ChirpCal left = menu.LeftCal, right = menu.RightCal;
            Assert.True(left.Cal.Count > 10000);
            Assert.Equal(left.Cal.Count, right.Response.Count);
            foreach (ChirpCal cal in new[] { left, right })
                foreach (double db in cal.Cal)
                    Assert.InRange(db, -0.01, 0.01);
            Assert.StartsWith("Chirp Calibration", menu.GetRCal());
            // the source is the mean of the chirp's identical sweeps: one sweep at the level played
            Assert.Equal(Peak((WaveLib.WaveBuffer)Field(chirp, "chirp"), 1) >> 8, Peak((WaveLib.WaveBuffer)Field(chirp, "b2"), 0));

            string file = Path.Combine(Path.GetTempPath(), "selvalix-chirp-test.cal");
            // File.Delete does nothing when the file is absent, so each run starts without a file
            // left by an earlier one.
            File.Delete(file);
            Dialogs.ChooseFile(file, () => Call(chirp, "btnSaveCal_Click", null, EventArgs.Empty));
            // Clearing both calibrations makes the load supply them, so the comparisons below
            // cannot pass against the untouched objects.
            menu.LeftCal = menu.RightCal = null;
            Dialogs.ChooseFile(file, () => Call(chirp, "btnLoadCal_Click", null, EventArgs.Empty));

            Assert.Equal("Chirp Calibration: " + file, menu.GetLCal());
            foreach (var pair in new[] { new[] { left, menu.LeftCal }, new[] { right, menu.RightCal } })
            {
                Assert.Equal(pair[0].Cal.Count, pair[1].Cal.Count);
                Assert.Equal(pair[0].Response.Count, pair[1].Response.Count);
                for (int i = 0; i < pair[0].Cal.Count; i++)
                {
                    // The values are unboxed to double and compared within 1e-4, which allows for
                    // rounding in the saved file.
                    Assert.Equal((double)pair[0].Cal[i], (double)pair[1].Cal[i], 1e-4);
                    Assert.Equal((double)pair[0].Response[i], (double)pair[1].Response[i], 1e-4);
                }
            }
            // a flat calibration puts Ref dB SPL at full scale
            Assert.Equal((int)(menu.RightCal.MaxIntegerValue * Math.Pow(10, (60 - menu.RightCal.Ref) / 20)),
                menu.GetV2(60, 1000, "right"));
            // Both forms are closed so that later tests' dialog timers, which scan
            // Application.OpenForms, do not find them.
            chirp.Close();
            menu.Close();
        }

        [Fact]
        public void SaveWithNoCalibrationAndLoadOfABrokenFileShowTheirError()
        {
            var menu = new Form1();
            var chirp = new Chirp();
            chirp.mainmenu = menu;
            chirp.Show();
            chirp.Init();
            // With no calibration on the menu, the save has nothing to write and must show an
            // error instead.
            menu.LeftCal = menu.RightCal = null;
            string file = Path.Combine(Path.GetTempPath(), "selvalix-chirp-broken.cal");
            File.Delete(file);
            // The file dialog is answered inside the message-box watcher, and exactly one box is
            // expected.
            Assert.Single(Dialogs.Answer("OK", () => Dialogs.ChooseFile(file, () => Call(chirp, "btnSaveCal_Click", null, EventArgs.Empty))));

            // The last line holds a word where the loader reads a number, so the file cannot be
            // read as a calibration.
            File.WriteAllLines(file, new[] { "2", "1", "24", "4.875", "10.2", "LEFT RESPONSE", "loud" });
            Assert.Single(Dialogs.Answer("OK", () => Dialogs.ChooseFile(file, () => Call(chirp, "btnLoadCal_Click", null, EventArgs.Empty))));
            // The failed load leaves the left calibration null.
            Assert.Null(menu.LeftCal);
            chirp.Close();
            menu.Close();
        }
    }
}
