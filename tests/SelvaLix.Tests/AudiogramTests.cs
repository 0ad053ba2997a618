/*
 * Tests for AudiogramClass on a 900 by 900 panel. They check which points AddPoint keeps, which
 * ones Done removes, and where AddPoint places a point for each GraphType.
 */
using System.Linq;
using System.Windows.Forms;
using Audiogram;
using Xunit;

namespace SelvaLix.Tests
{
    public class AudiogramTests
    {
        static AudiogramClass OnPanel(GraphType type)
        {
            var a = new AudiogramClass();
            a.SetPanel(new Panel { Width = 900, Height = 900 });
            a.Type = type;
            return a;
        }

        [Fact]
        public void AddPointWithSymbolReplacesOnlyThatSymbolAtThatFrequency()
        {
            var a = OnPanel(GraphType.SPL);
            a.AddPoint(1000, 30, 1);
            a.AddPoint(1000, 35, 2);
            a.AddPoint(2000, 40, 1);
            // This second symbol 1 at 1000 Hz replaces the first one, keeps symbol 2 at 1000 Hz
            // and symbol 1 at 2000 Hz, and goes at the end of the list.
            a.AddPoint(1000, 50, 1);
            var pts = a.listPts.Cast<AudPt>().Select(p => p.Symbol + "@" + p.Freq + "=" + p.Threshold);
            Assert.Equal(new[] { "2@1000=35", "1@2000=40", "1@1000=50" }, pts);
        }

        [Fact]
        public void DoneDropsTheInProgressSymbolsThreeAndFour()
        {
            var a = OnPanel(GraphType.SPL);
            a.AddPoint(500, 30, 1);
            a.AddPoint(1000, 30, 3);
            a.AddPoint(1000, 30, 4);
            a.AddPoint(500, 30, 2);
            a.AddPoint(2000, 30, 4);
            a.Done();
            Assert.Equal(new[] { 1, 2 }, a.listPts.Cast<AudPt>().Select(p => p.Symbol));
        }

        [Fact]
        public void PointsArePlacedByTypeSplInvertedHlNot()
        {
            // 900 px panel: grid from 100 to 800, 100 px per octave from 125 Hz, 5 px per dB.
            var spl = OnPanel(GraphType.SPL);
            var hl = OnPanel(GraphType.HL);
            // 125 Hz lands on the left grid edge at 100, and 16000 Hz, seven octaves up, lands on
            // the right edge at 100 + 700 = 800. 1000 Hz is three octaves in, at 400.
            AudPt top = spl.AddPoint(125, 120, 2), bottom = spl.AddPoint(16000, -20, 2), x = spl.AddPoint(1000, 120, 1);
            Assert.Equal(new float[] { 100, 93, 800, 793, 400, 86 },
                new[] { top.xPos, top.yPos, bottom.xPos, bottom.yPos, x.xPos, x.yPos }.Select(v => (float)System.Math.Round(v, 3)));
            // HL puts 0 dB where SPL puts 120 dB, and 140 dB where SPL puts -20 dB, so HL levels
            // grow downward.
            Assert.Equal(93f, hl.AddPoint(1000, 0, 2).yPos);
            Assert.Equal(793f, hl.AddPoint(1000, 140, 2).yPos);
        }
    }
}
