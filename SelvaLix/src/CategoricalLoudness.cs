/*
 * Runs a categorical loudness test on a form. Each stimulus is played at a level in dB, the
 * listener rates it on a row of buttons in a separate CatLoudUser window, and the rating sets the
 * next level. Init builds the stimulus list, opens the results file and the button window, and
 * then calls Start. Start takes each stimulus through a search for the lowest heard and highest
 * tolerated level, then through phases that fill in levels between them, or through an anchored
 * retest when the same stimulus object comes back with results. PresentStim plays a level,
 * dlg_ButtonEvt sends the rating to a handler chosen by Phase, and the InterStimDelay timer calls
 * PresentStim again, all sharing fCurrentLevel, RandomSet, bDone and CurrentStim. Ratings of the
 * current and past runs are plotted over panel1's area on screen or paper, and can be saved and
 * reloaded as point files.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using WaveLib;

namespace SelvaLix
{
	/// <summary>
	/// Summary description for CategoricalLoudness.
	/// </summary>
	public class CategoricalLoudness : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtLevel;
		private System.Windows.Forms.TextBox txtPrimary;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel sbLeftCal;
		private System.Windows.Forms.StatusBarPanel sbRightCal;
		private System.Windows.Forms.TextBox txtMin;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtMax;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnSkip;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtFunction;
		/// <summary>
		/// The caller must set mainmenu and def before Init. Init reads mainmenu.def, while
		/// InitStims and Start read def.
		/// </summary>
		public Form1 mainmenu;
		public Definitions def;
		public System.Windows.Forms.Timer ResponseTimer;
		public System.Windows.Forms.Timer InterStimDelay;
		/// <summary>
		/// InitOutput appends to this file rather than replacing it.
		/// </summary>
		public FileInfo outfile;
		/// <summary>
		/// Stays open for the whole session until Complete or Dispose flushes and closes it.
		/// </summary>
		public System.IO.StreamWriter output;

		#region Local Variables
		/// <summary>
		/// Only the anchored branch of Start assigns these; the min/max searches store their
		/// results on CurrentStim.
		/// </summary>
		private float nMin;
		private float nMax;

		/// <summary>
		/// Holds the presentation order. With nReps above 1 the same CLData object appears several
		/// times, so an earlier pass leaves its results on the object for the next pass.
		/// </summary>
		private System.Collections.ArrayList Stims = new System.Collections.ArrayList();
		private Random r;

		/// <summary>
		/// Starts at -1 so the first GetNextStim advances to index 0.
		/// </summary>
		private int nCurrentStim = -1;
		private CLData CurrentStim = null;

		private CatLoudUser dlg;

		/// <summary>
		/// Level in dB of the next presentation. The handlers change it before PresentStim plays
		/// it, and GetPrimaryLevel may clamp it.
		/// </summary>
		private float fCurrentLevel = 70;

		public WavePlayer player = new WavePlayer();

		/// <summary>
		/// The three search phases are all handled by Phase0Button. AnchoredTrials takes the place
		/// of every other phase when Start finds earlier results.
		/// </summary>
		enum CLPhase
		{
			GetPositiveResponse = 0,
			FindingMin,
			FindingMax,
			Phase1,
			Phase2,
			Phase3,
			Complete,
			AnchoredTrials
		}
		private CLPhase Phase;

		/// <summary>
		/// Only a default, since Init replaces it from the definitions. The last button (index
		/// nButtons-1) rates 0 and index 0 rates 50.
		/// </summary>
		int nButtons = 11;
		/// <summary>
		/// Set once the min or max search has crossed the threshold and is stepping back in 2.5 dB
		/// steps.
		/// </summary>
		bool bInaudible = false;
		bool bTooLoud = false;

		/// <summary>
		/// Lets only one press count per presentation. PresentStim sets it and dlg_ButtonEvt clears
		/// it.
		/// </summary>
		bool bButtons = true;
		int nCount = 0;
		/// <summary>
		/// Maps a random int key to a queued level. The list is sorted by key, so taking and
		/// removing index 0 draws the levels in random order.
		/// </summary>
		SortedList RandomSet;

		/// <summary>
		/// Colours for past runs in PlotGraph, chosen by run position.
		/// </summary>
		System.Drawing.Color[] colors = new System.Drawing.Color[10];
		private System.Windows.Forms.TextBox txtNumLevel;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button btnSaveGraph;
		private System.Windows.Forms.Button btnPrintGraph;
		private System.Windows.Forms.Button btnLoadGraph;

		/// <summary>
		/// Marks the current stimulus finished. PresentStim then plays nothing, and dlg_ButtonEvt
		/// moves on through Start.
		/// </summary>
		bool bDone = false;

		private System.Windows.Forms.StatusBarPanel sbCardInfo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		public CategoricalLoudness()
		{
			InitializeComponent();
			// If the sound card cannot be opened, only the error is shown. The Closing handler,
			// the temp file and the colours are set up only after Open succeeds.
			if (!player.Open())
			{
				MessageBox.Show( this, "Unable to open sound card!", "Audio Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			else
			{
				player.Init();
				Closing += new System.ComponentModel.CancelEventHandler(CategoricalLoudness_Closing);

				// Opening with append false and closing straight away leaves curve.txt in the temp
				// folder empty.
				System.IO.StreamWriter sw = new StreamWriter( Path.Combine( Path.GetTempPath(), "curve.txt" ), false );
				sw.Close();

				colors[0] = Color.Blue;
				colors[1] = Color.LightSeaGreen;
				colors[2] = Color.White;
				colors[3] = Color.Violet;
				colors[4] = Color.LightBlue;
				colors[5] = Color.Pink;
				colors[6] = Color.White;
				colors[7] = Color.LightYellow;
				colors[8] = Color.Brown;
				colors[9] = Color.Wheat;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( output != null )
				{
					// A stream that Complete has already closed must not make disposal fail, hence
					// these checks and the empty catch.
					if( output.BaseStream != null )
					{
						try
						{
							output.Flush();
							output.Close();
						}
						catch( Exception )  {}
					}
				}
				if ( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategoricalLoudness));
			this.txtLevel = new System.Windows.Forms.TextBox();
			this.txtPrimary = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.sbLeftCal = new System.Windows.Forms.StatusBarPanel();
			this.sbRightCal = new System.Windows.Forms.StatusBarPanel();
			this.sbCardInfo = new System.Windows.Forms.StatusBarPanel();
			this.txtMin = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtMax = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.btnSkip = new System.Windows.Forms.Button();
			this.txtFunction = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtNumLevel = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.btnSaveGraph = new System.Windows.Forms.Button();
			this.btnPrintGraph = new System.Windows.Forms.Button();
			this.btnLoadGraph = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.sbLeftCal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbRightCal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbCardInfo)).BeginInit();
			this.SuspendLayout();
			// 
			// txtLevel
			// 
			this.txtLevel.Location = new System.Drawing.Point(168, 56);
			this.txtLevel.Name = "txtLevel";
			this.txtLevel.ReadOnly = true;
			this.txtLevel.Size = new System.Drawing.Size(240, 20);
			this.txtLevel.TabIndex = 16;
			// 
			// txtPrimary
			// 
			this.txtPrimary.Location = new System.Drawing.Point(168, 32);
			this.txtPrimary.Name = "txtPrimary";
			this.txtPrimary.ReadOnly = true;
			this.txtPrimary.Size = new System.Drawing.Size(240, 20);
			this.txtPrimary.TabIndex = 15;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 23);
			this.label3.TabIndex = 14;
			this.label3.Text = "Primary Stimulus Pres. Level:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 23);
			this.label1.TabIndex = 13;
			this.label1.Text = "Current Primary Stimulus:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Location = new System.Drawing.Point(280, 136);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(504, 400);
			this.panel1.TabIndex = 17;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 544);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
				this.sbLeftCal,
				this.sbRightCal,
				this.sbCardInfo});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(792, 22);
			this.statusBar1.TabIndex = 18;
			this.statusBar1.Text = "statusBar1";
			// 
			// sbLeftCal
			// 
			this.sbLeftCal.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.sbLeftCal.Name = "sbLeftCal";
			this.sbLeftCal.Text = "statusBarPanel1";
			this.sbLeftCal.Width = 97;
			// 
			// sbRightCal
			// 
			this.sbRightCal.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.sbRightCal.Name = "sbRightCal";
			this.sbRightCal.Text = "statusBarPanel1";
			this.sbRightCal.Width = 97;
			// 
			// sbCardInfo
			// 
			this.sbCardInfo.Name = "sbCardInfo";
			this.sbCardInfo.Text = "Current Card information";
			this.sbCardInfo.Width = 500;
			// 
			// txtMin
			// 
			this.txtMin.Location = new System.Drawing.Point(168, 80);
			this.txtMin.Name = "txtMin";
			this.txtMin.ReadOnly = true;
			this.txtMin.Size = new System.Drawing.Size(240, 20);
			this.txtMin.TabIndex = 20;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 23);
			this.label2.TabIndex = 19;
			this.label2.Text = "Min Level:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtMax
			// 
			this.txtMax.Location = new System.Drawing.Point(168, 104);
			this.txtMax.Name = "txtMax";
			this.txtMax.ReadOnly = true;
			this.txtMax.Size = new System.Drawing.Size(240, 20);
			this.txtMax.TabIndex = 22;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(160, 23);
			this.label4.TabIndex = 21;
			this.label4.Text = "Max Level:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnSkip
			// 
			this.btnSkip.Location = new System.Drawing.Point(8, 136);
			this.btnSkip.Name = "btnSkip";
			this.btnSkip.Size = new System.Drawing.Size(75, 23);
			this.btnSkip.TabIndex = 23;
			this.btnSkip.Text = "Skip to 2";
			this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
			// 
			// txtFunction
			// 
			this.txtFunction.Location = new System.Drawing.Point(168, 8);
			this.txtFunction.Name = "txtFunction";
			this.txtFunction.ReadOnly = true;
			this.txtFunction.Size = new System.Drawing.Size(240, 20);
			this.txtFunction.TabIndex = 37;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 8);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(160, 23);
			this.label5.TabIndex = 36;
			this.label5.Text = "Current Function:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtNumLevel
			// 
			this.txtNumLevel.Location = new System.Drawing.Point(528, 80);
			this.txtNumLevel.Name = "txtNumLevel";
			this.txtNumLevel.Size = new System.Drawing.Size(32, 20);
			this.txtNumLevel.TabIndex = 38;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(432, 80);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(96, 16);
			this.label6.TabIndex = 39;
			this.label6.Text = "Number of levels:";
			// 
			// btnSaveGraph
			// 
			this.btnSaveGraph.Location = new System.Drawing.Point(8, 216);
			this.btnSaveGraph.Name = "btnSaveGraph";
			this.btnSaveGraph.Size = new System.Drawing.Size(72, 24);
			this.btnSaveGraph.TabIndex = 40;
			this.btnSaveGraph.Text = "Save Graph";
			this.btnSaveGraph.Click += new System.EventHandler(this.btnSaveGraph_Click);
			// 
			// btnPrintGraph
			// 
			this.btnPrintGraph.Location = new System.Drawing.Point(8, 248);
			this.btnPrintGraph.Name = "btnPrintGraph";
			this.btnPrintGraph.Size = new System.Drawing.Size(72, 24);
			this.btnPrintGraph.TabIndex = 41;
			this.btnPrintGraph.Text = "Print Graph";
			this.btnPrintGraph.Click += new System.EventHandler(this.btnPrintGraph_Click);
			// 
			// btnLoadGraph
			// 
			this.btnLoadGraph.Location = new System.Drawing.Point(8, 184);
			this.btnLoadGraph.Name = "btnLoadGraph";
			this.btnLoadGraph.Size = new System.Drawing.Size(72, 24);
			this.btnLoadGraph.TabIndex = 42;
			this.btnLoadGraph.Text = "Load Graph";
			this.btnLoadGraph.Click += new System.EventHandler(this.btnLoadGraph_Click);
			// 
			// CategoricalLoudness
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.btnLoadGraph);
			this.Controls.Add(this.btnPrintGraph);
			this.Controls.Add(this.btnSaveGraph);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.txtNumLevel);
			this.Controls.Add(this.txtFunction);
			this.Controls.Add(this.txtMax);
			this.Controls.Add(this.txtMin);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.txtLevel);
			this.Controls.Add(this.txtPrimary);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.btnSkip);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "CategoricalLoudness";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Categorical Loudness";
			this.Load += new System.EventHandler(this.CategoricalLoudness_Load);
			((System.ComponentModel.ISupportInitialize)(this.sbLeftCal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbRightCal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbCardInfo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Order matters. Timers and the button count are set first, a stimulus error stops
		/// everything, the results file opens before the user window, and Start runs only after the
		/// operator confirms.
		/// </summary>
		public void Init()
		{
			dlg = new CatLoudUser( mainmenu.def.CLButtonsLayout );
			r = new Random( DateTime.Now.Millisecond );

			ResponseTimer = new System.Windows.Forms.Timer();
			ResponseTimer.Interval = mainmenu.def.nTimer;
			ResponseTimer.Tick += new EventHandler( ResponseTimer_Tick );

			InterStimDelay = new System.Windows.Forms.Timer();
			// The jitter is drawn once here, so every gap in the session has the same length. For
			// example, nDelay 1000, nJitter 500 and a draw of 0.4 give 1200 ms.
			InterStimDelay.Interval = (int)(mainmenu.def.nDelay + r.NextDouble() * mainmenu.def.nJitter);
			InterStimDelay.Tick += new EventHandler( InterStimDelay_Tick );

			sbLeftCal.Text = mainmenu.GetLCal();
			sbRightCal.Text = mainmenu.GetRCal();
			sbCardInfo.Text += " :" + player.deviceName;
			nButtons = mainmenu.def.nCLButtons;

			// If a stimulus fails, the form stays hidden and no output file is opened.
			if( !InitStims() )
				return;

			InitOutput();
			InitUser();

			Show();
			// signal we are ready to go
			DialogResult Result = MessageBox.Show( this, "Click 'OK' when you are ready to begin, or 'Cancel' to abort!", 
				"Ready?", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk );
			if(  Result == DialogResult.OK )
				Start();
			else
				Close();

		}

		private bool InitStims()
		{
			try
			{
				foreach( Stim s in mainmenu.def.PrimaryStims )
				{
					CLData cld = new CLData();

					// Plain stimuli are generated into a fresh buffer. With frequency shaping, the
					// wave file is read and shaped with the left and right attenuation tables
					// instead.
					if( !mainmenu.def.bFrequencyShaping )
					{
						cld.s = s.Clone();
						cld.s.strEar = s.strEar;
						cld.s.nFreq = s.nFreq;
						cld.s.buffer = new WaveBuffer();
						mainmenu.CreateStim( ref cld.s );
					}
					else
					{
						cld.s = s.Copy();
						FileInfo fi = new FileInfo( cld.s.strStimDirectory + "\\" + cld.s.strFile );
						
						// The shaping target is the amplitude for the stimulus's start level at
						// 1000 Hz on both ears.
						int nIdeal = mainmenu.GetV2(s.nOrigin, 1000, "both" );
						WaveBuffer wb = SigPro.FreqShape( fi, mainmenu.def.LAtten, mainmenu.def.LFreqs, mainmenu.def.RAtten, mainmenu.def.RFreqs, nIdeal );
						cld.s.buffer.SetMS( wb.ms, "both" );
					}
					cld.s.buffer.AmplificationType = cld.s.AmpType;
					Stims.Add( cld );
				}

				// Each stimulus gets nReps unique random keys below 10000. Reading the SortedList
				// in key order then shuffles the repetitions of all stimuli together.
				if( mainmenu.def.bRandom )
				{
					// randomize stims presentation order
					SortedList sl = new SortedList();
					foreach( CLData s in Stims )
					{
						for (int i = 0; i < def.nReps; i++ )
						{
							int rand = r.Next( 10000 );
							while( sl.ContainsKey( rand ) )
							{
								rand = r.Next( 10000 );
							}
							sl.Add( rand, s );
						}
					}
					Stims.Clear();
					foreach( DictionaryEntry de in sl )
					{
						Stims.Add( de.Value );
					}
				}
				else
				{
					// Without randomizing, repetitions follow each other, for example A,A,B,B for
					// two stimuli with nReps 2. With nReps 1 or less, the list keeps one entry per
					// stimulus.
					if( def.nReps > 1 )
					{
						ArrayList al = new ArrayList();
						foreach( CLData s in Stims )
						{
							for (int i = 0; i < def.nReps; i++ )
							{
								al.Add( s );
							}
						}
						Stims.Clear();
						foreach( CLData s in al )
						{
							Stims.Add( s );
						}
					}
				}
			}
			catch( Exception x )
			{
				// Any failure here aborts the session setup.
				Form1.ErrorMsg( x.Message );
				return false;
			}

			return true;
		}


		private void InitOutput()
		{
			// Opened in append mode, so several sessions can share one results file.
			output = new System.IO.StreamWriter( outfile.ToString(), true );
			output.WriteLine( "%CATEGORICAL LOUDNESS RESULTS" );
			output.WriteLine( string.Empty );
			output.WriteLine( "%SUBJECT DATA" );
			output.WriteLine( "%" + mainmenu.txtName.Text );
			output.WriteLine( "%" + mainmenu.txtBirth.Text );
			output.WriteLine( "%" + mainmenu.cmbGender.Text );
			output.WriteLine( "%" + mainmenu.txtGroup.Text );
			output.WriteLine( "%" + mainmenu.txtId.Text );
			output.WriteLine( string.Empty );
			output.WriteLine( "%Definition File: " + mainmenu.def.strInitFile );
			output.WriteLine( "%StimuliDirectory: " + mainmenu.def.strStimDirectory );
			output.WriteLine( "%" + DateTime.Now.ToShortDateString() );
			output.WriteLine( "%" + DateTime.Now.ToShortTimeString() );
			output.WriteLine( string.Empty );
			output.WriteLine( "Calibration: " + mainmenu.GetCal() );
			output.WriteLine( string.Empty );
			if( mainmenu.txtBirth.Text.Length > 0 )
			{
				try
				{
					// Computes age in years and months from days/365.25. For example, 3000 days
					// gives 8.21 years, written as %8;2. A birth date that cannot be parsed skips
					// the line.
					DateTime dob = DateTime.Parse( mainmenu.txtBirth.Text );
					TimeSpan ts = DateTime.Now.Subtract( dob );
					double fage = ts.Days/365.25;
					int year = (int)fage;
					int month = (int)((fage - year) * 12);
					output.WriteLine( "%" + year.ToString() + ";" + month.ToString() );
				}
				catch( Exception )
				{
				}
			}
			output.WriteLine( string.Empty );
			output.WriteLine( "%STIMULI" );
			foreach( Stim s in mainmenu.def.PrimaryStims )
			{
				output.WriteLine( "%" + s.strText );
			}

			output.WriteLine( string.Empty );
			output.WriteLine( "---------------------------------------------------------" );
			output.WriteLine( string.Empty );
		}

		private void InitUser()
		{
			int i = 0;
			Screen [] sc = Screen.AllScreens;
			Screen c = Screen.FromControl(this);
			// The loop looks for a screen other than the form's. With two screens and the form on
			// the first, it ends at i = 1. With the form on the second, it breaks at i = 0. With
			// one screen, i stays 0.
			int iOffset = sc.GetUpperBound(0);
			for( i = 0; i < iOffset; i++ )
			{
				if( sc[i].DeviceName != c.DeviceName )
					break;
			}

			// With the single-screen option checked, the dialog keeps its own position.
			if( !mainmenu.OptSingleScreen.Checked )
				dlg.Location = new Point( Screen.AllScreens[i].Bounds.Left, Screen.AllScreens[i].Bounds.Top );
			dlg.CreateButtons( nButtons, mainmenu.def.CLButtonsLayout );
			dlg.ButtonEvt += new SelvaLix.CatLoudUser.ButtonEventHandler(dlg_ButtonEvt);
			dlg.Show();
		}

		private void CategoricalLoudness_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A presentation still waiting out its delay must not play once the device is closed.
			InterStimDelay.Stop();
			player.Close();
			if( dlg != null )
				dlg.Close();

			// rude but necessary to flush out all object references,
			// otherwise the closing of the stream is not guaranteed
			GC.Collect();

			// return to main menu			
			mainmenu.Show();
		}

		/// <summary>
		/// Only repaints the form; it does not change Phase.
		/// </summary>
		private void btnSkip_Click(object sender, System.EventArgs e)
		{
			Draw();
		}

		private void Draw()
		{
			// Invalidate(true) includes child controls and Update paints at once, so the graph
			// shows the latest response during the inter-stimulus delay.
			Invalidate( true );
			Update();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint (e);

			Graphics g = e.Graphics;
			PlotGraph( g );

			// the graph is drawn directly on the form in the panel's area,
			// so the panel itself is hidden
			panel1.Hide();
		}

		#region Graph Functions
		/// <summary>
		/// Draws axes and labels over panel1's area in form coordinates. The x labels run 0, 10,
		/// ... up to the calibration level, so CalDb 100 gives 11 labels, each panel width/11
		/// apart. The y labels 5 to 50 are loudness ratings.
		/// </summary>
		private void DrawGraph( Graphics g )
		{
			int x = panel1.Location.X;
			int y = panel1.Location.Y+panel1.Height - 10;
			int xMax = panel1.Width;
			int yMax = panel1.Height;
			
			SolidBrush brush = new SolidBrush( Color.Blue );
			Pen p1 = new Pen( brush, 2 );
			Pen p = new Pen( brush, 1 );
			p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			Font f1 = new Font( "Arial", 8 );
			g.DrawLine( p1, x+10, y-10, x+xMax, y - 10 );
			g.DrawLine( p1, x+10, y-10, x+10, y-yMax );

			g.DrawString( mainmenu.txtName.Text, f1, brush, x+50, y-panel1.Height);
			g.DrawString( "Frequency:- " + txtPrimary.Text, f1, brush, x+200, y-panel1.Height);
			g.DrawString( mainmenu.txtBirth.Text, f1, brush, x+200, y-panel1.Height+20);


			// Casts before dividing, so a CalDb of 105.7 gives 11. This local hides the nCount
			// field.
			int nCount = (int)mainmenu.CalDb/10+1;
			
			int width = panel1.Width/nCount;
			double height = panel1.Height/10;
			
			int nTen = 0;

			// draw x axis
			for (int i=0; i<nCount; i++)
			{
				g.DrawString( nTen.ToString(), f1, brush, x+width*i+5, y-10);
				nTen += 10;
			}

			// draw y axis
			nTen = 5;
			for (int i=1; i<11; i++)
			{
				g.DrawString( nTen.ToString(), f1, brush, x-10, (int)(y-height*i) );
				nTen += 5;
			}
		}

		/// <summary>
		/// Joins the points of a level-to-rating list. x is the panel's left edge plus level *
		/// width/(n*10), and y is the panel's bottom minus rating * height/50. With a 504 by 400
		/// panel and CalDb 100, 60 dB rated 25 lands 275 px right and 200 px up.
		/// </summary>
		private void DrawLine( Graphics g, Color c, SortedList sl )
		{
			try
			{
				int x = panel1.Location.X;
				int y = panel1.Location.Y + panel1.Height;
				int xMax = panel1.Width;
				int yMax = panel1.Height;

				SolidBrush brush = new SolidBrush(c);
				Pen p1 = new Pen( brush, 2 );
				Font f1 = new Font( "Arial", 8 );

				double height = panel1.Height/50.0;

				double n = (int)mainmenu.CalDb/10+1;

				double incr = panel1.Width/(n*10);			

				Point [] points = new Point[sl.Count];

				for (int i=0; i < sl.Count; i++)
				{
					// Keys are read as floats and values as ints, the way the phase handlers and
					// the graph loader store them.
					float j = (float)sl.GetKey(i);
					int k = (int)sl.GetByIndex(i);
					points[i].X = (int)(x + incr * j);
					points[i].Y = (int)(y - height * k);
				}

				if( points.Length > 0 )
				{
					try
					{
						g.DrawLines( p1, points );
					}
					catch( Exception x3 )
					{
						Form1.ErrorMsg( "Drawing Line: " + x3.Message );
					}
				}
	
			}
			catch( Exception x2 )
			{
				Form1.ErrorMsg( "Calculating Line: " + x2.Message );
			}
		}

		/// <summary>
		/// X holds a level for each rating, indexed by rating. Ratings 5 to 49 are plotted, so X
		/// needs at least 50 entries.
		/// </summary>
		private void DrawLine( Graphics g, float [] X, Color c )
		{
			int x = panel1.Location.X;
			int y = panel1.Location.Y + panel1.Height;
			int xMax = panel1.Width;
			int yMax = panel1.Height;

			SolidBrush brush = new SolidBrush(c);
			Pen p1 = new Pen( brush, 2 );
			Font f1 = new Font( "Arial", 8 );

			double height = panel1.Height/50.0;

			double n = (int)mainmenu.CalDb/10+1;

			double incr = panel1.Width/(n*10);			

			Point [] points = new Point[45];

			// X[5] -> X[50] since we dont really measure 0-5
			for (int i=0; i < 45; i++)
			{
				points[i].X = (int)(x + incr * X[i+5]) ;
				points[i].Y = (int)(y - height * (i+5) );
			}

			try
			{
				g.DrawLines( p1, points );
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Plots the straight line rating = m*level + b at each whole dB from 0 to below CalDb,
		/// skipping ratings outside 0-50, and shifts it 10 px right and up like the axes. For m =
		/// 0.5 and b = -10, the points start at level 20.
		/// </summary>
		private void DrawLine( Graphics g, float m, float b, Color c )
		{
			int x = panel1.Location.X;
			int y = panel1.Location.Y + panel1.Height;
			int xMax = panel1.Width;
			int yMax = panel1.Height;

			SolidBrush brush = new SolidBrush(c);
			Pen p1 = new Pen( brush, 1 );
			Font f1 = new Font( "Arial", 8 );

			double height = panel1.Height/50.0;

			double n = (int)mainmenu.CalDb/10+1;

			double incr = panel1.Width/(n*10);
			Point [] points = new Point[(int)mainmenu.CalDb];
			int j=0;
			for (int i=0; i < mainmenu.CalDb; i++)
			{
				float Xi = m * i + b;

				if( Xi < 0 || Xi > 50 )
					continue;

				points[j].X = (int)(x + incr * i + 10);
				points[j].Y = (int)(y - height * Xi - 10);

				j += 1;
			}

			try
			{
				// Only the j points kept are drawn. Fewer than two makes DrawLines throw, and that
				// error is ignored.
				Point[] points2 = new Point[j];
				for( int i=0; i < j; i++ )
					points2[i] = points[i];

				g.DrawLines( p1, points2 );
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Fills an 8 px dot per point, using the same mapping as DrawLine. nOffset moves the dots
		/// right, so runs tested at the same levels stay visible side by side.
		/// </summary>
		private void DrawCircles( Graphics g, Color c, SortedList sl, int nOffset )
		{
			try
			{
				int x = panel1.Location.X;
				int y = panel1.Location.Y + panel1.Height;
				int xMax = panel1.Width;
				int yMax = panel1.Height;
			
				SolidBrush brush = new SolidBrush(c);
				Pen p1 = new Pen( brush, 2 );
				Font f1 = new Font( "Arial", 8 );

				double height = panel1.Height/50.0;

				double n = (int)mainmenu.CalDb/10+1;
				double incr = panel1.Width/(n*10);

				for (int i=0; i < sl.Count; i++)
				{
					float h = (float)sl.GetKey(i);
					int v = (int)sl.GetByIndex(i);
					g.FillEllipse( brush, (float)(x + incr * h - 4 + nOffset), (float)(y - height * v), 8, 8 );
				}

	
			}
			catch( Exception x2 )
			{
				Form1.ErrorMsg( "Drawing Circles: " + x2.Message );
			}

		}
		#endregion

		/// <summary>
		/// Called for the first stimulus and again each time one is done. It returns false when no
		/// stimulus is left, which dlg_ButtonEvt turns into Complete.
		/// </summary>
		private bool Start()
		{
			Phase = CLPhase.GetPositiveResponse;
			if( GetNextStim() )
			{
				// Anchored trials need a known Max and tested levels from an earlier run. A Max
				// below 0 or no tested levels forces the full min/max search.
				if( !def.bAnchoredTrials || CurrentStim.Max < 0 || CurrentStim.TestedLevels.Count == 0 )
				{
					// Keeps the earlier result as a past run before the search starts over.
					if( CurrentStim.TestedLevels.Count > 0 )
					{
						CurrentStim.PastLevels.Add( CurrentStim.TestedLevels );
						CurrentStim.TestedLevels = new SortedList();
					}
					output.WriteLine( "%PHASE 0 - DETERMINE MIN/MAX" );
					output.WriteLine( "Stimulus: {0}", txtPrimary.Text );
					output.WriteLine( string.Empty );
					output.WriteLine( "Stimulus, Level(dB), Loudness Assigned" );
					PresentStim();
				}
				else
				{
					nMin = CurrentStim.Min;
					nMax = CurrentStim.Max;
					output.WriteLine( "%ANCHORED TRIAL" );
					output.WriteLine( "Stimulus: {0}", txtPrimary.Text );
					string msg = string.Format( "Min: {0}, Max: {1}", CurrentStim.Min, CurrentStim.Max );
					output.WriteLine( msg );
					// StartAnchoredTrials picks the first level, so PresentStim must come after
					// it.
					StartAnchoredTrials();
					PresentStim();
				}

				ResponseTimer.Start();

			}
			else
				return( false );
			
			return true;
		}

		private void StartPhase1()
		{
			// Seeds the list with Min rated 5 and with Max at the rating given there.
			CurrentStim.TestedLevels.Add( CurrentStim.Min, 5 );
			CurrentStim.TestedLevels.Add( CurrentStim.Max, CurrentStim.MaxLoudness );
			string msg = string.Format( "Min: {0}, Max: {1}", CurrentStim.Min, CurrentStim.Max );
			output.WriteLine(msg);
			output.WriteLine(string.Empty);
			output.WriteLine( "%PHASE 1 - TEST DATA POINTS" );
			output.WriteLine(string.Empty);
			output.WriteLine("Stimulus, Level(dB), Loudness Assigned");

			txtMin.Text = CurrentStim.Min.ToString();
			txtMax.Text = CurrentStim.Max.ToString();

			txtFunction.Text = "Phase 1 - Find 4 main points";
			// randomize stims presentation order
			if( RandomSet != null )
				RandomSet.Clear();
			else
				RandomSet = new SortedList();

			Phase = CLPhase.Phase1;

			// Queues four levels at fifths of the range. For Min 30 and Max 90, the spacing of 12
			// gives 42, 54, 66 and 78, rounded to 42.5, 55, 67.5 and 77.5.
			float fSpacing = CurrentStim.Max - CurrentStim.Min;
			fSpacing /= 5;

			RandomSet.Clear();
			for( int i = 1; i < 5; i++ )
			{
				int rand = r.Next( 10000 );
				while( RandomSet.ContainsKey( rand ) )
				{
					rand = r.Next( 10000 );
				}
				RandomSet.Add( rand, Round( CurrentStim.Min + fSpacing * i ) );
			}

			// The first queued level is taken at once, and Phase1Button takes the rest one
			// response at a time.
			fCurrentLevel = (float)RandomSet.GetByIndex( 0 );
			RandomSet.RemoveAt( 0 );
		}

		private void StartPhase2()
		{
			txtMin.Text = CurrentStim.Min.ToString();
			txtMax.Text = CurrentStim.Max.ToString();

			txtFunction.Text = "Phase 2 - Midpoints";

			if( RandomSet != null )
				RandomSet.Clear();
			else
				RandomSet = new SortedList();
			
			Phase = CLPhase.Phase2;
			
			// Queues the rounded midpoint of each neighbouring pair of tested levels, so 30 and
			// 42.5 give 36.25, rounded to 37.5. A midpoint equal to a tested level is retested and
			// overwrites its rating.
			for( int i = 1; i < CurrentStim.TestedLevels.Count; i++ )
			{
				float f = (float) CurrentStim.TestedLevels.GetKey(i-1);
				f += (float) CurrentStim.TestedLevels.GetKey(i);
				int rand = r.Next( 12345 );
				while( RandomSet.ContainsKey( rand ) )
				{
					rand = r.Next( 12345 );
				}
				RandomSet.Add( rand, Round( f/2 ) );
			}
			fCurrentLevel = (float)RandomSet.GetByIndex(0);
			RandomSet.RemoveAt(0);
		}

		private void StartPhase3()
		{
			txtFunction.Text = "Phase 3 - Additional";

			if( RandomSet != null )
				RandomSet.Clear();
			else
				RandomSet = new SortedList();
			
			Phase = CLPhase.Phase3;
			
			// Where neighbouring ratings differ by 10 or more, every level 2.5 dB apart strictly
			// between the two is queued. For example, 45 rated 15 and 52.5 rated 30 give 47.5 and
			// 50.
			for( int i = 1; i < CurrentStim.TestedLevels.Count; i++ )
			{
				// are neighbouring loudness ratings 10 or more apart
				int iLoudness1 = (int) CurrentStim.TestedLevels.GetByIndex(i-1);
				int iLoudness2 = (int) CurrentStim.TestedLevels.GetByIndex(i);

				if( Math.Abs( iLoudness1 - iLoudness2 ) >= 10 )
				{
					float fLevel1 = (float) CurrentStim.TestedLevels.GetKey(i-1);
					float fLevel2 = (float) CurrentStim.TestedLevels.GetKey(i);
					fLevel1 += 2.5F;
					while( fLevel1 < fLevel2 )
					{
						int rand = r.Next( 12345 );
						while( RandomSet.ContainsKey( rand ) )
						{
							rand = r.Next( 12345 );
						}
						RandomSet.Add( rand, fLevel1 );

						output.WriteLine( "Testing additional Level {0} dB", fLevel1 );
						
						fLevel1 += 2.5F;
					}
				}
			}
			// If no pair had such a gap, the stimulus is finished at once.
			if( RandomSet.Count > 0 )
			{
				fCurrentLevel = (float)RandomSet.GetByIndex(0);
				RandomSet.RemoveAt(0);
			}
			else
				bDone = true;
		}

		//================================================================
		/// <summary>
		/// Anchored trials will check min and max and retest them
		/// and then re-draw graph
		/// </summary>
		private void StartAnchoredTrials()
		{
			output.WriteLine( "%ANCHORED TRIALS - RETEST DATA POINTS" );
			output.WriteLine( "Stimulus: {0}", txtPrimary.Text );
			output.WriteLine( string.Empty );
			output.WriteLine( "Stimulus, Level(dB), Loudness Assigned" );

			// randomize stims presentation order
			Phase = CLPhase.AnchoredTrials;
			txtFunction.Text = "Anchored Trials";
			
			if( RandomSet != null )
				RandomSet.Clear();
			else
				RandomSet = new SortedList();

			// The first six tested levels in sorted order, the lowest six, get keys below 1000 and
			// the rest get 1000-1999. So those six are retested in random order before any of the
			// others.
			for( int i = 0; i < CurrentStim.TestedLevels.Count; i++ )
			{
				int rand;
				if( i < 6 )
				{
					rand = r.Next( 1000 );
					while( RandomSet.ContainsKey( rand ) )
					{
						rand = r.Next( 1000 );
					}
					RandomSet.Add( rand, (float)CurrentStim.TestedLevels.GetKey(i) );
				}
				else
				{
					rand = 1000 + r.Next( 1000 );
					while( RandomSet.ContainsKey( rand ) )
					{
						rand = 1000 + r.Next( 1000 );
					}
					RandomSet.Add( rand, (float)CurrentStim.TestedLevels.GetKey(i) );

				}
			}

			if( RandomSet.Count > 0 )
			{
				fCurrentLevel = (float)RandomSet.GetByIndex(0);
				RandomSet.RemoveAt(0);
			}
			else
			{
				// With no earlier levels, Max = -1 makes the nested Start run the full search.
				CurrentStim.Max = -1;
				Start();
			}

			// The earlier results move to PastLevels, so the retest ratings fill a new list
			// through Phase3Button.
			CurrentStim.PastLevels.Add( CurrentStim.TestedLevels );
			CurrentStim.TestedLevels = new SortedList();

			// Sleeping blocks the UI thread for nDelay ms before the first retest plays.
			System.Threading.Thread.Sleep(mainmenu.def.nDelay);
		}

		private bool GetNextStim()
		{
			try
			{
				txtFunction.Text = "Get Initial Response";
				// Writes the finished stimulus's table before moving on.
				if( CurrentStim != null )
					WriteResults();

				nCurrentStim++;
				if( !(nCurrentStim < Stims.Count ) )
					return false;

				CurrentStim = (CLData) Stims[ nCurrentStim ];
				
				// Each new stimulus starts at its origin level.
				fCurrentLevel = CurrentStim.s.nOrigin;

				if( CurrentStim.s.strType == "wave" )
					txtPrimary.Text = CurrentStim.s.strFile;
				else
					txtPrimary.Text = CurrentStim.s.nFreq.ToString() + "  " + CurrentStim.s.strType;

            }
			catch( Exception x )
			{
				Form1.ErrorMsg( x.Message );
				return false;
			}

			// Cleared only on success, so it stays set after the last stimulus.
			bDone = false;
			return true;
		}

		private void PresentStim()
		{
			dlg.LightListen();
			// When the stimulus is finished, the listen light stays on and nothing plays.
			if( bDone )
				return;

			txtLevel.Text = fCurrentLevel.ToString();

			int v1 = GetPrimaryLevel();

			player.Signals[0] = CurrentStim.s.buffer;
			player.Signals[0].SetLevel( v1 );
			player.Signals[0].Play();
			player.Signals[0].AmplificationType = CurrentStim.s.AmpType;
			player.Play();

			// Opens the gate for exactly one response to this presentation.
			bButtons = true;

			dlg.LightRespond();
		}

		private int GetPrimaryLevel()
		{
			int v1 = 0;
			// For wave files, fCurrentLevel itself is clamped to nMaxLevel and converted to an
			// amplitude relative to the calibration level. For example, CalDb 100 and 80 dB give
			// 20 dB down, which is MaxAmplitude * 0.1. Levels above CalDb are capped at
			// MaxAmplitude.
			if( CurrentStim.s.strType == "wave" )
			{
				double cal_db = mainmenu.CalDb;
				if( fCurrentLevel > mainmenu.def.nMaxLevel )
					fCurrentLevel = mainmenu.def.nMaxLevel;
				double dblnew = fCurrentLevel - cal_db;
				v1 = (int)(mainmenu.MaxAmplitude * Math.Pow(10, (dblnew/20.0) ));
				if( v1 > mainmenu.MaxAmplitude )
					v1 = mainmenu.MaxAmplitude;
			}
			else if( CurrentStim.s.strType != "wave" )
			{
				// Other stimuli get their amplitude from GetV2 after the stimulus's attenuation is
				// subtracted. A value above the maximum is refused, and 0 is played.
				v1 = mainmenu.GetV2( fCurrentLevel-CurrentStim.s.attenuation, CurrentStim.s.nFreq, CurrentStim.s.strEar );
				if( v1 > mainmenu.MaxAmplitude )
				{
					MessageBox.Show
						( "Volume requested(" + v1 + ") to play is greator than Maximum allowed ( " + mainmenu.MaxAmplitude + " )" );
					return 0;
				}
			}

			return v1;
		}

		private void ResponseTimer_Tick(object sender, EventArgs e)
		{
		}

		private void InterStimDelay_Tick(object sender, EventArgs e)
		{
			// Stopping first makes the timer fire once per response.
			InterStimDelay.Stop();
			InterStimDelay.Enabled = false;
			PresentStim();
		}

		private void dlg_ButtonEvt(object sender, EventArgs e)
		{
			// Presses that arrive while no stimulus is waiting for a rating are ignored.
			if( !bButtons )
				return;

			bButtons = false;
			nCount++;
			dlg.LightNone();
			ResponseTimer.Stop();
			ResponseTimer.Enabled = false;
			InterStimDelay.Stop();
			InterStimDelay.Enabled = false;

			Button b = (Button)sender;
			// The Tag holds the button's index, with 0 at the loud end.
			int x = (int) b.Tag;
			// Logged before the handler picks the next level, so the line records the level that
			// was just played.
			WriteResponse( x );

			if( Phase == CLPhase.GetPositiveResponse || Phase == CLPhase.FindingMin || Phase == CLPhase.FindingMax )
				Phase0Button( x );
			else if( Phase == CLPhase.Phase1 )
				Phase1Button( x );
			else if( Phase == CLPhase.Phase2 )
				Phase2Button( x );
			else if( Phase == CLPhase.Phase3 || Phase == CLPhase.AnchoredTrials )
				Phase3Button( x );

			// A finished stimulus goes to Start, which moves to the next one or ends the session.
			// Otherwise the graph is redrawn and the delay timer schedules the next presentation.
			if( bDone )
			{
				if( !Start() )
					Complete();
			}
			else
			{
				Draw();
				InterStimDelay.Enabled = true;
				InterStimDelay.Start();
			}
		}

		private void Phase0Button( int x )
		{
			// Any press other than the last button switches to FindingMin. The next check is not
			// an else, so the min search handles the same press straight away.
			if( Phase == CLPhase.GetPositiveResponse )
			{
				if( x == nButtons-1 )
					fCurrentLevel += 5;
				else
				{
					Phase = CLPhase.FindingMin;
					txtFunction.Text = "Finding Min";
				}
			}
			// Min search: a heard level steps down 10 dB. The first level not heard sets
			// bInaudible, and the level then climbs 2.5 dB until heard, records that level and
			// jumps up 10. For example, from 50: heard, 40 not heard, 42.5 heard records 42.5,
			// then back to 52.5. Two equal records or three records fix Min.
			if( Phase == CLPhase.FindingMin )
			{
				if( bInaudible == true )
				{
					if( x != nButtons-1 )
					{
						CurrentStim.arrMin[CurrentStim.index++] = fCurrentLevel;
						bInaudible = false;
						fCurrentLevel += 10;
						
						if( CurrentStim.index == 2 )
						{
							if( CurrentStim.arrMin[(0)] == CurrentStim.arrMin[(1)] )
							{
								CurrentStim.SetMin();
								// dont start below 70 dB
								fCurrentLevel = ( CurrentStim.s.nOrigin > 70 )? CurrentStim.s.nOrigin : 70;
								txtMin.Text = CurrentStim.Min.ToString();
								Phase = CLPhase.FindingMax;
								txtFunction.Text = "Finding Max";
							}
						}
						else if( CurrentStim.index == 3 )
						{
							CurrentStim.SetMin();
							// dont start below 70 dB
							fCurrentLevel = ( CurrentStim.s.nOrigin > 70 )? CurrentStim.s.nOrigin : 70;
							txtMin.Text = CurrentStim.Min.ToString();
							Phase = CLPhase.FindingMax;
							txtFunction.Text = "Finding Max";
						}
					}
					else
						fCurrentLevel += 2.5F;
				}
				else
				{
					if( x == nButtons-1 )
					{
						bInaudible = true;
						fCurrentLevel += 2.5F;
					}
					else
						fCurrentLevel -= 10;
				}
			}
			else if( Phase == CLPhase.FindingMax )
			{
				// After a too-loud rating, the level steps down 2.5 dB until a rating below the
				// top. That level is recorded, and the level drops 10 dB.
				if( bTooLoud == true )
				{
					if( x != 0 )
					{
						CurrentStim.arrMax[CurrentStim.index++] = fCurrentLevel;
						fCurrentLevel -= 10;
						bTooLoud = false;
						
						if( CurrentStim.index == 2 )
						{
							if( CurrentStim.arrMax[(0)] == CurrentStim.arrMax[(1)] )
							{
								CurrentStim.SetMax();
								txtMax.Text = CurrentStim.Max.ToString();
								Phase = CLPhase.Phase1;
								StartPhase1();
							}
						}
						else if( CurrentStim.index == 3 )
						{
							CurrentStim.SetMax();
							txtMax.Text = CurrentStim.Max.ToString();
							Phase = CLPhase.Phase1;
							StartPhase1();
						}
					}
					if( x == 0 )
					{
						fCurrentLevel -= 2.5F;
					}
				}
				else
				{
					// Below the limit, the level rises 5 dB, capped at nMaxLevel and at the
					// calibration maximum for the ear and frequency, or at CalDb without
					// calibration. At the limit, a rating below the top counts as a max record,
					// and that rating is kept as MaxLoudness.
					if( x != 0 )
					{
						ChirpCal calMax = mainmenu.LeftCal;
						if( CurrentStim.s.strEar.ToLower() == "right" )
							calMax = mainmenu.RightCal;
						if( (calMax == null && (float)mainmenu.CalDb <= fCurrentLevel ) ||
							(calMax != null && (float)calMax.GetMax(CurrentStim.s.nFreq) <= fCurrentLevel ) ||
							(mainmenu.def.nMaxLevel <= fCurrentLevel ) )
						{
							CurrentStim.MaxLoudness = GetLoudnessFromButton(x);
							CurrentStim.arrMax[CurrentStim.index++] = fCurrentLevel;
							fCurrentLevel -= 10;
							bTooLoud = false;
						
							if( CurrentStim.index == 2 )
							{
								if( CurrentStim.arrMax[(0)] == CurrentStim.arrMax[(1)] )
								{
									CurrentStim.SetMax();
									txtMax.Text = CurrentStim.Max.ToString();
									Phase = CLPhase.Phase1;
									StartPhase1();
								}
							}
							else if( CurrentStim.index == 3 )
							{
								CurrentStim.SetMax();
								txtMax.Text = CurrentStim.Max.ToString();
								Phase = CLPhase.Phase1;
								StartPhase1();
							}
						}
						else
						{
							fCurrentLevel += 5;
							if( mainmenu.def.nMaxLevel < fCurrentLevel )
								fCurrentLevel = mainmenu.def.nMaxLevel;

							if( (calMax == null && mainmenu.CalDb < fCurrentLevel ) ||
								(calMax != null && calMax.GetMax(CurrentStim.s.nFreq) < fCurrentLevel ) )
							{
								fCurrentLevel = (float) mainmenu.CalDb;
								if( calMax != null )
									fCurrentLevel = (float) calMax.GetMax(CurrentStim.s.nFreq);
							}
						}
					}
					// The top button (rating 50) starts the step-down.
					if( x == 0 )
					{
						bTooLoud = true;
						fCurrentLevel -= 2.5F;
					}
				}
			}
		}

		private void Phase1Button( int x )
		{
			// Stores the rating at the played level, replacing any earlier one. Then it plays the
			// next queued level or starts Phase 2.
			if( !CurrentStim.TestedLevels.ContainsKey( fCurrentLevel ) )
				CurrentStim.TestedLevels.Add( fCurrentLevel, GetLoudnessFromButton( x ) );
			else
				CurrentStim.TestedLevels[ fCurrentLevel ] = GetLoudnessFromButton( x );

			if( RandomSet.Count > 0 )
			{
				fCurrentLevel = (float)RandomSet.GetByIndex(0);
				RandomSet.RemoveAt(0);
			}
			else
				StartPhase2();
	
		}

		private void Phase2Button( int x )
		{
			// Same storing as in Phase 1. An empty queue moves on to Phase 3.
			if( !CurrentStim.TestedLevels.ContainsKey( fCurrentLevel ) )
				CurrentStim.TestedLevels.Add( fCurrentLevel, GetLoudnessFromButton( x ) );
			else
				CurrentStim.TestedLevels[ fCurrentLevel ] = GetLoudnessFromButton( x );

			if( RandomSet.Count > 0 )
			{
				fCurrentLevel = (float)RandomSet.GetByIndex(0);
				RandomSet.RemoveAt(0);
			}
			else
				StartPhase3();
		}

		private void Phase3Button( int x )
		{
			// Shared by Phase 3 and the anchored retests. An empty queue finishes the stimulus.
			if( !CurrentStim.TestedLevels.ContainsKey( fCurrentLevel ) )
				CurrentStim.TestedLevels.Add( fCurrentLevel, GetLoudnessFromButton( x ) );
			else
				CurrentStim.TestedLevels[ fCurrentLevel ] = GetLoudnessFromButton( x );

			if( RandomSet.Count > 0 )
			{
				fCurrentLevel = (float)RandomSet.GetByIndex(0);
				RandomSet.RemoveAt(0);
			}
			else
				bDone = true;
	
		}

		private int GetLoudnessFromButton( int x )
		{
			// Maps a button index to a rating from 0 to 50, with the top index loudest. With 11
			// buttons, index 0 gives 50, index 3 gives 35 and index 10 gives 0. The result is
			// truncated, so with 8 buttons index 3 gives 28.
			int iMax = nButtons-1;
			double scale = 50.0/iMax;
			int loudness = (int)((iMax-(double)x)*scale);
			return loudness;
		}

		private void Complete()
		{
			ResponseTimer.Enabled = false;
			InterStimDelay.Enabled = false;

			ResponseTimer.Stop();
			InterStimDelay.Stop();

			dlg.LightNone();
			MessageBox.Show( this, "Complete" );
			bDone = true;
			output.Flush();
			// After this no more results can be written.
			output.Close();
		}

		private int GetRandom()
		{
			// Draws from 0-99 until it finds a value not already used as a key in RandomSet.
			int x = r.Next( (100));
			while( RandomSet.Contains( x ) )
			{
				x = r.Next( (100) );
			}
			return x;
		}

		private float Round( float f )
		{
			// Rounds to the 2.5 dB grid, going up only when the remainder is over 0.5. So 41 gives
			// 42.5, 63 gives 62.5 and 63.2 gives 65.
			int ret = (int)(f/2.5);
			if( f%2.5 > 0.5 )
				ret++;
			return ret * 2.5F;
		}

		private void WriteResponse( int x )
		{
			int iMax = nButtons-1;
			double scale = 50.0/iMax;
			// Logs the rating without truncating it, so with 8 buttons index 3 writes 28.57...
			// while 28 is stored.
			double loudness = (iMax-(double)x)*scale;
			string msg = string.Format( "{0},{1},{2}", txtPrimary.Text, txtLevel.Text, loudness );
			output.WriteLine( msg );
			// Flushing puts each response on disk as soon as it is given.
			output.Flush();
		}

		private void WriteResults()
		{
			output.WriteLine( string.Empty );
			output.WriteLine( "%Stim complete: {0}", txtPrimary.Text );
			output.WriteLine( "Signal Level (dB),Loudness Assigned (1-50)" );
			for( int i = 0; i < CurrentStim.TestedLevels.Count; i++ )
			{
				string msg = string.Format( "{0},{1}", CurrentStim.TestedLevels.GetKey(i), CurrentStim.TestedLevels.GetByIndex(i) );
				output.WriteLine( msg );
			}
			output.WriteLine(string.Empty);
			output.WriteLine( "---------------------------------------------------------" );
			output.WriteLine(string.Empty);
		}


		private void CategoricalLoudness_Load(object sender, System.EventArgs e)
		{
		
		}

		private void btnSaveGraph_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog saveDialog = new SaveFileDialog();

			saveDialog.Filter = "Graph points (*.grp)|*.grp";
			saveDialog.Filter = saveDialog.Filter + "|All files|*.*";

			if (saveDialog.ShowDialog() == DialogResult.OK)
			{
				string msg;
				StreamWriter sw = new StreamWriter( saveDialog.FileName, false );
				// Each past run, and then the current one, is preceded by a newline. This gives
				// the blank-line separated format that btnLoadGraph_Click reads.
				foreach( SortedList sl in CurrentStim.PastLevels )
				{
					sw.Write( "\n" );
					for( int i = 0; i < sl.Count; i++ )
					{
						msg = string.Format( "{0},{1}", sl.GetKey(i), sl.GetByIndex(i) );
						sw.WriteLine( msg );
					}
				}
				sw.Write( "\n" );
				for( int i = 0; i < CurrentStim.TestedLevels.Count; i++ )
				{
					msg = string.Format( "{0},{1}", CurrentStim.TestedLevels.GetKey(i), CurrentStim.TestedLevels.GetByIndex(i) );
					sw.WriteLine( msg );
				}
				sw.Close();
			}
		}

		private void btnLoadGraph_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openDialog = new OpenFileDialog();
			openDialog.Filter = "Graph points (*.grp)|*.grp";
			openDialog.Filter = openDialog.Filter + "|All files|*.*";
			openDialog.Multiselect = false;

			String strData;
			SortedList sl = new SortedList();

			if (openDialog.ShowDialog() == DialogResult.OK)
			{
				StreamReader sr = new StreamReader( openDialog.FileName );
				while( (strData = sr.ReadLine()) != null )
				{
					try
					{
						// A blank line closes the current run into PastLevels. Lines that fail to
						// parse, or that repeat a level within a run, are skipped.
						if( strData == "" )
						{
							if( sl.Count > 0 )
							{
								CurrentStim.PastLevels.Add( sl );
								sl = new SortedList();
							}
						}
						else
						{
							String [] x = strData.Split( ',' );
							float f = (float) Convert.ToDouble(x[0]);
							int i = Convert.ToInt32( x[1] );
							sl.Add( f, i );
						}
					}
					catch( Exception )
					{
					}
				}
				sr.Close();
				// The last run replaces TestedLevels rather than merging with it, and Refresh
				// repaints the graph.
				CurrentStim.TestedLevels = sl;
				Refresh();
			}
		}

		private void btnPrintGraph_Click(object sender, System.EventArgs e)
		{
			PrintDialog pd = new PrintDialog();
			pd.AllowSelection = false;
			pd.AllowSomePages = false;
			pd.ShowHelp = false;
			pd.ShowNetwork = false;
			pd.Document = new System.Drawing.Printing.PrintDocument();
			if (pd.ShowDialog() == DialogResult.OK)
			{
				// A new document gets the printer settings chosen in the dialog, and DoPrint draws
				// its single page.
				System.Drawing.Printing.PrintDocument pdoc = new System.Drawing.Printing.PrintDocument();
				pdoc.PrinterSettings = pd.PrinterSettings;
				pdoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(DoPrint);
				pdoc.Print();
			}
	}

		private void DoPrint( object O, System.Drawing.Printing.PrintPageEventArgs e )
		{
			PlotGraph( e.Graphics );
			e.HasMorePages = false;
		}

		private void PlotGraph( Graphics dc )
		{
			DrawGraph(dc);
			if( CurrentStim != null )
			{
				for( int i = 0; i < CurrentStim.PastLevels.Count; i++ )
				{
					// Each past run gets its colour by its position in PastLevels, the ten colours in turn.
					DrawCircles( dc, colors[i % colors.Length], (SortedList) CurrentStim.PastLevels[i], (i+1)*4 );
				}

				// DrawLines needs at least two points, so the line appears only from the second
				// tested level on.
				if( CurrentStim.TestedLevels.Count > 1 )
					DrawLine( dc, Color.Red, CurrentStim.TestedLevels );

				DrawCircles( dc, Color.Red, CurrentStim.TestedLevels, 0 );
			}
		}
	}
}
