/*
 * Draws an AudiogramClass chart and a GGraph line into two side-by-side panels of a shown form,
 * forces a repaint, and reads each panel back as a bitmap to check the marks are still there. The
 * audiogram's right-ear point is expected in red just below its recorded position, with the white
 * foreground at a fixed spot. The graph's lime pixels are counted per half of the panel to show
 * that the line crosses it and rises.
 */
using System.Drawing;
using System.Windows.Forms;
using Audiogram;
using GenericGraph;
using Xunit;

namespace SelvaLix.Tests
{
    public class PanelDrawingTests
    {
        static Bitmap PanelPixels(Panel p)
        {
            var bmp = new Bitmap(p.Width, p.Height);
            // DrawToBitmap captures what the panel paints into a bitmap of its own size.
            p.DrawToBitmap(bmp, new Rectangle(Point.Empty, p.Size));
            return bmp;
        }

        [Fact]
        public void AudiogramAndGGraphShowTheirMarksInTheirPanels()
        {
            using (var form = new Form { ClientSize = new Size(600, 300) })
            {
                var p1 = new Panel { Bounds = new Rectangle(0, 0, 300, 300) };
                var p2 = new Panel { Bounds = new Rectangle(300, 0, 300, 300) };
                form.Controls.Add(p1);
                form.Controls.Add(p2);
                form.Show();
                // DoEvents lets the form finish showing before anything is drawn.
                Application.DoEvents();

                var audio = new AudiogramClass { Type = GraphType.SPL, ForeColor = Color.White };
                audio.SetPanel(p1);
                audio.SetSize(p1.Size);
                AudPt right = audio.AddPoint(1000, 40, "right");
                // Draw takes the panel's origin in screen coordinates.
                audio.Draw(form.PointToScreen(p1.Location));

                var graph = new GGraph();
                graph.SetPanel(p2);
                graph.SetSize(p2.Size);
                graph.AddLine(Color.Lime);
                // The values 0 to 99 make a line that rises across the panel.
                for (int i = 0; i < 100; i++)
                    graph.AddPoint(i);
                graph.Draw(form.PointToScreen(p2.Location));

                // The panels paint themselves again: the marks must survive that.
                form.Refresh();
                Application.DoEvents();

                using (Bitmap a = PanelPixels(p1), g = PanelPixels(p2))
                {
                    // The red pixel is six rows below the point's recorded position.
                    Assert.Equal(Color.Red.ToArgb(), a.GetPixel((int)right.xPos, (int)right.yPos + 6).ToArgb());
                    // 300 / 9 is 33 in integer division, so pixel (33, 200) must be the white
                    // foreground.
                    Assert.Equal(Color.White.ToArgb(), a.GetPixel(300 / 9, 200).ToArgb());
                    int left = 0, rightHalf = 0, leftY = 0, rightY = 0;
                    for (int x = 0; x < g.Width; x++)
                        for (int y = 0; y < g.Height; y++)
                            if (g.GetPixel(x, y).ToArgb() == Color.Lime.ToArgb())
                            {
                                // Columns below 150, half of the 300 width, count as the left
                                // half; the y sums give each half's mean row.
                                if (x < g.Width / 2) { left++; leftY += y; } else { rightHalf++; rightY += y; }
                            }
                    Assert.True(left > 50 && rightHalf > 50, "the line shows across the panel");
                    // A smaller mean row is higher on screen, so the right half's mean must be
                    // less than the left half's; both means use integer division.
                    Assert.True(rightY / rightHalf < leftY / left, "the rising line ends higher up");
                }
            }
        }
    }
}
