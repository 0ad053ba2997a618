/*
 * A modal settings dialog whose five boxes start from the defaults set in InitializeComponent and
 * are replaced by the stored values when ApplicationSettings loads. Each time the dialog becomes
 * visible it snapshots the five texts. OK copies the boxes into the settings object and saves it;
 * Cancel writes the snapshot back into the boxes. Both buttons carry a DialogResult, so the form
 * closes once their Click handler has run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelvaLix
{
	/// <summary>
	/// The chirp parameters: peak level (V), microphone (uV at 0 dB SPL), resolution (bits),
	/// maximum output and input (V). Chirp reads and writes the boxes' Text and shows this
	/// dialog modally again and again, so it is never disposed on OK. The values are kept in
	/// ApplicationSettings: loaded when built, saved on OK; Cancel puts back the texts shown.
	/// </summary>
	public class ChirpParams : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox Level;
		public System.Windows.Forms.TextBox Mic;
		public System.Windows.Forms.TextBox MaxInt;
		public System.Windows.Forms.TextBox MaxOut;
		public System.Windows.Forms.TextBox MaxIn;
		private System.Windows.Forms.Label lblLevel;
		private System.Windows.Forms.Label lblMic;
		private System.Windows.Forms.Label lblMaxInt;
		private System.Windows.Forms.Label lblMaxOut;
		private System.Windows.Forms.Label lblMaxIn;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// One settings object for the dialog's lifetime: loaded once in the constructor, then
		/// overwritten and saved on every OK.
		/// </summary>
		private ApplicationSettings settings = new ApplicationSettings();
		/// <summary>
		/// The texts in box order (Level, Mic, MaxInt, MaxOut, MaxIn). It is null until the dialog
		/// is first shown.
		/// </summary>
		private string[] shown;

		public ChirpParams()
		{
			InitializeComponent();
			// When loading fails, the defaults from InitializeComponent stay in the boxes: 1, 1,
			// 24, 4.875 and 10.2.
			if (settings.LoadAppSettings())
			{
				Level.Text = settings.Level;
				Mic.Text = settings.Mic;
				MaxInt.Text = settings.MaxInt;
				MaxOut.Text = settings.MaxOut;
				MaxIn.Text = settings.MaxIn;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.Level = new System.Windows.Forms.TextBox();
			this.Mic = new System.Windows.Forms.TextBox();
			this.MaxInt = new System.Windows.Forms.TextBox();
			this.MaxOut = new System.Windows.Forms.TextBox();
			this.MaxIn = new System.Windows.Forms.TextBox();
			this.lblLevel = new System.Windows.Forms.Label();
			this.lblMic = new System.Windows.Forms.Label();
			this.lblMaxInt = new System.Windows.Forms.Label();
			this.lblMaxOut = new System.Windows.Forms.Label();
			this.lblMaxIn = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblLevel
			// 
			this.lblLevel.Location = new System.Drawing.Point(8, 12);
			this.lblLevel.Name = "lblLevel";
			this.lblLevel.Size = new System.Drawing.Size(160, 20);
			this.lblLevel.Text = "Chirp Peak Level (V):";
			// 
			// Level
			// 
			this.Level.Location = new System.Drawing.Point(176, 10);
			this.Level.Name = "Level";
			this.Level.Size = new System.Drawing.Size(88, 20);
			this.Level.TabIndex = 0;
			this.Level.Text = "1";
			// 
			// lblMic
			// 
			this.lblMic.Location = new System.Drawing.Point(8, 40);
			this.lblMic.Name = "lblMic";
			this.lblMic.Size = new System.Drawing.Size(160, 20);
			this.lblMic.Text = "Mic (uV = 0 dB SPL):";
			// 
			// Mic
			// 
			this.Mic.Location = new System.Drawing.Point(176, 38);
			this.Mic.Name = "Mic";
			this.Mic.Size = new System.Drawing.Size(88, 20);
			this.Mic.TabIndex = 1;
			this.Mic.Text = "1";
			// 
			// lblMaxInt
			// 
			this.lblMaxInt.Location = new System.Drawing.Point(8, 68);
			this.lblMaxInt.Name = "lblMaxInt";
			this.lblMaxInt.Size = new System.Drawing.Size(160, 20);
			this.lblMaxInt.Text = "Resolution (bits):";
			// 
			// MaxInt
			// 
			this.MaxInt.Location = new System.Drawing.Point(176, 66);
			this.MaxInt.Name = "MaxInt";
			this.MaxInt.Size = new System.Drawing.Size(88, 20);
			this.MaxInt.TabIndex = 2;
			this.MaxInt.Text = "24";
			// 
			// lblMaxOut
			// 
			this.lblMaxOut.Location = new System.Drawing.Point(8, 96);
			this.lblMaxOut.Name = "lblMaxOut";
			this.lblMaxOut.Size = new System.Drawing.Size(160, 20);
			this.lblMaxOut.Text = "Max Out (V):";
			// 
			// MaxOut
			// 
			this.MaxOut.Location = new System.Drawing.Point(176, 94);
			this.MaxOut.Name = "MaxOut";
			this.MaxOut.Size = new System.Drawing.Size(88, 20);
			this.MaxOut.TabIndex = 3;
			this.MaxOut.Text = "4.875";
			// 
			// lblMaxIn
			// 
			this.lblMaxIn.Location = new System.Drawing.Point(8, 124);
			this.lblMaxIn.Name = "lblMaxIn";
			this.lblMaxIn.Size = new System.Drawing.Size(160, 20);
			this.lblMaxIn.Text = "Max In (V):";
			// 
			// MaxIn
			// 
			this.MaxIn.Location = new System.Drawing.Point(176, 122);
			this.MaxIn.Name = "MaxIn";
			this.MaxIn.Size = new System.Drawing.Size(88, 20);
			this.MaxIn.TabIndex = 4;
			this.MaxIn.Text = "10.2";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(104, 156);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(189, 156);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ChirpParams
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(272, 190);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblLevel,
																		  this.Level,
																		  this.lblMic,
																		  this.Mic,
																		  this.lblMaxInt,
																		  this.MaxInt,
																		  this.lblMaxOut,
																		  this.MaxOut,
																		  this.lblMaxIn,
																		  this.MaxIn,
																		  this.btnOK,
																		  this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChirpParams";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Chirp Parameters";
			this.VisibleChanged += new System.EventHandler(this.ChirpParams_VisibleChanged);
			this.ResumeLayout(false);
		}

		private void ChirpParams_VisibleChanged(object sender, System.EventArgs e)
		{
			// VisibleChanged also fires when the dialog hides, so the snapshot is taken only on
			// showing, before any edit.
			if (Visible)
				shown = new string[] {Level.Text, Mic.Text, MaxInt.Text, MaxOut.Text, MaxIn.Text};
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			settings.Level = Level.Text;
			settings.Mic = Mic.Text;
			settings.MaxInt = MaxInt.Text;
			settings.MaxOut = MaxOut.Text;
			settings.MaxIn = MaxIn.Text;
			settings.SaveAppSettings();
		}

		/// <summary>
		/// Restores the texts captured when the dialog was last shown. The Escape key runs this
		/// too, because btnCancel is the form's CancelButton.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Level.Text = shown[0];
			Mic.Text = shown[1];
			MaxInt.Text = shown[2];
			MaxOut.Text = shown[3];
			MaxIn.Text = shown[4];
		}
	}
}
