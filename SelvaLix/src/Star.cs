/*
 * Runs one listening test in a Windows Forms window. It builds primary and secondary stimuli from
 * mainmenu.def, plays them through a WavePlayer, collects answers from a separate
 * StarGame.GameForm, and scores them either as a fixed-level run or as an adaptive track driven by
 * PrimaryAR. The caller must assign mainmenu and outfile before calling Init, which loads and
 * orders the stimuli, creates the timers and list columns, writes the file headers and, after the
 * ready prompt, calls StartStar. Each trial then cycles through PresentPrimaryStim, a button press
 * or timer tick, CheckButton or CheckIntervalButton, the return handlers that move the level or
 * fetch the next stimulus, and Next, whose timer2 tick presents the following trial. The Primary
 * and Secondary Run objects, the player's signal slots, and flags such as bButtons, bFirst,
 * bNewSecondary and bWaiting are shared by all these steps and decide what each event handler may
 * do.
 */
namespace SelvaLix
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using System.Threading;

	using StarGame;
	
	using GenericGraph;
	using Microsoft.DirectX.DirectDraw;

	using AdaptiveResponse;
	using WaveLib;

	public class Star : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtPrimary;
		private System.Windows.Forms.TextBox txtWrong;
		private System.Windows.Forms.TextBox txtRight;
		private System.Windows.Forms.TextBox txtCurrent;
		private System.Windows.Forms.TextBox txtTotal;
		private System.Windows.Forms.TextBox txtLevel;
		private System.Windows.Forms.TextBox txtSecondary;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtTime;

		private System.Windows.Forms.Button btnPause;

		/// <summary>
		/// Response-window timer, created in Init with interval def.nTimer. DoNonInterval starts it
		/// after a stimulus, and a press or catch trial stops it; its tick scores a timeout.
		/// </summary>
		public System.Windows.Forms.Timer timer;
		/// <summary>
		/// Inter-trial timer. Next sets its interval with jitter, and its tick calls
		/// PresentPrimaryStim, so starting it is how most paths move on to the next trial.
		/// </summary>
		public System.Windows.Forms.Timer timer2;
		/// <summary>
		/// Runs for def.nCatchLength ms during a catch trial; if no button arrives first, its tick
		/// scores the trial.
		/// </summary>
		public System.Windows.Forms.Timer timerCatch;

		/// <summary>
		/// Writer for the main results file; WriteStart, WriteResult, WriteCatch and WriteSummary
		/// each reopen it in append mode and close it again.
		/// </summary>
		public StreamWriter output;

		/// <summary>
		/// Polls every 300 ms while the primary is still playing, so a press made during playback
		/// is scored only after the buffer reports Done.
		/// </summary>
		public System.Windows.Forms.Timer timer3;

		/// <summary>
		/// listView1 receives one row per scored trial or catch, in the column order InitList
		/// creates; listView2 holds the per-track or per-category summary.
		/// </summary>
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ListView listView2;
		private System.Windows.Forms.Button btnSummary;
		private System.Windows.Forms.TextBox txtStdErr;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Button btnReset;

		private System.Windows.Forms.Button btnSkip;
		private System.Windows.Forms.TextBox txtMFile;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label lblKey;
		private System.Windows.Forms.Label lblCal;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel sbStatus;
		private System.ComponentModel.Container components = null;

		private StarGame.GameForm game;

		/// <summary>
		/// Run objects holding the stimulus lists, current index, current level and level histories
		/// for the primary and secondary tracks. They are created in the constructor only when the
		/// sound card opens.
		/// </summary>
		private Run Primary;
		private Run Secondary;
		/// <summary>
		/// Source of every setting (def), the calibration values, and the subject fields; it is
		/// shown again when this window closes.
		/// </summary>
		public Form1 mainmenu;

		/// <summary>
		/// True until the first primary has been installed. While it is set, GetPrimaryStim and
		/// GetSecondaryStim do not advance their indexes, so the first trial uses position 0.
		/// </summary>
		bool bFirst=true;

		/// <summary>
		/// Set in Init when at least one secondary stimulus was loaded; it turns on every secondary
		/// playback path.
		/// </summary>
		bool bSecondary=false;

		/// <summary>
		/// Gate for scoring: game_ButtonEvt scores a press only while this is true (or while the
		/// player is still running), and most paths clear it before scoring so one trial is not
		/// scored twice.
		/// </summary>
		bool bButtons=true;
		bool Paused = false;

		/// <summary>
		/// Copied from def.bBandwidth; when true, PositiveReturn and NegativeReturn move the level
		/// or cutoff in the opposite direction.
		/// </summary>
		bool bBandwidth=false;

		/// <summary>
		/// Interval-mode timers: ITimerOn keeps a non-target interval lit for def.nIntervalLen ms,
		/// and ITimerSpace waits def.nIntervalSpace ms before IntervalPlay handles the next
		/// interval.
		/// </summary>
		private System.Windows.Forms.Timer ITimerOn;
		private System.Windows.Forms.Timer ITimerSpace;

		/// <summary>
		/// Stat objects built by InitStat for fixed runs; UpdateList2 tallies each scored trial
		/// into the matching entries.
		/// </summary>
		ArrayList listStats;
		/// <summary>
		/// Queue of int[2] pairs {primary index, secondary index}. GetPrimaryStim takes pairs from
		/// the front while bTwoWay is set.
		/// </summary>
		ArrayList TwoWayRandom;
		/// <summary>
		/// Pool of target interval numbers that DoInterval draws from without replacement.
		/// </summary>
		ArrayList IntervalList;

		/// <summary>
		/// Set when the test has ended; Next then does nothing, so no further trial is scheduled.
		/// </summary>
		bool bGlobalDone=false;

		/// <summary>
		/// 1 when the last scored answer was right (or, on a catch trial, a catch), otherwise 0.
		/// WriteResult, WriteCatch and UpdateList2 read it.
		/// </summary>
		int nR=0;

		/// <summary>
		/// Copy of def.nAdaptType. 0 means a fixed run; 1 and 3 track the primary level, and 2
		/// tracks the secondary level.
		/// </summary>
		int nAdaptType = 0;

		/// <summary>
		/// Last response as a lowercased button label, or a sentinel set by a timer ("9" for
		/// timeout, "abcdef" for an unanswered catch).
		/// </summary>
		string strButton = String.Empty;

		int nCompleted = 0;
		int nRight = 0;
		int nWrong = 0;

		/// <summary>
		/// Set from def.nGameDelay in Init; CheckButton and CheckIntervalButton step the game once
		/// nCount reaches this many answers.
		/// </summary>
		int nDelay = 1;
		//this is a delay till button press
		int nCount = 0;
		//this is a count of a button press till whole stim.
		int nCorrect = 0;
		//this is a count of the number button presses.

		DateTime dtStarted;

		/// <summary>
		/// Signal slot 0 carries the primary buffer, slot 1 the secondary and slot 2 the masker;
		/// player.Play plays whatever buffers are marked to play.
		/// </summary>
		public WavePlayer player = new WavePlayer();
		Stim Masker = null;

		/// <summary>
		/// Main results file. The trial-by-trial file is written next to it, with ".dat" appended
		/// to the full name.
		/// </summary>
		public FileInfo outfile;
		/// <summary>
		/// False while a run is in progress and no summary has been written; WriteSummary sets it
		/// back to true.
		/// </summary>
		bool Summary = true;

		/// <summary>
		/// PrimaryAR receives every adaptive response, including adapt type 2, where the level
		/// passed in is the secondary's. Its Action result drives the step changes and completion.
		/// </summary>
		AR PrimaryAR;
		AR SecondaryAR;
		/// <summary>
		/// Counts the levels added to CalcLevels in the current step phase. It is capped at
		/// PrimaryAR.Reversals and reset when a primary is fetched or the step size changes (in
		/// CheckButton).
		/// </summary>
		int nReversals = 0;

		/// <summary>
		/// bTwoWay is set by Randomize when the secondary order is "random"; bInterval is set by
		/// InitInterval and switches trials to the forced-choice interval path.
		/// </summary>
		bool bTwoWay = false;
		bool bInterval = false;


		/// <summary>
		/// Shows the form, then positions it. If the sound card cannot be opened, only an error box
		/// appears, and Primary, Secondary, the sorters and PrimaryAR are left unset, which Init
		/// relies on.
		/// </summary>
		public Star(bool bSingleScreen)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
			// Show is called before Location and WindowState are set, so the window appears first
			// and then moves.
			Show();
			// With single-screen mode off and more than one screen, the form goes to the primary
			// screen's top-left corner. In every other case it is placed at (100,100).
			if(!bSingleScreen)
			{
				if(screens.Length>1)
				{
					this.Location = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Location;
					this.WindowState = FormWindowState.Normal;
				}
				else
				{
					Location = new System.Drawing.Point(100,100);
					this.WindowState = FormWindowState.Normal;
				}
			}
			else
			{
				Location = new System.Drawing.Point(100,100);
				this.WindowState = FormWindowState.Normal;
			}

			// Star_Closing runs on every close, including the closes from Init when loading fails
			// or the ready prompt is cancelled.
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Star_Closing);

			// player.Open returns false when no sound output could be opened. The objects created
			// in the else branch exist only when it succeeded.
			if(!player.Open())
			{
				MessageBox.Show(this, "Unable to open sound card!", "Audio Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			else
			{
				// Two sorters let each list view be sorted by a clicked column independently; the
				// ColumnClick handlers flip their order.
				lvwColumnSorter = new ListViewColumnSorter();
				lvwColumnSorter2 = new ListViewColumnSorter();
				listView1.ListViewItemSorter = lvwColumnSorter;
				listView2.ListViewItemSorter = lvwColumnSorter2;
				listView1.ColumnClick+=new ColumnClickEventHandler(listView1_ColumnClick);
				listView2.ColumnClick+=new ColumnClickEventHandler(listView2_ColumnClick);
				
				// Both PrimaryAR and SecondaryAR are created here, but only PrimaryAR is
				// configured by Init and consulted while scoring.
				Primary = new Run();
				Secondary = new Run();
				PrimaryAR = new AdaptiveResponse.AR();
				SecondaryAR = new AdaptiveResponse.AR();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Star));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.txtPrimary = new System.Windows.Forms.TextBox();
			this.txtWrong = new System.Windows.Forms.TextBox();
			this.txtRight = new System.Windows.Forms.TextBox();
			this.txtCurrent = new System.Windows.Forms.TextBox();
			this.txtTotal = new System.Windows.Forms.TextBox();
			this.txtLevel = new System.Windows.Forms.TextBox();
			this.txtSecondary = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.txtTime = new System.Windows.Forms.TextBox();
			this.btnPause = new System.Windows.Forms.Button();
			this.listView1 = new System.Windows.Forms.ListView();
			this.listView2 = new System.Windows.Forms.ListView();
			this.btnSummary = new System.Windows.Forms.Button();
			this.txtStdErr = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.btnReset = new System.Windows.Forms.Button();
			this.btnSkip = new System.Windows.Forms.Button();
			this.txtMFile = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.lblKey = new System.Windows.Forms.Label();
			this.lblCal = new System.Windows.Forms.Label();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.sbStatus = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.sbStatus)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Current Primary Stimulus:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "Current Secondary Stimulus:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 23);
			this.label3.TabIndex = 2;
			this.label3.Text = "Primary Stimulus Pres. Level:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(160, 23);
			this.label4.TabIndex = 3;
			this.label4.Text = "Total Presentations:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 128);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(160, 23);
			this.label5.TabIndex = 4;
			this.label5.Text = "Completed:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 152);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(160, 23);
			this.label6.TabIndex = 5;
			this.label6.Text = "Right:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 176);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(160, 23);
			this.label7.TabIndex = 6;
			this.label7.Text = "Wrong:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtPrimary
			// 
			this.txtPrimary.Location = new System.Drawing.Point(168, 9);
			this.txtPrimary.Name = "txtPrimary";
			this.txtPrimary.ReadOnly = true;
			this.txtPrimary.Size = new System.Drawing.Size(192, 20);
			this.txtPrimary.TabIndex = 7;
			// 
			// txtWrong
			// 
			this.txtWrong.Location = new System.Drawing.Point(168, 177);
			this.txtWrong.Name = "txtWrong";
			this.txtWrong.ReadOnly = true;
			this.txtWrong.Size = new System.Drawing.Size(192, 20);
			this.txtWrong.TabIndex = 8;
			// 
			// txtRight
			// 
			this.txtRight.Location = new System.Drawing.Point(168, 153);
			this.txtRight.Name = "txtRight";
			this.txtRight.ReadOnly = true;
			this.txtRight.Size = new System.Drawing.Size(192, 20);
			this.txtRight.TabIndex = 9;
			// 
			// txtCurrent
			// 
			this.txtCurrent.Location = new System.Drawing.Point(168, 129);
			this.txtCurrent.Name = "txtCurrent";
			this.txtCurrent.ReadOnly = true;
			this.txtCurrent.Size = new System.Drawing.Size(192, 20);
			this.txtCurrent.TabIndex = 10;
			// 
			// txtTotal
			// 
			this.txtTotal.Location = new System.Drawing.Point(168, 105);
			this.txtTotal.Name = "txtTotal";
			this.txtTotal.ReadOnly = true;
			this.txtTotal.Size = new System.Drawing.Size(192, 20);
			this.txtTotal.TabIndex = 11;
			// 
			// txtLevel
			// 
			this.txtLevel.Location = new System.Drawing.Point(168, 57);
			this.txtLevel.Name = "txtLevel";
			this.txtLevel.ReadOnly = true;
			this.txtLevel.Size = new System.Drawing.Size(192, 20);
			this.txtLevel.TabIndex = 12;
			// 
			// txtSecondary
			// 
			this.txtSecondary.Location = new System.Drawing.Point(168, 33);
			this.txtSecondary.Name = "txtSecondary";
			this.txtSecondary.ReadOnly = true;
			this.txtSecondary.Size = new System.Drawing.Size(192, 20);
			this.txtSecondary.TabIndex = 13;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 200);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(160, 23);
			this.label8.TabIndex = 14;
			this.label8.Text = "Elapsed Time:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtTime
			// 
			this.txtTime.Location = new System.Drawing.Point(168, 201);
			this.txtTime.Name = "txtTime";
			this.txtTime.ReadOnly = true;
			this.txtTime.Size = new System.Drawing.Size(192, 20);
			this.txtTime.TabIndex = 15;
			// 
			// btnPause
			// 
			this.btnPause.Location = new System.Drawing.Point(192, 480);
			this.btnPause.Name = "btnPause";
			this.btnPause.Size = new System.Drawing.Size(75, 23);
			this.btnPause.TabIndex = 16;
			this.btnPause.Text = "Pause";
			this.btnPause.Visible = false;
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// listView1
			// 
			this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(360, 8);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(424, 256);
			this.listView1.TabIndex = 17;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// listView2
			// 
			this.listView2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.listView2.FullRowSelect = true;
			this.listView2.Location = new System.Drawing.Point(360, 272);
			this.listView2.Name = "listView2";
			this.listView2.Size = new System.Drawing.Size(424, 256);
			this.listView2.TabIndex = 18;
			this.listView2.UseCompatibleStateImageBehavior = false;
			this.listView2.View = System.Windows.Forms.View.Details;
			// 
			// btnSummary
			// 
			this.btnSummary.Location = new System.Drawing.Point(160, 336);
			this.btnSummary.Name = "btnSummary";
			this.btnSummary.Size = new System.Drawing.Size(104, 23);
			this.btnSummary.TabIndex = 19;
			this.btnSummary.Text = "Write Summary";
			this.btnSummary.Click += new System.EventHandler(this.btnSummary_Click);
			// 
			// txtStdErr
			// 
			this.txtStdErr.Location = new System.Drawing.Point(168, 81);
			this.txtStdErr.Name = "txtStdErr";
			this.txtStdErr.ReadOnly = true;
			this.txtStdErr.Size = new System.Drawing.Size(192, 20);
			this.txtStdErr.TabIndex = 21;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 80);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(160, 23);
			this.label9.TabIndex = 20;
			this.label9.Text = "StdErr:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnReset
			// 
			this.btnReset.Location = new System.Drawing.Point(192, 408);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(75, 23);
			this.btnReset.TabIndex = 22;
			this.btnReset.Text = "Reset";
			this.btnReset.Visible = false;
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// btnSkip
			// 
			this.btnSkip.Location = new System.Drawing.Point(192, 440);
			this.btnSkip.Name = "btnSkip";
			this.btnSkip.Size = new System.Drawing.Size(75, 23);
			this.btnSkip.TabIndex = 23;
			this.btnSkip.Text = "Skip";
			this.btnSkip.Visible = false;
			this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
			// 
			// txtMFile
			// 
			this.txtMFile.Location = new System.Drawing.Point(168, 225);
			this.txtMFile.Name = "txtMFile";
			this.txtMFile.ReadOnly = true;
			this.txtMFile.Size = new System.Drawing.Size(192, 20);
			this.txtMFile.TabIndex = 25;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(8, 224);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(160, 23);
			this.label10.TabIndex = 24;
			this.label10.Text = "Frequency Shaping File:";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblKey
			// 
			this.lblKey.Location = new System.Drawing.Point(8, 256);
			this.lblKey.Name = "lblKey";
			this.lblKey.Size = new System.Drawing.Size(100, 112);
			this.lblKey.TabIndex = 26;
			this.lblKey.Text = "label11";
			// 
			// lblCal
			// 
			this.lblCal.Location = new System.Drawing.Point(8, 368);
			this.lblCal.Name = "lblCal";
			this.lblCal.Size = new System.Drawing.Size(264, 23);
			this.lblCal.TabIndex = 27;
			this.lblCal.Text = "label11";
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 544);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						   this.sbStatus});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(792, 22);
			this.statusBar1.TabIndex = 28;
			this.statusBar1.Text = "statusBar1";
			// 
			// sbStatus
			// 
			this.sbStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.sbStatus.Name = "sbStatus";
			this.sbStatus.Text = "Status:";
			this.sbStatus.Width = 49;
			// 
			// Star
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.txtMFile);
			this.Controls.Add(this.txtStdErr);
			this.Controls.Add(this.txtTime);
			this.Controls.Add(this.txtSecondary);
			this.Controls.Add(this.txtLevel);
			this.Controls.Add(this.txtTotal);
			this.Controls.Add(this.txtCurrent);
			this.Controls.Add(this.txtRight);
			this.Controls.Add(this.txtWrong);
			this.Controls.Add(this.txtPrimary);
			this.Controls.Add(this.lblCal);
			this.Controls.Add(this.lblKey);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.btnSkip);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.btnSummary);
			this.Controls.Add(this.listView2);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.btnPause);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Star";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EXPERIMENT";
			((System.ComponentModel.ISupportInitialize)(this.sbStatus)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Tears down a run in order: timers first so no tick fires mid-teardown, then a summary if
		/// one is still owed, then the .dat writer, player and game window, and finally the main
		/// menu is shown.
		/// </summary>
		private void Star_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(timer!=null)
			{
				timer.Stop();
			}
			// Each timer is created only in Init or InitInterval, so any of them can still be null
			// if the window closes before those ran.
			if(timer2!=null) timer2.Stop();
			if(timer3!=null) timer3.Stop();
			if(ITimerOn!=null) ITimerOn.Stop();
			if(ITimerSpace!=null) ITimerSpace.Stop();

			// Summary is false from StartStar until a summary has been written, so closing the
			// window writes one at most once.
			if(!Summary) WriteSummary();

			// iwriter exists only after Init; errors while flushing or closing it are ignored so
			// the rest of the teardown still runs.
			if(iwriter!=null)
			{
				try
				{
					iwriter.Flush();
					iwriter.Close();
				}
				catch(Exception) {}
			}

			
			// Any exception from stopping the player or closing the game is swallowed; the finally
			// block still brings back the main menu.
			try
			{
				player.Stop();
				player.Close();
				Primary = null;
				Secondary = null;
				game.Close();
				game = null;
			}
			catch(Exception){}
			finally
			{
				mainmenu.Show();
			}


			mainmenu.Show();
		}

		/// <summary>
		/// Trial-by-trial writer opened in Init; CheckButton and CheckIntervalButton write one
		/// "response,desired,Correct|Incorrect" line per scored trial, and Star_Closing closes it.
		/// </summary>
		public StreamWriter iwriter = null;

		/// <summary>
		/// Sets up one run. Init writes the .dat header, opens the game window and wires its
		/// events, copies settings from mainmenu.def, loads stimuli and, if that succeeds, creates
		/// the timers, list columns and results header, then asks the listener to start.
		/// </summary>
		public void Init()
		{
			sbStatus.Text = "Status: Ready";

			// The trial-by-trial file is recreated on each run, whereas the main results file is
			// appended to.
			iwriter = new StreamWriter(outfile.FullName + ".dat", false);
			iwriter.WriteLine("HAL trial by trial");
			iwriter.WriteLine(String.Empty);
			iwriter.WriteLine("SUBJECT DATA");
			// Subject fields are copied straight from the main menu's controls, one per line, in
			// the same order WriteStart uses for the results file.
			iwriter.WriteLine(mainmenu.txtName.Text);
			iwriter.WriteLine(mainmenu.txtBirth.Text);
			iwriter.WriteLine(mainmenu.cmbGender.Text);
			iwriter.WriteLine(mainmenu.txtGroup.Text);
			iwriter.WriteLine(mainmenu.txtId.Text);
			iwriter.WriteLine(mainmenu.def.strInitFile);
			iwriter.WriteLine(DateTime.Now.ToShortDateString());
			iwriter.WriteLine(DateTime.Now.ToShortTimeString());
			iwriter.WriteLine(string.Empty);
			iwriter.WriteLine("Actual,Desired,Correct");

			lblCal.Text = mainmenu.GetCal();
			player.Init();
			// The game window receives the button and key presses; its ButtonEvt and KeyEvt feed
			// game_ButtonEvt and game_KeyEvt.
			game = new StarGame.GameForm(mainmenu.def.bSingleScreen,mainmenu.def.FeedbackLoc,mainmenu.def.FeedbackSize);
			game.ShowPoints = false;
			game.Show();
			game.ButtonEvt +=new StarGame.GameForm.ButtonEventHandler(game_ButtonEvt);
			game.KeyEvt +=new StarGame.GameForm.KeyEventHandler(game_KeyEvt);

			// The first feedback game is chosen by Primary.nCurrentGame; StepGame later advances
			// that index and wraps it.
			game.SetupGame(mainmenu.def.strFeedbackDir,(string)mainmenu.def.Feedback[Primary.nCurrentGame]);
			game.DrawButtons(mainmenu.def.Buttons);

			// Counts only the buttons whose label is a single character.
			foreach(Button tb in mainmenu.def.Buttons)
			{
				if(tb.Text.Length==1) iNumButton++;
			}

			// nDelay decides how many answers pass before the game is stepped; nAdaptType is
			// cached so the scoring code does not read def each time.
			nDelay = mainmenu.def.nGameDelay;
			nAdaptType = mainmenu.def.nAdaptType;
			// Adaptive runs disable the Skip and Reset buttons, but game_KeyEvt calls their
			// handlers directly, so the S and R keys still reach them.
			if(nAdaptType>0)
			{
				btnSkip.Enabled = false;
				btnReset.Enabled = false;
			}

			// The track always starts as a level track with step type 1 (the first step phase) and
			// the primary step size; CheckButton switches to the secondary step when PrimaryAR
			// reports a step change.
			Primary.AdaptType = AdaptiveTypes.Level;
			Primary.nStepType = 1;
			Primary.nStepSize =mainmenu.def.nPrimaryStep;
			bBandwidth=mainmenu.def.bBandwidth;

			// PrimaryAR takes def.nSecondaryStep, the standard-error target, the reversal count
			// for the step change, the stop mode, and the number of reversals needed to stop.
			PrimaryAR.nStepSize = mainmenu.def.nSecondaryStep;
			PrimaryAR.StdErrVal = mainmenu.def.dwStdErrVal;
			PrimaryAR.PrimaryReversals = mainmenu.def.nChangeReversals;
			PrimaryAR.Mode = mainmenu.def.nStopMode;
			PrimaryAR.NumOfReversals = mainmenu.def.nStopReversals;
			// Stop mode 1 ends on a reversal count, so the standard-error box is relabelled to
			// show reversals instead.
			if(PrimaryAR.Mode == 1) label9.Text = "Num of Reversals:";

			FileInfo file;
			// Only the file name is shown here; InitStims reads the shaping parameters from def,
			// not from this file.
			if(mainmenu.def.bFrequencyShaping)
			{
				file = new FileInfo(mainmenu.txtFreqShape.Text);
				txtMFile.Text = file.Name;
			}
		
			
			// If stimulus loading fails, the window closes before any timer exists, and
			// Star_Closing then skips the null timers.
			if(!InitStims())
			{
				Close();
			}
			else 
			{
				Show();
				// bSecondary is decided from what was actually loaded, not from the definition
				// file.
				if(Secondary.nTotalStims>0) bSecondary=true;
				
				// Every timer below is a Windows Forms timer, so its ticks run on the UI thread
				// between messages and never overlap with button handling.
				timer = new System.Windows.Forms.Timer();
				timer.Interval = mainmenu.def.nTimer;
				timer.Tick +=new EventHandler(timer_Tick);

				timer2 = new System.Windows.Forms.Timer();
				timer2.Interval = mainmenu.def.nDelay;
				timer2.Tick +=new EventHandler(timer2_Tick);

				timerCatch = new System.Windows.Forms.Timer();
				timerCatch.Interval = mainmenu.def.nCatchLength;
				timerCatch.Tick +=new EventHandler(timerCatch_Tick);

				timer3 = new System.Windows.Forms.Timer();
				timer3.Interval = 300;
				timer3.Tick +=new EventHandler(timer3_Tick);

				// InitInterval must run before InitList and StartStar because it sets bInterval
				// and trims every buffer to the interval length.
				if(mainmenu.def.bInterval) InitInterval();
				InitCompleted();
				InitRight();
				InitWrong();
				InitList();
				// WriteStart appends the run header to the results file before any result rows are
				// written.
				WriteStart();

				lblKey.Text = "Keys:\r\nP - Pause\r\nC - Continue\r\nR - Reset\r\nS - Skip";
				DialogResult result;

				// In wait-for-next mode the prompt is owned by the game window, otherwise by this
				// form; OK starts the run and Cancel closes the window.
				if(mainmenu.def.bWaitForNextButton)
				{
					result = MessageBox.Show(game,"Click 'OK' when you are ready to begin, or 'Cancel' to abort!",
						"Ready?",
						System.Windows.Forms.MessageBoxButtons.OKCancel,System.Windows.Forms.MessageBoxIcon.Information);
				}
				else
					result = MessageBox.Show(this,"Click 'OK' when you are ready to begin, or 'Cancel' to abort!",
						"Ready?",
						System.Windows.Forms.MessageBoxButtons.OKCancel,System.Windows.Forms.MessageBoxIcon.Information);

				if(result == DialogResult.OK) StartStar();
				else Close();
			}
		}


		/// <summary>
		/// Loads every stimulus into a buffer. The masker is generated first, then each primary
		/// (tone, wave file, frequency-shaped wave or complex mix) is expanded into Primary.Stims
		/// according to fixed or adaptive mode, and each secondary is added once. The lists are
		/// then ordered by Randomize. Any exception closes the progress box, reports it and returns
		/// false.
		/// </summary>
		private bool InitStims()
		{
			Progress progress = new Progress();
			try
			{

				// The progress maximum is the number of primary plus secondary definitions,
				// although frequency shaping and the secondary header step the bar extra times.
				progress.Init("Initializing Simuli",(mainmenu.def.PrimaryStims.Count + mainmenu.def.SecondaryStims.Count),0,0);
				progress.Update();
				progress.Show();
				Application.DoEvents();
				//1st step is to generate the Masker stim 
				//(as we need it to calculate levels of the Primary stims.)
				Stim temp2;
				// A masker is optional; when present, it is placed in player slot 2 at a level set
				// from its threshold, and StartStar starts it before the first trial.
				if(mainmenu.def.Masker!=null)
				{
					temp2 = mainmenu.def.Masker;
			
					// A positive nFreq means a generated tone; otherwise the masker is read from
					// its wave file in the stimulus directory.
					if(temp2.nFreq>0)
					{
						temp2.buffer.Tone(WaveBuffer.MaxAmplitude,temp2.nFreq,temp2.nPhase,temp2.nLength,temp2.nRise,temp2.nFall,temp2.strEar,temp2.bLoop);
					}
					else
					{
						FileInfo file = new FileInfo(temp2.strStimDirectory + "\\" + temp2.strFile);
						temp2.buffer.WaveFile(file,mainmenu.MaxAmplitude,temp2.strEar,temp2.bLoop,temp2.AmpType);
					}

					// ToBePlayed is cleared on every new buffer so that no buffer plays before its
					// trial explicitly marks it.
					temp2.buffer.ToBePlayed = false;
					double tempdb = mainmenu.CalDb;
					double dbdiff = temp2.fThreshold-tempdb;
					// The masker level follows the rule amplitude = MaxAmplitude × 10^((threshold
					// − CalDb)/20). For example, with MaxAmplitude 32767, a threshold of 60 dB and
					// a calibration of 80 dB, the difference is −20 dB and the amplitude is 3276.
					// A threshold above the calibration level would exceed MaxAmplitude, so it is
					// capped on the next line.
					double amp2 = mainmenu.MaxAmplitude * Math.Pow(10,dbdiff/20);
				
					if(amp2 > mainmenu.MaxAmplitude)amp2 = mainmenu.MaxAmplitude;

					temp2.buffer.SetLevel((int)amp2);
					temp2.buffer.Play();
					Masker = temp2;
					player.Signals[2] = Masker.buffer;
				}

				// Each primary definition produces one or more entries in Primary.Stims; a "PAUSE"
				// entry has no sound and only stops the run when it is reached.
				if(mainmenu.def.PrimaryStims.Count>0)
				{
					for(int i=0;i<mainmenu.def.PrimaryStims.Count;i++)
					{
						progress.Increment();
						temp2 = mainmenu.def.PrimaryStims[i];

						if(temp2.strType=="PAUSE")
						{
						}
						else if(temp2 is ComplexStim)
						{
							ComplexStim c = (ComplexStim)temp2;
							// Each component of a complex stimulus gets its own buffer and a level
							// from GetV2 at its origin, frequency and ear; the components are
							// mixed later by Mix before playback.
							for(int n=0;n<c.nNumberOfStims;n++)
							{
								Stim temp = (Stim)c.listStims[n];
								mainmenu.CreateStim(ref temp);
								int G = mainmenu.GetV2(temp.nOrigin,temp.nFreq,temp.strEar);
								temp.buffer.SetLevel(G);
							}
						}
						else if(temp2.nFreq > 0)
						{
							
							// Tones are cloned before their buffer is created, so the entry in
							// def.PrimaryStims keeps its own buffer and the copy gets a new
							// WaveBuffer.
							Stim temp = mainmenu.def.PrimaryStims[i];
							temp2 = temp.Clone();
							temp2.strEar = temp.strEar;
							temp2.nFreq = temp.nFreq;
							temp2.buffer = new WaveBuffer();
							mainmenu.CreateStim(ref temp2);
						}
						else
						{
							// Wave stimuli are loaded from strStimDirectory joined with strFile
							// using a backslash.
							FileInfo file = new FileInfo(temp2.strStimDirectory + "\\" + temp2.strFile);

							if(!mainmenu.def.bFrequencyShaping)
							{
								temp2.buffer.WaveFile(file,mainmenu.MaxAmplitude,temp2.strEar,false,temp2.AmpType);
							}
							else
							{
								progress.SetLabel("Frequency Shaping...");
								progress.Increment();
								progress.Update();
								Application.DoEvents();

								// The shaping reference is GetV2 at the calibration level, 1000 Hz
								// and both ears; Phon stimuli pass 0 instead.
								int v = mainmenu.GetV2((int)mainmenu.CalDb,1000,"both");
								WaveBuffer buf;

								if(temp2.AmpType!=AmplificationTypes.Phon)
									buf = SigPro.FreqShape(file,mainmenu.def.LAtten, mainmenu.def.LFreqs, mainmenu.def.RAtten, mainmenu.def.RFreqs,v);
								else
									buf = SigPro.FreqShape(file,mainmenu.def.LAtten, mainmenu.def.LFreqs, mainmenu.def.RAtten, mainmenu.def.RFreqs,0);
	
								temp2.buffer.SetMS(buf.ms,temp2.strEar);

								if(temp2.buffer==null)
								{
									progress.Close();
									MessageBox.Show("Error FreqShaping stim: " + temp2.strFile);
									return false;
								}
							}
						}
	
						// AmplificationType is copied to the buffer after it is built, because
						// every branch above may create or replace the buffer.
						temp2.buffer.AmplificationType = temp2.AmpType;
						temp2.buffer.ToBePlayed = false;

						//we only mark the first for adaptive stim....others will be generated...
						if(mainmenu.def.nAdaptType>0)
						{
							// Adaptive runs keep one entry per stimulus, because the levels are
							// generated during the run.
							temp2.nMethod = (int)mainmenu.def.Methods[0];
							Primary.Stims.Add(temp2);
						}
						else
						{
							if(mainmenu.def.nStepSize!=0)
							{
								// Fixed mode presents each stimulus at nRange/nStepSize + 1
								// levels, counting down from nOrigin. For example, origin 60,
								// range 20 and step 5 give 60, 55, 50, 45 and 40, each added nReps
								// times as the same cloned object.
								for(int j=0;j<=mainmenu.def.nRange/mainmenu.def.nStepSize;j++)
								{
									Stim newStim = temp2.Clone();
									newStim.nOrigin = temp2.nOrigin - j * mainmenu.def.nStepSize;
								
									for(int n=0;n<mainmenu.def.nReps;n++) Primary.Stims.Add(newStim);
								}
							}
							else
							{
								// With a step size of zero, the stimulus is repeated nReps times
								// at its origin level only.
								for(int j=0;j<mainmenu.def.nReps;j++) Primary.Stims.Add(temp2);
							}
						}
					}
				}
				// Secondaries are never expanded by reps or step size; each definition becomes
				// exactly one entry in Secondary.Stims.
				if(mainmenu.def.SecondaryStims.Count>0)
				{
					progress.SetLabel("Loading Secondaries...");
					progress.Increment();
					progress.Update();
					Application.DoEvents();
					for(int i=0;i<mainmenu.def.SecondaryStims.Count;i++)
					{
						temp2 = (Stim)mainmenu.def.SecondaryStims[i];
						progress.Increment();

						if(temp2 is ComplexStim)
						{
							ComplexStim c = (ComplexStim)temp2;
							for(int n=0;n<c.nNumberOfStims;n++)
							{
								Stim temp = (Stim)c.listStims[n];
								mainmenu.CreateStim(ref temp);
								int G = mainmenu.GetV2(temp.nOrigin,temp.nFreq,temp.strEar);
								temp.buffer.SetLevel(G);
							}
						}
						else if(temp2.nFreq > 0)
						{
							Stim temp = (Stim)mainmenu.def.SecondaryStims[i];
							temp2 = temp.Clone();
							temp2.buffer = new WaveBuffer();
							mainmenu.CreateStim(ref temp2);
						}						
						else
						{
							FileInfo file = new FileInfo(temp2.strStimDirectory + "\\" + temp2.strFile);

							// Shaping is skipped for secondaries when it is off globally, or when
							// nFreqShapeSecondary is 2.
							if(!mainmenu.def.bFrequencyShaping || mainmenu.def.nFreqShapeSecondary==2)
								temp2.buffer.WaveFile(file,mainmenu.MaxAmplitude,temp2.strEar,temp2.bLoop,temp2.AmpType);
							else 
							{
								progress.SetLabel("Frequency Shaping...");
								progress.Increment();
								progress.Update();
								Application.DoEvents();

								int v = mainmenu.GetV2((int)mainmenu.CalDb,1000,"both");
								WaveBuffer buf;

								if(temp2.AmpType!=AmplificationTypes.Phon)
									buf = SigPro.FreqShape(file,mainmenu.def.LAtten, mainmenu.def.LFreqs, mainmenu.def.RAtten, mainmenu.def.RFreqs,v);
								else
									buf = SigPro.FreqShape(file,mainmenu.def.LAtten, mainmenu.def.LFreqs, mainmenu.def.RAtten, mainmenu.def.RFreqs,0);
								
								temp2.buffer.SetMS(buf.ms,temp2.strEar);

								if(temp2.buffer==null)
								{
									progress.Close();
									MessageBox.Show("Error FreqShaping stim: " + temp2.strFile);
									return false;
								}
							}
						}

						temp2.buffer.ToBePlayed = false;
						temp2.buffer.AmplificationType = temp2.AmpType;
						// When continuous secondaries are requested, every secondary is marked to
						// loop, which makes PresentSecondaryStim start it on its own thread.
						if(mainmenu.def.bSecondaryContinuous) temp2.bLoop = true;
						Secondary.Stims.Add(temp2);
					}
				}

				// The totals are taken after expansion; for example, 2 tones with range 20, step 5
				// and 3 reps give 2 × 5 × 3 = 30 primaries.
				Primary.nTotalStims = Primary.Stims.Count;
				Secondary.nTotalStims = Secondary.Stims.Count;
				
				progress.SetLabel("Generating Play List...");
				progress.Update();
				Application.DoEvents();
				// Randomize needs the final lists, because it builds index orders sized to
				// Primary.Stims and Secondary.Stims.
				Randomize();
				progress.Close();
				ShowTotal(Primary.Stims.Count);
			}
			catch(Exception e)
			{
				progress.Close();
				MessageBox.Show("Error in Stimulus Initialization.  Please check your .def file and .wav files" + e.Message,"Parse Error",MessageBoxButtons.OK,MessageBoxIcon.Stop);
				return false;
			}
			return true;
		}


		/// <summary>
		/// Picks the presentation order. With random mode and either a non-block secondary order or
		/// no secondaries, both lists are shuffled. Without random mode but with non-block
		/// secondaries, only the secondaries are shuffled, and block order with random mode
		/// shuffles only the primaries. The "random" secondary order then adds a list of paired
		/// presentations.
		/// </summary>
		private void Randomize()
		{
			if((mainmenu.def.bRandom && mainmenu.def.strSecondaryOrder!="block") || (mainmenu.def.bRandom && mainmenu.def.SecondaryStims.Count==0))
			{
				Primary.RandomOrder = new ArrayList();
				// Seeded from the millisecond part of the clock, so the seed is one of 1000
				// values.
				Random r = new Random(DateTime.Now.Millisecond);
				int nTemp;

				// A random index is accepted only if it has not been drawn yet, which builds a
				// permutation of 0..Count−1. This costs more as the list fills, and it returns at
				// once for an empty list.
				while(Primary.RandomOrder.Count < Primary.Stims.Count)
				{
					nTemp = r.Next(Primary.Stims.Count);
					if(Primary.RandomOrder.IndexOf(nTemp)<0)
					{
						Primary.RandomOrder.Add(nTemp);
					}
				}

				// The secondary permutation is built the same way as the primary one, with a fresh
				// generator.
				Secondary.RandomOrder = new ArrayList();
				r = new Random(DateTime.Now.Millisecond);
				while(Secondary.RandomOrder.Count < Secondary.Stims.Count)
				{
					nTemp = r.Next(Secondary.Stims.Count);
					if(Secondary.RandomOrder.IndexOf(nTemp)<Secondary.Stims.Count)
					{
						if(Secondary.RandomOrder.IndexOf(nTemp)<0)
						{
							Secondary.RandomOrder.Add(nTemp);
						}
					}
				}
			}
			else if(mainmenu.def.SecondaryStims.Count > 0 && mainmenu.def.strSecondaryOrder!="block") RandomizeSecondary();
			else if(mainmenu.def.bRandom) RandomizePrimary();

			//now we randomize again with 2 way.
			if(mainmenu.def.strSecondaryOrder=="random")
			{
				// Two-way pairs take over selection in GetPrimaryStim: each pair fixes both the
				// primary and the secondary for one trial.
				TwoWayRandom = new ArrayList();
				bTwoWay=true;
				InitTwoWayRandom();
			}
		}

		/// <summary>
		/// Rebuilds the primary permutation from scratch; callers reset Primary.nCurrentStim to −1
		/// around it so the next fetch starts at position 0.
		/// </summary>
		private void RandomizePrimary()
		{
			Primary.RandomOrder = new ArrayList();
			Random r = new Random(DateTime.Now.Millisecond);
			int nTemp;

			while(Primary.RandomOrder.Count < Primary.Stims.Count)
			{
				nTemp = r.Next(Primary.Stims.Count);
				if(Primary.RandomOrder.IndexOf(nTemp)<0)
				{
					Primary.RandomOrder.Add(nTemp);
				}
			}
		}

		/// <summary>
		/// Rebuilds the secondary permutation in place and rewinds to −1, so the next
		/// GetSecondaryStim call advances to position 0 (or clamps −1 to 0 on the first call).
		/// </summary>
		private void RandomizeSecondary()
		{
			if(Secondary.RandomOrder!=null) Secondary.RandomOrder.Clear();
			else Secondary.RandomOrder = new ArrayList();
			Random r = new Random(DateTime.Now.Millisecond);
			int nTemp;
			while(Secondary.RandomOrder.Count < Secondary.Stims.Count)
			{
				nTemp = r.Next(Secondary.Stims.Count);
				if(Secondary.RandomOrder.IndexOf(nTemp)<Secondary.Stims.Count)
				{
					if(Secondary.RandomOrder.IndexOf(nTemp)<0)
					{
						Secondary.RandomOrder.Add(nTemp);
					}
				}
			}
			Secondary.nCurrentStim = -1;
		}

		/// <summary>
		/// With a fixed, random two-way run, each primary gets one secondary drawn without
		/// replacement; otherwise every primary is paired with every secondary.
		/// </summary>
		private void InitTwoWayRandom()
		{
			if(mainmenu.def.bRandom && mainmenu.def.strSecondaryOrder == "random" && mainmenu.def.nAdaptType==0)
			{
				LeiboldRandom();
			}
			else
			{
				// This is the full cross product: every index into Primary.Stims is paired with
				// every secondary, then the pairs are shuffled. For example, 4 stims × 2 reps × 3
				// secondaries gives 24 pairs. GetPrimaryStim consumes them from the front.
				int nTotal = Primary.Stims.Count;

				// def.SecondaryStims.Count equals Secondary.Stims.Count here, since InitStims adds
				// exactly one entry per secondary definition.
				int nSecCount = mainmenu.def.SecondaryStims.Count;

				Random r = new Random(DateTime.Now.Millisecond);
				ArrayList temp = new ArrayList();
				int nCount = 0;
				int[] Rand2;
				for(int i=0;i<nTotal;i++)
				{
					for(int j=0;j<nSecCount;j++)
					{
						Rand2 = new int[2];
						Rand2[0] = i;
						Rand2[1] = j;
						nCount++;
						temp.Add(Rand2);
					}
				}
				// Shuffles by repeatedly drawing a random remaining pair and moving it to
				// TwoWayRandom; Remove finds the pair by reference, so equal pairs cannot be
				// confused.
				while(temp.Count>0)
				{
					nCount = r.Next(temp.Count);
					Rand2 = (int[])temp[nCount];
					TwoWayRandom.Add(Rand2);
					temp.Remove(Rand2);
				}
			}
		}

		/// <summary>
		/// Each primary index is paired with a secondary drawn without replacement. The pool
		/// refills once it is empty, so with 6 primaries and 3 secondaries each secondary is used
		/// exactly twice. The pairs are then shuffled into TwoWayRandom.
		/// </summary>
		private void LeiboldRandom()
		{
			Random r = new Random(DateTime.Now.Millisecond);
			
			int[] Rand2;

			int nPrimaries = Primary.Stims.Count;
			int nSecondaries = Secondary.Stims.Count;

			ArrayList temp = new ArrayList();
			ArrayList temp2 = new ArrayList();

			for(int i=0;i<nSecondaries;i++) 
				temp2.Add(i);

			for(int i=0;i<nPrimaries;i++)
			{
				Rand2 = new int[2];
				Rand2[0] = i;

				// The secondary index is taken from the remaining pool; for example, with 3
				// secondaries the first three primaries get 0, 1 and 2 in some order.
				int nTempRand = r.Next(temp2.Count);
				Rand2[1] = (int)temp2[nTempRand];

				temp2.RemoveAt(nTempRand);

				// The refill happens right after the pool empties, so a new balanced round starts
				// with the next primary.
				if(temp2.Count == 0) 
					for(int j=0;j<nSecondaries;j++) temp2.Add(j);

				temp.Add(Rand2);
			}

			int nCount;
			// The pairs are built in primary order, so this shuffle decides the presentation
			// order.
			while(temp.Count>0)
			{
				nCount = r.Next(temp.Count);
				Rand2 = (int[])temp[nCount];
				TwoWayRandom.Add(Rand2);
				temp.Remove(Rand2);
			}


		}

		#region LIST
		/// <summary>
		/// Builds the columns of both list views. listView1 gets the eleven per-trial columns that
		/// WriteResult fills in the same order. listView2 gets one column per listRes entry, except
		/// perf and freq, plus a final column: the adapt-type name for adaptive runs, or the
		/// perf/freq statistic for fixed runs (which also gets its Stat table from InitStat).
		/// </summary>
		private void InitList()
		{
			try
			{
				ColumnHeader h = new ColumnHeader();
				h.Text = "Primary Stim";
				// A width of −2 sizes each column to fit its header text.
				h.Width = -2;
				listView1.Columns.Add(h);
			
				
				h = new ColumnHeader();
				h.Text = "PresLevel";
				h.Width = -2;
				listView1.Columns.Add(h);
				
				
				h = new ColumnHeader();
				h.Text = "SecStim";
				h.Width = -2;
				listView1.Columns.Add(h);
				
				h = new ColumnHeader();
				h.Text = "SecPresLevel";
				h.Width = -2;
				listView1.Columns.Add(h);
				
				h = new ColumnHeader();
				h.Text = "AltCat";
				h.Width = -2;
				listView1.Columns.Add(h);
				
				
				h = new ColumnHeader();
				h.Text = "Stim Cat";
				h.Width = -2;
				listView1.Columns.Add(h);

				h = new ColumnHeader();
				h.Text = "Response";
				h.Width = -2;
				listView1.Columns.Add(h);

				h = new ColumnHeader();
				h.Text = "Correct";
				h.Width = -2;
				listView1.Columns.Add(h);
				
				h = new ColumnHeader();
				h.Text = "Action";
				h.Width = -2;
				listView1.Columns.Add(h);
				
				h = new ColumnHeader();
				h.Text = "Method";
				h.Width = -2;
				listView1.Columns.Add(h);
				
				h = new ColumnHeader();
				h.Text = "Ear";
				h.Width = -2;
				listView1.Columns.Add(h);
				
				listView1.Update();

				// Widths are set again after Update, so the fit-to-header sizing is recalculated
				// once the columns are on screen.
				foreach(ColumnHeader colHeader in listView1.Columns) colHeader.Width=-2;


				string temp = String.Empty;
				// "perf" and "freq" are not columns of their own. They only choose the label of
				// the final statistic column.
				foreach(string str in mainmenu.def.listRes)
				{
					if(str=="perf" || str=="freq")
					{
						temp = GetColumn(str);
					}
					else
					{
						h = new ColumnHeader();
						h.Text = GetColumn(str);
						listView2.Columns.Add(h);
					}
				}

				// For adaptive runs, listView2 gets one row per finished track from UpdateList2
				// rather than category counts, so no Stat table is needed.
				if(mainmenu.def.nAdaptType>0)
				{
					h=new ColumnHeader();
					h.Text = Primary.AdaptType.ToString();
					// Adaptive runs add the adapt-type name to listRes, so UpdateList2 asks
					// GetField for that column (for example "Level").
					mainmenu.def.listRes.Add(h.Text);
					listView2.Columns.Add(h);
					
				}
				else
				{
					h = new ColumnHeader();
					h.Text = GetColumn(temp);
					listView2.Columns.Add(h);

					InitStat();
				}


				foreach(ColumnHeader colHeader in listView2.Columns) colHeader.Width=-2;
				
			}
			catch(Exception e)
			{
				MessageBox.Show("Error configuring result data structures: " + e.Message);
			}
			
		}

		
		/// <summary>
		/// Collects the possible values of each listRes column and builds one Stat per combination.
		/// Responses come from the button categories, secondaries from each secondary's frequency
		/// or file, and other columns from the distinct GetField values over all primaries.
		/// </summary>
		void InitStat()
		{
			ArrayList ALstats = new ArrayList();
			order = new ArrayList();
			ArrayList List;

			foreach(string str in mainmenu.def.listRes)
			{
				if(str=="perf" || str=="freq")
				{
					continue;
				}
				else
				{
					// order keeps the column names in listRes order without perf/freq, so MakeStat
					// can look up the name of the next column by position.
					order.Add(str);
					List = new ArrayList();
				
					if(str=="response")
					{
						foreach(Button b in mainmenu.def.Buttons)
						{
							ButtonTag tag = (ButtonTag)b.Tag;
							List.Add(tag.strCat);
						}
					}
					else if(str == "secondarystim")
					{
						foreach(object o in Secondary.Stims)
						{
							Stim temp = (Stim)o;
							if(temp.nFreq>0) List.Add(temp.nFreq.ToString());
							else List.Add(temp.strFile);
						}
					}
					else
					{

						// Only distinct values are kept for primary-derived columns; for example,
						// 30 expanded primaries on two ears give just "left" and "right".
						foreach(object o in Primary.Stims)
						{
							Stim temp = (Stim)o;
							string temp2 = GetField(temp,str);
							if(!List.Contains(temp2)) List.Add(temp2);
						}
					}
					ALstats.Add(List);
				}
			}

			// The product of the list sizes equals the number of Stat objects MakeStat creates;
			// for example, 2 ears × 3 categories gives 6.
			int nStats = 1;
			foreach(ArrayList A in ALstats)
			{
				nStats*=A.Count;
			}

			listStats = new ArrayList();

			int nCol = 0;

			// MakeStat recurses over the listRes columns to build one Stat for each combination of
			// column values. The innermost column creates the objects, and the outer columns then
			// fill in their own still-empty field.
			MakeStat(++nCol,(string)order[nCol-1],ALstats);

		}
		/// <summary>
		/// Filled by InitStat; MakeStat reads order[nCol] for the column one level deeper.
		/// </summary>
		ArrayList order;

		/// <summary>
		/// Prepares forced-choice interval trials. It creates the two interval timers, fills the
		/// target pool, and cuts every non-complex primary and secondary buffer to
		/// def.nIntervalLen, so each interval plays a sound of the same length.
		/// </summary>
		void InitInterval()
		{
			bInterval = true;
			
			// ITimerOn measures how long a silent non-target interval stays lit, and ITimerSpace
			// measures the gap before the next interval.
			ITimerOn = new System.Windows.Forms.Timer();
			ITimerOn.Interval = mainmenu.def.nIntervalLen;
			ITimerOn.Tick +=new EventHandler(ITimerOn_Tick);

			ITimerSpace = new System.Windows.Forms.Timer();
			ITimerSpace.Interval = mainmenu.def.nIntervalSpace;
			ITimerSpace.Tick +=new EventHandler(ITimerSpace_Tick);

			// The last button is never an interval button. When a separate next button is also
			// shown, two buttons are excluded.
			int nButDec = 1;
			if(mainmenu.def.bWaitForNextButton) nButDec = 2;
			int nButtons = mainmenu.def.Buttons.Count - nButDec;

			IntervalList = new ArrayList();
		
			// The interval pool holds 100 entries that cycle through 0..nButtons−1, so the target
			// interval is balanced across buttons. DoInterval draws from it without replacement
			// and refills it when one or fewer entries remain.
			int k=0;
			int temp;
			// For example, 3 interval buttons give 0,1,2,0,1,2,… over 100 entries: 34 zeros and 33
			// each of 1 and 2.
			for(temp=0;temp<100;temp++)
			{
				IntervalList.Add(k++);
				if(k==nButtons) k=0;
			}
			int nLength = mainmenu.def.nIntervalLen;
			Stim temp2;
			foreach(object o in Primary.Stims)
			{
				temp2 = (Stim)o;
				
				if(!(temp2 is ComplexStim))
				{
					temp2.buffer.SetLength(nLength);
				}
			}
			foreach(object o in Secondary.Stims)
			{
				temp2 = (Stim)o;
				
				if(!(temp2 is ComplexStim))
				{
					temp2.buffer.SetLength(nLength);
				}
			}
		}

		/// <summary>
		/// nCol is 1-based into lists. Each outer value triggers a recursion for the next column,
		/// then stamps strVar onto every Stat whose field for this column is still empty.
		/// </summary>
		void MakeStat(int nCol, string strCol,ArrayList lists)
		{
			// A trace with columns ear {L,R} and stimcat {a,b}: for L, the inner call creates
			// Stat(a) and Stat(b), and both get ear L; for R, two more are created and only those
			// still empty get R. The result is four combinations.
			ArrayList temp = (ArrayList)lists[nCol-1];

			foreach(string strVar in temp)
			{
				bool bNew = false;

				// When this is not the last column, the deeper columns create the objects first,
				// and this level only stamps its value onto Stats whose field is still empty.
				if(nCol<lists.Count)
				{
					MakeStat(nCol+1,(string)order[nCol],lists);
					
					foreach(object o in listStats)
					{
						Stat s = (Stat)o;
						switch(strCol)
						{
							case "primarystim":
								if(s.strPrimary.Length==0)
								{
									s.strPrimary=strVar;
									bNew = true;
								}
								break;
							case "ear":
								if(s.strEar.Length==0)
								{
									s.strEar=strVar;
									bNew=true;
								}
								break;
							case "stimcat":
								if(s.strStimCat.Length==0)
								{
									s.strStimCat=strVar;
									bNew=true;
								}
								break;
							case "altcat":
								if(s.strAltCat.Length==0)
								{
									s.strAltCat=strVar;
									bNew=true;
								}
								break;
							case "secondarystim":
								if(s.strSecondary.Length==0)
								{
									s.strSecondary=strVar;
									bNew=true;
								}
								break;
							case "response":
								if(s.strResponse.Length==0)
								{
									s.strResponse=strVar;
									bNew=true;
								}
								break;
							default:
								break;
						}
					}
					
				}
				else
				{
					// At the last column, one new Stat is created per value, and only the field
					// for this column is set.
					Stat s = new Stat();
					switch(strCol)
					{
						case "primarystim":
							s.strPrimary=strVar;
							break;
						case "ear":
							s.strEar=strVar;
							break;
						case "stimcat":
							s.strStimCat=strVar;
							break;
						case "altcat":
							s.strAltCat=strVar;
							break;
						case "secondarystim":
							s.strSecondary=strVar;
							break;
						case "response":
							s.strResponse=strVar;
							break;
						default:
							break;
					}
					listStats.Add(s);
				}
			}
			
		}


		/// <summary>
		/// Maps a listRes key to its column header; an unknown key is shown in upper case, which is
		/// how adapt-type names such as "Level" become headers.
		/// </summary>
		string GetColumn(string str)
		{
			switch(str)
			{
				case "primarystim":
					return "Primary Stim";
				case "perf":
					return "Perf";
				case "freq":
					return "Freq";
				case "ear":
					return "Ear";
				case "stimcat":
					return "StimCat";
				case "altcat":
					return "AltCat";
				case "method":
					return "Method";
				case "secondarystim":
					return "Secondary Stim";
				case "response":
					return "Response";
				default:
					return str.ToUpper();
			}


		}
		

		/// <summary>
		/// Returns the value of a listRes column for the trial being scored, read from the current
		/// primary or secondary. Under adapt type 2 the "primarystim" and "Level" columns describe
		/// the secondary, because that is the stimulus being tracked.
		/// </summary>
		string GetField(string str)
		{
			switch(str)
			{
				case "primarystim":
					if(mainmenu.def.nAdaptType==2)
					{
						if(Secondary.CurrentStim.nFreq>0) return Secondary.CurrentStim.strType + " " + Secondary.CurrentStim.nFreq.ToString();
						return Secondary.CurrentStim.strFile;
					}
					else
					{
						if(Primary.CurrentStim.nFreq>0) return Primary.CurrentStim.strType + " " + Primary.CurrentStim.nFreq.ToString();
						return Primary.CurrentStim.strFile;
					}

				case "perf":
					return "Perf";
				case "freq":
					return "Freq";
				case "response":
					return Primary.CurrentResponse;
				case "ear":
					return Primary.CurrentStim.strEar;
				case "stimcat":
					return Primary.CurrentStim.strDesiredResponse;
				case "altcat":
					return Primary.CurrentStim.strInfo;
				case "method":
					return Primary.CurrentStim.nMethod.ToString();
				case "secondarystim":
					if(Secondary.CurrentStim.nFreq>0) return Secondary.CurrentStim.nFreq.ToString();
					else return Secondary.CurrentStim.strFile;
				case "Level":
					if(mainmenu.def.nAdaptType==2)
					{
						if(Secondary.CurrentStim is ComplexStim)
						{
							string result = String.Empty;
							ComplexStim c = (ComplexStim)Secondary.CurrentStim;
							foreach(object o in c.listStims)
							{
								Stim s = (Stim)o;
								if(s.bAdapt)
								{
									// For each adaptive component of a complex stimulus, the
									// reported threshold is its origin offset plus the stimulus's
									// fThreshold.
									result += String.Format("Stim:{0} {1} Thresh: {2}  ",s.strType,s.nFreq.ToString(),(double)(s.nOrigin + Secondary.CurrentStim.fThreshold));
								}
							}
							return result;
						}
						else
						{
							// The "####.##" format drops leading zeros; for example, 0.5 is shown
							// as ".5".
							return String.Format("Threshold: {0}  SD: {1}",Secondary.CurrentStim.fThreshold.ToString("####.##"),PrimaryAR.standardError.ToString("####.##"));
						}
					}
					else
					{
						if(Primary.CurrentStim is ComplexStim)
						{
							string result = String.Empty;
							ComplexStim c = (ComplexStim)Primary.CurrentStim;
							foreach(object o in c.listStims)
							{
								Stim s = (Stim)o;
								if(s.bAdapt)
								{
									result += String.Format("Stim:{0} {1} Thresh: {2}  ",s.strType,s.nFreq.ToString(),(double)(s.nOrigin + Primary.CurrentStim.fThreshold));
								}
							}
							return result;
						}
						else
						{
							return String.Format("Threshold: {0}  SD: {1}",Primary.CurrentStim.fThreshold.ToString("####.##"),PrimaryAR.standardError.ToString("####.##"));
						}
					}
				case "LowPass":
				case "HiPass":
					// Filter tracks report the current cutoff, and band tracks report the range
					// "cutoff - F2".
					return Primary.nCurrentCutoff.ToString();
				case "BandPass":
				case "BandStop":
					return Primary.nCurrentCutoff + " - " + Primary.F2;

				case "MFile":
					return String.Empty;
				default:
					return str.ToUpper();
			}

		}

		/// <summary>
		/// Reads the stored value of one column from a Stat; any column it does not hold returns
		/// empty, which UpdateList2 treats as matching every trial.
		/// </summary>
		string GetField(Stat s,string str)
		{
			switch(str)
			{
				case "primarystim":
					return s.strPrimary;
				case "ear":
					return s.strEar;
				case "stimcat":
					return s.strStimCat;
				case "altcat":
					return s.strAltCat;
				case "secondarystim":
					return s.strSecondary;
				case "response":
					return s.strResponse;
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Used by InitStat to list the values of a column over all primaries; the trimming keeps
		/// values that differ only in spaces together.
		/// </summary>
		string GetField(Stim s,string str)
		{
			switch(str)
			{
				case "primarystim":
					if(s.nFreq>0) return s.strType + " " + s.nFreq.ToString();
					else return s.strFile.Trim();
				case "ear":
					return s.strEar.Trim();
				case "stimcat":
					return s.strDesiredResponse;
				case "altcat":
					return s.strInfo.Trim();
				case "method":
					return s.nMethod.ToString().Trim();
				default:
					return str.ToUpper().Trim();
			}
		}

		#endregion

		/// <summary>
		/// Starts timing, starts the masker, and presents the first trial. Secondaries are fetched
		/// before the primary so slot 1 is ready when the primary plays. Any exception ends the run
		/// and returns to the main menu.
		/// </summary>
		void StartStar()
		{
			Summary = false;
			// A fixed 2-second pause before the first stimulus.
			Thread.Sleep(2000);
			// Update repaints the window after the pause, before audio starts.
			Update();
			dtStarted = DateTime.Now;
			// The masker buffer in slot 2 was built with ToBePlayed false; Play marks it so that
			// player.Play includes it.
			if(mainmenu.def.Masker != null) 
			{
				player.Signals[2].Play();
				player.Play();
			}
			try
			{
				if(bSecondary)
					GetSecondaryStim();
				
				GetPrimaryStim();
				
				PresentPrimaryStim();
			}
			catch(Exception e)
			{
				MessageBox.Show("Error: " + e.Message);
				mainmenu.Show();
				Close();
			}

		}

		/// <summary>
		/// Advances to the next primary and installs it. After the first trial, adapt type 1 first
		/// stores the finished track's responses and levels on the old stimulus and resets the
		/// track. The new stimulus is then chosen from RandomOrder, the two-way queue or list
		/// order, and its origin level, method and buffer are set. A "PAUSE" entry pauses the run
		/// instead.
		/// </summary>
		bool GetPrimaryStim()
		{
			int v2;
			if(!bFirst)
			{
				// Adapt type 1 restarts tracking for each primary: the level history is cleared,
				// and the step returns to the first phase and the primary step size.
				if(mainmenu.def.nAdaptType==1)
				{
					Primary.CurrentStim.Responses = PrimaryAR.Responses;
					Primary.CurrentStim.Levels = Primary.Levels;
					PrimaryAR.Clear();
					Primary.Levels.Clear();
					Primary.CalcLevels.Clear();
					Primary.nStepType = 1;
					Primary.nStepSize = mainmenu.def.nPrimaryStep;
					Primary.nCurrentLevel = Primary.CurrentStim.nOrigin;
					Primary.nTrialCount=0;
					Primary.bZeroed=false;
				}
				v2 = Primary.Stims.IndexOf(Primary.CurrentStim);
				// The index only advances after the first trial, because the first call must
				// present stimulus 0.
				Primary.nCurrentStim+=1;
			}

			// The game's progress bar follows the primary position, including the one-past-the-end
			// value when the list has just run out.
			game.SetProgressBar(Primary.nCurrentStim);
			
			// Returns false once every primary has been used. Callers treat this as a signal to
			// move to the next secondary, to reshuffle, or to finish.
			if(Primary.Stims.Count>Primary.nCurrentStim)
			{
				// RandomOrder is used only when two-way pairs are not in use; two-way selection
				// has its own shuffled queue.
				if(mainmenu.def.bRandom && !bTwoWay)
				{
				
					// RandomOrder maps the presentation position to a stimulus index.
					v2 = (int)Primary.RandomOrder[Primary.nCurrentStim];
					Primary.CurrentStim = (Stim)Primary.Stims[v2];
					
				}
				else if(bTwoWay)
				{
					if(TwoWayRandom.Count>0)
					{
						// Each two-way pair sets both the primary and the secondary, and is then
						// removed so it is used only once.
						int[] PS = (int[])TwoWayRandom[0];
						Primary.CurrentStim = (Stim)Primary.Stims[PS[0]];
						Secondary.CurrentStim = (Stim)Secondary.Stims[PS[1]];
						// The paired secondary is installed and played here, so no separate
						// GetSecondaryStim call is needed for two-way trials.
						player.Signals[1] = Secondary.CurrentStim.buffer;
						Secondary.nCurrentLevel = Secondary.CurrentStim.nOrigin;
						ShowSecondaryStim(Secondary.CurrentStim);
						PresentSecondaryStim();
						TwoWayRandom.RemoveAt(0);
					}
					else
					{
						return false;
					}
				}
				else
				{
					Primary.CurrentStim = (Stim)Primary.Stims[Primary.nCurrentStim];
				}

				// A "PAUSE" entry stops the run. Continue resumes it by fetching the stimulus
				// after the pause.
				if(Primary.CurrentStim.strType=="PAUSE")
				{
					btnPause_Click(null,null);
					return true;
				}

				// Every new primary starts at its own origin level and clears the catch flag;
				// timer2_Tick under adapt type 3 puts the carried-over level back afterwards.
				Primary.nCurrentLevel = Primary.CurrentStim.nOrigin;
				Primary.CatchTrial=false;
				// The AR is switched to the stimulus's method before any answer for it is scored.
				PrimaryAR.SetMethod(Primary.CurrentStim.nMethod);
				nReversals = 0;
				ShowPrimaryStim(Primary.CurrentStim);
				// Complex stimuli are mixed once here, and again whenever their level changes
				// before playback.
				if(Primary.CurrentStim is ComplexStim)
				{
					ComplexStim c = (ComplexStim)Primary.CurrentStim;
					c.Mix();
				}

				player.Signals[0] = Primary.CurrentStim.buffer;

				bFirst = false;
				
				// For filter tracks, the level comes from the stimulus's fThreshold and InitFilter
				// reads the cutoff from strInfo.
				if(Primary.AdaptType == AdaptiveTypes.LowPass || Primary.AdaptType == AdaptiveTypes.HiPass)
				{
					Primary.nCurrentLevel = (int)Primary.CurrentStim.fThreshold;
					InitFilter();
					ProcessPrimaryStim();
				}

				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Sets the starting cutoff of a filter track from the stimulus's strInfo, which must parse
		/// as an integer. Low-pass and high-pass use it directly, and band types place a band one
		/// step wide around it.
		/// </summary>
		void InitFilter()
		{
			if(Primary.AdaptType==AdaptiveTypes.LowPass || Primary.AdaptType==AdaptiveTypes.HiPass)
			{
				Primary.nCurrentCutoff = Int32.Parse(Primary.CurrentStim.strInfo);
			}
			else if(Primary.AdaptType==AdaptiveTypes.BandPass || Primary.AdaptType ==AdaptiveTypes.BandStop)
			{
				int temp = Int32.Parse(Primary.CurrentStim.strInfo);

				// Cutoffs move in fractions of an octave, one step being 2^(1/nStepSize). With
				// nStepSize 3 the ratio is about 1.26, so a cutoff of 1000 Hz becomes 793 Hz and
				// F2 becomes 999 Hz. This sets up a band around the stimulus's cutoff.
				double r = 1.0/Primary.nStepSize;
				double r2 = Math.Pow(2,r);
				double temp2 = temp/r2;
				Primary.nCurrentCutoff = (int)temp2;
				temp2 = Primary.nCurrentCutoff * r2;
				Primary.F2 = (int)temp2;
			}

			ProcessPrimaryStim();
		}
		/// <summary>
		/// Set when a secondary has been fetched for the current trial, and cleared after each
		/// scored answer or a skip.
		/// </summary>
		bool bNewSecondary = false;
		/// <summary>
		/// Moves to the next secondary and starts playing it. For adapt type 2 after the first
		/// trial, it first stores the finished secondary track's threshold and resets the track. It
		/// returns false when the secondary list is exhausted, leaving the current secondary in
		/// place.
		/// </summary>
		bool GetSecondaryStim()
		{
			if(!bSecondary) return true;
			// A secondary is fetched only once per trial. CheckButton and CheckIntervalButton clear
			// this flag after each scored answer.
			if(bNewSecondary) return true;

			// The previous secondary is stopped first so a looping buffer does not keep playing
			// under the new one.
			if(player.Signals[1] !=null)player.Signals[1].Stop();
			float temp;
			int temp2;
			if(!bFirst)
			{
				if(mainmenu.def.nAdaptType==2)
				{
					Secondary.CurrentStim.Responses = PrimaryAR.Responses;
					Secondary.CurrentStim.Levels = Secondary.Levels;
					temp=0;
					foreach(int i in Secondary.CalcLevels)
					{
						temp+=i;
					}
					// The secondary threshold is the mean of its reversal levels, computed in
					// float.
					Secondary.CurrentStim.fThreshold = temp/Secondary.CalcLevels.Count;
					PrimaryAR.Clear();
					PrimaryAR.SetMethod(Primary.CurrentStim.nMethod);
					Secondary.Levels.Clear();
					Secondary.CalcLevels.Clear();
					Primary.nStepType = 1;
					Primary.nStepSize = mainmenu.def.nPrimaryStep;
					Primary.nTrialCount=0;
					Primary.bZeroed=false;
				}
				// The stimulus is looked up by reference; the remove and reinsert below leave the
				// list as it was.
				temp2 = Secondary.Stims.IndexOf(Secondary.CurrentStim);
				// Removing and reinserting at the same index keeps the list order unchanged.
				Secondary.Stims.RemoveAt(temp2);
				Secondary.Stims.Insert(temp2,Secondary.CurrentStim);
		
				Secondary.nCurrentStim = Secondary.nCurrentStim + 1;
			}
		
			if(Secondary.Stims.Count>Secondary.nCurrentStim)
			{
				temp2 = Secondary.nCurrentStim;
				// After RandomizeSecondary the index is −1 on the first call (bFirst still true),
				// so it is clamped to 0 here.
				if(temp2<0)temp2=0;

				// Any order other than "block" or "inorder" maps through RandomOrder, which
				// Randomize or RandomizeSecondary must have filled.
				if(mainmenu.def.strSecondaryOrder != "block" && mainmenu.def.strSecondaryOrder != "inorder")
				{
					temp2 = (int)Secondary.RandomOrder[temp2];
					Secondary.CurrentStim = (Stim)Secondary.Stims[temp2];
				}
				else
				{
					Secondary.CurrentStim = (Stim)Secondary.Stims[temp2];
				}

				Secondary.nCurrentLevel = Secondary.CurrentStim.nOrigin;
			
				if(Secondary.CurrentStim is ComplexStim)
				{
					ComplexStim c = (ComplexStim)Secondary.CurrentStim;
					c.Mix();
				}

				player.Signals[1] = Secondary.CurrentStim.buffer;
				// Looping is copied from the stimulus to the buffer so that DoNonInterval can tell
				// whether the secondary must be replayed each trial.
				player.Signals[1].bLooping = Secondary.CurrentStim.bLoop;
				ShowSecondaryStim(Secondary.CurrentStim);
				PresentSecondaryStim();
				bNewSecondary = true;


				return true;
			}
			else return false;
		}

		/// <summary>
		/// Plays one trial at the current level. It computes the amplitude, optionally plays a cue,
		/// updates the level and standard-error boxes, records the level for level and filter
		/// tracks, counts the trial, and hands off to the interval or non-interval playback path.
		/// </summary>
		private void PresentPrimaryStim()
		{
			//Get APPROPRIATE Level....
			Primary.V2 = GetPrimaryLevel();
			// PlayCue uses Primary.V2, so the level must be computed on the line above first.
			if(mainmenu.def.bCue)PlayCue();

			ShowPrimaryLevel(Primary.nCurrentLevel);
			
			ShowStandardError();
			
			// Filter tracks record every cutoff into both histories, while level tracks record
			// every level but add to CalcLevels only under the reversal cap.
			if(mainmenu.def.nAdaptType==1 || mainmenu.def.nAdaptType==3)
			{
				if(Primary.AdaptType==AdaptiveTypes.Level)
				{
					Primary.Levels.Add(Primary.nCurrentLevel);
					// Levels used to compute the threshold are collected only in the second step
					// phase, and only up to PrimaryAR.Reversals of them.
					if(Primary.nStepType==2 && nReversals <PrimaryAR.Reversals)
					{
						Primary.CalcLevels.Add(Primary.nCurrentLevel);
						nReversals++;
					}
				}
				else if(Primary.AdaptType == AdaptiveTypes.LowPass || Primary.AdaptType==AdaptiveTypes.HiPass)
				{
					Primary.Levels.Add(Primary.nCurrentCutoff);
					Primary.CalcLevels.Add(Primary.nCurrentCutoff);
				}
			}

			Primary.nTrialCount++;

			if(!bInterval)
			{
				DoNonInterval();
			}
			else if(bInterval)
			{
				DoInterval();
			}


			// With the special next-button pattern, the next button is lit after every
			// odd-numbered completed trial, and CheckButton darkens it again when the next answer
			// is scored.
			if(mainmenu.def.nSpecialPatNextButton==1)
			{
				if(nCompleted%2==1) game.LightNextButton();
			}



		}

		/// <summary>
		/// Plays a non-interval trial: a catch trial replaces it entirely when one is drawn.
		/// Otherwise the per-trial secondary is fetched (wrapping to the first when the list runs
		/// out), the secondary is replayed unless it loops, the primary is re-levelled and played,
		/// and the response timer is started.
		/// </summary>
		private void DoNonInterval()
		{
			if(DoCatchTrial()) return;
			else Primary.CatchTrial = false;

			if(bSecondary)
			{
				// Only the per-trial orders fetch a new secondary here; the other orders change
				// secondaries in the completion and return handlers.
				if(mainmenu.def.strSecondaryOrder=="randomtrial" || mainmenu.def.strSecondaryOrder=="inorder")
				{
					if(!GetSecondaryStim())
					{
						if(mainmenu.def.strSecondaryOrder=="block")
						{
							//if we are a block we need to reRandomize
							RandomizeSecondary();
						}
						else
						{
							// When the per-trial list is exhausted, the index goes back to 0 and
							// the first secondary is installed directly.
							Secondary.nCurrentStim=0;
						}
						Secondary.CurrentStim = (Stim)Secondary.Stims[Secondary.nCurrentStim];
						player.Signals[1] = Secondary.CurrentStim.buffer;
						ShowSecondaryStim(Secondary.CurrentStim);
						PresentSecondaryStim();
					}
				}

				// A looping secondary is left running across trials; a one-shot secondary is
				// played again for every trial.
				if(!player.Signals[1].bLooping)
				{
					PresentSecondaryStim();
				}
			}
			
			
			ShowPrimaryLevel(Primary.nCurrentLevel);
			bButtons = true;
			//need to stop and set level since mixing
			if(player.Signals[0] !=null)
			{
				// The buffer is stopped before its level is changed; complex stimuli are
				// re-levelled from nCurrentLevel and remixed, and plain buffers take the V2
				// amplitude.
				player.Signals[0].Stop();
				if(Primary.CurrentStim is ComplexStim)
				{
					ComplexStim c = (ComplexStim)Primary.CurrentStim;
					c.SetLevel(Primary.nCurrentLevel, mainmenu);
					c.Mix();
				}
				else player.Signals[0].SetLevel((int)Primary.V2);

				player.Signals[0].Play();
				player.Play();
			}
			if(!Paused)timer.Start();
		}

		/// <summary>
		/// Sets up one forced-choice trial. It draws the target interval from the pool, sets the
		/// desired response to that interval number, fetches a per-trial secondary if the order
		/// needs one, and starts IntervalPlay at interval 0 with responses locked.
		/// </summary>
		private void DoInterval()
		{
			bButtons = false;
			Button but = (Button)mainmenu.def.Buttons[mainmenu.def.Buttons.Count-1];
			but.BackColor = this.BackColor;
			Random r = new Random(DateTime.Now.Millisecond);
			
			if(IntervalList.Count<=1)
			{
				// The refill excludes the same buttons as InitInterval.
				int nButtons = mainmenu.def.Buttons.Count-(mainmenu.def.bWaitForNextButton?2:1);

				int k=0;
				int temp;
				for(temp=0;temp<100;temp++)
				{
					IntervalList.Add(k++);
					if(k==nButtons) k=0;
				}
			}
			strSec = String.Empty;
			int rint = r.Next(IntervalList.Count);
			Primary.nInterval = (int)IntervalList[rint];
			Primary.nCurrentInterval = 0;
			IntervalList.RemoveAt(rint);

			// The answer is correct when the clicked button's lowercased label equals this number
			// as text; for example, target interval 1 expects a button labelled "1".
			Primary.CurrentStim.strDesiredResponse = Primary.nInterval.ToString();
			
			if(mainmenu.def.strSecondaryOrder=="randomtrial" || mainmenu.def.strSecondaryOrder=="inorder")
			{
				if(!GetSecondaryStim())
				{
					if(mainmenu.def.strSecondaryOrder=="block")
					{
						//if we are a block we need to reRandomize
						RandomizeSecondary();
					}
					else
					{
						Secondary.nCurrentStim=0;
					}
					Secondary.CurrentStim = (Stim)Secondary.Stims[Secondary.nCurrentStim];
					player.Signals[1] = Secondary.CurrentStim.buffer;
					ShowSecondaryStim(Secondary.CurrentStim);
					PresentSecondaryStim();
				}
			}
			IntervalPlay();
		}


		/// <summary>
		/// Secondary description for WriteResult; IntervalPlay fills it across the intervals of one
		/// trial, and WriteResult clears it.
		/// </summary>
		string strSec = String.Empty;
		int iNumButton = 0;

		/// <summary>
		/// Decides whether this trial is a catch trial with no stimulus. It never does so in
		/// interval mode, when catch trials are off, or right after a catch when back-to-back
		/// catches are off. When it does, timerCatch is started and responses are opened.
		/// </summary>
		private bool DoCatchTrial()
		{			
			if(!mainmenu.def.bCatchTrial) return false;
			if(bInterval) return false;
			if(!mainmenu.def.bBackToBackCatch && Primary.CatchTrial) return false;
			// Once the level is at the −15 floor and the previous trial was a catch, no catch is
			// forced again. This stops catch trials from repeating indefinitely at the floor.
			if(Primary.nCurrentLevel<=-15 && Primary.CatchTrial)
			{
				return false;
			}
			Random r = new Random(DateTime.Now.Millisecond);
			// r.Next(100) gives 0..99, so nCatchFreq 10 makes about one trial in ten a catch
			// trial.
			int rInt = r.Next(100);
			// A catch trial happens either with probability nCatchFreq percent, or is forced while
			// the most recent recorded level is the −15 floor. Only adaptive tracks record levels.
			if(rInt < mainmenu.def.nCatchFreq || (Primary.nCurrentLevel<=-15 && Primary.Levels.Count>0 && (int)Primary.Levels[Primary.Levels.Count-1] == -15))
			{
				Primary.CatchTrial = true;
				timerCatch.Start();
				txtCurrent.Text = "Catch Trial";
				bButtons = true;
				return true;
			}
			else return false;
		}

		/// <summary>
		/// Converts Primary.nCurrentLevel into an amplitude. For example, with CalDb 90, a level of
		/// 70 gives a difference of −20 dB, which is one tenth of MaxAmplitude.
		/// </summary>
		private int GetPrimaryLevel()
		{
			double ref_db = mainmenu.CalDb;
			double dbdiff = Primary.nCurrentLevel - ref_db;
			// This uses the same dB-to-amplitude rule as the masker: each 20 dB below CalDb
			// divides the amplitude by 10, and any result above MaxAmplitude is capped. It is only
			// used for "wave" stimuli, because every other type takes its amplitude from GetV2
			// below.
			int temp2 = (int)(mainmenu.MaxAmplitude * Math.Pow(10,dbdiff/20));
			if(temp2 > mainmenu.MaxAmplitude)temp2 = mainmenu.MaxAmplitude;
			if(Primary.CurrentStim.strType!="wave")			
			{
				temp2 = mainmenu.GetV2(Primary.nCurrentLevel,Primary.CurrentStim.nFreq,Primary.CurrentStim.strEar);
			}
			return temp2;
		}

		/// <summary>
		/// Re-levels and plays the current secondary. Under adapt type 2 it also records the
		/// tracked secondary level, using the same reversal cap as primary tracks.
		/// </summary>
		private void PresentSecondaryStim()
		{
			ShowSecondaryStim(Secondary.CurrentStim);
			
			if(mainmenu.def.nAdaptType==2)
			{
				Secondary.Levels.Add(Secondary.nCurrentLevel);
				if(Primary.nStepType==2 && nReversals <PrimaryAR.Reversals)
				{
					Secondary.CalcLevels.Add(Secondary.nCurrentLevel);
					nReversals++;
				}
			}
			// The trial count and amplitude are updated each time the secondary is presented, even
			// when the primary is not tracked.
			Secondary.nTrialCount++;
			Secondary.V2 = GetSecondaryLevel();
			if(player.Signals[1] !=null)
			{
				player.Signals[1].Stop();
				if(Secondary.CurrentStim is ComplexStim)
				{
					ComplexStim c = (ComplexStim)Secondary.CurrentStim;
					c.SetLevel(Secondary.nCurrentLevel, mainmenu);
					c.Mix();
				}
				else player.Signals[1].SetLevel((int)Secondary.V2);

				player.Signals[1].Play();
				if(Secondary.CurrentStim.bLoop)
				{
					// A looping secondary is started on its own thread so that the UI thread is
					// not held while it plays.
					ThreadStart th = new ThreadStart(this.ContinuousSecondary);
					Thread t = new Thread(th);
					t.Start();
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread started by PresentSecondaryStim; it marks the secondary buffer
		/// as looping and calls player.Play from there.
		/// </summary>
		private void ContinuousSecondary()
		{
			player.Signals[1].bLooping = true;
			player.Play();
		}

		/// <summary>
		/// Same dB-to-amplitude rule as GetPrimaryLevel, applied to the secondary's level; only
		/// "wave" secondaries keep this value, and other types use GetV2.
		/// </summary>
		private int GetSecondaryLevel()
		{
			double ref_db = mainmenu.CalDb;
			double dbdiff = Secondary.nCurrentLevel - ref_db;
			int temp2 = (int)(mainmenu.MaxAmplitude * Math.Pow(10,dbdiff/20));
			if(temp2 > mainmenu.MaxAmplitude)temp2 = mainmenu.MaxAmplitude;
			if(Secondary.CurrentStim.strType!="wave")			
			{
				temp2 = mainmenu.GetV2(Secondary.nCurrentLevel,Secondary.CurrentStim.nFreq,Secondary.CurrentStim.strEar);
			}
			return temp2;
		}

		/// <summary>
		/// Plays the primary once at the trial level, then blocks the UI thread for
		/// def.nIntervalSpace ms before the trial itself starts.
		/// </summary>
		private void PlayCue()
		{
			// The whole player is stopped first, so the cue plays on its own.
			player.Stop();
			if(Primary.CurrentStim is ComplexStim)
			{
				ComplexStim c = (ComplexStim)Primary.CurrentStim;
				c.SetLevel(Primary.nCurrentLevel, mainmenu);
				c.Mix();
			}
			else player.Signals[0].SetLevel((int)Primary.V2);
			player.Signals[0].Play();
			player.Play();
			Thread.Sleep(mainmenu.def.nIntervalSpace);
		}

		/// <summary>
		/// Steps through the intervals of one forced-choice trial. Each interval lights its button
		/// blue, plays the primary only in the target interval (optionally mixed with the
		/// secondary), and plays the secondary alone or nothing in the others. ITimerSpace or
		/// ITimerOn then calls back for the next interval. After the last interval, responses are
		/// opened and the response button turns green.
		/// </summary>
		void IntervalPlay()
		{
			int nButDec=1;
			if(mainmenu.def.bWaitForNextButton) ++nButDec;
			Button b;
			// The number of intervals is the button count minus one, or minus two with a next
			// button; for example, 4 buttons without a next button give intervals 0, 1 and 2.
			if(Primary.nCurrentInterval < mainmenu.def.Buttons.Count-(nButDec))
			{
				// With "randominterval" order, a new secondary is fetched for every interval, and
				// its file name is added to strSec.
				if(mainmenu.def.strSecondaryOrder=="randominterval")
				{
					if(!GetSecondaryStim())
					{
						RandomizeSecondary();
						// An index that is zero or negative, or past the end of the list, wraps to
						// the first secondary.
						if(Secondary.nCurrentStim<=0 || Secondary.nCurrentStim>Secondary.Stims.Count-1)Secondary.nCurrentStim=0;
						Secondary.CurrentStim = (Stim)Secondary.Stims[Secondary.nCurrentStim];
						player.Signals[1] = Secondary.CurrentStim.buffer;
						ShowSecondaryStim(Secondary.CurrentStim);
						if(strSec.Length>0) strSec += ", ";
						strSec += Secondary.CurrentStim.strFile;
						PresentSecondaryStim();
					}
					// strSec grows by one " - name" entry per interval; for example, "a.wav -
					// b.wav - c.wav" after three intervals.
					if(strSec.Length>0) strSec = strSec + " - " + Secondary.CurrentStim.strFile;
					else strSec = Secondary.CurrentStim.strFile;
				}
				if(bSecondary)PresentSecondaryStim();

				b = (Button)mainmenu.def.Buttons[Primary.nCurrentInterval];
				b.BackColor = Color.Blue;
				game.Update();
				if(Primary.nInterval == Primary.nCurrentInterval)
				{
					if(player.Signals[0] !=null)
					{
						if(Primary.CurrentStim is ComplexStim)
						{
							ComplexStim c = (ComplexStim)Primary.CurrentStim;
							c.SetLevel(Primary.nCurrentLevel, mainmenu);
							c.Mix();
						}
						else player.Signals[0].SetLevel((int)Primary.V2);
						bool bol = false;
						
						// With bMixSecondary, the primary and secondary samples are summed by Mix
						// and played as one stream; otherwise the primary stream is played alone.
						if(bSecondary)
						{
							if(mainmenu.def.bMixSecondary)
							{
								System.IO.MemoryStream ms2 = Mix();
							
								bol = player.PlayMemoryStream(ms2);
							}
							else
								bol = player.PlayMemoryStream(player.Signals[0].ms);
						}
						else
							bol = player.PlayMemoryStream(player.Signals[0].ms);
						
						// If playback fails, an error is shown and responses are opened, so the
						// listener can still answer and the trial is not left hanging.
						if(!bol)
						{
							MessageBox.Show("Audio Error!");
							bButtons = true;
							return;
						}
					}
					b.BackColor = this.BackColor;
					game.Update();
					Primary.nCurrentInterval = Primary.nCurrentInterval + 1;
					// The last interval calls IntervalPlay again at once, which takes the final
					// branch and opens the responses.
					if(Primary.nCurrentInterval < mainmenu.def.Buttons.Count-(nButDec))ITimerSpace.Start();
					else IntervalPlay();
				}
				else
				{
					//show Secondary Stim too...
					if(bSecondary)
					{
						player.PlayMemoryStream(player.Signals[1].ms);
						foreach(Button but in mainmenu.def.Buttons)but.BackColor=this.BackColor;
						game.Update();
						Primary.nCurrentInterval = Primary.nCurrentInterval + 1;
						if(Primary.nCurrentInterval < mainmenu.def.Buttons.Count-(nButDec))ITimerSpace.Start();
						else IntervalPlay();
					}
					else
					{
						// Without a secondary, a non-target interval is silent, and ITimerOn keeps
						// its button lit for the interval length.
						ITimerOn.Start();
					}
				}
			}
			else
			{
				bButtons=true;
				// The short sleep blocks the UI before the response button is lit green.
				Thread.Sleep(300);
				Button b2 = (Button)mainmenu.def.Buttons[mainmenu.def.Buttons.Count-(nButDec)];
				b2.BackColor = Color.Green;
			}
		}

		/// <summary>
		/// Builds a new memory stream holding the sum of the primary (slot 0) and secondary (slot
		/// 1) streams. Both sources are rewound first, so the sum always starts at their first
		/// samples.
		/// </summary>
		System.IO.MemoryStream Mix()
		{
			MemoryStream ms3 = new MemoryStream((int)player.Signals[0].ms.Length);
			player.Signals[0].ms.Seek(0,SeekOrigin.Begin);
			player.Signals[1].ms.Seek(0,SeekOrigin.Begin);
			BinaryReader br1 = new BinaryReader(player.Signals[0].ms);
			BinaryReader br2 = new BinaryReader(player.Signals[1].ms);
			BinaryWriter bw = new BinaryWriter(ms3);
			int iRawSample;
			long stream1 = player.Signals[0].ms.Length;
		
			long stream2 = player.Signals[1].ms.Length;
			long length = 0;
			if(stream1 > stream2)length = stream1;
			else length = stream2;

			// Both streams are walked as 4-byte integers up to the longer length, and each pair is
			// summed into one value. Once the shorter stream has run out, only the longer stream's
			// value is written. The check "Length/4 − 4 < i" stops reading four values before the
			// true end of each stream.
			for(int i=0;i<(length/4);i++)
			{
				if(player.Signals[0].ms.Length/4-4 < i)iRawSample = 0;
				else iRawSample = br1.ReadInt32();

				if(player.Signals[1].ms.Length/4 - 4 < i)iRawSample = iRawSample;
				else iRawSample = iRawSample + br2.ReadInt32();

				bw.Write(iRawSample);
			}
			ms3.Seek(0,SeekOrigin.Begin);
			return ms3;
		}

		/// <summary>
		/// Handles the end of the response window. bButtons is cleared first, so a later press only
		/// restarts timer2 and cannot score this trial a second time.
		/// </summary>
		private void timer_Tick(object sender, System.EventArgs e)
		{
			timer.Stop();
			bButtons = false;
			// When the response timer expires, "9" is scored as the answer. It is marked wrong
			// unless the desired response is itself "9".
			strButton = "9";
			CheckButton();
		}

		/// <summary>
		/// timer2 is one-shot: it stops itself on each tick, so one Start gives exactly one
		/// PresentPrimaryStim.
		/// </summary>
		private void timer2_Tick(object sender, System.EventArgs e)
		{
			timer2.Stop();
			if(mainmenu.def.nAdaptType==3)
			{
				// Adapt type 3 carries one adaptive level across primaries. The level is saved,
				// the next primary is fetched (reshuffling and wrapping to the start when the list
				// is exhausted), and then the level is restored.
				int nOrigLevel = Primary.nCurrentLevel;
				if(!GetPrimaryStim())
				{
					if(mainmenu.def.bRandom) 
					{
						RandomizePrimary();
					}
					Primary.nCurrentStim = -1;
					GetPrimaryStim();
				}
				Primary.nCurrentLevel = nOrigLevel;
			}
			PresentPrimaryStim();
		}

		/// <summary>
		/// Scores a catch trial that nobody answered; bButtons is cleared first so a late press
		/// cannot score it again.
		/// </summary>
		private void timerCatch_Tick(object sender, System.EventArgs e)
		{
			bButtons = false;
			timerCatch.Stop();
			// This value is scored as the listener's response when the catch timer expires. When
			// it differs from the desired response, the trial adds to nCatches; when it matches,
			// it adds to nFalse.
			strButton = "abcdef";
			CheckButton();
		}

		/// <summary>
		/// Scoring waits for playback to finish. Because strButton still holds the earlier press,
		/// CheckButton scores that press once the buffer is done.
		/// </summary>
		private void timer3_Tick(object sender, System.EventArgs e)
		{
			timer3.Stop();
			// timer3 keeps restarting itself until the primary buffer reports Finished. Interval
			// trials are scored elsewhere.
			if(player.Signals[0].Status !=WaveLib.WaveBuffer.WaveStatus.Done) timer3.Start();
			else
			{
				if(!bInterval) CheckButton();
			}
		}

		/// <summary>
		/// Ends a silent non-target interval. After a 300 ms pause every button colour is cleared,
		/// and the next interval is scheduled through ITimerSpace, or IntervalPlay is called
		/// directly after the last one.
		/// </summary>
		private void ITimerOn_Tick(object sender, System.EventArgs e)
		{
			ITimerOn.Stop();
			Thread.Sleep(300);
			for(int i=0;i<mainmenu.def.Buttons.Count;i++)
			{
				((Button)mainmenu.def.Buttons[i]).BackColor = this.BackColor;
			}
			game.Update();
			Primary.nCurrentInterval++;
			int nButDec=1;
			if(mainmenu.def.bWaitForNextButton) ++nButDec;
			if(Primary.nCurrentInterval < mainmenu.def.Buttons.Count-(nButDec))ITimerSpace.Start();
			else IntervalPlay();
		}

		/// <summary>
		/// One-shot gap timer between intervals; each tick plays the next interval.
		/// </summary>
		private void ITimerSpace_Tick(object sender, System.EventArgs e)
		{
			ITimerSpace.Stop();
			IntervalPlay();
		}

		/// <summary>
		/// Routes a press from the game window. Presses while responses are locked only delay the
		/// next trial. "respond" presses are ignored. In wait-for-next mode, presses are sorted by
		/// the next-stimulus button. Everything else is scored now or after playback ends, through
		/// CheckButton or CheckIntervalButton.
		/// </summary>
		private void game_ButtonEvt(object sender, System.EventArgs e)
		{
			// Presses made while responses are locked do not score. Instead they restart timer2,
			// which pushes the next stimulus back.
			if(!bButtons && !player.ibolArscRunning)
			{
				if(timer2.Enabled)
				{
					timer2.Stop();
					timer2.Start();
				}
				//don't want to allow users to press buttons too early.
			}
			else
			{
				// Both the catch and response timers are stopped so their ticks cannot also score
				// this trial.
				timerCatch.Stop();
				timer.Stop();
				// Labels are lowercased once here; the scoring code compares against the
				// lowercased desired response.
				strButton = game.strButtonClicked.ToLower();
				if(strButton.ToLower()=="respond") return;
				// A press made while the stimulus is still playing is not scored yet. timer3 polls
				// every 300 ms and scores it once playback is finished.
				if(bButtons && player.ibolArscRunning && !bInterval)
				{
					//if Stim is still playing start timer.
					bButtons = false;
					timer3.Start();
				}
				else
				{
					bButtons = false;
					// In wait-for-next mode, only the next-stimulus button advances. Any other
					// press keeps the game waiting.
					if(bWaiting && strButton != "nextstim")
					{
						bButtons = true;
						bWaiting = true;
					}
					else if(!bWaiting && strButton == "nextstim")
					{
						bButtons = true;
					}
					else if(bWaiting && strButton == "nextstim")
					{
						if(player.Signals[0].Status != WaveLib.WaveBuffer.WaveStatus.Done)
						{
							bButtons = false;
							timer3.Start();
						}
						else
						{
							bWaiting= false;
							bButtons = false;
							PresentPrimaryStim();
						}
					}
					else if(!bInterval)
					{
						// A catch trial has nothing playing, so it is scored at once; otherwise
						// the press waits for playback to finish.
						if(!Primary.CatchTrial && player.Signals[0].Status !=WaveLib.WaveBuffer.WaveStatus.Done) timer3.Start();
						else CheckButton();
					}
					else
					{
						CheckIntervalButton(strButton);
					}
				}
			}
		}



		/// <summary>
		/// True after Next in wait-for-next mode, until a "nextstim" press presents the following
		/// primary.
		/// </summary>
		bool bWaiting = false;

		/// <summary>
		/// Scores strButton for a non-interval trial. "repeat" replays without scoring. Otherwise
		/// the completed count rises and the answer is scored as a catch result, a fixed-run right
		/// or wrong, or an adaptive response whose Action moves the track. Then the game is
		/// stepped, and the test ends or Next schedules the following trial.
		/// </summary>
		private void CheckButton()
		{
			Primary.CurrentResponse = strButton;
			if(strButton == "respond")return;

			if(strButton=="repeat")
			{
				bButtons = true;
				//need this for continuous noise...
				if(Secondary.CurrentStim.bLoop)
				{
					// A repeat with a looping secondary re-presents the whole primary trial.
					// Otherwise both buffers are simply replayed.
					PresentPrimaryStim();
				}
				else
				{
					if(player.Signals[1] !=null) player.Signals[1].Play();
					if(player.Signals[0] !=null) player.Signals[0].Play();
					player.Play();
				}
			}
			else
			{

				if(mainmenu.def.nSpecialPatNextButton==1) game.DarkNextButton();

				// IncrementCompleted must run before IncrementRight or IncrementWrong, because
				// they divide by nCompleted.
				IncrementCompleted();
				//we need to reset it after secondaryStim....
				bNewSecondary = false;

				
				// nCount and nCorrect together decide when and how far the game is stepped,
				// further down.
				nCount++;

				if(Primary.CatchTrial)
				{
					// On a catch trial, an answer that differs from the desired response counts as
					// a catch. A match counts as a false positive.
					if(Primary.CurrentStim.strDesiredResponse!=strButton)
					{
						Primary.nCatches++;
						nR = 1;
						WriteCatch(1);
					}
					else if(Primary.CurrentStim.strDesiredResponse==strButton)
					{
						Primary.nFalse++;
						nR = 0;
						WriteCatch(0);
					}
				}
				else if(nAdaptType==0) // NON ADAPTIVE
				{
					if(Primary.CurrentStim.strDesiredResponse.ToLower()== strButton)
					{
						nR=1;
						nCorrect++;
						IncrementRight();
						iwriter.WriteLine("{0},{1},{2}",strButton,Primary.CurrentStim.strDesiredResponse,"Correct");
						PositiveReturn();
					}
					else
					{
						nR = 0;
						IncrementWrong();
						iwriter.WriteLine("{0},{1},{2}",strButton,Primary.CurrentStim.strDesiredResponse,"Incorrect");
						NegativeReturn();
					}
				}
				else
				{
					Primary.CurrentResponse = strButton;

					AdaptiveResponse.Action a;
					if(Primary.CurrentStim.strDesiredResponse.ToLower()== strButton)
					{

						// Adapt type 2 scores the secondary's level, because that is the level
						// being tracked; the other types score the primary's.
						a = PrimaryAR.AddResponse(true,mainmenu.def.nAdaptType==2 ? Secondary.nCurrentLevel : Primary.nCurrentLevel);
						nCorrect+=1;
						nR=1;
						IncrementRight();
						iwriter.WriteLine("{0},{1},{2}",strButton,Primary.CurrentStim.strDesiredResponse,"Correct");
					}
					else
					{
						a = PrimaryAR.AddResponse(false,mainmenu.def.nAdaptType==2 ? Secondary.nCurrentLevel : Primary.nCurrentLevel);
						
						nR = 0;
						IncrementWrong();
						iwriter.WriteLine("{0},{1},{2}",strButton,Primary.CurrentStim.strDesiredResponse,"Incorrect");
					}

					// A complete track returns straight away: PrimaryComplete does its own game
					// stepping and scheduling, so the code below must not run for it.
					if(a==AdaptiveResponse.Action.Complete)
					{
						PrimaryComplete();
						return;
					}



					// When the AR reports a change, the track moves into its next step phase with
					// the secondary step size, and the reversal levels gathered so far are
					// discarded.
					if(a==AdaptiveResponse.Action.PStepSizeChange || a==AdaptiveResponse.Action.NStepSizeChange)
					{
						Primary.CalcLevels.Clear();
						Primary.nStepType++;
						Primary.nStepSize = mainmenu.def.nSecondaryStep;
						nReversals = 0;
					}
					if(a==AdaptiveResponse.Action.PositiveReturn || a==AdaptiveResponse.Action.PStepSizeChange)PositiveReturn();
					else if(a==AdaptiveResponse.Action.NegativeReturn || a==AdaptiveResponse.Action.NStepSizeChange)NegativeReturn();
					else if(a==AdaptiveResponse.Action.None)
					{
						// Action None writes the result row with action "NONE" and leaves the
						// level unchanged.
						Primary.strAction = "NONE";
						WriteResult();
					}
				}


				// The game advances once every nDelay answers. With delay type 0 and nGameDelay ≥
				// 1, it advances once per correct answer in that block, 500 ms apart, so a block
				// with no correct answers does not move it at all.
				if(nCount >= nDelay)
				{
					if(mainmenu.def.nGameDelayType==0 && mainmenu.def.nGameDelay>=1)
					{
						for(int i=0;i<nCorrect;i++)
						{
							StepGame();
							Thread.Sleep(500);
						}
					}
					else
					StepGame();
					nCount=0;
					nCorrect=0;
				}

				game.Update();

				// The test ends when the number of completed trials equals nNumberOfTrials. If the
				// stimuli run out first, the test instead ends through PositiveReturn,
				// NegativeReturn or PrimaryComplete.
				if(mainmenu.def.nNumberOfTrials==nCompleted)
				{
					// On completion, responses are locked, the game window is closed, and
					// bGlobalDone stops Next from scheduling another trial.
					bButtons = false;
					game.Close();
					bGlobalDone = true;
					player.Stop();
					WriteSummary();
					game.Finish();
					MessageBox.Show(this,"Test Complete","Done",MessageBoxButtons.OK,MessageBoxIcon.Information);
				}
				else
				{
					Next();
				}
			}

		}

		/// <summary>
		/// Schedules what follows a scored trial, unless the test is over or the current entry is a
		/// "PAUSE". In normal mode timer2 starts after a jittered delay; in wait-for-next mode the
		/// run waits for the next-stimulus button.
		/// </summary>
		private void Next()
		{
			if(!bGlobalDone)
			{
				// A "PAUSE" entry has already called btnPause_Click; the run resumes only through
				// Continue.
				if(Primary.CurrentStim.strType=="PAUSE") return;

				if(!mainmenu.def.bWaitForNextButton)
				{
					Random r = new Random(DateTime.Now.Millisecond);
					double rd = r.NextDouble();
					// The inter-trial delay is nDelay plus a uniform random fraction of nJitter.
					// For example, 1000 + 0.5 × 400 gives 1200 ms.
					timer2.Interval = (int)(mainmenu.def.nDelay + rd * mainmenu.def.nJitter);
					timer2.Start();
				}
				else
				{
					if(mainmenu.def.nAdaptType==3)
					{
						// This is the same carry-over of the level across primaries as in
						// timer2_Tick, here for wait-for-next mode.
						int nOrigLevel = Primary.nCurrentLevel;
						if(!GetPrimaryStim())
						{
							if(mainmenu.def.bRandom) 
							{
								RandomizePrimary();
							}
							Primary.nCurrentStim = -1;
							GetPrimaryStim();
						}
						Primary.nCurrentLevel = nOrigLevel;
					}
					// Responses are opened so the next-stimulus press can be received, and
					// bWaiting sends it to the wait branch of game_ButtonEvt.
					bButtons = true;
					bWaiting= true;
				}
			}
		}

		/// <summary>
		/// Scores an answer for an interval trial, much like CheckButton but with no catch-trial
		/// branch. "repeat" re-presents the whole trial, a step change does not reset nReversals,
		/// and the game is stepped without the pause between steps.
		/// </summary>
		private void CheckIntervalButton(string strButton)
		{
			Primary.CurrentResponse = strButton;
			if(strButton.ToLower()=="respond")return;

			if(strButton=="repeat")
			{
				bButtons = true;
				PresentPrimaryStim();
			}
			else
			{


				// Unlike CheckButton, nCount is raised before the completed count; the scoring
				// order below still matches.
				nCount++;

				IncrementCompleted();
				bNewSecondary = false;
				if(nAdaptType==0) // NON ADAPTIVE
				{
					if(Primary.CurrentStim.strDesiredResponse.ToLower()== strButton)
					{
						nR=1;
						nCorrect++;
						IncrementRight();
						iwriter.WriteLine("{0},{1},{2}",strButton,Primary.CurrentStim.strDesiredResponse,"Correct");
						PositiveReturn();
					}
					else
					{
						nR = 0;
						IncrementWrong();
						iwriter.WriteLine("{0},{1},{2}",strButton,Primary.CurrentStim.strDesiredResponse,"Incorrect");
						NegativeReturn();

					}
				}
				else
				{


					Primary.CurrentResponse = strButton;
					AdaptiveResponse.Action a;
					if(Primary.CurrentStim.strDesiredResponse.ToLower()== strButton)
					{
						a = PrimaryAR.AddResponse(true,mainmenu.def.nAdaptType==2 ? Secondary.nCurrentLevel : Primary.nCurrentLevel);
						nCorrect+=1;
						nR=1;
						IncrementRight();
						iwriter.WriteLine("{0},{1},{2}",strButton,Primary.CurrentStim.strDesiredResponse,"Correct");

					}
					else
					{
						a = PrimaryAR.AddResponse(false,mainmenu.def.nAdaptType==2 ? Secondary.nCurrentLevel : Primary.nCurrentLevel);
						nR = 0;
						IncrementWrong();
						iwriter.WriteLine("{0},{1},{2}",strButton,Primary.CurrentStim.strDesiredResponse,"Incorrect");
					}

					if(a==AdaptiveResponse.Action.Complete)
					{
						PrimaryComplete();
						return;
					}

					if(a==AdaptiveResponse.Action.PStepSizeChange || a==AdaptiveResponse.Action.NStepSizeChange)
					{
						Primary.CalcLevels.Clear();
						Primary.nStepType++;
						Primary.nStepSize = mainmenu.def.nSecondaryStep;
					}

					if(a==AdaptiveResponse.Action.PositiveReturn || a==AdaptiveResponse.Action.PStepSizeChange)PositiveReturn();
					else if(a==AdaptiveResponse.Action.NegativeReturn || a==AdaptiveResponse.Action.NStepSizeChange)NegativeReturn();
					else if(a==AdaptiveResponse.Action.None)
					{
						Primary.strAction = "NONE";
						WriteResult();
					}
				}


				if(nCount >= nDelay)
				{
					// With delay type 0, the game is stepped once per correct answer in the block,
					// and not at all if none were correct.
					if(mainmenu.def.nGameDelayType==0)
					{
						for(int i=0;i<nCorrect;i++)
							StepGame();
					}
					else
					StepGame();
					nCount=0;
					nCorrect=0;
				}

				game.Update();

				// Next is still called below; bGlobalDone, set here, makes it return without
				// scheduling.
				if(mainmenu.def.nNumberOfTrials==nCompleted)
				{
					bGlobalDone = true;
					player.Stop();
					WriteSummary();
					MessageBox.Show(this,"Test Complete","Done",MessageBoxButtons.OK,MessageBoxIcon.Information);

				}
				// Every button colour is cleared, so the next trial starts with no interval
				// highlighted.
				foreach(Button tb in mainmenu.def.Buttons)tb.BackColor= this.BackColor;
				Next();
			}
		}

		/// <summary>
		/// Closes a finished adaptive track. It writes a "C" row, steps the game for pending
		/// correct answers, and adds the track's threshold row to listView2. It then starts the
		/// next track with the next primary or the next secondary block, or ends the test when
		/// neither remains.
		/// </summary>
		private void PrimaryComplete()
		{
			Primary.strAction = "C";
			WriteResult();
			if(nCount >= nDelay)
			{
				for(int i=0;i<nCorrect;i++)
				{
					StepGame();
				}
				nCount=0;
				nCorrect=0;
			}
			bool bQuit = false;
			// UpdateList2 computes fThreshold from CalcLevels before any reset below clears them.
			UpdateList2();
			if(mainmenu.def.nAdaptType==3)
			{
				// Under adapt type 3, a secondary order that changes per trial or per interval, or
				// having no secondaries, means a single track is run and then the test ends.
				if(mainmenu.def.strSecondaryOrder == "randominterval" || mainmenu.def.strSecondaryOrder == "randomtrial" ||mainmenu.def.strSecondaryOrder=="inorder" || !bSecondary)bQuit = true;
				else if(GetSecondaryStim())
				{
					// −1 makes the increment in GetPrimaryStim land on primary 0 for the new
					// secondary's track.
					Primary.nCurrentStim = -1;
					PrimaryAR.Clear();
					PrimaryAR.SetMethod(Primary.CurrentStim.nMethod);
					Secondary.Levels.Clear();
					Secondary.CalcLevels.Clear();
					Secondary.nCurrentLevel = Secondary.CurrentStim.nOrigin;
					Primary.nStepType = 1;
					Primary.nStepSize = mainmenu.def.nPrimaryStep;
					Primary.nTrialCount=0;
					Primary.bZeroed=false;
					GetPrimaryStim();
					// timer2 presents the first trial of the next track after the inter-trial
					// delay.
					timer2.Start();
				}
				else bQuit=true;
			}
			else if(GetPrimaryStim())
			{
				// Under adapt type 2 each new primary starts a fresh secondary track from the
				// secondary's origin level.
				if(mainmenu.def.nAdaptType==2)
				{
					PrimaryAR.Clear();
					PrimaryAR.SetMethod(Primary.CurrentStim.nMethod);
					Secondary.Levels.Clear();
					Secondary.CalcLevels.Clear();
					Secondary.nCurrentLevel = Secondary.CurrentStim.nOrigin;
					Primary.nStepType = 1;
					Primary.nStepSize = mainmenu.def.nPrimaryStep;
					Primary.nTrialCount=0;
					Primary.bZeroed=false;
				}
				timer2.Start();
			}
			else
			{
				// All primaries are used: with secondaries, the run moves to the next secondary
				// and restarts the primary list; otherwise it ends.
				if(Secondary.nTotalStims>0)
				{
					if(mainmenu.def.nAdaptType==2)
					{
						if(!GetSecondaryStim())bQuit = true;
						else
						{
							// For adapt type 2, the primaries are reshuffled (in random mode) for
							// each new secondary before the list restarts.
							Primary.nCurrentStim = -1;
							if(mainmenu.def.bRandom) 
							{
								RandomizePrimary();
							}
							GetPrimaryStim();
							timer2.Start();
							return;
						}
					}
					else
					{
						// Per-trial and per-interval secondary orders have no secondary blocks, so
						// running out of primaries ends the test.
						if(mainmenu.def.strSecondaryOrder == "randominterval" || mainmenu.def.strSecondaryOrder == "randomtrial" ||mainmenu.def.strSecondaryOrder=="inorder")bQuit = true;
						else if(GetSecondaryStim())
						{
							Primary.nCurrentStim = -1;
							GetPrimaryStim();
							timer2.Start();
						}
						else bQuit=true;
					}
				}
				else bQuit = true;
			}
			
			if(bQuit)
			{
				bGlobalDone = true;

				player.Stop();
				WriteSummary();
				MessageBox.Show(this,"Test Complete","Done",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			
		}

		/// <summary>
		/// Handles a right answer ("+"). Adaptive runs move the level or cutoff to make the next
		/// trial harder, with the direction reversed by bBandwidth. Fixed runs record the response
		/// on the stimulus and advance to the next primary, moving to the next secondary block or
		/// ending the test when the list is exhausted.
		/// </summary>
		private void PositiveReturn()
		{
			Primary.strAction = "+";
			WriteResult();
			if(mainmenu.def.nAdaptType>0)
			{
				if(Primary.AdaptType==AdaptiveTypes.Level)
				{
					// bBandwidth reverses the direction in which a right or wrong answer moves the
					// level or cutoff.
					if(bBandwidth)IncreaseLevel();
					else DecreaseLevel();
				}
				else if(Primary.AdaptType==AdaptiveTypes.LowPass)
				{
					//Lower cutoff to make more difficult
					if(bBandwidth)IncreaseCutoff();
					else DecreaseCutoff();
					ProcessPrimaryStim();
				}
				else if(Primary.AdaptType==AdaptiveTypes.HiPass)
				{
					if(bBandwidth)DecreaseCutoff();
					else IncreaseCutoff();
					ProcessPrimaryStim();
				}
				else if(Primary.AdaptType==AdaptiveTypes.BandPass ||
					Primary.AdaptType==AdaptiveTypes.BandStop)
				{
					if(bBandwidth)DecreaseCutoff();
					else IncreaseCutoff();
					ProcessPrimaryStim();
				}
				else if(Primary.AdaptType == AdaptiveTypes.MFile)
				{
				}
			}
			else
			{
				// In fixed runs the stimulus keeps only its latest response; the list is replaced
				// rather than appended.
				bool done=false;
				Primary.CurrentStim.Responses = new ArrayList();
				Primary.CurrentStim.Responses.Add(true);
				if(!GetPrimaryStim())
				{
					// With random two-way pairs, the pair queue covers every secondary, so running
					// out of primaries ends the test.
					if(mainmenu.def.strSecondaryOrder=="random" && mainmenu.def.bRandom)
						done=true;
					else if(Secondary.nTotalStims>0)
					{
						if(GetSecondaryStim())
						{
							// Between secondary blocks the primaries are reshuffled, and the index
							// is set to −1 so the fetch starts at position 0.
							if(mainmenu.def.bRandom) RandomizePrimary();
							Primary.nCurrentStim = -1;
							GetPrimaryStim();
							timer2.Start();
						}
						else done=true;
					}
					else done=true;
					if(done)
					{
						player.Stop();
						this.Update();
						bGlobalDone = true;

						WriteSummary();
						MessageBox.Show(this,"Test Complete","Done",MessageBoxButtons.OK,MessageBoxIcon.Information);
					}
				}
			}

			// bCurrentResponse records the outcome of the trial just scored, for both adaptive and
			// fixed runs.
			Primary.bCurrentResponse = true;
		}

		/// <summary>
		/// Handles a wrong answer ("-"), mirroring PositiveReturn: adaptive runs move the level or
		/// cutoff the easier way, and fixed runs record the response and advance exactly as after a
		/// right answer.
		/// </summary>
		private void NegativeReturn()
		{
			Primary.strAction = "-";
			WriteResult();
			if(mainmenu.def.nAdaptType>0)
			{
				if(Primary.AdaptType == AdaptiveTypes.Level)
				{
					if(bBandwidth)DecreaseLevel();
					else IncreaseLevel();
				}
				else if(Primary.AdaptType == AdaptiveTypes.LowPass)
				{
					if(bBandwidth)DecreaseCutoff();
					else IncreaseCutoff();
					ProcessPrimaryStim();
				}
				else if(Primary.AdaptType==AdaptiveTypes.HiPass)
				{
					if(bBandwidth)IncreaseCutoff();
					else DecreaseCutoff();
					ProcessPrimaryStim();
				}
				else if(Primary.AdaptType==AdaptiveTypes.BandPass ||
					Primary.AdaptType==AdaptiveTypes.BandStop)
				{
					if(bBandwidth)IncreaseCutoff();
					else DecreaseCutoff();
					ProcessPrimaryStim();
				}
				else if(Primary.AdaptType == AdaptiveTypes.MFile)
				{
				}
			}
			else
			{
				bool done=false;
				// As in PositiveReturn, the response list is replaced, so each fixed stimulus
				// keeps one entry.
				Primary.CurrentStim.Responses = new ArrayList();
				Primary.CurrentStim.Responses.Add(false);
				if(!GetPrimaryStim())
				{
					if(mainmenu.def.strSecondaryOrder=="random" && mainmenu.def.bRandom)
						done=true;
					else if(Secondary.nTotalStims>0)
					{
							if(GetSecondaryStim())
							{
								if(mainmenu.def.bRandom) RandomizePrimary();
								Primary.nCurrentStim = -1;
								GetPrimaryStim();
								timer2.Start();
							}
							else done=true;
					}
					else done=true;
					
					if(done)
					{
						this.Update();
						bGlobalDone = true;
						player.Stop();
						WriteSummary();
						MessageBox.Show(this,"Test Complete","Done",MessageBoxButtons.OK,MessageBoxIcon.Information);
					}
				}
			}

			// bCurrentResponse is left false after a wrong answer, even when the test has just
			// ended.
			Primary.bCurrentResponse=false;
		}

		/// <summary>
		/// Moves the feedback game one step. When Step reports the current game is used up, the
		/// next feedback game is loaded, wrapping to the first; for example, with 3 games the index
		/// goes 0, 1, 2, 0.
		/// </summary>
		private void StepGame()
		{
			if(!game.Step())
			{
				Primary.nCurrentGame++;
				if(Primary.nCurrentGame == mainmenu.def.Feedback.Count) Primary.nCurrentGame=0;
				game.SetupGame(mainmenu.def.strFeedbackDir,(string)mainmenu.def.Feedback[Primary.nCurrentGame]);
			}
		}


		/// <summary>
		/// Raises the tracked level by one step for adapt types 1 and 3 (primary) or 2 (secondary),
		/// always using the primary step size. A complex stimulus that cannot go louder keeps its
		/// level, and a plain level is capped at the ceiling. Either limit ends the track after
		/// repeated hits.
		/// </summary>
		private void DecreaseLevel()
		{
			// The ceiling is the lower of CalDb and nMaxLevel, for example min(100, 90) = 90.
			int nmaxphon = (int)mainmenu.CalDb;
			if(mainmenu.CalDb>mainmenu.def.nMaxLevel) nmaxphon = mainmenu.def.nMaxLevel;


			if(mainmenu.def.nAdaptType==1 || mainmenu.def.nAdaptType==3)
			{
				// In this method, "decrease" means the level value rises by one step.
				// PositiveReturn calls it (when bBandwidth is off) after a correct answer.
				Primary.nCurrentLevel += Primary.nStepSize;
				if(Primary.CurrentStim is ComplexStim)
				{
					ComplexStim c = (ComplexStim)Primary.CurrentStim;
					// AtMax is asked whether the complex stimulus would exceed the ceiling at the
					// new level; if so, the step is undone.
					if(c.AtMax(Primary.nCurrentLevel,nmaxphon))
					{
						Primary.nCurrentLevel -= Primary.nStepSize;
						if(Primary.Levels.Count>2)
						{
							// For a complex stimulus that cannot go louder, the step is undone.
							// Three equal levels in a row then end the track at that level.
							if((int)Primary.Levels[Primary.Levels.Count-2]==Primary.nCurrentLevel && (int)Primary.Levels[Primary.Levels.Count-3]==Primary.nCurrentLevel)
							{
								for(int j=0;j<Primary.CalcLevels.Count;j++) Primary.CalcLevels[j]=Primary.nCurrentLevel;
							
								PrimaryComplete();
							}
						}
					}
					
				}
				// Stepping past the ceiling pins the level at the ceiling. Three presentations in
				// a row at the ceiling end the track, and the reversal levels are recorded as
				// ceiling + 10 so the result reads as above the measurable range.
				if(Primary.nCurrentLevel>nmaxphon)
				{
					Primary.nCurrentLevel = nmaxphon;
					if(Primary.Levels.Count>2)
					{
						if((int)Primary.Levels[Primary.Levels.Count-2]==nmaxphon && (int)Primary.Levels[Primary.Levels.Count-3]==nmaxphon)
						{
							for(int j=0;j<Primary.CalcLevels.Count;j++) Primary.CalcLevels[j]=nmaxphon+10;
							PrimaryComplete();
						}
					}
				}
			}
			else if(mainmenu.def.nAdaptType==2)
			{
				// The secondary track uses Primary.nStepSize as well, because CheckButton changes
				// only the primary's step size.
				Secondary.nCurrentLevel += Primary.nStepSize;
				if(Secondary.CurrentStim is ComplexStim)
				{
					ComplexStim c = (ComplexStim)Secondary.CurrentStim;
					if(c.AtMax(Secondary.nCurrentLevel,nmaxphon))
					{
						Secondary.nCurrentLevel -= Primary.nStepSize;
						if(Secondary.Levels.Count>2)
						{
							if((int)Secondary.Levels[Secondary.Levels.Count-2]==Secondary.nCurrentLevel && (int)Secondary.Levels[Secondary.Levels.Count-3]==Secondary.nCurrentLevel)
							{
								for(int j=0;j<Secondary.CalcLevels.Count;j++) Secondary.CalcLevels[j]=Secondary.nCurrentLevel;
							
								PrimaryComplete();
							}
						}
					}
					
				}
				if(Secondary.nCurrentLevel>nmaxphon)
				{
					Secondary.nCurrentLevel = nmaxphon;
					if(Secondary.Levels.Count>2)
					{
						if((int)Secondary.Levels[Secondary.Levels.Count-2]==nmaxphon && (int)Secondary.Levels[Secondary.Levels.Count-3]==nmaxphon)
						{
							for(int j=0;j<Secondary.CalcLevels.Count;j++) Secondary.CalcLevels[j]=nmaxphon+10;
							PrimaryComplete();
						}
					}
				}
			}
		}

		/// <summary>
		/// Lowers the tracked level by one step. A complex stimulus that cannot go softer than −20
		/// keeps its level, and a plain level that reaches −20 or below is pinned at −15. For
		/// example, at −15 with step 5 the next value, −20, is put back to −15.
		/// </summary>
		private void IncreaseLevel()
		{
			if(mainmenu.def.nAdaptType==1 || mainmenu.def.nAdaptType==3)
			{
				Primary.nCurrentLevel -= Primary.nStepSize;
				if(Primary.CurrentStim is ComplexStim)
				{
					ComplexStim c = (ComplexStim)Primary.CurrentStim;
					// AtMin checks the complex stimulus against a floor of −20 at the new level;
					// if it is reached, the step is undone.
					if(c.AtMin(Primary.nCurrentLevel,-20))
					{
						Primary.nCurrentLevel += Primary.nStepSize;
						if(Primary.Levels.Count>2)
						{
							// Three equal levels in a row at the complex floor end the track at
							// that level, with every reversal level set to it.
							if((int)Primary.Levels[Primary.Levels.Count-2]==Primary.nCurrentLevel && (int)Primary.Levels[Primary.Levels.Count-3]==Primary.nCurrentLevel)
							{
								for(int j=0;j<Primary.CalcLevels.Count;j++) Primary.CalcLevels[j]=Primary.nCurrentLevel;
							
								PrimaryComplete();
							}
						}
					}
					
				}
				else if(Primary.nCurrentLevel <= -20)
				{
					// A level that steps to −20 or below is pinned to −15. If the two previous
					// presentations were also at −15, the track ends with every reversal level set
					// to −15.
					Primary.nCurrentLevel = -15;
					if(Primary.Levels.Count>2)
					{
						if((int)Primary.Levels[Primary.Levels.Count-2]==-15 && (int)Primary.Levels[Primary.Levels.Count-3]==-15)
						{
							for(int j=0;j<Primary.CalcLevels.Count;j++) Primary.CalcLevels[j]=-15;
							
							PrimaryComplete();
						}
					}
				}
			}
			else if(mainmenu.def.nAdaptType==2)
			{
				// The secondary branch mirrors the primary one, on Secondary's level history.
				Secondary.nCurrentLevel -= Primary.nStepSize;
				if(Secondary.CurrentStim is ComplexStim)
				{

					ComplexStim c = (ComplexStim)Secondary.CurrentStim;
					if(c.AtMin(Secondary.nCurrentLevel,-20))
					{
						Secondary.nCurrentLevel += Primary.nStepSize;
						if(Secondary.Levels.Count>2)
						{
							if((int)Secondary.Levels[Secondary.Levels.Count-2]==Secondary.nCurrentLevel && (int)Secondary.Levels[Secondary.Levels.Count-3]==Secondary.nCurrentLevel)
							{
								for(int j=0;j<Secondary.CalcLevels.Count;j++) Secondary.CalcLevels[j]=Secondary.nCurrentLevel;
							
								PrimaryComplete();
							}
						}
					}
					
				}
				else if(Secondary.nCurrentLevel <= -20)
				{
					
					Secondary.nCurrentLevel = -15;
					if(Secondary.Levels.Count>2)
					{
						if((int)Secondary.Levels[Secondary.Levels.Count-2]==-15 && (int)Secondary.Levels[Secondary.Levels.Count-3]==-15)
						{
							for(int j=0;j<Secondary.CalcLevels.Count;j++) Secondary.CalcLevels[j]=-15;
							
							PrimaryComplete();
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses nStepSize as the number of steps per octave, so a step size of 0 would make the
		/// ratio infinite.
		/// </summary>
		private void DecreaseCutoff()
		{
			// Lowering the cutoff divides it by 2^(1/nStepSize); for example 1000 Hz with step 3
			// gives 793 Hz. For the band types, F2 is moved the opposite way, so the two edges
			// spread apart. Truncating to int loses a few Hz on each call.
			double r = 1.0/Primary.nStepSize;
			double r2 = Math.Pow(2,r);

			double temp = Primary.nCurrentCutoff/r2;
			Primary.nCurrentCutoff = (int)temp;
			if(Primary.AdaptType==AdaptiveTypes.BandPass ||Primary.AdaptType==AdaptiveTypes.BandStop)
			{
				temp = Primary.F2 * r2;
				Primary.F2 = (int)(temp);
			}
			ProcessPrimaryStim();
		}

		private void IncreaseCutoff()
		{
				// This mirrors DecreaseCutoff: the cutoff is multiplied by 2^(1/nStepSize) and F2
				// is divided by it, so a band narrows. With step 3, 793 Hz goes back up to about
				// 999 Hz, not 1000, because of int truncation.
				double r = 1.0/Primary.nStepSize;
				double r2 = Math.Pow(2,r);

				double temp = Primary.nCurrentCutoff * r2;
				Primary.nCurrentCutoff = (int)temp;

				if(Primary.AdaptType==AdaptiveTypes.BandPass || Primary.AdaptType==AdaptiveTypes.BandStop)
				{
					temp = Primary.F2 / r2;
					Primary.F2 = (int) temp;
				}
			ProcessPrimaryStim();
		}

		private bool ProcessPrimaryStim()
		{
			return false;
		}

		private void EvaluateSecondary()
		{
		}


		/// <summary>
		/// Refreshes listView2. Adaptive runs compute the finished track's threshold as the mean of
		/// CalcLevels and add one row built from the listRes columns. Fixed runs add the scored
		/// trial to every matching Stat and then rebuild the whole list from the Stat table.
		/// </summary>
		private void UpdateList2()
		{
			if(mainmenu.def.nAdaptType>0)
			{
				float val=0;
				
				if(mainmenu.def.nAdaptType==2)
				{
					// The levels are summed from last to first; the order does not change the
					// mean.
					for(int i=0;i<Secondary.CalcLevels.Count;i++)
					{
						val += (int)Secondary.CalcLevels[Secondary.CalcLevels.Count-1-i];
					}
					// With no reversal levels recorded, the threshold falls back to the lower of
					// CalDb and nMaxLevel.
					if(Secondary.CalcLevels.Count==0)
					{
						int m = (int)mainmenu.CalDb;
						if(mainmenu.CalDb>mainmenu.def.nMaxLevel) m = mainmenu.def.nMaxLevel;
						Secondary.CurrentStim.fThreshold=m;
					}
					else
						Secondary.CurrentStim.fThreshold = val/Secondary.CalcLevels.Count;
				}
				else
				{
					// The threshold is the mean of the recorded reversal levels; for example, 40,
					// 44 and 42 give 42.
					for(int i=0;i<Primary.CalcLevels.Count;i++)
					{
						val += (int)Primary.CalcLevels[Primary.CalcLevels.Count-1-i];
					}
					if(Primary.CalcLevels.Count==0)
					{
						int m = (int)mainmenu.CalDb;
						if(mainmenu.CalDb>mainmenu.def.nMaxLevel) m = mainmenu.def.nMaxLevel;
						Primary.CurrentStim.fThreshold=m;
					}
					else
						Primary.CurrentStim.fThreshold = val/Primary.CalcLevels.Count;
				}
				// The row's cells follow listRes order with perf and freq left out, which matches
				// the columns InitList created; the adapt-type entry added there produces the
				// threshold text.
				ListViewItem t = new ListViewItem();
				
				int q=0;
				foreach(object o in mainmenu.def.listRes)
				{
					string str = (string)o;
					if(str=="perf" || str=="freq") continue;
					if(q==0)
					{
						t.Text = GetField(str);
					}
					else
					{
						t.SubItems.Add(GetField(str));
					}
					q++;
				}
				listView2.Items.Add(t);
				t.Selected=true;
				listView2.EnsureVisible(t.Index);
			}
			else
			{
			
				// A Stat matches when each of its non-empty fields equals the current trial's
				// value; empty fields match anything.
				foreach(object o in listStats)
				{
					Stat s = (Stat)o;
					if(s.strPrimary.Length>0 && s.strPrimary != GetField("primarystim"))
					{
					}
					else
					{
						if(s.strSecondary.Length>0 && s.strSecondary != GetField("secondarystim"))
						{
						}
						else
						{
							if(s.strStimCat.Length>0 && s.strStimCat != GetField("stimcat"))
							{
							}
							else
							{
								if(s.strEar.Length>0 && s.strEar != GetField("ear"))
								{
								}
								else
								{
									if(s.strAltCat.Length>0 && s.strAltCat != GetField("altcat"))
									{
									}
									else
									{
										// Total counts matching trials whatever the response; Freq
										// counts only those whose response also matches, and
										// Correct counts the right answers among them.
										s.Total++;
									
										if(s.strResponse.Length>0 && s.strResponse != GetField("response"))
										{
										}
										else
										{
											if(nR==1) s.Correct+=1;
											s.Freq++;
										}
									}
								}
							}
						}
					}
				}
				// The list is cleared and rebuilt from listStats on every trial, so it always
				// shows the current totals.
				listView2.Items.Clear();
				foreach(object o in listStats)
				{
					Stat s = (Stat)o;
					ListViewItem t = new ListViewItem();

					int q=0;
					foreach(object o2 in mainmenu.def.listRes)
					{
						string str = (string)o2;
						if(str == "perf" || str =="freq")
						{
						}
						else
						{
							if(q==0)
							{
								t.Text = GetField(s,str);
							}
							else
							{
								t.SubItems.Add(GetField(s,str));
							}
							q++;
						}
					}


					if(mainmenu.def.listRes.Contains("perf"))
					{
						if(s.Freq != 0)
						{
							// If listRes holds "perf", the column shows Correct /
							// Freq × 100, for example 3 of 4 giving 75.0. Otherwise it shows Freq
							// / Total × 100. A zero denominator shows "0".
							double temp = (double)s.Correct / s.Freq * 100;
							t.SubItems.Add(temp.ToString("###.0"));
						}
						else t.SubItems.Add("0");
					}
					else
					{
						if(s.Total != 0)
						{
							// Freq is a double, so this is floating-point division; for example, 3
							// of 4 gives 75.0.
							double temp = (s.Freq / s.Total) * 100;
							t.SubItems.Add(temp.ToString("###.0"));
						}
						else t.SubItems.Add("0");
					}

					listView2.Items.Add(t);
				}
				
			}
		}



		#region RUN RESULTS

		/// <summary>
		/// Appends the run header to the results file: subject data, definition and shaping files,
		/// stimulus directory, date and time, calibration, age, stimulus list, repetitions, mode,
		/// and the raw-data column line. Most lines start with "%".
		/// </summary>
		private void WriteStart()
		{
			output = new StreamWriter(outfile.ToString(),true);

			output.WriteLine("%STAR RESULTS");
			output.WriteLine(String.Empty);
			output.WriteLine("%SUBJECT DATA");
			output.WriteLine("%" + mainmenu.txtName.Text);
			output.WriteLine("%" + mainmenu.txtBirth.Text);
			output.WriteLine("%" + mainmenu.cmbGender.Text);
			output.WriteLine("%" + mainmenu.txtGroup.Text);
			output.WriteLine("%" + mainmenu.txtId.Text);
			output.WriteLine(String.Empty);

			output.WriteLine("%Definition File: " + mainmenu.def.strInitFile);
			// When a shaping file is set, its whole text is copied between marker lines; read
			// errors are ignored so the header is still written.
			if(mainmenu.txtFreqShape.Text.Length>0)
			{
				try
				{
					output.WriteLine("%FreqShape File: " + mainmenu.txtFreqShape.Text);
					output.WriteLine("%%%%%FreqShape Params%%%%%");
					StreamReader sr = new StreamReader(mainmenu.txtFreqShape.Text);
					output.Write(sr.ReadToEnd());
					output.WriteLine("%%%%%%%%%%%%%%%%%%%%%%%%%%");
					sr.Close();
				}
				catch(Exception){}
			}

			output.WriteLine("%StimuliDirectory: " + mainmenu.def.strStimDirectory);
			output.WriteLine("%" + DateTime.Now.ToShortDateString());
			output.WriteLine("%" + DateTime.Now.ToShortTimeString());
			output.WriteLine(String.Empty);
			
			output.WriteLine("Calibration: " + mainmenu.GetCal());
			output.WriteLine(String.Empty);

			if(mainmenu.txtBirth.Text.Length>0)
			{
				try
				{
					DateTime birth = DateTime.Parse(mainmenu.txtBirth.Text);
					TimeSpan difference = DateTime.Now.Subtract(birth);
					// Age is computed as days / 365.25, split into whole years and the remaining
					// months. For example, 3652 days gives 9.998, written as "9;11".
					double decage = (double)difference.Days/365.25;
					int years = (int)decage;
					int months = (int)((decage - (int)decage) * 12.0);
					output.WriteLine("%" + years.ToString() + ";" + months.ToString());
				}
				catch(Exception){}
			}

			output.WriteLine(String.Empty);
			output.WriteLine("%STIMULI");
			output.WriteLine("%Primary");
			// Complex stimuli list every component with type, frequency, phase, start, stop and
			// adapt flag; simple stimuli list only their file name.
			foreach(Stim s in mainmenu.def.PrimaryStims)
			{
				if(s is ComplexStim)
				{
					ComplexStim s2 = (ComplexStim)s;

					output.WriteLine("ComplexStim {0}  {1}",s2.nTotalLength,s2.nNumberOfStims);
					foreach(object o1 in s2.listStims)
					{
						Stim s3 = (Stim)o1;
						output.WriteLine("Type: {0} Freq: {1} Phase: {2} Start: {3} Stop: {4} Adapt: {5}",s3.strType,s3.nFreq,s3.nInitialPhase,s3.nStart,s3.nStop,s3.bAdapt);
					}
				}
				else
				{
					output.WriteLine("%" + s.strFile);
				}
			}
			output.WriteLine("%Secondary");
			foreach(object o in mainmenu.def.SecondaryStims)
			{
				Stim s = (Stim)o;
				if(s is ComplexStim)
				{
					ComplexStim s2 = (ComplexStim)s;

					output.WriteLine("ComplexStim {0}  {1}",s2.nTotalLength,s2.nNumberOfStims);
					foreach(object o1 in s2.listStims)
					{
						Stim s3 = (Stim)o1;
						output.WriteLine("Type: {0} Freq: {1} Phase: {2} Start: {3} Stop: {4} Adapt: {5}",s3.strType,s3.nFreq,s3.nInitialPhase,s3.nStart,s3.nStop,s3.bAdapt);
					}
				}
				else
				{
					output.WriteLine("%" + s.strFile);
				}
			}

			output.WriteLine(String.Empty);

			output.WriteLine("%REPITITIONS");
			output.WriteLine("%" + mainmenu.def.nReps.ToString());

			if(mainmenu.def.nAdaptType>0)
			{
				output.WriteLine("%ADAPTIVE");
				output.WriteLine("%" + mainmenu.def.PrimaryAdapt.ToString());
				if(mainmenu.def.nAdaptType==1)output.WriteLine("%Primary");
				else if(mainmenu.def.nAdaptType==2)output.WriteLine("%Secondary");
				else if(mainmenu.def.nAdaptType==3)output.WriteLine("%Adapt Across Primaries");
			}
			else output.WriteLine("%FIXED");
			output.WriteLine(String.Empty);
			output.WriteLine("%RAW DATA");
			// The fifth raw-data field is CornerFreq for adaptive runs and AltCat for fixed runs,
			// matching what WriteResult writes in that position.
			if(mainmenu.def.nAdaptType>0)
			{
				output.WriteLine("% Primary Stim,PresLevel,SecStim,SecStimLevel,CornerFreq,StimCat,Response,Correct,Action,Method,Ear");
			}
			else output.WriteLine("% Primary Stim,PresLevel,SecStim,SecStimLevel,AltCat,StimCat,Response,Correct,Action,Method,Ear");
			output.Flush();
			output.Close();
		}

		/// <summary>
		/// Writes one trial to the results file and to listView1, then, for fixed runs, refreshes
		/// the summary. The CSV line is primary, level, secondary, cutoff or category, desired
		/// response, response, nR, action, method and ear.
		/// </summary>
		void WriteResult()
		{
			// The results file is opened in append mode and closed on every write, so rows already
			// written stay on disk if the run stops.
			output = new StreamWriter(outfile.ToString(),true);
			// A complex primary is written as "Complex", a tone by its frequency, and a wave by
			// its file name.
			string pt;
			if(Primary.CurrentStim is ComplexStim)
			{
				pt = "Complex";
			}
			else if(Primary.CurrentStim.nFreq>0)pt = Primary.CurrentStim.nFreq.ToString();
			else pt = Primary.CurrentStim.strFile;

			// The ear is written as a number: 1 for right, 2 for left, 3 for both, and 0 for
			// anything else.
			int ear = 0;
			if(Primary.CurrentStim.strEar == "right") ear = 1;
			else if(Primary.CurrentStim.strEar == "left") ear = 2;
			else if(Primary.CurrentStim.strEar == "both") ear = 3;
			
			// In interval mode strSec already holds the per-interval names from IntervalPlay, so
			// it is written without a level; otherwise the secondary and its level are built here.
			if(strSec.Length<=0)
			{
				if(Secondary.CurrentStim == null)
					strSec = "NONE";
				else if(Secondary.CurrentStim is ComplexStim)
				{
					strSec = "Complex";
				}
				else if(Secondary.CurrentStim.strFile.Length>0) strSec = Secondary.CurrentStim.strFile;
				else strSec = Secondary.CurrentStim.strType + " " + Secondary.CurrentStim.nFreq.ToString();
				// strSec holds "name,level", so it fills two CSV fields in the result line.
				strSec = strSec + "," + Secondary.nCurrentLevel.ToString();
			}
			
			string strS;
			string strLvl = Primary.nCurrentLevel.ToString();
			// When AmpType is −1, the level is shown and written as "?".
			if(Primary.CurrentStim.AmpType==AmplificationTypes.None) strLvl = "?";
			ListViewItem item = new ListViewItem();
			item.Text = pt;
			item.SubItems.Add(strLvl);
			item.SubItems.Add(strSec);
			item.SubItems.Add(Secondary.nCurrentLevel.ToString());
			string strS2;

			// Adaptive rows write the current cutoff, action and method; fixed rows write strInfo
			// and a fixed "9" in the action and method fields.
			if(nAdaptType>0)
			{
				strS2 = "{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}";
				strS=String.Format(strS2,pt,strLvl,strSec,Primary.nCurrentCutoff,Primary.CurrentStim.strDesiredResponse
					,Primary.CurrentResponse,nR,Primary.strAction,Primary.CurrentStim.nMethod,ear);
				item.SubItems.Add(Primary.nCurrentCutoff.ToString());
			}
			else
			{
				strS2 = "{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}";
				strS = String.Format(strS2,pt,strLvl,strSec,Primary.CurrentStim.strInfo,Primary.CurrentStim.strDesiredResponse
					,Primary.CurrentResponse,nR,"9","9",ear);
				item.SubItems.Add(Primary.CurrentStim.strInfo);
			}



			output.WriteLine(strS);

			output.Flush();
			output.Close();
			// BeginUpdate and EndUpdate group the row changes into one repaint.
			listView1.BeginUpdate();

			item.SubItems.Add(Primary.CurrentStim.strDesiredResponse);
			item.SubItems.Add(Primary.CurrentResponse);
			item.SubItems.Add(nR.ToString());
			if(nAdaptType>0)
			{
				item.SubItems.Add(Primary.strAction);
				item.SubItems.Add(Primary.CurrentStim.nMethod.ToString());
			}
			else
			{
				item.SubItems.Add("9");
				item.SubItems.Add("9");
			}
			item.SubItems.Add(ear.ToString());

			listView1.Items.Add(item);
			item.Selected = true;
			listView1.EnsureVisible(item.Index);
			listView1.EndUpdate();
			// Adaptive runs update listView2 only when a track completes, through PrimaryComplete
			// or a skip.
			if(nAdaptType==0)
			{
				UpdateList2();
			}
			// strSec is cleared so that the next trial rebuilds its secondary description.
			strSec = String.Empty;
		}
		/// <summary>
		/// Writes a catch trial to the results file and listView1. The desired-response field is 1,
		/// and the response field holds Correct: 1 for a catch, 0 for a false positive.
		/// </summary>
		void WriteCatch(int Correct)
		{
			output = new StreamWriter(outfile.ToString(),true);
			string strS;
			ListViewItem item = new ListViewItem();
			item.Text = "Catch Trial";
			item.SubItems.Add(String.Empty);
			item.SubItems.Add(String.Empty);
			if(nAdaptType>0)
			{
				string strS2 = "{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}";
				strS=String.Format(strS2,"CatchTrial",String.Empty,String.Empty,String.Empty,1,Correct
					,nR,String.Empty,String.Empty,String.Empty);
				item.SubItems.Add(String.Empty);
			}
			else
			{
				string strS2 = "{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}";
				strS = String.Format(strS2,"CatchTrial",String.Empty,String.Empty,"CatchTrial",1,Correct
					,nR,"9","9",String.Empty);
				item.SubItems.Add(Primary.CurrentStim.strInfo);
			}



			output.WriteLine(strS);

			output.Flush();
			output.Close();
			listView1.BeginUpdate();

			item.SubItems.Add("1");
			item.SubItems.Add(Correct.ToString());
			item.SubItems.Add(nR.ToString());
			if(nAdaptType>0)
			{
				item.SubItems.Add(String.Empty);
				item.SubItems.Add(String.Empty);
			}
			else
			{
				item.SubItems.Add("9");
				item.SubItems.Add("9");
			}
			item.SubItems.Add(String.Empty);

			listView1.Items.Add(item);
			item.Selected = true;
			listView1.EnsureVisible(item.Index);
			listView1.EndUpdate();
		}


		/// <summary>
		/// Writes a summary on demand; it can run in addition to the automatic summary at the end.
		/// </summary>
		private void btnSummary_Click(object sender, System.EventArgs e)
		{
			WriteSummary();
		}

		/// <summary>
		/// Appends the summary: listView2's headers and rows, the catch and false-positive counts,
		/// and the elapsed time. It calls game.Finish first and sets Summary so the close handler
		/// does not write it again.
		/// </summary>
		void WriteSummary()
		{
			game.Finish();
			output = new StreamWriter(outfile.ToString(),true);
			output.WriteLine(String.Empty);
			output.WriteLine(String.Empty);

			// Here we are going to write out the items being displayed in ListView2
			System.Windows.Forms.ColumnHeader ch;
			string str = "%";
			for(int i=0;i<listView2.Columns.Count;i++)
			{
				ch = listView2.Columns[i];
				str=str + ch.Text + ",";
			}
			output.WriteLine(str);
			str = listView2.Items.Count.ToString();
			output.WriteLine("{0} Items in list",str);
			for(int i=0;i<listView2.Items.Count;i++)
			{
				System.Windows.Forms.ListViewItem li;
				li = listView2.Items[i];
				str = "%";
				foreach(ListViewItem.ListViewSubItem lvi in li.SubItems)
				{
					// Each row starts "%," and then lists its cells; for example, "%,left,75.0".
					str = str + "," + lvi.Text;

				}
				output.WriteLine(str);
			}
				output.WriteLine(String.Empty);
				output.WriteLine("Catches: " + Primary.nCatches.ToString());
				output.WriteLine("False Positives: " + Primary.nFalse.ToString());

				TimeSpan ts;
				ts = DateTime.Now - dtStarted;
				// The time parts are not zero-padded; for example, 1 hour 5 minutes 7 seconds is
				// written "1:5:7".
				str = String.Format("%Elapsed Time: {0}:{1}:{2}",ts.Hours,ts.Minutes,ts.Seconds);
				output.WriteLine(str);

			output.Flush();
			output.Close();
			Summary = true;
		}

		#endregion

		/// <summary>
		/// Shows only the file name for wave stimuli, "Complex Stim" for complex ones, and the
		/// frequency for tones.
		/// </summary>
		private void ShowPrimaryStim(Stim s)
		{
			if(s.strFile.Length>0)
			{
				FileInfo file = new FileInfo(s.strFile);
				txtPrimary.Text = file.Name;
			}
			else if(s is ComplexStim)
			{
				txtPrimary.Text = "Complex Stim";
			}
			else
				txtPrimary.Text = s.nFreq.ToString();
			Update();
		}

		private void ShowSecondaryStim(Stim s)
		{
			if(s.strFile.Length>0)
			{
				FileInfo file = new FileInfo(s.strFile);
				txtSecondary.Text = file.Name;
			}
			else if(s is ComplexStim)
			{
				txtSecondary.Text = "Complex Stim";
			}
			else
				txtSecondary.Text = s.strType + " " + s.nFreq.ToString() + " " + Secondary.nCurrentLevel.ToString() + "dB";
		}

		/// <summary>
		/// A stimulus with amplification type None shows "?" instead of a level, matching what
		/// WriteResult writes.
		/// </summary>
		private void ShowPrimaryLevel(int nLevel)
		{
			if(Primary.CurrentStim.AmpType != AmplificationTypes.None)
				txtLevel.Text = nLevel.ToString();
			else txtLevel.Text = "?";

			// Stop mode 0 shows the standard error; any other mode shows PrimaryAR.Reversals.
			if(PrimaryAR.Mode==0) txtStdErr.Text = PrimaryAR.standardError.ToString("###.00");
			else txtStdErr.Text = PrimaryAR.Reversals.ToString();
		}

		/// <summary>
		/// The total is shown here and is also passed to the game as its number of games.
		/// </summary>
		private void ShowTotal(int nTotal)
		{
			txtTotal.Text = nTotal.ToString();
			game.SetTotalGames(nTotal);
		}

		/// <summary>
		/// Like the second part of ShowPrimaryLevel, except that mode 1 shows the local reversal
		/// counter instead of PrimaryAR.Reversals.
		/// </summary>
		private void ShowStandardError()
		{
			if(PrimaryAR.Mode==0) txtStdErr.Text = PrimaryAR.standardError.ToString("###.00");
			else if(PrimaryAR.Mode==1) 
			{
				txtStdErr.Text = nReversals.ToString();
			}
		}

		private void InitCompleted()
		{
			txtCurrent.Text = "0";
			nCompleted=0;

		}

		/// <summary>
		/// Also refreshes the elapsed-time box, measured from dtStarted, which StartStar sets.
		/// </summary>
		private void IncrementCompleted()
		{
			nCompleted++;
			txtCurrent.Text = nCompleted.ToString();
			TimeSpan ts;
			ts = DateTime.Now - dtStarted;
			txtTime.Text = ts.Hours.ToString() + ":" + ts.Minutes.ToString() + ":" + ts.Seconds.ToString();
			Update();
		}

		private void InitRight()
		{
			txtRight.Text = "0";
			nRight=0;
		}

		private void IncrementRight()
		{
			nRight++;
			double p;
			// Both percentages are recomputed from nCompleted; for example, 3 right out of 4
			// completed shows 75.00%. IncrementCompleted must run first, so that nCompleted is not
			// zero.
			p = (double)100 * nRight / nCompleted;
			string strS=String.Format("{0}     {1}%",nRight,p.ToString("###.00"));
			txtRight.Text = strS;
			p = (double)100 * nWrong /nCompleted;
			strS=String.Format("{0}     {1}%",nWrong,p.ToString("###.00"));
			txtWrong.Text = strS;
		}

		private void InitWrong()
		{
			txtWrong.Text = "0";
			nWrong=0;
		}

		/// <summary>
		/// Mirrors IncrementRight: both boxes are recomputed, so the two percentages stay
		/// consistent after every answer.
		/// </summary>
		private void IncrementWrong()
		{
			nWrong++;
			double p;
			p = (double)100 * nWrong / nCompleted;
			string strS=String.Format("{0}     {1}%",nWrong,p.ToString("###.00"));
			txtWrong.Text = strS;
			p = (double)100 * nRight /nCompleted;
			strS=String.Format("{0}     {1}%",nRight,p.ToString("###.00"));
			txtRight.Text = strS;
		}

		/// <summary>
		/// Restarts the current track from the stimulus's origin level, with cleared histories and
		/// the first step phase. timer2 then presents the same primary again, except under adapt
		/// type 3, where its tick fetches the next one.
		/// </summary>
		private void btnReset_Click(object sender, System.EventArgs e)
		{
			timer.Stop();
			timer2.Stop();
			timer3.Stop();

			PrimaryAR.Clear();
			Primary.Levels.Clear();
			Primary.CalcLevels.Clear();
			Primary.nStepType = 1;
			Primary.nStepSize = mainmenu.def.nPrimaryStep;
			Primary.nCurrentLevel = Primary.CurrentStim.nOrigin;
			Primary.nTrialCount=0;
			Primary.bZeroed=false;
			Primary.CatchTrial=false;
					
			if(Primary.AdaptType==AdaptiveTypes.LowPass || Primary.AdaptType==AdaptiveTypes.HiPass)
			{
					Primary.nCurrentLevel = Primary.CurrentStim.nOrigin;
				InitFilter();
				ProcessPrimaryStim();
			}
			timer2.Start();
		}

		/// <summary>
		/// Ends the current stimulus with action "S", writes its row and summary, and moves to the
		/// next primary. When none remain, it moves to the next secondary or ends the test,
		/// following the same rules as PrimaryComplete.
		/// </summary>
		private void btnSkip_Click(object sender, System.EventArgs e)
		{
			timer.Stop();
			timer2.Stop();
			timer3.Stop();
			Primary.strAction = "S";
			Primary.CurrentStim.bSkipped = true;
			// Clearing bNewSecondary lets the next GetSecondaryStim call fetch a new secondary.
			bNewSecondary = false;
			WriteResult();
			UpdateList2();
			if(GetPrimaryStim()) timer2.Start();
			else
			{
				bool bDone = false;
				if(Secondary.nTotalStims>0)
				{
					if(mainmenu.def.nAdaptType==2)
					{
						if(!GetSecondaryStim()) bDone = true;
						else
						{
							Primary.nCurrentStim = -1;
							if(mainmenu.def.bRandom) RandomizePrimary();
							GetPrimaryStim();
							timer2.Start();
							return;
						}
					}
					else
					{
						if(GetSecondaryStim())
						{
							Primary.nCurrentStim = -1;
							GetPrimaryStim();
							timer2.Start();
						}
						else bDone = true;
					}
				}
				else bDone = true;
				if(bDone)
				{
					bGlobalDone = true;
					player.Stop();
					WriteSummary();
					MessageBox.Show(this,"Test Complete","Done",MessageBoxButtons.OK,MessageBoxIcon.Information);
				}
			}

		}

		/// <summary>
		/// Stops the response and inter-trial timers and the player, and locks responses. It is
		/// also called with null arguments when a "PAUSE" entry is reached.
		/// </summary>
		private void btnPause_Click(object sender, System.EventArgs e)
		{
			sbStatus.Text = "Status: Paused";
			// bWasISI records whether the pause came between trials, so Continue restarts the same
			// timer.
			bWasISI = timer2.Enabled;
			timer.Stop();
			timer2.Stop();
			player.Stop();
			Paused = true;
			bButtons = false;
			btnPause.Text = "RESUME";
		}

		/// <summary>
		/// Resumes a paused run. After a "PAUSE" entry the next primary is fetched and started
		/// through timer2; otherwise the timer that was running at the pause is restarted.
		/// </summary>
		private void Continue()
		{
			if(Paused)
			{
				sbStatus.Text = "Status: Ready";
				bButtons = true;
				Paused = false;
				btnPause.Text = "Pause";
				if(Primary.CurrentStim.strType=="PAUSE")
				{
					GetPrimaryStim();
					timer2.Start();
				}
				else if(bWasISI) timer2.Start();
				else timer.Start();
			}
		}
		bool bWasISI = false;

		/// <summary>
		/// For List View Sorting
		/// </summary>
		private ListViewColumnSorter lvwColumnSorter;
		private ListViewColumnSorter lvwColumnSorter2;
		/// <summary>
		/// Clicking the sorted column flips its order; clicking another column sorts by it in
		/// ascending order.
		/// </summary>
		private void listView1_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if ( e.Column == lvwColumnSorter.SortColumn )
			{
				// Reverse the current sort direction for this column.
				if (lvwColumnSorter.Order == SortOrder.Ascending)
				{
					lvwColumnSorter.Order = SortOrder.Descending;
				}
				else
				{
					lvwColumnSorter.Order = SortOrder.Ascending;
				}
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				lvwColumnSorter.SortColumn = e.Column;
				lvwColumnSorter.Order = SortOrder.Ascending;
			}

			// Perform the sort with these new sort options.
			listView1.Sort();

		}



		private void listView2_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if ( e.Column == lvwColumnSorter2.SortColumn )
			{
				// Reverse the current sort direction for this column.
				if (lvwColumnSorter2.Order == SortOrder.Ascending)
				{
					lvwColumnSorter2.Order = SortOrder.Descending;
				}
				else
				{
					lvwColumnSorter2.Order = SortOrder.Ascending;
				}
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				lvwColumnSorter2.SortColumn = e.Column;
				lvwColumnSorter2.Order = SortOrder.Ascending;
			}

			// Perform the sort with these new sort options.
			listView2.Sort();
		}

		/// <summary>
		/// Maps keys pressed in the game window to the control handlers: R reset, S skip, P pause
		/// and C continue, in either case. Other keys are ignored.
		/// </summary>
		private void game_KeyEvt(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			EventArgs e2 = new EventArgs();
			switch(e.KeyChar)
			{
				case 'R':
				case 'r':
					this.btnReset_Click(sender,e2);
					break;
				case 'S':
				case 's':
					this.btnSkip_Click(sender,e2);
					break;
				case 'P':
				case 'p':
					this.btnPause_Click(sender,e2);
					break;
				case 'C':
				case 'c':
					this.Continue();
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// One summary row for a fixed run: the column values it matches (empty means any) and the
		/// counts UpdateList2 accumulates.
		/// </summary>
		private class Stat
		{
			public string strEar;
			public string strStimCat;
			public string strAltCat;
			public string strPrimary;
			public string strSecondary;
			public string strResponse;
			public double Perf;
			/// <summary>
			/// Freq is a double, which makes Freq / Total in UpdateList2 a floating-point division;
			/// for example, 3 / 4 × 100 gives 75.
			/// </summary>
			public double Freq;
			public int Total;
			public int Correct;
			public Stat()
			{
				strEar = String.Empty;
				strStimCat = String.Empty;
				strAltCat = String.Empty;
				strPrimary = String.Empty;
				strSecondary = String.Empty;
				strResponse = String.Empty;
				Perf = 0;
				Freq = 0;
				Total = 0;
				Correct = 0;
			}
		}

	}
}
