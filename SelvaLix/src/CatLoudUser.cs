using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelvaLix
{
	/// <summary>
	/// The listener's window for Categorical Loudness: a column of response buttons, the loudest
	/// at the top, and two lights that say when to listen and when to answer. Each button's Tag
	/// is its index: 0 the loudest, the last "not heard".
	/// </summary>
	public class CatLoudUser : System.Windows.Forms.Form
	{
		public delegate void ButtonEventHandler(object sender, EventArgs e);
		public event ButtonEventHandler ButtonEvt;

		private System.Windows.Forms.Label lblListen;
		private System.Windows.Forms.Label lblRespond;
		private int nLayout;

		private static readonly Color LIT = Color.Yellow;
		private static readonly Color DARK = Color.DimGray;
		private const int BUTTON_TOP = 56;
		private const int BUTTON_WIDTH = 200;
		private const int BUTTON_HEIGHT = 36;
		private const int BUTTON_SPACE = 4;

		public CatLoudUser(int layout)
		{
			InitializeComponent();
			nLayout = layout;
		}

		private void InitializeComponent()
		{
			this.lblListen = MakeLight( "lblListen", "Listen", 8 );
			this.lblRespond = MakeLight( "lblRespond", "Respond", 110 );
			this.SuspendLayout();
			// 
			// CatLoudUser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(216, BUTTON_TOP);
			this.ControlBox = false;
			this.Controls.Add(this.lblListen);
			this.Controls.Add(this.lblRespond);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "CatLoudUser";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "How loud was it?";
			this.ResumeLayout(false);
		}

		private static Label MakeLight( string name, string text, int x )
		{
			Label l = new Label();
			l.BackColor = DARK;
			l.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			l.Location = new Point( x, 8 );
			l.Name = name;
			l.Size = new Size( 98, 40 );
			l.Text = text;
			l.TextAlign = ContentAlignment.MiddleCenter;
			return l;
		}

		/// <summary>
		/// Makes n buttons in a column, index 0 (the loudest) at the top. Default labels each with
		/// its loudness on the test's 0-50 scale; ISO with the category of ISO 16832's scale that
		/// sits at that value (the steps between the named categories stay blank).
		/// </summary>
		public void CreateButtons(int n, int layout)
		{
			nLayout = layout;
			for( int i = 0; i < n; i++ )
			{
				Button b = new Button();
				b.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
				b.Location = new Point( 8, BUTTON_TOP + i * (BUTTON_HEIGHT + BUTTON_SPACE) );
				b.Size = new Size( BUTTON_WIDTH, BUTTON_HEIGHT );
				b.Tag = i;
				double loudness = (n-1-i) * 50.0/(n-1);
				if( (ButtonLayout)nLayout == ButtonLayout.ISO )
					b.Text = GetCategory( loudness );
				else
					b.Text = loudness.ToString( "0.#" );
				b.Click += new EventHandler( Button_Click );
				Controls.Add( b );
			}
			ClientSize = new Size( BUTTON_WIDTH + 16, BUTTON_TOP + n * (BUTTON_HEIGHT + BUTTON_SPACE) + 4 );
		}

		/// <summary>
		/// The named categories of ISO 16832's categorical loudness scale (0-50 units).
		/// </summary>
		private static string GetCategory( double loudness )
		{
			switch( (int)Math.Round( loudness * 10 ) )
			{
				case 500: return "Too loud";
				case 450: return "Very loud";
				case 350: return "Loud";
				case 250: return "Medium";
				case 150: return "Soft";
				case 50: return "Very soft";
				case 0: return "Not heard";
			}
			return string.Empty;
		}

		private void Button_Click(object sender, EventArgs e)
		{
			if( ButtonEvt != null )
				ButtonEvt( sender, e );
		}

		public void LightListen()
		{
			SetLights( LIT, DARK );
		}

		public void LightRespond()
		{
			SetLights( DARK, LIT );
		}

		public void LightNone()
		{
			SetLights( DARK, DARK );
		}

		/// <summary>
		/// The labels are painted at once, so Listen shows before the sound starts.
		/// </summary>
		private void SetLights( Color listen, Color respond )
		{
			lblListen.BackColor = listen;
			lblRespond.BackColor = respond;
			lblListen.Update();
			lblRespond.Update();
		}
	}
}
