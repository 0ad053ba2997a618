using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace StarGame
{
	/// <summary>
	/// The feedback game: a picture shown in a panel, covered at first and uncovered one tile
	/// a step, left to right and top to bottom. The picture is put in the panel's background
	/// image, so the panel repaints it itself.
	/// </summary>
	public class Game
	{
		private const int COLUMNS = 4;
		private const int ROWS = 3;
		private Panel panel;
		private Size size;
		private Image picture;
		private int nStep = 0;

		public Game()
		{
		}

		public void SetPanel(Panel p)
		{
			panel = p;
		}

		public void SetSize(Size s)
		{
			size = s;
		}

		/// <summary>
		/// Loads dir/file as the picture to uncover. A file that can't be loaded leaves the
		/// area empty and the game over.
		/// </summary>
		public bool LoadGame(string dir, string file)
		{
			nStep = 0;
			try
			{
				picture = Image.FromFile(Path.Combine(dir, file));
				return true;
			}
			catch (Exception)
			{
				picture = null;
				return false;
			}
		}

		/// <summary>
		/// Shows the current state in the panel at once; l (the panel's place on the screen) is
		/// not needed, since the panel draws its own background.
		/// </summary>
		public void Draw(Point l)
		{
			if (panel == null || size.Width <= 0 || size.Height <= 0)
				return;
			Bitmap bmp = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.DimGray);
				for (int i = 0; i < nStep && picture != null; i++)
				{
					g.DrawImage(picture, Tile(i, size.Width, size.Height), Tile(i, picture.Width, picture.Height), GraphicsUnit.Pixel);
				}
			}
			Image old = panel.BackgroundImage;
			panel.BackgroundImage = bmp;
			panel.Refresh();
			if (old != null)
				old.Dispose();
		}

		private static Rectangle Tile(int i, int w, int h)
		{
			int c = i % COLUMNS, r = i / COLUMNS;
			int x = c * w / COLUMNS, y = r * h / ROWS;
			return new Rectangle(x, y, (c + 1) * w / COLUMNS - x, (r + 1) * h / ROWS - y);
		}

		/// <summary>
		/// Uncovers one more tile and shows it; false, with nothing changed, once the whole
		/// picture shows.
		/// </summary>
		public bool StepGame(Point l)
		{
			if (picture == null || nStep >= COLUMNS * ROWS)
				return false;
			nStep++;
			Draw(l);
			return true;
		}
	}
}
