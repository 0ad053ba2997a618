/*
 * Calibrates the left and right output channels by playing a generated chirp through the sound
 * card, recording it back and comparing magnitude spectra per Hz. PlayChirp parses the parameter
 * text into the dLevel, nMic, nMaxInt, dMaxOut and dMaxIn fields, averages the both-ear chirp into
 * the reference b2, records a left-only and a right-only chirp, and passes both recordings to
 * rec_ReadDone. rec_ReadDone uses Average and Spectrum to fill each ChirpCal and hands the pair to
 * mainmenu as LeftCal and RightCal. btnSaveCal_Click and btnLoadCal_Click write and read the same
 * text layout. The test tone and the complex stims take their gains from mainmenu.GetV2.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GenericGraph;
using WaveLib;
using System.Collections;
using System.ComponentModel;
using System.IO;

namespace SelvaLix
{
	public partial class Chirp : System.Windows.Forms.Form
	{
		/// <summary>
		/// Must be set before the form is used: Init, the save and load paths, the recording path
		/// and even Dispose dereference it.
		/// </summary>
		public Form1 mainmenu;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;

		private System.Windows.Forms.TextBox txtTestLevel;
		private System.Windows.Forms.Button btnPlay;
		private System.Windows.Forms.Button btnClosePlayer;
		private System.Windows.Forms.TextBox tbCurSeg;
		private System.Windows.Forms.ToolBar toolBarChirp;
		private System.Windows.Forms.ImageList imageChirp;
		private System.Windows.Forms.ToolBarButton toolBarLoad;
		private System.Windows.Forms.ToolBarButton toolBarSave;
		private System.Windows.Forms.ToolBarButton toolBarSep;
		private System.Windows.Forms.ToolBarButton toolBarPlay;
		private System.Windows.Forms.ToolBarButton toolBarParams;
		private System.Windows.Forms.StatusBarPanel sbStatus;
		private System.Windows.Forms.StatusBarPanel sbMic;
		private System.Windows.Forms.StatusBarPanel sbRes;
		private System.Windows.Forms.StatusBarPanel sbOut;
		private System.Windows.Forms.StatusBarPanel sbPeak;
		private System.Windows.Forms.StatusBarPanel sbIn;
		private System.Windows.Forms.StatusBar sbChirp;
		private System.Windows.Forms.Label lblCurSeg;
		private System.Windows.Forms.Label lblTestLevel;
		private System.Windows.Forms.ToolBarButton toolBarSep2;
		private System.Windows.Forms.ToolBarButton toolBarLeft;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarSep3;
		private System.Windows.Forms.ToolBarButton toolBarTestComplex;
		private System.Windows.Forms.Label lblTestFreq;
	
		private GenericGraph.GGraph graph1;
		private GenericGraph.GGraph graph2;
		private GenericGraph.GGraph graph3;
		/// <summary>
		/// SetLeft and SetRight hand this calibration to mainmenu for one ear.
		/// </summary>
		public  ChirpCal cal;
		/// <summary>
		/// Filled either by btnLoadCal_Click from a .cal file or by rec_ReadDone from a recording,
		/// then assigned to mainmenu.
		/// </summary>
		public	ChirpCal left;
		public	ChirpCal right;

		/// <summary>
		/// Averaged both-ear chirp made in PlayChirp; rec_ReadDone takes its spectrum as the
		/// Source, so PlayChirp must run first.
		/// </summary>
		private WaveLib.WaveBuffer b2;

		/// <summary>
		/// Sample rate for recording, chirp generation and the Hz-to-bin mapping in Spectrum, which
		/// returns nSam/2+1 = 16001 values at this rate.
		/// </summary>
		private int nSam = 32000;

		/// <summary>
		/// One buffer, regenerated in turn as both-ear, left-only and right-only chirps before each
		/// use.
		/// </summary>
		private WaveLib.WaveBuffer chirp = new WaveLib.WaveBuffer();
		public WaveLib.WaveRecorder rec = new WaveLib.WaveRecorder();
		public WaveLib.WavePlayer player = new WaveLib.WavePlayer();
		private System.Windows.Forms.TextBox txtTestFreq;

		/// <summary>
		/// Parsed copies of the ChirpParams text boxes, refreshed in PlayChirp, Play_Click and on
		/// load; NewCal reads them, so they must be parsed before a calibration is built.
		/// </summary>
		public double dLevel;
		public int nMic;
		public int nMaxInt;
		public double dMaxOut;
		public double dMaxIn;

		private ChirpParams cprms;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The test-tone controls stay hidden until ShowTest runs after a calibration exists. The
		/// graphs are created here but only bound to panels in Init.
		/// </summary>
		public Chirp()
		{
			InitializeComponent();
			this.Closing += new System.ComponentModel.CancelEventHandler(Chirp_Closing);
			this.lblTestFreq.Visible = false;
			this.lblTestLevel.Visible = false;
			this.txtTestFreq.Visible = false;
			this.txtTestLevel.Visible = false;
			this.btnPlay.Visible = false;
			this.btnClosePlayer.Visible = false;

			graph1 = new GenericGraph.GGraph();
			graph2 = new GenericGraph.GGraph();
			graph3 = new GenericGraph.GGraph();

			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;

			cprms = new ChirpParams();
			ShowStats();
		}

		/// <summary>
		/// Closing this window shows the main menu again, so mainmenu must not be null when the
		/// form is disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{   
			mainmenu.Show();

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// The order of buttons added to toolBarChirp fixes the indices that
		/// toolBarChirp_ButtonClick switches on; the separators fall at indices 2, 5 and 8.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Chirp));
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.lblTestLevel = new System.Windows.Forms.Label();
			this.txtTestLevel = new System.Windows.Forms.TextBox();
			this.btnPlay = new System.Windows.Forms.Button();
			this.btnClosePlayer = new System.Windows.Forms.Button();
			this.txtTestFreq = new System.Windows.Forms.TextBox();
			this.lblTestFreq = new System.Windows.Forms.Label();
			this.lblCurSeg = new System.Windows.Forms.Label();
			this.tbCurSeg = new System.Windows.Forms.TextBox();
			this.toolBarChirp = new System.Windows.Forms.ToolBar();
			this.toolBarLoad = new System.Windows.Forms.ToolBarButton();
			this.toolBarSave = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep = new System.Windows.Forms.ToolBarButton();
			this.toolBarPlay = new System.Windows.Forms.ToolBarButton();
			this.toolBarParams = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarLeft = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarTestComplex = new System.Windows.Forms.ToolBarButton();
			this.imageChirp = new System.Windows.Forms.ImageList(this.components);
			this.sbChirp = new System.Windows.Forms.StatusBar();
			this.sbStatus = new System.Windows.Forms.StatusBarPanel();
			this.sbMic = new System.Windows.Forms.StatusBarPanel();
			this.sbPeak = new System.Windows.Forms.StatusBarPanel();
			this.sbRes = new System.Windows.Forms.StatusBarPanel();
			this.sbOut = new System.Windows.Forms.StatusBarPanel();
			this.sbIn = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.sbStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbMic)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPeak)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbRes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbOut)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbIn)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(24, 192);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(144, 72);
			this.panel1.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.Location = new System.Drawing.Point(24, 288);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(144, 72);
			this.panel2.TabIndex = 1;
			// 
			// panel3
			// 
			this.panel3.Location = new System.Drawing.Point(24, 392);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(144, 72);
			this.panel3.TabIndex = 1;
			// 
			// lblTestLevel
			// 
			this.lblTestLevel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.lblTestLevel.Location = new System.Drawing.Point(16, 512);
			this.lblTestLevel.Name = "lblTestLevel";
			this.lblTestLevel.TabIndex = 11;
			this.lblTestLevel.Text = "Test dB Level:";
			this.lblTestLevel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtTestLevel
			// 
			this.txtTestLevel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.txtTestLevel.Location = new System.Drawing.Point(120, 512);
			this.txtTestLevel.Name = "txtTestLevel";
			this.txtTestLevel.Size = new System.Drawing.Size(64, 20);
			this.txtTestLevel.TabIndex = 12;
			this.txtTestLevel.Text = "60";
			// 
			// btnPlay
			// 
			this.btnPlay.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnPlay.Image = ((System.Drawing.Image)(resources.GetObject("btnPlay.Image")));
			this.btnPlay.Location = new System.Drawing.Point(368, 511);
			this.btnPlay.Name = "btnPlay";
			this.btnPlay.Size = new System.Drawing.Size(32, 23);
			this.btnPlay.TabIndex = 13;
			this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
			// 
			// btnClosePlayer
			// 
			this.btnClosePlayer.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnClosePlayer.Image = ((System.Drawing.Image)(resources.GetObject("btnClosePlayer.Image")));
			this.btnClosePlayer.Location = new System.Drawing.Point(440, 511);
			this.btnClosePlayer.Name = "btnClosePlayer";
			this.btnClosePlayer.Size = new System.Drawing.Size(32, 23);
			this.btnClosePlayer.TabIndex = 14;
			this.btnClosePlayer.Click += new System.EventHandler(this.btnClosePlayer_Click);
			// 
			// txtTestFreq
			// 
			this.txtTestFreq.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.txtTestFreq.Location = new System.Drawing.Point(296, 512);
			this.txtTestFreq.Name = "txtTestFreq";
			this.txtTestFreq.Size = new System.Drawing.Size(64, 20);
			this.txtTestFreq.TabIndex = 16;
			this.txtTestFreq.Text = "1000";
			// 
			// lblTestFreq
			// 
			this.lblTestFreq.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.lblTestFreq.Location = new System.Drawing.Point(192, 511);
			this.lblTestFreq.Name = "lblTestFreq";
			this.lblTestFreq.TabIndex = 15;
			this.lblTestFreq.Text = "Test Frequency:";
			this.lblTestFreq.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblCurSeg
			// 
			this.lblCurSeg.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.lblCurSeg.Location = new System.Drawing.Point(672, 502);
			this.lblCurSeg.Name = "lblCurSeg";
			this.lblCurSeg.Size = new System.Drawing.Size(56, 24);
			this.lblCurSeg.TabIndex = 44;
			this.lblCurSeg.Text = "Cur Seg:";
			this.lblCurSeg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tbCurSeg
			// 
			this.tbCurSeg.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.tbCurSeg.Location = new System.Drawing.Point(736, 504);
			this.tbCurSeg.Name = "tbCurSeg";
			this.tbCurSeg.Size = new System.Drawing.Size(48, 20);
			this.tbCurSeg.TabIndex = 43;
			this.tbCurSeg.Text = "-1";
			// 
			// toolBarChirp
			// 
			this.toolBarChirp.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.toolBarLoad,
																							this.toolBarSave,
																							this.toolBarSep,
																							this.toolBarPlay,
																							this.toolBarParams,
																							this.toolBarSep2,
																							this.toolBarLeft,
																							this.toolBarButton3,
																							this.toolBarSep3,
																							this.toolBarTestComplex});
			this.toolBarChirp.DropDownArrows = true;
			this.toolBarChirp.ImageList = this.imageChirp;
			this.toolBarChirp.Location = new System.Drawing.Point(0, 0);
			this.toolBarChirp.Name = "toolBarChirp";
			this.toolBarChirp.ShowToolTips = true;
			this.toolBarChirp.Size = new System.Drawing.Size(792, 28);
			this.toolBarChirp.TabIndex = 45;
			this.toolBarChirp.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarChirp_ButtonClick);
			// 
			// toolBarLoad
			// 
			this.toolBarLoad.ImageIndex = 1;
			this.toolBarLoad.ToolTipText = "Load";
			// 
			// toolBarSave
			// 
			this.toolBarSave.ImageIndex = 2;
			this.toolBarSave.ToolTipText = "Save";
			// 
			// toolBarSep
			// 
			this.toolBarSep.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarPlay
			// 
			this.toolBarPlay.ImageIndex = 3;
			this.toolBarPlay.ToolTipText = "Play/Record Chirp";
			// 
			// toolBarParams
			// 
			this.toolBarParams.ImageIndex = 4;
			this.toolBarParams.ToolTipText = "Parameters";
			// 
			// toolBarSep2
			// 
			this.toolBarSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarLeft
			// 
			this.toolBarLeft.ImageIndex = 5;
			this.toolBarLeft.ToolTipText = "Set as Left Channel Calibration";
			this.toolBarLeft.Visible = false;
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.ImageIndex = 6;
			this.toolBarButton3.ToolTipText = "Set as Right Channel Calibration";
			this.toolBarButton3.Visible = false;
			// 
			// toolBarSep3
			// 
			this.toolBarSep3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarTestComplex
			// 
			this.toolBarTestComplex.ImageIndex = 7;
			this.toolBarTestComplex.ToolTipText = "Write Complex Stims (from .def file)";
			// 
			// imageChirp
			// 
			this.imageChirp.ImageSize = new System.Drawing.Size(16, 16);
			this.imageChirp.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageChirp.ImageStream")));
			this.imageChirp.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// sbChirp
			// 
			this.sbChirp.Location = new System.Drawing.Point(0, 544);
			this.sbChirp.Name = "sbChirp";
			this.sbChirp.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																					   this.sbStatus,
																					   this.sbMic,
																					   this.sbPeak,
																					   this.sbRes,
																					   this.sbOut,
																					   this.sbIn});
			this.sbChirp.ShowPanels = true;
			this.sbChirp.Size = new System.Drawing.Size(792, 22);
			this.sbChirp.TabIndex = 46;
			this.sbChirp.Text = "statusBar1";
			// 
			// sbStatus
			// 
			this.sbStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
			this.sbStatus.Text = "Status";
			this.sbStatus.Width = 129;
			// 
			// sbMic
			// 
			this.sbMic.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbMic.Text = "Mic:";
			this.sbMic.Width = 129;
			// 
			// sbPeak
			// 
			this.sbPeak.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbPeak.Text = "Peak:";
			this.sbPeak.Width = 129;
			// 
			// sbRes
			// 
			this.sbRes.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbRes.Text = "Res:";
			this.sbRes.Width = 129;
			// 
			// sbOut
			// 
			this.sbOut.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbOut.Text = "Max Out:";
			this.sbOut.Width = 129;
			// 
			// sbIn
			// 
			this.sbIn.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbIn.Text = "Max In:";
			this.sbIn.Width = 129;
			// 
			// Chirp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.sbChirp);
			this.Controls.Add(this.toolBarChirp);
			this.Controls.Add(this.lblCurSeg);
			this.Controls.Add(this.tbCurSeg);
			this.Controls.Add(this.txtTestFreq);
			this.Controls.Add(this.txtTestLevel);
			this.Controls.Add(this.lblTestFreq);
			this.Controls.Add(this.btnClosePlayer);
			this.Controls.Add(this.btnPlay);
			this.Controls.Add(this.lblTestLevel);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel3);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Chirp";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Chirp";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			((System.ComponentModel.ISupportInitialize)(this.sbStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbMic)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPeak)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbRes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbOut)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbIn)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Stacks the three graph panels vertically with 10-pixel gaps above the test controls. For
		/// example, Height 800 and txtTestLevel at Y 512 give hMem 288 and hGraph (800-288-50)/3 =
		/// 154, so the panels start at Y 30, 194 and 358.
		/// </summary>
		public void Init()
		{
			int w = this.Width;
			int h = this.Height;
			int hMem = this.Height - txtTestLevel.Location.Y;
			int hGraph = (h-hMem-50)/3;

			panel1.Size = new System.Drawing.Size(w-50, hGraph);
			panel2.Size = new System.Drawing.Size(w-50, hGraph);
			panel3.Size = new System.Drawing.Size(w-50, hGraph);
			
			panel1.Location = new System.Drawing.Point(8, 30);
			panel2.Location = new System.Drawing.Point(8, 40+hGraph);
			panel3.Location = new System.Drawing.Point(8, 50+2*hGraph);

			graph1.SetPanel(panel1);
			graph2.SetPanel(panel2);
			graph3.SetPanel(panel3);

			graph1.SetSize( panel1.Size );
			graph2.SetSize( panel2.Size );
			graph3.SetSize( panel3.Size );

			graph1.title = "Source";
			graph2.title = "Response";
			graph3.title = "20 log (Response/Source)";

			graph1.xlabel = "Frequency (Hz)";
			graph2.xlabel = "Frequency (Hz)";
			graph3.xlabel = "Frequency (Hz)";

			graph1.ylabel = "";
			graph2.ylabel = "";
			graph3.ylabel = "dB";

			graph2.ForeColor = Color.Yellow;
			graph3.ForeColor = Color.CornflowerBlue;

			// Each AddLine adds a line; the first is index 0 (left) and the second index 1
			// (right), matching the first argument of AddPoint.
			graph2.AddLine(Color.Blue);
			graph2.AddLine(Color.Red);
			graph3.AddLine(Color.Blue);
			graph3.AddLine(Color.Red);
		
			try
			{
				if (mainmenu.LeftCal != null)
				{
					// Plot every 8th pt for performance;
					for (int i = 0; i < mainmenu.LeftCal.Response.Count; i ++)
						if (i%8 == 0)
							graph2.AddPoint(0, (double) mainmenu.LeftCal.Response[i]);
					for (int i = 0; i < mainmenu.LeftCal.Cal.Count; i ++)
						if (i%8 == 0)
							graph3.AddPoint(0, (double) mainmenu.LeftCal.Cal[i]);
				}
				if (mainmenu.RightCal != null)
				{
					for (int i = 0; i < mainmenu.RightCal.Response.Count; i ++)
						if (i%8 == 0)
							graph2.AddPoint(1, (double) mainmenu.RightCal.Response[i]);
					for (int i = 0; i < mainmenu.RightCal.Cal.Count; i ++)
						if (i%8 == 0)
							graph3.AddPoint(1, (double) mainmenu.RightCal.Cal[i]);
				}
				Draw();
			}
			catch (Exception e)
			{
				// A failure while plotting existing calibrations is reported, and the form stays
				// open.
				Form1.ErrorMsg(e.Message);
			}
	
		}

		/// <summary>
		/// GGraph.Draw takes screen coordinates, so each panel's client location is converted with
		/// PointToScreen.
		/// </summary>
		public void Draw()
		{
			graph1.Draw(this.PointToScreen(panel1.Location));
			graph2.Draw(this.PointToScreen(panel2.Location));
			graph3.Draw(this.PointToScreen(panel3.Location));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			Draw();
		}

		/// <summary>
		/// Shows the raw text of the parameter dialog, not the parsed fields, so unparsed edits
		/// appear here at once.
		/// </summary>
		private void ShowStats()
		{
			sbMic.Text = "Mic: " + cprms.Mic.Text + " uV = 0dB SPL";
			sbPeak.Text = "Peak: " + cprms.Level.Text + " V";
			sbRes.Text = "Resolution: " + cprms.MaxInt.Text + " bits";
			sbOut.Text = "Max Out: " + cprms.MaxOut.Text + " V";
			sbIn.Text = "Max In: " + cprms.MaxIn.Text + " V";
		}

		private void ShowTest()
		{
			this.lblTestFreq.Visible = true;
			this.lblTestLevel.Visible = true;
			this.txtTestFreq.Visible = true;
			this.txtTestLevel.Visible = true;
			this.btnPlay.Visible = true;
			this.btnClosePlayer.Visible = true;
	
		}

		/// <summary>
		/// Dispatches by the button's position in the toolbar; separators and any other index do
		/// nothing.
		/// </summary>
		private void toolBarChirp_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			EventArgs ar = new EventArgs();
			int i = toolBarChirp.Buttons.IndexOf(e.Button);
			switch (i)
			{
			case 0:
				btnLoadCal_Click(sender, ar);
				break;
			case 1:
				btnSaveCal_Click(sender, ar);
				break;
			case 3:
				PlayChirp();
				break;
			case 4:
				SetParams();
				break;
			case 6:
				SetLeft();
				break;
			case 7:
				SetRight();
				break;
			case 9:
				WriteComplexStims();
				break;
			}
		}

		private void btnSaveCal_Click(object sender, System.EventArgs e)
		{
			StreamWriter s = null;
			try
			{
				SaveFileDialog SaveCalDlg = new SaveFileDialog();
				SaveCalDlg.Filter = "Calibration file (*.cal)|*.cal";
				SaveCalDlg.Filter += "|All files|*.*";
				SaveCalDlg.OverwritePrompt = true;
				if (SaveCalDlg.ShowDialog() == DialogResult.OK)
				{
					// This writes the layout that btnLoadCal_Click reads back: five parameter
					// lines, then four headed sections. The file is overwritten, not appended.
					// With no LeftCal or RightCal yet, the error is shown.
					s = new StreamWriter(SaveCalDlg.FileName, false);
					s.WriteLine(cprms.Level.Text);
					s.WriteLine(cprms.Mic.Text);
					s.WriteLine(cprms.MaxInt.Text);
					s.WriteLine(cprms.MaxOut.Text);
					s.WriteLine(cprms.MaxIn.Text);
					s.WriteLine("LEFT RESPONSE");

					for (int i = 0; i < mainmenu.LeftCal.Response.Count; i ++)
					{
						double y = (double) mainmenu.LeftCal.Response[i];
						// The format gives four decimals and drops a leading zero, so 0.5 is
						// written as ".5000" and -3.25 as "-3.2500"; double.Parse reads both back.
						s.WriteLine(y.ToString("#####.0000"));
					}
					s.WriteLine("LEFT CHANNEL");
					for (int i = 0; i < mainmenu.LeftCal.Cal.Count; i ++)
					{
						double y = (double) mainmenu.LeftCal.Cal[i];
						s.WriteLine(y.ToString("#####.0000"));
					}
					s.WriteLine("RIGHT RESPONSE");
					for (int i = 0; i < mainmenu.RightCal.Response.Count; i ++)
					{
						double y = (double) mainmenu.RightCal.Response[i];
						s.WriteLine(y.ToString("#####.0000"));
					}
					s.WriteLine("RIGHT CHANNEL");
					for (int i = 0; i < mainmenu.RightCal.Cal.Count; i ++)
					{
						double y = (double) mainmenu.RightCal.Cal[i];
						s.WriteLine(y.ToString("#####.0000"));
					}
					s.Flush();
					s.Close();
									
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
			finally
			{
				// Also closes the file when a write throws; closing an already closed writer again
				// has no effect.
				if (s != null)
					s.Close();
			}
		}

		private void btnLoadCal_Click(object sender, System.EventArgs e)
		{
			StreamReader s = null;
			try
			{
				OpenFileDialog FileDlg = new OpenFileDialog();
				FileDlg.Filter = "Calibration file (*.cal)|*.cal";
				FileDlg.Filter += "|All files|*.*";
				FileDlg.Multiselect = false;
				if (FileDlg.ShowDialog() == DialogResult.OK)
				{
					s = new StreamReader(FileDlg.FileName);
					// The graphs are cleared before parsing, so a file that fails later leaves
					// them empty while mainmenu keeps its previous calibrations.
					ClearGraphs();

					string line = s.ReadLine();
					cprms.Level.Text = line;
					cprms.Mic.Text = s.ReadLine();
					cprms.MaxInt.Text = s.ReadLine();
					cprms.MaxOut.Text = s.ReadLine();
					cprms.MaxIn.Text = s.ReadLine();

					// A non-numeric parameter line throws here and the catch below shows the
					// message.
					dLevel = double.Parse(cprms.Level.Text);
					nMic = int.Parse(cprms.Mic.Text);
					nMaxInt = int.Parse(cprms.MaxInt.Text);
					dMaxOut = double.Parse(cprms.MaxOut.Text);
					dMaxIn = double.Parse(cprms.MaxIn.Text);

					double dMag = dMaxOut/(Math.Pow(2, nMaxInt-1)-1);
					int nLevel = (int) (dLevel/dMag);

					// NewCal reads the fields just parsed, so this has to follow the parsing
					// above.
					left = NewCal(FileDlg.FileName);
					right = NewCal(FileDlg.FileName);

					line = s.ReadLine();
					if (line != "LEFT RESPONSE")
					{
						Form1.ErrorMsg("Invalid cal file!  (Old style perhaps?)");
						return;
					}
					line = s.ReadLine();
					// j is not reset between sections, so which values get plotted in a later
					// section depends on the counts of the earlier ones.
					int j = 0;
					// A missing header makes ReadLine return null here, and double.Parse(null)
					// then throws; the catch below shows the error.
					while (line != "LEFT CHANNEL")
					{
						double y = double.Parse(line);
						if (j++%8 == 0)
							graph2.AddPoint(0,y);
						left.Response.Add(y);
						line = s.ReadLine();
					}
					line = s.ReadLine();
					while (line != "RIGHT RESPONSE")
					{
						double y = double.Parse(line);
						if (j++%8 == 0)
							graph3.AddPoint(0,y);
						left.Cal.Add(y);
						line = s.ReadLine();
					}
					line = s.ReadLine();
					while (line != "RIGHT CHANNEL")
					{
						double y = double.Parse(line);
						if (j++%8 == 0)
							graph2.AddPoint(1,y);
						right.Response.Add(y);
						line = s.ReadLine();
					}
					line = s.ReadLine();
					// The last section has no closing header and runs to the end of the file.
					while (line != null)
					{
						double y = double.Parse(line);
						if (j++%8 == 0)
							graph3.AddPoint(1,y);
						right.Cal.Add(y);
						line = s.ReadLine();
					}
					// mainmenu receives the new calibrations only after every section has parsed.
					mainmenu.LeftCal = left;
					mainmenu.RightCal = right;
					mainmenu.SetLeftCalibration("Chirp Calibration: " + FileDlg.FileName);
					mainmenu.SetRightCalibration("Chirp Calibration: " + FileDlg.FileName);

					s.Close();
					Draw();
					this.Update();
					ShowTest();
				}

			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
			finally
			{
				if (s != null)
					s.Close();
			}
		}

		/// <summary>
		/// Empties the graphs and gives Response and 20 log (Response/Source) a left (blue) and
		/// a right (red) line.
		/// </summary>
		private void ClearGraphs()
		{
			graph1.ClearPtList();
			graph2.ClearPtList();
			graph3.ClearPtList();
			graph2.AddLine(Color.Blue);
			graph2.AddLine(Color.Red);
			graph3.AddLine(Color.Blue);
			graph3.AddLine(Color.Red);
		}

		/// <summary>
		/// One ear's calibration, still without values, from the parameters last read.
		/// </summary>
		private ChirpCal NewCal(string strFile)
		{
			// dMag is volts per integer step. For example, dMaxOut 10 and nMaxInt 24 give
			// 10/8388607 ≈ 1.19e-6 V, so a dLevel of 1 V becomes about 838861 counts.
			double dMag = dMaxOut/(Math.Pow(2, nMaxInt-1)-1);
			ChirpCal c = new ChirpCal();
			c.Cal = new System.Collections.ArrayList();
			c.dMaxIn = dMaxIn;
			c.dMaxOut = dMaxOut;
			c.dLevel = dLevel/dMag;
			// Stores the largest positive sample value, not the bit count: 24 bits gives 8388607.
			c.nMaxInt = (int)(Math.Pow(2, nMaxInt-1)-1);
			c.nMic = nMic;
			c.Init();
			c.strFile = strFile;
			return c;
		}

		private void PlayChirp()
		{
			// Any calibrations collected by an earlier run are dropped first.
			CalList.Clear();

			rec.ifrmParentForm = this;
			rec.SetSampleRate(nSam);
			// If the recorder cannot be initialised, the run ends without a message.
			if (!rec.Init())
				return;

			dLevel = double.Parse(cprms.Level.Text);
			nMic = int.Parse(cprms.Mic.Text);
			nMaxInt = int.Parse(cprms.MaxInt.Text);
			dMaxOut = double.Parse(cprms.MaxOut.Text);
			dMaxIn = double.Parse(cprms.MaxIn.Text);

			double dMag = dMaxOut/(Math.Pow(2, nMaxInt-1)-1);
			// Peak level converted from volts to integer sample counts, as in NewCal.
			int nLevel = (int) (dLevel/dMag);
			chirp.Chirp(nLevel, 16384, 1, WaveLib.WaveBuffer.Ears.Both, false, nSam);

			FileInfo fi = new FileInfo(Path.Combine(Path.GetTempPath(), "chirp.wav"));
			chirp.WriteWave(fi);
			// b2 is the reference whose spectrum becomes the Source in rec_ReadDone.
			b2 = Average(chirp, true);
			fi = new FileInfo(Path.Combine(Path.GetTempPath(), "cal.wav"));
			b2.WriteWave(fi);

			chirp.Chirp(nLevel, 16384, 1, WaveLib.WaveBuffer.Ears.Left, false, nSam);
			
			// Rewound so that playback starts at the first sample of the new left-only chirp.
			chirp.ms.Seek(0, SeekOrigin.Begin);
			rec.iwbOutBuff = chirp;
			
			try
			{
				// Both a false return and an exception from Open end the run; only the exception
				// is reported.
				if (!rec.Open())
					return;
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
				return;
			}

			if (!rec.Record())
				return;
			
			// The left recording is taken before rec.Clear and the second Record call.
			WaveLib.WaveBuffer b1 = rec.iwbInBuff;
			chirp.Chirp(nLevel, 16384, 1, WaveLib.WaveBuffer.Ears.Right, false, nSam);
			
			rec.Clear();
			chirp.ms.Seek(0, SeekOrigin.Begin);
		
			rec.iwbOutBuff = chirp;
		
			if (!rec.Record())
				return;
					
			WaveLib.WaveBuffer b3 = rec.iwbInBuff;
			// 0x7FFFFF is 8388607, the largest signed 24-bit value.
			mainmenu.MaxAmplitude = 0x7FFFFF;
			sbStatus.Text = "PLAYING";
			this.Update();
			
			// Called directly once both recordings are done, so the calibration is computed on
			// this thread.
			rec_ReadDone(b1, b3);
			
		}

		/// <summary>
		/// Builds both ears' calibrations from the recordings of the left-only and right-only
		/// chirps: each is averaged like the played chirp b2, and the spectrum of its own channel
		/// is the ear's Response; Cal is 20 log (Response/Source) in dB. Both are one value per Hz.
		/// </summary>
		private void rec_ReadDone(WaveLib.WaveBuffer left, WaveLib.WaveBuffer right)
		{
			// The recordings stand at their end; Average reads from the current position.
			left.ms.Seek(0, SeekOrigin.Begin);
			right.ms.Seek(0, SeekOrigin.Begin);
			// Channel 0 of the both-ear reference serves as the Source for both ears.
			ArrayList source = Spectrum(b2, 0);
			// The label carries the recording time and is shared by the right ear below.
			this.left = NewCal("Chirp Calibration: recorded " + DateTime.Now.ToString());
			this.left.Response = Spectrum(Average(left, true), 0);
			this.right = NewCal(this.left.strFile);
			// The right ear uses channel 1 of its own recording.
			this.right.Response = Spectrum(Average(right, true), 1);

			ClearGraphs();
			graph1.AddLine(Color.Green);
			for (int i = 0; i < source.Count; i ++)
			{
				double s = (double) source[i];
				// A response twice the source gives 20 log10(2) ≈ 6.02 dB. A zero source makes the
				// quotient infinite, or NaN when the response is also zero, and a zero response
				// gives negative infinity; no exception is thrown.
				this.left.Cal.Add(20*Math.Log10((double) this.left.Response[i]/s));
				this.right.Cal.Add(20*Math.Log10((double) this.right.Response[i]/s));
				// Plot every 8th pt, as Init does.
				if (i%8 == 0)
				{
					graph1.AddPoint(0, s);
					graph2.AddPoint(0, (double) this.left.Response[i]);
					graph2.AddPoint(1, (double) this.right.Response[i]);
					graph3.AddPoint(0, (double) this.left.Cal[i]);
					graph3.AddPoint(1, (double) this.right.Cal[i]);
				}
			}
			mainmenu.LeftCal = this.left;
			mainmenu.RightCal = this.right;
			mainmenu.SetLeftCalibration(this.left.strFile);
			mainmenu.SetRightCalibration(this.right.strFile);

			sbStatus.Text = "Done";
			Draw();
			this.Update();
			ShowTest();
		}

		/// <summary>
		/// Magnitude spectrum of one channel (0 left, 1 right) of an averaged 8192-frame sweep,
		/// one value per Hz from 0 to nSam/2.
		/// </summary>
		private unsafe ArrayList Spectrum(WaveLib.WaveBuffer b, int channel)
		{
			// Each frame holds two Int32 samples, left then right, so 8192 frames take 65536
			// bytes.
			int n = 8192;
			float[] fft = new float[n];
			BinaryReader br = new BinaryReader(b.ms);
			b.ms.Seek(0, SeekOrigin.Begin);
			for (int i = 0; i < n; i ++)
			{
				int l = br.ReadInt32();
				int r = br.ReadInt32();
				fft[i] = (channel == 0) ? l : r;
			}
			// Rewound after reading so that later readers of the buffer start at the beginning.
			b.ms.Seek(0, SeekOrigin.Begin);
			fixed (float* p = &fft[0])
			{
				// The real FFT works in place on the array, in the packed layout described below.
				SigPro.sp_rcfft(p, n);
			}
			ArrayList ret = new ArrayList();
			for (int f = 0; f <= nSam/2; f ++)
			{
				// Bin k is at k*nSam/n Hz; entry 1 holds the Nyquist bin, so bin 0 has no
				// imaginary part.
				int k = Math.Min((int) Math.Round((double) f*n/nSam), n/2-1);
				double im = (k == 0) ? 0 : fft[2*k+1];
				ret.Add(Math.Sqrt(fft[2*k]*fft[2*k] + im*im));
			}
			return ret;
		}

		/// <summary>
		/// The dialog is modal; its values are parsed only when the next chirp is played or a file
		/// is loaded.
		/// </summary>
		private void SetParams()
		{
			cprms.ShowDialog();
			ShowStats();

			this.Update();
			Draw();
		}

		private void SetLeft()
		{
			mainmenu.LeftCal = cal;
			mainmenu.SetLeftCalibration(cal.strFile);
		}

		private void SetRight()
		{
			mainmenu.RightCal = cal;
			mainmenu.SetRightCalibration(cal.strFile);
		}

		/// <summary>
		/// Splits the input, from its current position, into seven blocks of 8192 stereo frames
		/// held in slots 1 to 7, and averages them sample by sample. Input shorter than 458752
		/// bytes leaves zeros in the rest of the fresh arrays.
		/// </summary>
		private WaveLib.WaveBuffer Average(WaveLib.WaveBuffer i, bool bLeft)
		{
			int k = 8192;
			MemoryStream[] m = new MemoryStream[8];
			for(int j=1; j<8; j++)
			{
				m[j] = new MemoryStream(k*4*2);
				byte [] data = new byte[k*4*2];
				i.ms.Read(data, 0, k*4*2);
				m[j].Write(data, 0, k*4*2);
			}

			MemoryStream o = new MemoryStream(k*4*2);

			BinaryReader [] x = new BinaryReader[8];
			for(int j=1; j<8; j++)
			{
				x[j] = new BinaryReader(m[j]);
				m[j].Seek(0, SeekOrigin.Begin);
			}
			BinaryWriter out1 = new BinaryWriter(o);

			for(int a=0;a<k;a++)
			{
				int sumL=0, sumR=0;
				for(int j=1; j<8; j++)
				{
					if (bLeft)
					{
						// With bLeft true, each sample is shifted right by 8 bits, for example
						// 0x7FFFFF00 to 0x7FFFFF, so the seven summed values stay well inside int
						// range.
						sumL += x[j].ReadInt32()>>8;
						sumR += x[j].ReadInt32()>>8;
					}
					else
					{
						sumL += x[j].ReadInt32();
						sumR += x[j].ReadInt32();
					}
				}
				// The seven-block sum is divided by 7, the mean. For example, seven copies of 800
				// sum to 5600 and write as 800.
				out1.Write(sumL/7);
				out1.Write(sumR/7);
			}

			WaveBuffer ret = new WaveBuffer();
			ret.SampleRate = nSam;
			ret.ManualBuffer(ref o);
			return ret;
		}

		/// <summary>
		/// Plays and records only the both-ear chirp, logging each step through ARSCWrite and
		/// writing the wave files to the root of drive C; no calibration is built here.
		/// </summary>
		private void Play_Click(object sender, System.EventArgs e)
		{
			WaveLib.ARSC.ARSCWrite("Start Play");
			
			CalList.Clear();

			rec.ifrmParentForm = this;
			rec.SetSampleRate(nSam);
			if (!rec.Init())
				return;

			dLevel = double.Parse(cprms.Level.Text);
			nMic = int.Parse(cprms.Mic.Text);
			nMaxInt = int.Parse(cprms.MaxInt.Text);
			dMaxOut = double.Parse(cprms.MaxOut.Text);
			dMaxIn = double.Parse(cprms.MaxIn.Text);

			double dMag = dMaxOut/(Math.Pow(2, nMaxInt-1)-1);
			int nLevel = (int) (dLevel/dMag);

			chirp.Chirp(nLevel, 16384, 1, WaveLib.WaveBuffer.Ears.Both, false, nSam);

			FileInfo fi = new FileInfo("c:\\chirp.wav");
			chirp.WriteWave(fi);
			b2 = Average(chirp, true);
			fi = new FileInfo("c:\\cal.wav");
			b2.WriteWave(fi);

			chirp.ms.Seek(0, SeekOrigin.Begin);
			rec.iwbOutBuff = chirp;
			WaveLib.ARSC.ARSCWrite("Open Soundcard");
			if (!rec.Open())
				return;

			mainmenu.MaxAmplitude = 0x7FFFFF;
			sbStatus.Text = "PLAYING";
			this.Update();
			WaveLib.ARSC.ARSCWrite("Start Recording");
			if (!rec.Record())
				return;
			WaveLib.ARSC.ARSCWrite("Done Recording");
		}

		/// <summary>
		/// Writes a title, the frequency key, then the dB value of cal at each key frequency in the
		/// same order; bAppend chooses between appending to the file and overwriting it.
		/// </summary>
		private void WriteCalValues(ChirpCal cal, string FileName, string strTitle, bool bAppend)
		{
			StreamWriter s = new StreamWriter(FileName, bAppend);
			s.WriteLine(strTitle);
			WriteKey(s);
			WriteCal(s, cal, 200);
			WriteCal(s, cal, 250);
			WriteCal(s, cal, 315);
			WriteCal(s, cal, 400);
			WriteCal(s, cal, 500);
			WriteCal(s, cal, 630);
			WriteCal(s, cal, 800);
			WriteCal(s, cal, 1000);
			WriteCal(s, cal, 1250);
			WriteCal(s, cal, 1600);
			WriteCal(s, cal, 2000);
			WriteCal(s, cal, 2500);
			WriteCal(s, cal, 3150);
			WriteCal(s, cal, 4000);
			WriteCal(s, cal, 5000);
			WriteCal(s, cal, 6300);
			WriteCal(s, cal, 8000);
			WriteCal(s, cal, 9000);
			WriteCal(s, cal, 10000);
			s.Flush();
			s.Close();
		}

		
		private void WriteKey(StreamWriter s)
		{
			s.WriteLine("Values listed (in order):");
			s.WriteLine("200"); 
			s.WriteLine("250");
			s.WriteLine("315");
			s.WriteLine("400");
			s.WriteLine("500");
			s.WriteLine("630");
			s.WriteLine("800");
			s.WriteLine("1000");
			s.WriteLine("1250");
			s.WriteLine("1600");
			s.WriteLine("2000");
			s.WriteLine("2500");
			s.WriteLine("3150");
			s.WriteLine("4000");
			s.WriteLine("5000");
			s.WriteLine("6300");
			s.WriteLine("8000");
			s.WriteLine("9000");
			s.WriteLine("10000");
			
		}


		private void WriteCal(StreamWriter s, ChirpCal cal, int Freq)
		{
			// Cal holds one value per Hz, so the frequency is used directly as the index; a list
			// shorter than Freq+1 entries throws.
			double g = (double) cal.Cal[Freq];
			
			s.WriteLine(g.ToString("#####.00"));
			
		}


		private void btnPlay_Click(object sender, System.EventArgs e)
		{
			player.ifrmParentForm = this;
			player.Init();

			if (!player.Open())
			{
				System.Windows.Forms.MessageBox.Show("Unable to open sound card!", "Audio Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			// Full-scale sample value. ShowTest reveals this button only after a load or a
			// recording, and both have parsed nMaxInt by then.
			int nMag = (int) (Math.Pow(2,nMaxInt-1)-1);

			int level = int.Parse(txtTestLevel.Text);
			int freq = int.Parse(txtTestFreq.Text);
			int gain = mainmenu.GetV2(level, freq, "both");  

			// -1 from GetV2 is treated as "no calibration yet".
			if (gain == -1)
			{
				System.Windows.Forms.MessageBox.Show("Run START button first.");
				return;
			}

			// Any previous test signal is stopped and disposed before its slot is replaced.
			if (player.Signals[0] != null)
			{
				player.Signals[0].Stop();
				player.Signals[0].Dispose();
			}
			player.Signals[0] = new WaveLib.WaveBuffer();
			player.Signals[0].AmplificationType = WaveLib.AmplificationTypes.Peak;
			player.Signals[0].Tone(nMag, freq, 0, 4000, 20, 20, WaveBuffer.Ears.Both, true);
			player.Signals[0].SetLevel(gain);
			player.Signals[0].Play();

			sbStatus.Text = "Test Tone";
			sbChirp.Update();
			player.PlaySingleSignal();
			sbStatus.Text = "Done";
			sbChirp.Update();
			player.Close();
		}

		private void btnClosePlayer_Click(object sender, System.EventArgs e)
		{
			if (rec != null)
				rec.Stop();
			if (player != null)
				player.Stop();
		}

		public ArrayList CalList = new ArrayList();

		/// <summary>
		/// Exceptions while releasing the devices are ignored and e.Cancel is never set, so the
		/// window still closes.
		/// </summary>
		private void Chirp_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				rec.Close();
				player.Close();
				player.Dispose();
				rec.Dispose();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes out the stims for the currently loaded .def file.
		/// Gets the calibration data from the main program.
		/// </summary>
		private void WriteComplexStims()
		{
			// Reloads the .def file through the main form; the stims come from mainmenu.def
			// afterwards.
			if (!mainmenu.ReadInitFile(null))
			{
				MessageBox.Show("Unable to read .def file (from main screen)");
				return;
			}

			// Each list's complex stims are numbered from 1: Primary1.wav, Primary2.wav, ...
			int i = 1;
			foreach (Stim s in mainmenu.def.PrimaryStims)
			{
				// Non-complex stims are skipped and take no file number.
				if (! (s is ComplexStim))
					continue;
				ComplexStim cs = (ComplexStim) s;

				for (int j=0; j<cs.nNumberOfStims; ++j)
				{
					Stim b = (Stim) cs.listStims[j];
					mainmenu.CreateStim(ref b);
					// Each component gets its own gain from its origin level, frequency and ear
					// before the components are mixed.
					int gain = mainmenu.GetV2(b.nOrigin, b.nFreq, b.strEar);
					b.buffer.SetLevel(gain);
				}
				cs.Mix();
				FileInfo fi = new FileInfo(Path.Combine(Path.GetTempPath(), "Primary" + i++ + ".wav"));
				cs.buffer.WriteStereoWave(fi);
			}
			// Secondary stims are numbered from 1 again, as Secondary1.wav, Secondary2.wav and so
			// on.
			i = 1;
			foreach (Stim s in mainmenu.def.SecondaryStims)
			{
				if (! (s is ComplexStim))
					continue;
				ComplexStim cs = (ComplexStim) s;

				for (int j=0; j<cs.nNumberOfStims; ++j)
				{
					Stim b = (Stim) cs.listStims[j];
					mainmenu.CreateStim(ref b);
					int gain = mainmenu.GetV2(b.nOrigin, b.nFreq, b.strEar);
					b.buffer.SetLevel(gain);
				}
				cs.Mix();
				FileInfo fi = new FileInfo(Path.Combine(Path.GetTempPath(), "Secondary" + i++ + ".wav"));
				cs.buffer.WriteStereoWave(fi);
			}
		}
	}
}
