// Stand-in for Managed DirectDraw (Microsoft.DirectX.DirectDraw), the Windows renderer that AudiogramClass,
// GGraph and StarResults draw with. Plain GDI+: an offscreen surface is a bitmap, and the primary surface
// puts it into its clipper's window, keeping the image so that the window's Paint event can show it again.
// Only the members the callers use are here.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectDraw
{
	public enum CooperativeLevelFlags
	{
		Normal
	}

	[Flags]
	public enum DrawFlags
	{
		Wait = 1
	}

	public class SurfaceLostException : Exception
	{
	}

	public class Device
	{
		// Windows share the display through their clippers here, so there is nothing to set.
		public void SetCooperativeLevel(Control control, CooperativeLevelFlags flags)
		{
		}
	}

	public class Clipper : IDisposable
	{
		public Control Window;

		public Clipper(Device device)
		{
		}

		// A clipper holds nothing here.
		public void Dispose()
		{
		}
	}

	public class SurfaceCaps
	{
		public bool PrimarySurface;
		public bool OffScreenPlain;
	}

	public class SurfaceDescription
	{
		private SurfaceCaps caps = new SurfaceCaps();
		public int Width;
		public int Height;

		public SurfaceCaps SurfaceCaps
		{
			get { return caps; }
		}

		public void Clear()
		{
			caps = new SurfaceCaps();
			Width = 0;
			Height = 0;
		}
	}

	public class Surface : IDisposable
	{
		private Bitmap bitmap;
		private Graphics graphics;
		private Font font;
		// primary surface: the last image put into the window, where it goes, and the window
		private Bitmap shown;
		private Rectangle place;
		private Control window;
		public Clipper Clipper;
		public Color ForeColor = Color.Black;
		public Color FillColor = Color.Black;
		public int DrawWidth = 1;

		public Surface(SurfaceDescription description, Device device)
		{
			if (!description.SurfaceCaps.PrimarySurface)
			{
				bitmap = new Bitmap(Math.Max(1, description.Width), Math.Max(1, description.Height));
				graphics = Graphics.FromImage(bitmap);
			}
		}

		// The font is read at once: callers dispose the Font behind the handle soon after.
		public IntPtr FontHandle
		{
			set
			{
				if (font != null && font != Control.DefaultFont)
				{
					font.Dispose();
				}
				try
				{
					font = Font.FromHfont(value);
				}
				catch (Exception)
				{
					// Mono cannot make a Font from a handle.
					font = Control.DefaultFont;
				}
			}
		}

		public void ColorFill(Color color)
		{
			graphics.Clear(color);
		}

		public void DrawText(int x, int y, string text, bool updatePosition)
		{
			using (SolidBrush brush = new SolidBrush(ForeColor))
			{
				graphics.DrawString(text, font ?? Control.DefaultFont, brush, x, y);
			}
		}

		public void DrawLine(int x1, int y1, int x2, int y2)
		{
			using (Pen pen = new Pen(ForeColor, DrawWidth))
			{
				graphics.DrawLine(pen, x1, y1, x2, y2);
			}
		}

		// The ellipse inside the corners (left, top) and (right, bottom), filled with FillColor.
		public void DrawEllipse(int left, int top, int right, int bottom)
		{
			Rectangle r = Rectangle.FromLTRB(Math.Min(left, right), Math.Min(top, bottom), Math.Max(left, right), Math.Max(top, bottom));
			using (SolidBrush brush = new SolidBrush(FillColor))
			using (Pen pen = new Pen(ForeColor, DrawWidth))
			{
				graphics.FillEllipse(brush, r);
				graphics.DrawEllipse(pen, r);
			}
		}

		// Puts the whole source surface at destination (screen coordinates) in the clipper's window.
		public void Draw(Rectangle destination, Surface source, DrawFlags flags)
		{
			Control w = Clipper == null ? null : Clipper.Window;
			if (w == null || w.IsDisposed)
			{
				return;
			}
			if (window != w)
			{
				if (window != null)
				{
					window.Paint -= Repaint;
				}
				window = w;
				window.Paint += Repaint;
			}
			if (shown != null)
			{
				shown.Dispose();
			}
			shown = new Bitmap(source.bitmap);
			place = new Rectangle(w.PointToClient(destination.Location), destination.Size);
			if (w.IsHandleCreated && w.Visible)
			{
				using (Graphics g = w.CreateGraphics())
				{
					g.DrawImage(shown, place);
				}
			}
		}

		// Drawn only once, the image would be wiped by the window's own paint.
		private void Repaint(object sender, PaintEventArgs e)
		{
			if (shown != null)
			{
				e.Graphics.DrawImage(shown, place);
			}
		}

		public void Dispose()
		{
			if (window != null)
			{
				window.Paint -= Repaint;
				window = null;
			}
			if (shown != null)
			{
				shown.Dispose();
				shown = null;
			}
			if (graphics != null)
			{
				graphics.Dispose();
				bitmap.Dispose();
				graphics = null;
			}
			if (font != null && font != Control.DefaultFont)
			{
				font.Dispose();
			}
			font = null;
		}
	}
}
