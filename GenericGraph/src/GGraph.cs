/*
 * Draws line charts of numeric series into a WinForms panel through DirectDraw. SetPanel must be
 * called first: it creates the device, the primary (front-buffer) surface with a clipper bound to
 * the panel, and an offscreen surface the size of the panel. SetSize gives the blit's destination
 * size. Callers build series with AddLine and AddPoint, then call Draw, which fills the offscreen
 * surface, draws the title and axes and, in X mode, each series, then copies the result to the
 * primary. A lost surface during Draw only rebuilds the surfaces, and that frame is not shown.
 */
using System;
using Microsoft.DirectX.DirectDraw;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace GenericGraph
{
	public class GGraph
	{
        private Panel panel = null;
        private Device draw;
        private SurfaceDescription description;
        private SurfaceDescription description2;
        private Surface primary;
        private Surface offscreen;
        private Clipper clip;
        private Font font;
        private Font font2;
        private Font fontRot;
        private Size size;
        /// <summary>
        /// Set by FindMaxY when any counted point is below zero, and cleared at the start of each
        /// Draw; it switches DrawXGraph to a zero-centred axis.
        /// </summary>
        private bool negative = false;
        public string xlabel = String.Empty;
        public string ylabel = String.Empty;
        public string title = String.Empty;
        public Color BackgroundColor = Color.Black;
        public Color ForeColor = Color.Red;
        /// <summary>
        /// Holds GLine objects; AddPoint's line index refers to positions in this list, in AddLine
        /// order.
        /// </summary>
        public ArrayList listLines = new ArrayList();
        private Rectangle destination = new Rectangle();
        /// <summary>
        /// When true, the plot loop treats every point's count as zero, so no x tick labels and no
        /// over-1000-point marker are drawn.
        /// </summary>
        public bool bFFT = false;
        public GGraph()
        {
            panel = null;
            BackgroundColor = Color.Black;
            ForeColor = Color.Red;
            listLines = new ArrayList();
            Mode = Modes.X;
        }
        public void SetPanel(Panel panelDraw)
        {
            panel = panelDraw;
            draw = new Device();
            // Normal cooperative level lets the panel share the display with other windows rather
            // than taking exclusive control.
            draw.SetCooperativeLevel(panel, CooperativeLevelFlags.Normal);
            SetDescriptions();
            CreateSurfaces();
        }

        /// <summary>
        /// Sets the blit destination size used by Draw; until this is called it is 0 by 0.
        /// </summary>
        public void SetSize(Size s)
        {
            size = s;
        }
        private void SetDescriptions()
        {
            description = new SurfaceDescription();
            description.SurfaceCaps.PrimarySurface=true;
            description2 = new SurfaceDescription();
            description2.SurfaceCaps.OffScreenPlain = true;
            // Width and height are captured once here; CreateSurfaces reuses them when it rebuilds
            // after a loss, while Draw's coordinates read the panel's current size.
            description2.Height = panel.Height;
            description2.Width = panel.Width;
        }

        public enum Modes
        {
            XY,
            X
        }
        public Modes Mode;

        // On Windows, Font.ToHfont makes a GDI font that only DeleteObject frees; elsewhere the
        // handle is the Font's own, and gdi32 has no DeleteObject.
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        private static void FreeHfont(IntPtr h)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DeleteObject(h);
        }

        /// <summary>
        /// Called from SetPanel and after a SurfaceLostException; it disposes the previous surfaces
        /// first. The clipper is disposed together with the offscreen surface because both exist
        /// after the first call.
        /// </summary>
        private void CreateSurfaces()
        {
            if (primary != null)
            {
                primary.Dispose();
            }
            if (offscreen != null)
            {
                offscreen.Dispose();
                clip.Dispose();
            }

            // Create primary surface, which represents the front buffer.
            primary = new Surface(description, draw);

            // Create a clipper to handle our out of bounds blits.
            clip = new Clipper(draw);
            // Binding the clipper to the panel window keeps blits to the primary within the panel.
            clip.Window = panel;
            primary.Clipper = clip;

            // Create the off-screen surface we draw to.
            offscreen = new Surface(description2, draw);
        }

        public void Draw(Point l)
        {
            // FindMaxY, reached through DrawXGraph, only ever sets negative to true, so it is
            // cleared here for each frame.
            negative = false;      
            try
            {
                if (null == primary)
                    return;

                //Set where we're going to draw it
                destination = new Rectangle(l, size);

                // Fonts are rebuilt each frame so their sizes follow the panel's current height;
                // for example, a 320-pixel panel gives 10 and 16 point.
                if (font != null)
                {
                    font.Dispose();
                }
                if (font2 != null)
                {
                    font2.Dispose();
                }
                if (fontRot != null)
                {
                    fontRot.Dispose();
                }

                font = new Font("Arial", panel.Height/32, FontStyle.Bold);
                font2 = new Font("Arial", panel.Height / 20, FontStyle.Bold);


                if (description != null)
                {
                    // A handle is assigned before ColorFill and freed right after; a fresh one is
                    // made for the text below and freed once the series are drawn.
                    IntPtr ptrfont = font.ToHfont();
                    offscreen.FontHandle = ptrfont;
                    offscreen.ColorFill(BackgroundColor);
                    FreeHfont(ptrfont);
                    ptrfont = font.ToHfont();
                    offscreen.FontHandle = ptrfont;
                    offscreen.ForeColor = ForeColor;

                    offscreen.DrawText(panel.Width / 2-10, 10, title, false);
                        offscreen.DrawText(panel.Width / 2 - 10, panel.Height - 15, xlabel, false);

                    // y
                    offscreen.DrawLine(20, 10, 20, panel.Height - 20);
                    // x
                    offscreen.DrawLine(20, panel.Height - 20, panel.Width - 12, panel.Height - 20);
                    // The axes are drawn even with no series; with no lines, nothing more is
                    // plotted.
                    if (listLines.Count > 0)
                    {
                        if (Mode == Modes.X)
                        {
                            DrawXGraph();
                        }
                        else
                        {
                            DrawXYGraph();
                        }
                    }
                    FreeHfont(ptrfont);

                }

                // Draw backbuffer to the front buffer.
                primary.Draw(destination, offscreen, DrawFlags.Wait);
            }
            catch (SurfaceLostException)
            {
                // The lost frame is dropped; the next Draw uses the new surfaces.
                CreateSurfaces();
            }
        }
        /// <summary>
        /// Scales every series to the area right of x=20 and between y=20 and panel.Height-20,
        /// writes the y tick labels, then connects each series' points in its own colour. FindMaxY
        /// must run before the negative test below because it is what sets that flag.
        /// </summary>
        private void DrawXGraph()
        {
            IntPtr ptrfont = font.ToHfont();
            offscreen.FontHandle = ptrfont;
            // x
            int xline = 20;

            int width = FindMaxX();
            double pixPerY = 0;
            // Points are spread over the panel width minus 32 pixels by the longest series: a
            // 432-pixel panel with 100 points gives 4 pixels per point, so shorter series end
            // early.
            double xincr = ( panel.Width - 32d) / width;
            double xpos = 0;

            // Example: a largest counted magnitude of 80 gives a maxvalue of 100, the extra 20
            // being headroom.
            double maxvalue = FindMaxY();
            int height = 20;
            int ypos = 20;
            int drawheight = panel.Height - height - ypos;

            // draw y lines and values
            if (!negative)
            {
                // Five ticks run from bottom to top: with drawheight 400 and maxvalue 100 they sit
                // at y 420, 320, 220, 120 and 20, labelled 0, 25, 50, 75 and 100.
                pixPerY = drawheight / maxvalue;

                for (int ii = 4 ; ii >= 0 ; ii--)
                {
                    offscreen.DrawText(1, ypos + drawheight * ii / 4, (maxvalue * (4-ii)/4).ToString("#####.0"), false);
                    offscreen.DrawLine(12, ypos + drawheight * ii / 4, 20, ypos + drawheight * ii / 4);
                }
            }
            else
            {
                // With negatives the zero line is at mid-height, so the scale covers -maxvalue to
                // +maxvalue. The first loop places 0 to maxvalue over the top half in eighths; the
                // second places -maxvalue/4 to -maxvalue from 5/8 down to the bottom.
                pixPerY = drawheight / (2*maxvalue);

                for (int ii = 4; ii >= 0; ii--)
                {
                    offscreen.DrawText(1, ypos + drawheight * ii / 8, (maxvalue * (4 - ii) / 4).ToString("#####.0"), false);
                    offscreen.DrawLine(12, ypos + drawheight * ii / 8, 20, ypos + drawheight * ii / 8);
                }
                for (int ii = 3; ii >= 0; ii--)
                {
                    offscreen.DrawText(1, ypos + drawheight * (8-ii) / 8, (maxvalue * (ii-4) / 4).ToString("#####.0"), false);
                    offscreen.DrawLine(12, ypos + drawheight * (8 - ii) / 8, 20, ypos + drawheight * (8 - ii) / 8);
                }

            }
            // end Y axis

            int oldx = 20;
            int oldy = 0;
            // Declared outside the series loop, so the over-1000-point marker is considered at
            // most once per call, on the first series that reaches 1001 points.
            bool fDrawLine = false;
            foreach (GLine l in listLines)
            {
                int count = 0;
                // Resetting oldx to 0 makes the first point of each series start a new path
                // instead of joining the previous series' last point.
                oldx = 0;
                oldy = 0;
                // The first tick needs count*8 >= 500 (point 63), and each tick then adds 2000, so
                // ticks land at points 63, 313, 563 and so on.
                int linespace = 500;
                xpos = 0;
                offscreen.ForeColor = l.ForeColor;
                
                foreach (double x in l.listPts)
                {
                    count++;
                    int newx = (int)xpos + xline;
                    int newy = 0;
                    // Without negatives a value of 0 maps to the x axis at panel.Height-20; with
                    // negatives it maps to the middle of the drawing area.
                    if (!negative)
                        newy = (int)(panel.Height - 20 - pixPerY * x);
                    else
                        newy = (int)(ypos + drawheight / 2 - pixPerY * x);

                    if (oldx > 0)
                    {
                        offscreen.DrawLine(oldx, oldy, newx, newy);
                    }
                    int linecount = count;
                    if (bFFT)
                    {
                        linecount = 0;
                    }
                    // count*8 > 8000 first holds at point 1001; the full-height line is drawn only
                    // when several series are shown, but the flag is set either way.
                    if ((double)linecount * 8 > 8000 && fDrawLine == false)
                    {
                        if (listLines.Count > 1)
                            offscreen.DrawLine(newx, panel.Height - 18, newx, 0);
                        fDrawLine = true;
                    }
                    // The width test skips ticks whose xpos lies within 50 pixels of half the
                    // panel width, where xlabel is written at the bottom.
                    if ((double)linecount * 8 >= linespace && Math.Abs(panel.Width - 2 * xpos) > 100)
                    {
                        // Draws a 20-pixel line down from the previous point and a tick below the
                        // x axis, labelled with count*8.
                        offscreen.DrawLine(oldx, oldy, oldx, oldy + 20);
                        offscreen.DrawLine(oldx, panel.Height - ypos, oldx, panel.Height - 10);

                        if (!bFFT)
                            offscreen.DrawText((int)xpos, panel.Height - 15, (linecount * 8).ToString(), false);
                        else
                            offscreen.DrawText((int)xpos, panel.Height - 15, (linecount * 8).ToString(), false);

                        linespace += 2000;
                    }

                    oldx = newx;
                    oldy = newy;
                    xpos += xincr;
                }
            }

            FreeHfont(ptrfont);
        }
        private void DrawXYGraph()
        {
        }
        /// <summary>
        /// Returns the largest absolute value over all series plus 20, or 20 when no points are
        /// counted. The first 25 points of each series are ignored, because count*8 &gt; 200 first
        /// holds at point 26, and count restarts for each series.
        /// </summary>
        private double FindMaxY()
        {
            double maxValue = 0;
            int count = 0;

            foreach (GLine l in listLines)
            {
                foreach (double x in l.listPts)
                {
                    count++;
                    if ((count * 8) > 200)
                    {
                        if (Math.Abs(x) > maxValue)
                            maxValue = Math.Abs(x);
                        if (x < 0)
                            negative = true;
                    }
                }
                count = 0;
            }

            return maxValue + 20;
            
        }
        /// <summary>
        /// Returns the length of the longest series, or 0 if there are none; DrawXGraph divides the
        /// plot width by this.
        /// </summary>
        private int FindMaxX()
        {
            int x = 0;
            foreach (GLine l in listLines)
            {
                if (l.listPts.Count > x)
                    x = l.listPts.Count;
            }

            return x;
        }
        /// <summary>
        /// The line index must be a position in listLines from an earlier AddLine; the ArrayList
        /// indexer throws otherwise.
        /// </summary>
        public void AddPoint(int line, double x)
        {
            ((GLine)listLines[line]).listPts.Add(x);
        }
        public void AddPoint(double x)
        {
            // Points go to the first series; with no series the point is dropped.
            if (listLines.Count > 0)
            {
                GLine l = ((GLine)listLines[0]);
                l.listPts.Add(x);
            }
        }
        public void AddLine(Color c)
        {
            GLine l = new GLine();
            l.ForeColor = c;
            listLines.Add(l);
        }
        /// <summary>
        /// Removes the series as well as their points, so AddLine is needed again before AddPoint.
        /// </summary>
        public void ClearPtList()
        {
            foreach (GLine l in listLines)
            {
                l.listPts.Clear();
            }
            listLines.Clear();
        }

	}

    /// <summary>
    /// One plotted series: its values are read back by casting each item to double in DrawXGraph
    /// and FindMaxY, and its colour is white unless set.
    /// </summary>
    public class GLine
    {
        public ArrayList listPts;
        public Color ForeColor;
        public GLine()
        {
            listPts = new ArrayList();
            ForeColor = Color.White;
        }
    }
}
