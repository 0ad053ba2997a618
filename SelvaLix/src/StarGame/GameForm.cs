using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace StarGame
{
	/// <summary>
	/// The child's window for a Star test: the feedback game in the feedback area, the
	/// definition's response buttons where the definition puts them, and a progress bar.
	/// A click hands the button's response category back through ButtonEvt; keys go out
	/// through KeyEvt.
	/// </summary>
	public class GameForm : System.Windows.Forms.Form
	{
		public delegate void ButtonEventHandler(object sender, EventArgs e);
		public delegate void KeyEventHandler(object sender, KeyPressEventArgs e);
		public event ButtonEventHandler ButtonEvt;
		public event KeyEventHandler KeyEvt;

		/// <summary>
		/// The response category (ButtonTag.strCat) of the button clicked last.
		/// </summary>
		public string strButtonClicked = String.Empty;

		private System.Windows.Forms.Panel panelGame;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label lblPoints;
		private Game game;
		private int nPoints = 0;

		public GameForm(bool bSingleScreen, Point FeedbackLoc, Point FeedbackSize)
		{
			InitializeComponent();
			panelGame.Bounds = new Rectangle(FeedbackLoc.X, FeedbackLoc.Y, FeedbackSize.X, FeedbackSize.Y);
			Fit(panelGame);

			// With two screens the child's window goes on the one that isn't the experimenter's.
			Screen[] screens = Screen.AllScreens;
			if(!bSingleScreen && screens.Length>1)
			{
				foreach(Screen s in screens)
				{
					if(!s.Primary) Location = s.Bounds.Location;
				}
				WindowState = FormWindowState.Maximized;
			}
		}

		private void InitializeComponent()
		{
			this.panelGame = new System.Windows.Forms.Panel();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.lblPoints = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// panelGame
			// 
			this.panelGame.BackColor = System.Drawing.Color.DimGray;
			this.panelGame.Name = "panelGame";
			this.panelGame.TabIndex = 0;
			// 
			// progressBar1
			// 
			this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(100, 20);
			this.progressBar1.TabIndex = 1;
			// 
			// lblPoints
			// 
			this.lblPoints.Location = new System.Drawing.Point(4, 4);
			this.lblPoints.Name = "lblPoints";
			this.lblPoints.Size = new System.Drawing.Size(90, 20);
			this.lblPoints.TabIndex = 2;
			this.lblPoints.Text = "Points: 0";
			// 
			// GameForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(100, 100);
			this.ControlBox = false;
			this.Controls.Add(this.lblPoints);
			this.Controls.Add(this.panelGame);
			this.Controls.Add(this.progressBar1);
			this.KeyPreview = true;
			this.Name = "GameForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Star";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Grows the window so that c shows whole, above the progress bar; a normal window
		/// stays against the right edge of the screen, clear of the experimenter's window.
		/// </summary>
		private void Fit(Control c)
		{
			Size s = ClientSize;
			s.Width = Math.Max(s.Width, c.Right + 8);
			s.Height = Math.Max(s.Height, c.Bottom + 8 + progressBar1.Height);
			ClientSize = s;
			if(WindowState == FormWindowState.Normal)
				Location = new Point(Math.Max(0, Screen.PrimaryScreen.WorkingArea.Right - Width), 0);
		}

		public bool ShowPoints
		{
			get { return lblPoints.Visible; }
			set { lblPoints.Visible = value; }
		}

		/// <summary>
		/// Loads dir/file as the feedback game to uncover.
		/// </summary>
		public void SetupGame(string dir, string file)
		{
			game = new Game();
			game.SetPanel(panelGame);
			game.SetSize(panelGame.Size);
			game.LoadGame(dir, file);
			game.Draw(PointToScreen(panelGame.Location));
		}

		/// <summary>
		/// Puts the definition's buttons on the window as they are (their Tag is kept).
		/// </summary>
		public void DrawButtons(ArrayList Buttons)
		{
			foreach(Button b in Buttons)
			{
				b.Click += new EventHandler(Button_Click);
				Controls.Add(b);
				Fit(b);
			}
		}

		private void Button_Click(object sender, EventArgs e)
		{
			Button b = (Button)sender;
			strButtonClicked = ((ButtonTag)b.Tag).strCat;
			if(ButtonEvt != null) ButtonEvt(b, e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if(KeyEvt != null) KeyEvt(this, e);
		}

		/// <summary>
		/// Uncovers one more step of the feedback; false once it all shows.
		/// </summary>
		public bool Step()
		{
			if(!game.StepGame(PointToScreen(panelGame.Location)))
				return false;
			nPoints++;
			lblPoints.Text = "Points: " + nPoints.ToString();
			return true;
		}

		public void SetTotalGames(int n)
		{
			progressBar1.Maximum = n;
		}

		public void SetProgressBar(int n)
		{
			progressBar1.Value = Math.Max(progressBar1.Minimum, Math.Min(n, progressBar1.Maximum));
		}

		/// <summary>
		/// The end of the test: the progress bar shows full. Does nothing once the window is closed.
		/// </summary>
		public void Finish()
		{
			if(IsDisposed) return;
			progressBar1.Value = progressBar1.Maximum;
			Update();
		}

		public void LightNextButton()
		{
			SetNextButtonColor(Color.Yellow);
		}

		public void DarkNextButton()
		{
			SetNextButtonColor(BackColor);
		}

		private void SetNextButtonColor(Color c)
		{
			foreach(Control o in Controls)
			{
				if(o.Tag is ButtonTag && ((ButtonTag)o.Tag).strCat.ToLower() == "nextstim")
					o.BackColor = c;
			}
			Update();
		}
	}
}
