/*
 * Tests WaveLib's tone, noise and file making, its wave reading and writing, filtering and device
 * playback. Two of the tests are Star runs that capture the buffers the player holds while an
 * answer is awaited. Helpers turn a buffer's stream into 32-bit ints (Ints), pick one channel of
 * interleaved stereo (Channel), measure power at a frequency with the Goertzel recurrence (Power,
 * Band), write 16-bit PCM files (Wav16) and measure silent runs (Gaps). Each test instance gets a
 * fresh temp folder from the constructor, and Dispose deletes it with its contents after the test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WaveLib;
using Xunit;

namespace SelvaLix.Tests
{
    // One class, so the tests that use the (single) sound device never run side by side.
    public class WaveLibTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so every instance gets a folder of
        /// its own.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "wavelib-" + Guid.NewGuid().ToString("N"));

        public WaveLibTests() { Directory.CreateDirectory(dir); }
        /// <summary>
        /// true deletes the folder's files along with it.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        static int[] Ints(MemoryStream ms)
        {
            byte[] b = ms.ToArray();
            var v = new int[b.Length / 4];
            // BlockCopy moves v.Length × 4 bytes, so a tail that is not a multiple of 4 is
            // dropped; 10 bytes give 2 ints.
            Buffer.BlockCopy(b, 0, v, 0, v.Length * 4);
            return v;
        }

        // Channel c (0 = left, 1 = right) of interleaved stereo samples.
        static double[] Channel(int[] v, int c) { return v.Where((x, i) => i % 2 == c).Select(x => (double)x).ToArray(); }

        // Power of x at hz (Goertzel), x sampled at 44100 Hz.
        static double Power(double[] x, double hz)
        {
            // w = 2cos(2πf/44100). Each sample updates s = x + w·s1 - s2, and the power comes from
            // the last two states. It grows with amplitude squared, so the tests compare ratios,
            // not absolute values.
            double w = 2 * Math.Cos(2 * Math.PI * hz / 44100), s1 = 0, s2 = 0;
            foreach (double v in x) { double s = v + w * s1 - s2; s2 = s1; s1 = s; }
            return s1 * s1 + s2 * s2 - w * s1 * s2;
        }

        static WaveBuffer Tone(int level, int hz, int ms, string ear)
        {
            var wb = new WaveBuffer();
            // Tone fails the test at once if the buffer cannot be made.
            Assert.True(wb.Tone(level, hz, 0, ms, 10, 10, ear, false));
            return wb;
        }

        // A 16-bit PCM wave file of the given channels and rate holding samples (interleaved).
        static void Wav16(string path, int rate, int channels, short[] samples)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size is 36 bytes of header after it plus the data. For example, 9600
                // mono samples give 36 + 19200.
                w.Write(36 + samples.Length * 2);
                w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                // fmt chunk: size 16, format 1 (PCM), channels, rate, bytes per second rate ×
                // channels × 2, then block align channels × 2 and 16 bits.
                w.Write(16); w.Write((short)1); w.Write((short)channels); w.Write(rate); w.Write(rate * channels * 2);
                w.Write((short)(channels * 2)); w.Write((short)16);
                w.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                w.Write(samples.Length * 2);
                foreach (short x in samples) w.Write(x);
            }
        }

        static short[] Sine(int hz, int rate, int count)
        {
            // An amplitude of 16000 stays below the 16-bit limit of 32767.
            return Enumerable.Range(0, count).Select(i => (short)(16000 * Math.Sin(2 * Math.PI * hz * i / rate))).ToArray();
        }

        /// <summary>A menu holding a Star .def made of lines (short delays, one-screen game), its files in dir.</summary>
        Form1 Menu(params string[] lines)
        {
            using (var pic = new Bitmap(8, 6))
                pic.Save(Path.Combine(dir, "pic.png"), System.Drawing.Imaging.ImageFormat.Png);
            string def = Path.Combine(dir, "test.def");
            // strStimDirectory is dir, so the stimuli's wave files are found there.
            File.WriteAllLines(def, new[] { "nDelay=50", "nTimer=60000", "nGameDelayType=1", "bSingleScreen=True", "Feedback=pic.png",
                "FeedbackLoc=0,0", "FeedbackSize=80,60", "strFeedbackDir=" + dir, "strStimDirectory=" + dir, "nAdaptType=0",
                "bRandom=False", "listRes=primarystim" }.Concat(lines));
            var menu = new Form1();
            menu.txtResultFile.Text = Path.Combine(dir, "result.txt");
            Assert.True(menu.ReadInitFile(def));
            menu.Show();
            return menu;
        }

        static void Click(Form1 menu, string text)
        {
            // Buttons are found by their text here, not by their category as in StarTests.
            menu.def.Buttons.Cast<Button>().First(b => b.Text == text).PerformClick();
        }

        // Lengths of the runs of at least min silent frames in x.
        static int[] Gaps(double[] x, int min)
        {
            var gaps = new List<int>();
            int run = 0;
            // The appended 1.0 closes a trailing silent run so it is counted. For example,
            // 0,0,5,0,0,0 with min 2 gives 2 and 3.
            foreach (double v in x.Concat(new[] { 1.0 }))
            {
                if (v == 0) { run++; continue; }
                if (run >= min) gaps.Add(run);
                run = 0;
            }
            return gaps.ToArray();
        }

        [Fact]
        public void StarPlaysPulsesAndWaveFilesAsTheyAreMade()
        {
            Wav16(Path.Combine(dir, "tone48k.wav"), 48000, 1, Sine(440, 48000, 9600));   // 200 ms at 48 kHz
            // 4410 zero samples, 100 ms at 44.1 kHz.
            Wav16(Path.Combine(dir, "silent.wav"), 44100, 1, new short[4410]);
            Form1 menu = Menu(
                "PrimaryStims=strType:pulse|nFreq:1000|nLength:100|nRise:10|nFall:10|nInterval:100|nOrigin:60|strEar:both|AmpType:Peak|strDesiredResponse:a",
                "PrimaryStims=strType:wave|strFile:tone48k.wav|strEar:both|AmpType:Peak|nOrigin:60|strDesiredResponse:a",
                "PrimaryStims=strType:wave|strFile:silent.wav|strEar:both|AmpType:Peak|nOrigin:60|strDesiredResponse:a",
                "PrimaryStims=strType:wave|strFile:silent.wav|strEar:both|AmpType:RMS|nOrigin:60|strDesiredResponse:a",
                "Buttons=Text:a|strCat:a|X:0|Y:70|Width:40|Height:30");
            var played = new List<double[]>();
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                ((Button)menu.Controls["btnStart"]).PerformClick();
                star = Application.OpenForms.OfType<Star>().Last();
                for (int i = 0; i < 4; i++)
                {
                    StarTests.WaitUntil(() => star.timer.Enabled);
                    // The left channel of the first signal is captured once the answer timer runs.
                    played.Add(Channel(Ints(star.player.Signals[0].ms), 0));
                    Click(menu, "a");
                    StarTests.WaitUntil(() => !star.timer3.Enabled);
                }
            });
            star.Close();
            menu.Close();
            Assert.Equal(new[] { "Ready?", "Done" }, boxes);

            // three 100 ms pulses, both gaps of the 100 ms interval
            Assert.Equal(2, Gaps(played[0], 1000).Length);
            // Each gap must be about 4410 frames, 100 ms, with a tolerance of 10 frames.
            Assert.All(Gaps(played[0], 1000), g => Assert.InRange(g, 4400, 4420));
            // 48 kHz is brought to 44.1 kHz: 200 ms of the tone
            Assert.InRange(played[1].Length, 8818, 8822);
            // Up to 8388607, the largest 24-bit value; at least 1 proves that the tone is not
            // silent.
            Assert.InRange(played[1].Max(), 1, 8388607);
            // silence stays silent at a peak or RMS level
            Assert.All(played[2].Concat(played[3]), x => Assert.Equal(0, x));
        }

        [Fact]
        public void StarIntervalsPadShapedAndMadeStimuliEvenly()
        {
            Wav16(Path.Combine(dir, "short.wav"), 44100, 1, Sine(1000, 44100, 2646));   // 60 ms
            Form1 menu = Menu("bInterval=True", "nIntervalLen=60", "nIntervalSpace=50", "strSecondaryOrder=block",
                "PrimaryStims=strType:wave|strFile:short.wav|strEar:both|AmpType:Peak|nOrigin:60|strDesiredResponse:0",
                "SecondaryStims=strType:tone|nFreq:250|nLength:60|nRise:5|nFall:5|nOrigin:60|strEar:both|AmpType:Peak|strDesiredResponse:1",
                "Buttons=Text:0|strCat:0|X:0|Y:70|Width:40|Height:30", "Buttons=Text:1|strCat:1|X:50|Y:70|Width:40|Height:30",
                "Buttons=Text:respond|strCat:respond|X:100|Y:70|Width:40|Height:30");
            // frequency shaping hands the wave file over through SetMS
            menu.txtFreqShape.Text = Path.Combine(dir, "flat.shp");
            File.WriteAllText(menu.txtFreqShape.Text, "LFreqs=0,16384\nLAtten=0,0\nRFreqs=0,16384\nRAtten=0,0\n");
            var played = new List<double[]>();
            Star star = null;
            List<string> boxes = Dialogs.Answer("OK", () =>
            {
                ((Button)menu.Controls["btnStart"]).PerformClick();
                star = Application.OpenForms.OfType<Star>().Last();
                // The green respond button means both intervals have played, so both signals are
                // in place.
                StarTests.WaitUntil(() => menu.def.Buttons.Cast<Button>().Last().BackColor == Color.Green);
                played.Add(Channel(Ints(star.player.Signals[0].ms), 0));
                played.Add(Channel(Ints(star.player.Signals[1].ms), 0));
                Click(menu, "0");
            });
            star.Close();
            menu.Close();
            Assert.Contains("Done", boxes);

            // each is padded to the interval length plus 100 ms, half the silence before it and half after
            foreach (double[] x in played)
            {
                int before = Array.FindIndex(x, v => v != 0), after = x.Length - 1 - Array.FindLastIndex(x, v => v != 0);
                // 2205 frames are 50 ms, half of the 100 ms of padding.
                Assert.InRange(before, 2205, 2215);
                Assert.InRange(after, 2205, 2215);
                // 2646 frames of interval plus 4410 of padding make 7056.
                Assert.InRange(x.Length, 7050, 7060);
            }
        }

        [Fact]
        public void APlayerPlaysAgainAfterADeviceFailure()
        {
            var player = new WavePlayer();
            player.Init();
            WaveBuffer tone = Tone(1000000, 1000, 200, "both");
            player.Signals[0] = tone;
            // a format the driver refuses leaves the device closed, so nothing plays on it
            Assert.Throws<ARSC.ARSCException>(() => ARSC.ARSCOpenSoundCard(44100, 0, 2, 0, 1));
            tone.Play();
            // Play on the closed device returns false and shows one message box.
            Assert.Single(Dialogs.Answer("OK", () => Assert.False(player.Play())));
            // once it is opened, the next Play plays the tone to its end
            Assert.True(player.Open());
            tone.Play();
            Assert.True(player.Play());
            Assert.Equal(WaveBuffer.WaveStatus.Done, tone.Status);
            player.Close();
        }

        [Fact]
        public void WaveFileTellsTheLengthOfALongFile()
        {
            var file = new FileInfo(Path.Combine(dir, "long.wav"));
            // 30 s × 44100 frames × 2 channels × 2 bytes = 5,292,000 bytes.
            Wav16(file.FullName, 44100, 2, new short[44100 * 2 * 30]);   // 30 s, 5.3 MB of samples
            var wf = new WaveFile(file, WaveBuffer.Ears.Both, AmplificationTypes.None);
            Assert.True(wf.Open());
            Assert.Equal(30000u, wf.Milliseconds);
        }

        [Fact]
        public void WrittenWavesReadBackWithTheSameSamples()
        {
            // Each writer below gets its own freshly made tone with the same settings, so the
            // expected samples match both.
            int[] tone = Ints(Tone(3000000, 440, 200, "left").ms);
            var stereo = new FileInfo(Path.Combine(dir, "stereo.wav"));
            var mono = new FileInfo(Path.Combine(dir, "mono.wav"));
            Tone(3000000, 440, 200, "left").WriteStereoWave(stereo);
            Tone(3000000, 440, 200, "left").WriteWave(mono);

            var back = new WaveBuffer();
            Assert.True(back.WaveFile(stereo, 0, WaveBuffer.Ears.Both, false, AmplificationTypes.None));
            int[] got = Ints(back.ms);
            // Two ints are one stereo frame.
            Assert.Equal(tone.Length - 2, got.Length);   // the writers skip the last frame
            Assert.Equal(tone.Take(got.Length), got);

            Assert.True(back.WaveFile(mono, 0, WaveBuffer.Ears.Both, false, AmplificationTypes.None));
            got = Ints(back.ms);
            // A mono file reads back with its one channel copied into both.
            Assert.Equal(Channel(tone, 0).Take(got.Length / 2), Channel(got, 0));
            Assert.Equal(Channel(got, 0), Channel(got, 1));
        }

        [Fact]
        public void A16BitStereoWaveReadsBothChannelsAtTheSameScale()
        {
            var file = new FileInfo(Path.Combine(dir, "16bit.wav"));
            short[] samples = { 16384, -8192, 32767, 0 };
            using (var w = new BinaryWriter(File.Create(file.FullName)))
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                // Four samples, each written to two channels of 2 bytes.
                w.Write(36 + samples.Length * 4);
                w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(44100); w.Write(44100 * 4); w.Write((short)4); w.Write((short)16);
                w.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                w.Write(samples.Length * 4);
                // Each sample is written to left and right, so the channels must read back equal.
                foreach (short s in samples) { w.Write(s); w.Write(s); }
            }
            var back = new WaveBuffer();
            Assert.True(back.WaveFile(file, 0, WaveBuffer.Ears.Both, false, AmplificationTypes.None));
            int[] got = Ints(back.ms);
            // The 32767 sample comes back as 8388607 on the left channel.
            Assert.Equal(8388607, Channel(got, 0).Max());
            Assert.Equal(Channel(got, 0), Channel(got, 1));
        }

        [Theory]
        [InlineData("RIFX")]
        [InlineData("short")]
        [InlineData("data first")]
        [InlineData("data too long")]
        public void WaveFileRefusesABadHeader(string fault)
        {
            var good = new FileInfo(Path.Combine(dir, "good.wav"));
            Tone(3000000, 440, 100, "both").WriteStereoWave(good);
            byte[] b = File.ReadAllBytes(good.FullName);
            // Byte 3 of "RIFF" becomes X, giving "RIFX".
            if (fault == "RIFX") b[3] = (byte)'X';
            // 30 bytes end the file inside its fmt chunk.
            if (fault == "short") b = b.Take(30).ToArray();
            // Bytes 12 to 15, where "fmt " stands, become "data", so the data chunk comes first.
            if (fault == "data first") Array.Copy(System.Text.Encoding.ASCII.GetBytes("data"), 0, b, 12, 4);
            // Offset 40, where a 44-byte header keeps the data size, gets the whole file length,
            // more than the data that follows.
            if (fault == "data too long") BitConverter.GetBytes(b.Length).CopyTo(b, 40);
            var bad = new FileInfo(Path.Combine(dir, "bad.wav"));
            File.WriteAllBytes(bad.FullName, b);

            var wf = new WaveFile(bad, WaveBuffer.Ears.Both, AmplificationTypes.None);
            Assert.False(wf.Open());
            // Close is still called after the failed Open.
            wf.Close();
        }

        [Fact]
        public void ToneHasItsFrequencyLengthPeakAndEar()
        {
            int[] v = Ints(Tone(1000000, 1000, 500, "left").ms);
            double[] left = Channel(v, 0);
            // 500 ms at 44.1 kHz is 22050 frames.
            Assert.Equal(22050, left.Length);
            Assert.InRange(left.Max(), 999000, 1000000);
            Assert.All(Channel(v, 1), x => Assert.Equal(0, x));
            int crossings = Enumerable.Range(1, left.Length - 1).Count(i => left[i - 1] < 0 && left[i] >= 0);
            // 1000 Hz for 0.5 s gives about 500 upward zero crossings.
            Assert.InRange(crossings, 499, 501);
        }

        [Fact]
        public void SetLevelGivesTheAskedPeakOrRms()
        {
            WaveBuffer tone = Tone(WaveBuffer.MaxAmplitude, 1000, 300, "both");
            tone.SetLevel(2000000);
            Assert.InRange(Ints(tone.ms).Max(), 1999000, 2000000);

            var noise = new WaveBuffer();
            Assert.True(noise.WhiteNoise(2000000, 1, WaveBuffer.Ears.Both, false));
            noise.SetLevel(300000);
            double[] v = Ints(noise.ms).Select(x => (double)x).ToArray();
            // The RMS must lie within about 0.3% of 300000.
            Assert.InRange(Math.Sqrt(v.Average(x => x * x)), 299000, 301000);

            // A buffer handed over with SetMS keeps its base: a second SetLevel does not compound.
            var set = new WaveBuffer();
            set.SetMS(Tone(WaveBuffer.MaxAmplitude, 1000, 300, "both").ms, "both");
            set.SetLevel(2000000);
            set.SetLevel(2000000);
            Assert.InRange(Ints(set.ms).Max(), 1999000, 2000000);

            // So does one handed over with ManualBuffer, as a complex stim's mix is.
            var manual = new WaveBuffer();
            MemoryStream mix = Tone(WaveBuffer.MaxAmplitude, 1000, 300, "both").ms;
            int length = Ints(mix).Length;
            // ManualBuffer takes the stream by ref.
            manual.ManualBuffer(ref mix);
            Assert.True(manual.SetLevel(2000000));
            Assert.True(manual.SetLevel(1000000));
            // Two level changes keep the length, and the second sets the peak from the base, not
            // from the first result.
            Assert.Equal(length, Ints(manual.ms).Length);
            Assert.InRange(Ints(manual.ms).Max(), 999000, 1000000);
        }

        // Mean power over 20 frequencies from lo to hi Hz.
        static double Band(double[] x, double lo, double hi)
        {
            // i / 19 spaces 20 points from lo to hi, both ends included.
            return Enumerable.Range(0, 20).Average(i => Power(x, lo + (hi - lo) * i / 19));
        }

        [Theory]
        [InlineData("bandpass", 1000, 2000, 1100, 1900, 200, 800)]
        [InlineData("bandpass", 1000, 2000, 1100, 1900, 2400, 6000)]
        [InlineData("lowpass", 1000, 0, 100, 900, 1300, 8000)]
        public void FilteredNoisePutsItsEnergyInTheBand(string type, int pole1, int pole2, int passLo, int passHi, int stopLo, int stopHi)
        {
            MemoryStream ms;
            // 500 ms of noise; the pass band must hold more than 10^4 times the stop band's power,
            // that is over 40 dB.
            Assert.True(SigPro.GenerateFilteredNoise(out ms, 500, type, pole1, pole2, 20, 20));
            double[] left = Channel(Ints(ms), 0);
            Assert.Equal(22050, left.Length);
            Assert.True(Band(left, passLo, passHi) > 1e4 * Band(left, stopLo, stopHi));
        }

        [Fact]
        public void FreqShapeAttenuatesWhereItsProfileSays()
        {
            int[] low = Ints(Tone(3000000, 300, 500, "both").ms), high = Ints(Tone(1000000, 3000, 500, "both").ms);
            var mix = new MemoryStream();
            var bw = new BinaryWriter(mix);
            // The two tones are summed sample by sample, in both channels.
            for (int i = 0; i < low.Length; i++) bw.Write(low[i] + high[i]);
            var file = new FileInfo(Path.Combine(dir, "mix.wav"));
            var wb = new WaveBuffer();
            wb.SetMS(mix, "both");
            wb.WriteStereoWave(file);

            // The first two arrays give the left profile: 0 dB attenuation up to 1000 Hz, rising
            // to 40 dB from 2000 Hz. The right channel stays flat, as the check below shows.
            WaveBuffer shaped = SigPro.FreqShape(file, new float[] { 0, 0, 40, 40 }, new float[] { 0, 1000, 2000, 16384 },
                new float[] { 0 }, new float[] { 22050 }, 0);
            int[] v = Ints(shaped.ms);
            double[] left = Channel(v, 0), right = Channel(v, 1);
            double before = Power(right, 3000) / Power(right, 300);
            // The tone amplitudes are in a 1:3 ratio, so the power ratio is about 1/9 ≈ 0.111.
            Assert.InRange(before, 0.1, 0.12);                            // (1/3)^2: right is left flat
            // 40 dB less at 3000 Hz is a power ratio of 10^-4 relative to the flat channel.
            Assert.InRange(Power(left, 3000) / Power(left, 300), before * 0.8e-4, before * 1.2e-4);   // 40 dB
        }

        [Fact]
        public void PlayedBufferEndsDone()
        {
            var player = new WavePlayer();
            player.Init();
            Assert.True(player.Open());
            WaveBuffer tone = Tone(WaveBuffer.MaxAmplitude, 1000, 300, "both");
            player.Signals[0] = tone;
            // The level is set after the buffer is placed in Signals[0].
            tone.SetLevel(1000000);
            tone.Play();
            Assert.True(player.Play());
            Assert.Equal(WaveBuffer.WaveStatus.Done, tone.Status);
            // When Play returns, the device is no longer running.
            Assert.False(player.ibolArscRunning);

            player.Signals[0] = Tone(WaveBuffer.MaxAmplitude, 500, 300, "both");
            player.Signals[0].Play();
            // PlaySingleSignal must also end with the buffer Done and the device stopped.
            Assert.True(player.PlaySingleSignal());
            Assert.Equal(WaveBuffer.WaveStatus.Done, player.Signals[0].Status);
            Assert.False(player.ibolArscRunning);
            player.Close();
        }

        [Fact]
        public void RecorderReturnsWhatItPlayed()
        {
            var rec = new WaveRecorder();
            rec.SetSampleRate(44100);
            // The sample rate is set before Init.
            rec.Init();
            Assert.True(rec.Open());
            foreach (string ear in new[] { "left", "right" })
            {
                WaveBuffer played = Tone(1000000, 1000, 300, ear);
                // Clear runs before each ear, so each recording holds only its own tone.
                rec.Clear();
                rec.iwbOutBuff = played;
                Assert.True(rec.Record());
                byte[] sent = played.ms.ToArray(), got = rec.iwbInBuff.ms.ToArray();
                // The recording must be at least as long as the tone, start with exactly the bytes
                // sent and hold only zeros after them.
                Assert.True(got.Length >= sent.Length);
                Assert.Equal(sent, got.Take(sent.Length));
                Assert.All(got.Skip(sent.Length), x => Assert.Equal(0, x));
            }
            rec.Close();
        }
    }
}
