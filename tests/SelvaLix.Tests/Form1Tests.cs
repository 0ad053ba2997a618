/*
 * Exercises Form1 directly: ReadInitFile on definition files written into a shared temp folder,
 * its refusal of unreadable files, frequency shaping from a file named in txtFreqShape, GetV2's
 * choice between an ear's chirp calibration and CalDb, and CreateStim filling each stim type's
 * buffer. A definition holds one key=value per line, with % and # comment lines and blank lines
 * skipped. Repeated list keys append in order. Stims are key:value pairs joined by |, and Member
 * lines become members of the complex stim before them.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;
using StarGame;
using WaveLib;
using Xunit;

namespace SelvaLix.Tests
{
    public class Form1Tests
    {
        static string Write(string name, string text)
        {
            string dir = Path.Combine(Path.GetTempPath(), "selvalix-tests");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            // An existing file of the same name is overwritten, so each test writes its own
            // content.
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ReadInitFileReadsEveryKindOfLine()
        {
            // strStimDirectory on its own line applies to stims that give none: the tone gets
            // /stims, while the wave keeps its own /other.
            string file = Write("all.def", string.Join("\n",
                "% a comment", "# another", "",
                "strStimDirectory=/stims",
                "nAdaptType=1", "bCatchTrial=True", "dwStdErrVal=2.5", "PrimaryAdapt=Level",
                "strSecondaryOrder=Random", "FeedbackLoc=5,6", "LAtten=1,2.5",
                "Methods=2", "Methods=1", "listRes=perf", "listRes=ear", "Feedback=a.png",
                "PrimaryStims=strType:tone|nFreq:1000|nLength:500|strEar:both|AmpType:Peak|strDesiredResponse:2",
                "PrimaryStims=strType:complex|nTotalLength:1000|strEar:both",
                "Member=strType:tone|nFreq:500|nPhase:90|nStart:0|nStop:500|bAdapt:True",
                "Member=strType:tone|nFreq:2000|nStart:500|nStop:1000",
                "SecondaryStims=strType:wave|strFile:n.wav|strStimDirectory:/other",
                "Masker=strType:tone|nFreq:1000|fThreshold:60.5",
                "Buttons=Text:1|strCat:one|X:10|Y:20|Width:100|Height:60|FontSize:14|strPic:"));
            var menu = new Form1();
            Assert.True(menu.ReadInitFile(file));
            Definitions d = menu.def;
            Assert.Equal(file, d.strInitFile);
            Assert.Equal(1, d.nAdaptType);
            Assert.True(d.bCatchTrial);
            Assert.Equal(2.5, d.dwStdErrVal);
            Assert.Equal(AdaptiveTypes.Level, d.PrimaryAdapt);
            // strSecondaryOrder is stored lowercased.
            Assert.Equal("random", d.strSecondaryOrder);
            Assert.Equal(new System.Drawing.Point(5, 6), d.FeedbackLoc);
            Assert.Equal(new float[] { 1, 2.5f }, d.LAtten);
            Assert.Equal(new ArrayList { 2, 1 }, d.Methods);
            Assert.Equal(new ArrayList { "perf", "ear" }, d.listRes);
            Assert.Equal("a.png", d.Feedback[0]);

            Assert.Equal(2, d.PrimaryStims.Count);
            Stim tone = d.PrimaryStims[0];
            Assert.Equal("tone", tone.strType);
            Assert.Equal(1000, tone.nFreq);
            Assert.Equal(AmplificationTypes.Peak, tone.AmpType);
            Assert.Equal("2", tone.strDesiredResponse);
            Assert.Equal("/stims", tone.strStimDirectory);
            var complex = Assert.IsType<ComplexStim>(d.PrimaryStims[1]);
            Assert.Equal(1000, complex.nTotalLength);
            // The count comes from the two Member lines, and each member's nPhase key lands in
            // nInitialPhase.
            Assert.Equal(2, complex.nNumberOfStims);
            var member = (Stim)complex.listStims[0];
            Assert.True(member.bIsComplexMember);
            Assert.True(member.bAdapt);
            Assert.Equal(90, member.nInitialPhase);
            Assert.Equal(500, ((Stim)complex.listStims[1]).nStart);
            Assert.Equal("/other", ((Stim)d.SecondaryStims[0]).strStimDirectory);
            Assert.Equal(60.5f, d.Masker.fThreshold);

            var button = Assert.IsType<Button>(d.Buttons[0]);
            Assert.Equal("1", button.Text);
            Assert.Equal(new System.Drawing.Rectangle(10, 20, 100, 60), button.Bounds);
            Assert.Equal(14f, button.Font.Size);
            Assert.Equal("one", Assert.IsType<ButtonTag>(button.Tag).strCat);

            // a re-read builds fresh objects
            Assert.True(menu.ReadInitFile(null));
            Assert.NotSame(button, menu.def.Buttons[0]);
        }

        [Fact]
        public void ReadInitFileRefusesAFileItCannotRead()
        {
            var menu = new Form1();
            Definitions before = menu.def;
            bool ok = true;
            // A missing file gives false, one message box, and the same Definitions object as
            // before.
            var shown = Dialogs.Answer("OK", () => ok = menu.ReadInitFile("/no/such/file.def"));
            Assert.False(ok);
            Assert.Single(shown);
            Assert.Same(before, menu.def);

            // A single unknown key rejects the whole file.
            string bad = Write("bad.def", "nAdaptType=1\nnoSuchKey=3\n");
            shown = Dialogs.Answer("OK", () => ok = menu.ReadInitFile(bad));
            Assert.False(ok);
            Assert.Single(shown);
        }

        [Fact]
        public void FrequencyShapingIsOnWhileAFileIsChosen()
        {
            string def = Write("shape.def", "bFrequencyShaping=True\nnReps=2\n");
            string shape = Write("shape.txt", "LFreqs=0,1000,16384\nLAtten=100,0,100\nRFreqs=0,16384\nRAtten=0,0\n");
            var menu = new Form1();
            Assert.True(menu.ReadInitFile(def));
            // The flag in the definition alone does not turn shaping on; it stays off until a
            // shape file is named.
            Assert.False(menu.def.bFrequencyShaping);
            menu.txtFreqShape.Text = shape;
            // A null path re-reads the file last read, as the nReps of 2 below shows.
            Assert.True(menu.ReadInitFile(null));
            Assert.True(menu.def.bFrequencyShaping);
            Assert.Equal(new float[] { 100, 0, 100 }, menu.def.LAtten);
            Assert.Equal(new float[] { 0, 16384 }, menu.def.RFreqs);
            Assert.Equal(2, menu.def.nReps);
        }

        [Fact]
        public void GetV2UsesTheEarsChirpCalibrationElseCalDb()
        {
            var menu = new Form1 { CalDb = 100, MaxAmplitude = 1000000 };
            // With no chirp calibration: 1000000 × 10^((80 − 100)/20) = 1000000 × 0.1 = 100000.
            Assert.Equal(100000, menu.GetV2(80, 1000, "left"));

            var cal = new ChirpCal();
            for (int f = 0; f <= 2000; f++)
                cal.Cal.Add(f == 1000 ? 6.0 : 0.0);
            cal.Init();
            menu.LeftCal = cal;
            int expected = (int)(cal.MaxIntegerValue * System.Math.Pow(10, (80 - (cal.Ref + 6)) / 20));
            // "Left" with a capital still selects the left calibration.
            Assert.Equal(expected, menu.GetV2(80, 1000, "Left"));
            // the right ear has no chirp calibration: CalDb applies
            Assert.Equal(100000, menu.GetV2(80, 1000, "right"));

            menu.CalDb = 0;
            // With CalDb 0 and no chirp calibration, GetV2 returns -1.
            Assert.Equal(-1, menu.GetV2(80, 1000, "right"));
        }

        [Fact]
        public void CreateStimFillsTheStimsOwnBufferForEachType()
        {
            var menu = new Form1();
            var wav = new WaveBuffer();
            wav.Tone(WaveBuffer.MaxAmplitude, 500, 0, 100, 5, 5, "both", false);
            string dir = Path.GetDirectoryName(Write("x", ""));
            // The written wave is the file that the "wave" stim loads.
            Assert.True(wav.WriteWave(new FileInfo(Path.Combine(dir, "s.wav"))));

            foreach (string type in new[] { "tone", "pulse", "nbn", "pnbn", "wave" })
            {
                var s = new Stim { strType = type, nFreq = 1000, nLength = 100, nRise = 5, nFall = 5, nOctave = 3,
                    nInterval = 20, strEar = "both", strStimDirectory = dir, strFile = "s.wav", AmpType = AmplificationTypes.Peak };
                WaveBuffer own = s.buffer;
                // CreateStim takes the stim by ref but must fill the stim's own buffer, not put a
                // new one in its place.
                menu.CreateStim(ref s);
                Assert.Same(own, s.buffer);
                // 8 bytes a stereo frame × 4410 frames, less 10%: more than 31752 bytes.
                Assert.True(s.buffer.ms.Length > 8 * 4410 * 0.9, type);
                Assert.True(s.buffer.GetRMS() > 0, type);
            }
        }
    }
}
