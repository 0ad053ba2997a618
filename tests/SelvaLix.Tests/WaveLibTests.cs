using System;
using System.IO;
using System.Linq;
using WaveLib;
using Xunit;

namespace SelvaLix.Tests
{
    // One class, so the tests that use the (single) sound device never run side by side.
    public class WaveLibTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "wavelib-" + Guid.NewGuid().ToString("N"));

        public WaveLibTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        static int[] Ints(MemoryStream ms)
        {
            byte[] b = ms.ToArray();
            var v = new int[b.Length / 4];
            Buffer.BlockCopy(b, 0, v, 0, v.Length * 4);
            return v;
        }

        // Channel c (0 = left, 1 = right) of interleaved stereo samples.
        static double[] Channel(int[] v, int c) { return v.Where((x, i) => i % 2 == c).Select(x => (double)x).ToArray(); }

        // Power of x at hz (Goertzel), x sampled at 44100 Hz.
        static double Power(double[] x, double hz)
        {
            double w = 2 * Math.Cos(2 * Math.PI * hz / 44100), s1 = 0, s2 = 0;
            foreach (double v in x) { double s = v + w * s1 - s2; s2 = s1; s1 = s; }
            return s1 * s1 + s2 * s2 - w * s1 * s2;
        }

        static WaveBuffer Tone(int level, int hz, int ms, string ear)
        {
            var wb = new WaveBuffer();
            Assert.True(wb.Tone(level, hz, 0, ms, 10, 10, ear, false));
            return wb;
        }

        [Fact]
        public void WrittenWavesReadBackWithTheSameSamples()
        {
            int[] tone = Ints(Tone(3000000, 440, 200, "left").ms);
            var stereo = new FileInfo(Path.Combine(dir, "stereo.wav"));
            var mono = new FileInfo(Path.Combine(dir, "mono.wav"));
            Tone(3000000, 440, 200, "left").WriteStereoWave(stereo);
            Tone(3000000, 440, 200, "left").WriteWave(mono);

            var back = new WaveBuffer();
            Assert.True(back.WaveFile(stereo, 0, WaveBuffer.Ears.Both, false, AmplificationTypes.None));
            int[] got = Ints(back.ms);
            Assert.Equal(tone.Length - 2, got.Length);   // the writers skip the last frame
            Assert.Equal(tone.Take(got.Length), got);

            Assert.True(back.WaveFile(mono, 0, WaveBuffer.Ears.Both, false, AmplificationTypes.None));
            got = Ints(back.ms);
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
                w.Write(36 + samples.Length * 4);
                w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(44100); w.Write(44100 * 4); w.Write((short)4); w.Write((short)16);
                w.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                w.Write(samples.Length * 4);
                foreach (short s in samples) { w.Write(s); w.Write(s); }
            }
            var back = new WaveBuffer();
            Assert.True(back.WaveFile(file, 0, WaveBuffer.Ears.Both, false, AmplificationTypes.None));
            int[] got = Ints(back.ms);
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
            if (fault == "RIFX") b[3] = (byte)'X';
            if (fault == "short") b = b.Take(30).ToArray();
            if (fault == "data first") Array.Copy(System.Text.Encoding.ASCII.GetBytes("data"), 0, b, 12, 4);
            if (fault == "data too long") BitConverter.GetBytes(b.Length).CopyTo(b, 40);
            var bad = new FileInfo(Path.Combine(dir, "bad.wav"));
            File.WriteAllBytes(bad.FullName, b);

            var wf = new WaveFile(bad, WaveBuffer.Ears.Both, AmplificationTypes.None);
            Assert.False(wf.Open());
            wf.Close();
        }

        [Fact]
        public void ToneHasItsFrequencyLengthPeakAndEar()
        {
            int[] v = Ints(Tone(1000000, 1000, 500, "left").ms);
            double[] left = Channel(v, 0);
            Assert.Equal(22050, left.Length);
            Assert.InRange(left.Max(), 999000, 1000000);
            Assert.All(Channel(v, 1), x => Assert.Equal(0, x));
            int crossings = Enumerable.Range(1, left.Length - 1).Count(i => left[i - 1] < 0 && left[i] >= 0);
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
            Assert.InRange(Math.Sqrt(v.Average(x => x * x)), 299000, 301000);

            // A buffer handed over with SetMS keeps its base: a second SetLevel does not compound.
            var set = new WaveBuffer();
            set.SetMS(Tone(WaveBuffer.MaxAmplitude, 1000, 300, "both").ms, "both");
            set.SetLevel(2000000);
            set.SetLevel(2000000);
            Assert.InRange(Ints(set.ms).Max(), 1999000, 2000000);
        }

        // Mean power over 20 frequencies from lo to hi Hz.
        static double Band(double[] x, double lo, double hi)
        {
            return Enumerable.Range(0, 20).Average(i => Power(x, lo + (hi - lo) * i / 19));
        }

        [Theory]
        [InlineData("bandpass", 1000, 2000, 1100, 1900, 200, 800)]
        [InlineData("bandpass", 1000, 2000, 1100, 1900, 2400, 6000)]
        [InlineData("lowpass", 1000, 0, 100, 900, 1300, 8000)]
        public void FilteredNoisePutsItsEnergyInTheBand(string type, int pole1, int pole2, int passLo, int passHi, int stopLo, int stopHi)
        {
            MemoryStream ms;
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
            for (int i = 0; i < low.Length; i++) bw.Write(low[i] + high[i]);
            var file = new FileInfo(Path.Combine(dir, "mix.wav"));
            var wb = new WaveBuffer();
            wb.SetMS(mix, "both");
            wb.WriteStereoWave(file);

            WaveBuffer shaped = SigPro.FreqShape(file, new float[] { 0, 0, 40, 40 }, new float[] { 0, 1000, 2000, 16384 },
                new float[] { 0 }, new float[] { 22050 }, 0);
            int[] v = Ints(shaped.ms);
            double[] left = Channel(v, 0), right = Channel(v, 1);
            double before = Power(right, 3000) / Power(right, 300);
            Assert.InRange(before, 0.1, 0.12);                            // (1/3)^2: right is left flat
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
            tone.SetLevel(1000000);
            tone.Play();
            Assert.True(player.Play());
            Assert.Equal(WaveBuffer.WaveStatus.Done, tone.Status);
            Assert.False(player.ibolArscRunning);

            player.Signals[0] = Tone(WaveBuffer.MaxAmplitude, 500, 300, "both");
            player.Signals[0].Play();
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
            rec.Init();
            Assert.True(rec.Open());
            foreach (string ear in new[] { "left", "right" })
            {
                WaveBuffer played = Tone(1000000, 1000, 300, ear);
                rec.Clear();
                rec.iwbOutBuff = played;
                Assert.True(rec.Record());
                byte[] sent = played.ms.ToArray(), got = rec.iwbInBuff.ms.ToArray();
                Assert.True(got.Length >= sent.Length);
                Assert.Equal(sent, got.Take(sent.Length));
                Assert.All(got.Skip(sent.Length), x => Assert.Equal(0, x));
            }
            rec.Close();
        }
    }
}
