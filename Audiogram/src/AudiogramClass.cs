/*
 * Draws an audiogram chart with DirectDraw into a Windows Forms panel and keeps the list of
 * plotted points. SetPanel must run first: it builds the device, a primary surface clipped to the
 * panel and an offscreen surface of the panel's size, and SetPos reads the panel's size when a
 * point is added. Each Draw clears the offscreen surface and paints the HL or the SPL grid. For
 * SPL it also sorts listPts by frequency and draws their marks, then copies the offscreen image to
 * the primary surface. The AddPoint overloads fix pixel positions once, from the panel size and
 * Type in force at that moment.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.DirectX.DirectDraw;
using System.Collections;

namespace Audiogram
{
	public class AudiogramClass
	{
		private Panel panel;
		private Device draw;
		private SurfaceDescription description;
		/// <summary>
		/// Describes the offscreen surface; its size is read from the panel only in
		/// SetDescriptions.
		/// </summary>
		private SurfaceDescription description2;
		private Surface primary;
		private Surface offscreen;
		private Clipper clip;
		private Rectangle destination = new Rectangle();
		/// <summary>
		/// font draws the labels; font2, the larger one, is used only for the X marks.
		/// </summary>
		private Font font;
		private Font font2;
		// The GDI font made from font for one Draw.
		private IntPtr hf;
		public Color BackgroundColor;
		public Color ForeColor;
		/// <summary>
		/// Size of the destination rectangle on the primary surface; it stays empty until SetSize
		/// is called.
		/// </summary>
		private Size size;
		public ArrayList listPts;
		public GraphType Type;

		public AudiogramClass()
		{
			// With no panel, primary stays null, so Draw returns without painting until SetPanel
			// runs.
			panel = null;
			Type = GraphType.HL;
			BackgroundColor = Color.Black;
			ForeColor = Color.Red;
			listPts = new ArrayList();
		}

		// On Windows, Font.ToHfont makes a GDI font that only DeleteObject frees; elsewhere the
		// handle is the Font's own, and gdi32 has no DeleteObject.
		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		private static void FreeHfont(IntPtr h)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				DeleteObject(h);
		}

		public void SetPanel(Panel panelDraw)
		{
			panel = panelDraw;
			draw = new Device();
			draw.SetCooperativeLevel(panel, CooperativeLevelFlags.Normal);
			SetDescriptions();
			CreateSurfaces();
		}

		public void SetSize(Size s)
		{
			size = s;
		}

		private void SetDescriptions()
		{
			description = new SurfaceDescription();
			description.SurfaceCaps.PrimarySurface = true;
			description2 = new SurfaceDescription();
			description2.SurfaceCaps.OffScreenPlain = true;
			description2.Height = panel.Height;
			description2.Width = panel.Width;
		}

		/// <summary>
		/// Disposes the old surfaces and clipper, then rebuilds them; it runs at setup and after a
		/// lost surface. The clipper bound to the panel keeps blits to the primary surface inside
		/// the panel's area.
		/// </summary>
		private void CreateSurfaces()
		{
			// dispose of the current object if there was one
			if (primary != null)
			{
				primary.Dispose();
			}
			if (offscreen != null)
			{
				offscreen.Dispose();
				// The clipper is created together with offscreen, so a non-null offscreen means
				// there is a clipper to dispose.
				clip.Dispose();
			}
			primary = new Surface(description, draw);
			clip = new Clipper(draw);
			clip.Window = panel;
			primary.Clipper = clip;
			// description2 is not refreshed here, so a rebuilt offscreen keeps the panel size from
			// SetPanel.
			offscreen = new Surface(description2, draw);			
		}
	    
		/// <summary>
		/// Repaints the whole chart into offscreen and copies it to the rectangle at l, using the
		/// size given to SetSize.
		/// </summary>
		public void Draw(Point l)
		{
			try
			{
				// if surface does not exist, return
				if (null == primary)
				{
					return;
				}
				destination = new Rectangle(l, size);
	    
				if (font != null)
				{
					font.Dispose();
				}
				if (font2 != null)
				{
					font2.Dispose();
				}
				// Font sizes follow panel height with integer division: a 560-pixel panel gives
				// sizes 20 and 28.
				font = new Font("Arial", panel.Height / 28, FontStyle.Bold);
				font2 = new Font("Arial", panel.Height / 20, FontStyle.Bold);
				if (description != null)
				{
					// The GDI handle must be set before any text is drawn. It is freed only after
					// the graph routine finishes, because DrawSPLGraph switches back to it after
					// each X.
					hf = font.ToHfont();
					offscreen.FontHandle = hf;
					offscreen.ColorFill(BackgroundColor);
					if (Type == GraphType.HL)
					{
						DrawHLGraph();
					}
					else
					{
						DrawSPLGraph();
					}					
					FreeHfont(hf);
				}
				// DrawFlags.Wait makes the blit wait until the hardware can accept it, instead of
				// returning busy.
				primary.Draw(destination, offscreen, DrawFlags.Wait);
			}
			catch (SurfaceLostException)
			{
				// A lost surface is rebuilt and this frame is skipped; the next Draw paints again.
				CreateSurfaces();
			}
		}

		/// <summary>
		/// Draws only the HL grid and labels. Lines sit at ninths of the panel, frequency headers
		/// run 250 to 8000 doubling per column, and levels run 0 to 140 in steps of 20 from top to
		/// bottom.
		/// </summary>
		private void DrawHLGraph()
		{
			// sets the colors
			offscreen.ForeColor = ForeColor;
	    
			//draw pane header
			offscreen.DrawText(panel.Width / 2 - 10, panel.Height / 40, "Frequency", false);
			offscreen.DrawText(8, panel.Height / 2 - 12, "HL (dB)", false);
	    
			// draw columns
			for (int i = 1; i < 9; i++)
			{
				offscreen.DrawLine(i * panel.Width / 9, 8 * panel.Height / 9, i * panel.Width / 9, panel.Height / 9);
			}
	    
			// draw rows
			for (int j = 1; j < 9; j++)
			{
				offscreen.DrawLine(panel.Width / 9, j * panel.Height / 9, 8 * panel.Width / 9, j * panel.Height / 9);
			}

			//draw column headers
			int num = 250;
			for (int a = 2; a < 8; a++)
			{
				offscreen.DrawText(a * panel.Width / 9 - 10, panel.Height / 9 - 14, num.ToString(), false);
				num *= 2;
			}
			
            //draw row headers
			num = 0;
			for (int a = 1; a < 9; a++)
			{
				offscreen.DrawText(panel.Width / 9 - 18, a * panel.Height / 9 - 6, num.ToString(), false);
				num += 20;
			}
		}

		/// <summary>
		/// SPL levels run from 120 on the top row down to -20 on the bottom, matching SetPos, which
		/// maps 120 - Threshold onto the same rows.
		/// </summary>
		private void DrawSPLGraph()
		{
			// sets the colors
			int x,y;
			offscreen.ForeColor = ForeColor;

			System.IntPtr hFont;


			//draw pane header
			offscreen.DrawText(panel.Width / 2 - 10, panel.Height - 15, "Frequency", false);
			offscreen.DrawText(8, panel.Height / 2 - 20, "SPL (dB)", false);

			// draw columns
			for (x = 1; x < 10; x++)
			{
				offscreen.DrawLine(x * panel.Width / 9, 8 * panel.Height / 9, x * panel.Width / 9, panel.Height / 9);
			}

			// draw rows
			for (y = 1; y < 9; y++)
			{
				offscreen.DrawLine(panel.Width / 9, y * panel.Height / 9, 8 * panel.Width / 9, y * panel.Height / 9);
			}

			//draw column headers
			int num = 250;
			for (x = 2; x < 8; x++)
			{
				offscreen.DrawText(x * panel.Width / 9 - 10, 7 * panel.Height / 8 + 4, num.ToString(), false);
				num *= 2;
			}
			
			//draw row headers
			num = 120;
			for (y = 1; y < 9; y++)
			{
				offscreen.DrawText(panel.Width / 9 - panel.Width / 26, y * panel.Height / 9 - 6, num.ToString(), false);
				num -= 20;
			}

			AudPt ptRPrev = null;
			AudPt ptLPrev = null;

			// Sorting by frequency lets each ear's line join its neighbours from left to right.
			SortPoints();

   
			// draw the points
			float fSize = panel.Width / 100;
			foreach (AudPt pt in listPts)
			{
				// Symbols 1 and 3 draw a blue X, and 2 and 4 a red filled circle. Only 1 and 2 are
				// joined to the previous point with the same symbol; any other value draws
				// nothing.
				if (pt.Symbol == 1)
				{
                    hFont = font2.ToHfont();
					offscreen.FontHandle = hFont;
					offscreen.ForeColor = Color.Blue;
					offscreen.DrawText((int)(pt.xPos - (fSize)), (int)pt.yPos, "X", false);
					// Restoring hf before freeing hFont keeps the surface from holding a deleted
					// handle.
					offscreen.FontHandle = hf;
					FreeHfont(hFont);
					if (ptLPrev != null)
					{
						offscreen.DrawWidth = 2;
						// The joining line is drawn 2*fSize below the stored positions of both
						// points.
						offscreen.DrawLine((int)ptLPrev.xPos, (int)(ptLPrev.yPos + fSize + fSize), (int)pt.xPos, (int)(pt.yPos + fSize + fSize));
						offscreen.DrawWidth = 1;
					}
		    
					ptLPrev = pt;
				}
				else if (pt.Symbol == 2)
				{
					offscreen.ForeColor = Color.Red;
					offscreen.FillColor = Color.Red;
					// The circle's box starts at (xPos - fSize, yPos) and has a side of
					// panel.Height / 25.
					offscreen.DrawEllipse((int)(pt.xPos - fSize), (int)(pt.yPos), (int)(pt.xPos - fSize + panel.Height / 25), (int)(pt.yPos + panel.Height / 25));					
		    
					if (ptRPrev != null)
					{
						offscreen.DrawWidth = 2;
						offscreen.DrawLine((int)ptRPrev.xPos, (int)(ptRPrev.yPos + fSize), (int)pt.xPos, (int)(pt.yPos + fSize));
						offscreen.DrawWidth = 1;
					}
		    
					ptRPrev = pt;				
				}
				else if (pt.Symbol == 3)
				{
                    hFont = font2.ToHfont();
					offscreen.FontHandle = hFont;
					offscreen.ForeColor = Color.Blue;
					offscreen.DrawText((int)(pt.xPos - (fSize)), (int)pt.yPos, "X", false);
					offscreen.FontHandle = hf;
					FreeHfont(hFont);
				}
				else if (pt.Symbol == 4)
				{
					offscreen.ForeColor = Color.Red;
					offscreen.FillColor = Color.Red;
					offscreen.DrawEllipse((int)(pt.xPos - fSize), (int)(pt.yPos), (int)(pt.xPos - fSize + panel.Height / 25), (int)(pt.yPos + panel.Height / 25));					
				}
			}			
		}

		/// <summary>
		/// Insertion sort by Freq: each point goes before the first placed point with a strictly
		/// higher frequency, so points of equal frequency keep their earlier order.
		/// </summary>
		private void SortPoints()
		{
			ArrayList list = (ArrayList)listPts.Clone();
			listPts.Clear();
			bool bAdd;
			int index;
			AudPt pt2;            
			foreach (AudPt pt1 in list)
			{
				bAdd = false;
				index = 0;
				for (int i = 0;i < listPts.Count;i++)
				{
					pt2 = (AudPt)listPts[i];
					if (pt1.Freq < pt2.Freq)
					{
                        bAdd = true;
						index = i;
						break;
					}
				}
				if (bAdd)
				{
					listPts.Insert(index, pt1);
				}
				else
				{
					listPts.Add(pt1);
				}
			}
		}

		/// <summary>
		/// Removes a point already at this frequency with the same symbol, then appends, so
		/// re-adding replaces the mark. SetPanel must come first because SetPos reads the panel
		/// size.
		/// </summary>
		public AudPt AddPoint(int x, int y, int Symbol)
		{
			AudPt  ptAud = new AudPt();
			ptAud.Freq = x;
			ptAud.Threshold = y;
			ptAud.Symbol = Symbol;

			SetPos(ref ptAud);

            for (int i = 0; i < listPts.Count; i++)
			{
				AudPt pt = (AudPt)listPts[i];
				if (pt.Symbol == ptAud.Symbol && pt.Freq == ptAud.Freq)
				{
					listPts.Remove(pt);
				}
			}
			listPts.Add(ptAud);
			return ptAud;
		}

		public AudPt AddPoint(int x, int y, string strEar)
		{
			strEar = strEar.ToLower();
			AudPt  ptAud = new AudPt();
			ptAud.Freq = x;
			ptAud.Threshold = y;
			// Case is ignored. Any other word leaves Symbol at 0, which DrawSPLGraph does not
			// draw, and a null strEar throws on ToLower.
			if (strEar == "left")
			{
				ptAud.Symbol = 1;
			}
			else if (strEar == "right")
			{
				ptAud.Symbol = 2;
			}
			SetPos(ref ptAud);

			for (int i = 0; i < listPts.Count; i++)
			{
				AudPt pt = (AudPt)listPts[i];
				if (pt.Symbol == ptAud.Symbol && pt.Freq == ptAud.Freq)
				{
					listPts.Remove(pt);
				}
			}
			listPts.Add(ptAud);
			return ptAud;
		}

		/// <summary>
		/// Unlike the other overloads, this one keeps any point already present with the same
		/// symbol and frequency.
		/// </summary>
		public AudPt AddPoint(AudPt p)
		{			
			SetPos(ref p);

			listPts.Add(p);
			return p;
		}

		private void SetPos(ref AudPt pt)
		{
			double xPos, yPos;
			float fUpper, fLower;
			double fraction;

			// Frequency maps on a log2 scale from 125 at Width/9 to 16000 at 8*Width/9. At width
			// 900 that is 700 pixels over 7 octaves, so 1000 gives 100 + 3*100 = 400.
			fUpper = 8f * panel.Width / 9f;
			fLower = panel.Width / 9f;
			fraction = (fUpper - fLower) / (System.Math.Log(16000, 2) - System.Math.Log(125, 2));
			// A Freq of zero or below has no finite logarithm, so such a point gets no usable x.
			double dblVal = System.Math.Log(pt.Freq, 2) - System.Math.Log(125, 2);
			xPos = dblVal * fraction + panel.Width / 9f;
			pt.xPos = (float)xPos;
            
			if (this.Type == GraphType.SPL)
			{
				yPos = 120 - pt.Threshold;
			}
			else
			{
				yPos = pt.Threshold;
			}
			fUpper = 8f * panel.Height / 9f;
			fLower = panel.Height / 9f;
			// 140 dB span over the grid: at height 900, fLower is 100 and fUpper 800, giving 5
			// pixels per dB. SPL threshold 60 then yields 60*5 + 100 - 7 = 393 for a circle.
			fraction = (fUpper - fLower) / 140;
			// X marks (1, 3) are raised 14 pixels and circles 7 pixels, relative to the grid row.
			if (pt.Symbol == 1 || pt.Symbol == 3)
			{
				yPos = yPos * fraction + panel.Height / 9f - 14;
			}
			else
			{
				yPos = yPos * fraction + panel.Height / 9f - 7;
			}
			pt.yPos = (int)yPos;
		}

		public void ClearPtList()
		{
			listPts.Clear();
		}

		/// <summary>
		/// Drops the symbol 3 and 4 marks and keeps the left and right points; i-- re-checks the
		/// slot that the removal shifted down.
		/// </summary>
		public void Done()
		{
			for (int i = 0; i < listPts.Count;i++)
			{
				AudPt pt = (AudPt)listPts[i];
				if (pt.Symbol > 2)
				{
					listPts.Remove(pt);
					i--;
				}
			}
		}
	}

	/// <summary>
	/// One plotted mark: Freq and Threshold are chart values, and xPos and yPos are pixel positions
	/// filled in by SetPos.
	/// </summary>
	public class AudPt
	{
		public int Freq;
		public int Threshold;
		public int Symbol;
		public float xPos;
		public float yPos;

		public AudPt()
		{
			Freq = 0;
			Threshold = 0;
			Symbol = 0;
		}

		public AudPt(int x, int y, int s)
		{
			Freq = x;
			Threshold = y;
			Symbol = s;
		}
	}

	/// <summary>
	/// Chooses which grid Draw paints and how SetPos maps Threshold; the constructor starts with
	/// HL.
	/// </summary>
	public enum GraphType
	{
		SPL=0,
		HL=1
	}
}
