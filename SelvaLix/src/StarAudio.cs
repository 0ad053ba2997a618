/*
 * Runs an adaptive hearing-threshold test on a form. It builds stimuli from the main menu's
 * definition, plays each at a level, collects button presses and feeds each right or wrong answer
 * to the AR tracker, whose returned Action moves the level, changes the step size or ends the
 * stimulus. All methods share the per-test state in `run`, and a set of WinForms timers drives the
 * sequence: presentation, answer timeout, waiting for playback, catch trials and interval
 * stepping. `mainmenu`, `outfile` and `strInitFile` must be set before `Init`, which starts the
 * test. Each trial is logged to a .dat file, and the results file is written when the test ends or
 * the form closes; an optional masking phase then retests ears with lopsided thresholds.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.ComponentModel;
using AdaptiveResponse;
using WaveLib;
using StarGame;
using Action = AdaptiveResponse.Action;

namespace SelvaLix
{
	/// <summary>
	/// Form that shows the feedback game panel and the response buttons, and runs the test loop
	/// through its timers and handlers.
	/// </summary>
	public class StarAudio : System.Windows.Forms.Form
	{
		#region Constants
		/// <summary>
		/// Mode values: NORMAL while the main stimulus list runs, MASKING after Complete switches
		/// to retesting stimuli with narrow-band noise.
		/// </summary>
		private const int NORMAL      = 0;
		private const int MASKING     = 1;
		#endregion
		#region User Manipulation Vars
        private System.Windows.Forms.Panel panelgame;
		/// <summary>
		/// Results window, created in InitResultScreen; its IsActive result decides whether timer
		/// ticks act or pause all timers.
		/// </summary>
		private StarResults res;
		public StarGame.Game game;
		/// <summary>
		/// Adaptive tracker: AddResponse takes each scored answer with its level and returns the
		/// Action that CheckButton acts on.
		/// </summary>
		private AdaptiveResponse.AR ar;
		/// <summary>
		/// Per-test state shared by every method: current stimulus, level history, step size and
		/// type, and catch-trial flag.
		/// </summary>
		public Run run;
		/// <summary>
		/// Supplies the definition (`def`), calibration, subject fields and level-to-amplitude
		/// conversion; it must be assigned before Init.
		/// </summary>
		public Form1 mainmenu;
		/// <summary>
		/// timer ends the answer window, timer2 waits between presentations, timer3 polls until
		/// playback ends before scoring, and timerCatch ends a silent catch trial; all are created
		/// in Init.
		/// </summary>
		public System.Windows.Forms.Timer timer;
		public System.Windows.Forms.Timer timer2;
		public System.Windows.Forms.Timer timer3;
		/// <summary>
		/// Interval-mode timers: ITimerOn holds a silent interval lit, ITimerSpace is the gap
		/// before the next interval.
		/// </summary>
		private System.Windows.Forms.Timer ITimerOn;
		private System.Windows.Forms.Timer ITimerSpace;
		public System.Windows.Forms.Timer timerCatch;
		public string strInitFile;
		/// <summary>
		/// Results file target; Init also derives the trial-by-trial .dat name from it.
		/// </summary>
		public FileInfo outfile;
		public StreamWriter output;
		public StreamWriter iwriter;
        public bool bSingleScreen = false;
		#endregion
		#region Internal Variables
        private System.Drawing.Rectangle destination = new System.Drawing.Rectangle();
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Tag of the last pressed button, kept so timer3 can score it once playback has finished.
		/// </summary>
		private string strButton;
		private int Mode    = NORMAL;
		/// <summary>
		/// Set only by InitInterval; selects forced-choice interval presentation instead of single
		/// tones.
		/// </summary>
		private bool bInterval = false;
		/// <summary>
		/// Counted in CheckReversals up to ar.Reversals and reset on each step-size change and each
		/// new stimulus.
		/// </summary>
		private int nReversals = 0;
		/// <summary>
		/// nGameCount and nGameCorrect collect answers until nGameDelay is reached, then the game
		/// is stepped and both reset.
		/// </summary>
		private int nGameCount = 0;
		private int nGameDelay = 0;
		private int nGameCorrect = 0;
		/// <summary>
		/// True while a press is accepted as an answer; cleared when a press is taken or the answer
		/// window times out.
		/// </summary>
		public bool bButtons = true;
		private bool bFirst = true;
		/// <summary>
		/// Play failures alternate: the first only sets this false, a second in a row shows an
		/// error and sets it back to true.
		/// </summary>
		private bool bCheck = true;
        /// <summary>
        /// False from StartStar until WriteResults runs, so closing the form writes results only if
        /// they were not yet written.
        /// </summary>
        private bool Summary = true;
		public WavePlayer player = new WavePlayer();
		/// <summary>
		/// Pool of interval indices drawn without replacement in DoInterval and refilled when
		/// nearly empty.
		/// </summary>
		private ArrayList IntervalList;
		/// <summary>
		/// Stimuli chosen for masked retest; listNoise holds a noise loaded for each one, matched
		/// later by frequency.
		/// </summary>
		private ArrayList listMasking;
		private ArrayList listNoise;
		/// <summary>
		/// Counts positive returns since the last catch trial or new stimulus; reaching 5 forces a
		/// catch trial.
		/// </summary>
		private int nCatchCount = 0;
		#endregion
		#region Constructors
		public StarAudio(bool SingleScreen)
		{
            // The player is opened first; if that fails, a message is shown and nothing else in
            // the constructor runs.
            if (!player.Open())
            {
                MessageBox.Show(res, "Unable to open sound card!", "Audio Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            bSingleScreen = SingleScreen;
            // A two-screen setup places the form at a fixed offset and maximizes it; single-screen
            // uses a normal window.
            if (!bSingleScreen)
            {
                this.Location = new System.Drawing.Point(1020, -4);
                this.WindowState = FormWindowState.Maximized;
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
                this.WindowState = FormWindowState.Normal;
            }
			InitializeComponent();
            // The game panel takes 70% of the form's width and height and starts 28% across; a
            // 1000-pixel-wide form gives a 700-wide panel at left 280.
            this.panelgame.Width = (int)(this.Width * 0.7);
            this.panelgame.Height = (int)(this.Height * 0.7);
            this.panelgame.Left = (int)(this.Width * 0.28);
            this.panelgame.Top = 4;
			// Init vars
			run = new Run();
			ar = new AR();
			// Closing is hooked here so that results and writers are handled however the form is
			// closed.
			this.Closing += new CancelEventHandler(Star_Closing);
		}
		#endregion
		#region Windows designer cruft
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StarAudio));
            this.panelgame = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelgame
            // 
            this.panelgame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelgame.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelgame.Location = new System.Drawing.Point(32, 8);
            this.panelgame.Name = "panelgame";
            this.panelgame.Size = new System.Drawing.Size(744, 500);
            this.panelgame.TabIndex = 1;
            // 
            // StarAudio
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(792, 702);
            this.ControlBox = false;
            this.Controls.Add(this.panelgame);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "StarAudio";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Star";
            this.ResumeLayout(false);

		}
		#endregion
		#endregion
        private void Draw()
        {
            // Does nothing until SetupGame has created a game; the game draws at the panel's
            // screen position.
            if (game != null)
                game.Draw(this.PointToScreen(panelgame.Location));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw();
        }
		#region Init Functions
		/// <summary>
		/// Order matters: buttons and first game, optional append read, stimuli, results screen
		/// (which plots run.Stims and run.PreviousStims), interval setup (which trims the built
		/// stimulus buffers), tracker settings, timers and the .dat writer, then res.Start decides
		/// whether the test runs.
		/// </summary>
		public void Init()
		{
            player.Init();
            Show();
            InitTestSpace();
            // In append mode the previous results file is parsed before InitResultScreen so its
            // thresholds can be plotted.
            if (mainmenu.chkAppend.Checked)
            {
                if (!ReadResultFile())
                    MessageBox.Show(res, "There was an error reading the results file!");
            }
            InitStims();
            InitResultScreen();
            if (mainmenu.def.bInterval)
                InitInterval();
            res.Update();
			// Init vars
			ar.nStepSize				= mainmenu.def.nSecondaryStep;
			ar.StdErrVal				= mainmenu.def.dwStdErrVal;
			ar.PrimaryReversals			= mainmenu.def.nChangeReversals;
			ar.Mode						= mainmenu.def.nStopMode;
			ar.NumOfReversals 			= mainmenu.def.nStopReversals;
			nGameDelay					= mainmenu.def.nGameDelay;
			// Init Timers
			timer						= new System.Windows.Forms.Timer();
			timer.Interval				= mainmenu.def.nTimer;
			timer.Tick					+= new EventHandler(timer_Tick);
			timer2						= new System.Windows.Forms.Timer();
			timer2.Interval				= mainmenu.def.nDelay;
			timer2.Tick 				+= new EventHandler(timer2_Tick);
			timerCatch					= new System.Windows.Forms.Timer();
			timerCatch.Interval			= mainmenu.def.nCatchLength;
			timerCatch.Tick 			+= new EventHandler(timerCatch_Tick);

            timer3 = new System.Windows.Forms.Timer();
			timer3.Interval				= 100;
			timer3.Tick 				+= new EventHandler(timer3_Tick);

			
			// The .dat name swaps ".txt" for ".dat", so "res.txt" becomes "res.dat", or appends
			// it, so "res" becomes "res.dat".
			string strFilename = outfile.FullName;
			if (strFilename.IndexOf(".txt") > 0)
				strFilename = strFilename.Replace(".txt", ".dat");
			else
				strFilename += ".dat";

		    // Overwrites any earlier .dat file; AutoFlush puts each trial line on disk as soon as
		    // it is written.
		    iwriter						= new StreamWriter(strFilename, false);
			iwriter.AutoFlush			= true;
			iwriter.WriteLine("HAL trial by trial");
			iwriter.WriteLine(string.Empty);
			iwriter.WriteLine("SUBJECT DATA");
			iwriter.WriteLine(mainmenu.txtName.Text);
			iwriter.WriteLine(mainmenu.txtBirth.Text);
			iwriter.WriteLine(mainmenu.cmbGender.Text);
			iwriter.WriteLine(mainmenu.txtGroup.Text);
			iwriter.WriteLine(mainmenu.txtId.Text);
			iwriter.WriteLine(strInitFile);
			iwriter.WriteLine(DateTime.Now.ToShortDateString());
			iwriter.WriteLine(DateTime.Now.ToShortTimeString());
			iwriter.WriteLine(string.Empty);
			// Column header for the rows WriteRes and Skip write: frequency, level, pressed
			// button, desired response, outcome.
			iwriter.WriteLine("Stim,Level,Actual,Desired,Correct");
			
			// If the results window declines to start, both windows close and Star_Closing shows
			// the main menu again.
			if (res.Start())
				StartStar();
			else
			{
				res.Close();
				this.Close();
			}
		}
		public string GetCal()
		{
			return mainmenu.GetCal();
		}
        /// <summary>
        /// Replaces the current game with a new one loaded from Feedback[nGame] in the feedback
        /// folder, sized to the panel.
        /// </summary>
        private void SetupGame(int nGame)
        {
            game = new StarGame.Game();
            game.SetPanel(panelgame);
            game.SetSize(panelgame.Size);
            game.LoadGame(mainmenu.def.strFeedbackDir, (string)mainmenu.def.Feedback[nGame]);
            Draw();
        }
		private void InitTestSpace()
		{
			// Without a definition nothing is drawn and no buttons are added.
			if (mainmenu.def == null)
				return;
		    if (mainmenu.def.Feedback.Count > 0)
                SetupGame(0);
            DrawButtons(mainmenu.def.Buttons);
		}
        /// <summary>
        /// Adds every button except "repeat" (any case) and numbers them from 1 in Tag; that Tag is
        /// the answer compared with "1" in single-tone mode. Buttons left at (0,0) are placed along
        /// the bottom, the i-th at x = 10 + i·width, so 75-wide buttons start at 85, 160 and so on.
        /// </summary>
        private void DrawButtons(ArrayList Buttons)
        {
            int i = 1;
            foreach (Button b in Buttons)
            {
                if (b.Text.ToLower() != "repeat")
                {
                    if (b.Location.X == 0 && b.Location.Y == 0)
                        b.Location = new System.Drawing.Point(10 + i * b.Width, this.Height - b.Height);
                    b.Click += new System.EventHandler(Button_Click);
                    b.KeyPress += new KeyPressEventHandler(b_KeyPress);
                    b.Tag = i.ToString();
                    this.Controls.Add(b);
                    i++;
                }
            }
        }
		/// <summary>
		/// Previous stimuli with a positive threshold are plotted with zero error and zero
		/// reversals.
		/// </summary>
		private void InitResultScreen()
		{
			// Prepare results screen
			res						= new StarResults();
			res.Star				= this;
			res.Show();
			res.Format();
			res.FillList(run.Stims);
			res.CreateSurfaces();
			res.Update();
			foreach(Stim s in run.PreviousStims)
			{
				if (s.fThreshold > 0)
					res.AddAudPoint(s, 0, 0);
			}
		}
		/// <summary>
		/// Builds one cloned stimulus per method per primary stimulus, method-major, so 2 methods
		/// and 3 stimuli give 6 entries. CreateStim fills each buffer through the ref argument. Any
		/// exception is shown and not rethrown, leaving run.Stims with whatever was added before
		/// it.
		/// </summary>
		private void InitStims()
		{
			try
			{
				// Organize order of trials by method and freq
				Stim current;
				foreach (int i in mainmenu.def.Methods)
				{
					foreach (Stim s in mainmenu.def.PrimaryStims)
					{
						current				= s.Clone();
						current.strEar		= s.strEar;
						current.nMethod 	= i;
						current.nFreq		= s.nFreq;
						current.buffer		= new WaveLib.WaveBuffer();
						mainmenu.CreateStim(ref current);
						current.buffer.AmplificationType = current.AmpType;
						run.Stims.Add(current);
					}
				}
				// Randomize start order
				if (mainmenu.def.bRandom)
				{
					// Draws random indices and keeps only unseen ones until each index 0..Count-1
					// appears once, giving a permutation; an empty list leaves it empty.
					run.RandomOrder				= new System.Collections.ArrayList();
					System.Random rand			= new System.Random(DateTime.Now.Millisecond);
					int nRand;
					while (run.RandomOrder.Count < run.Stims.Count)
					{
						nRand = rand.Next(run.Stims.Count);
						if (run.RandomOrder.IndexOf(nRand) < 0)
							run.RandomOrder.Add(nRand);
					}
				}
                // GetNextStim sets the step type to 1 for each stimulus, so this value only holds
                // before the first one.
                run.nStepType = 0;
				run.nStepSize = mainmenu.def.nInitialStep;
			}
			catch (Exception e)
			{
				MessageBox.Show("Error in Stimulus Initialization: " + e.Message + ".  Please check your .def file and .wav files", "Parse Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}
		/// <summary>
		/// The last button is not an interval, so with 3 buttons nAlt is 2 and the 100-entry list
		/// reads 0,1,0,1,…, giving each interval an equal share. Every stimulus buffer is set to
		/// the interval length so a tone fits its slot.
		/// </summary>
		private void InitInterval()
		{
			// Create interval stuff
			bInterval							= true;
			ITimerOn							= new System.Windows.Forms.Timer();
			ITimerOn.Interval					= mainmenu.def.nIntervalLen;
			ITimerOn.Tick						+= new EventHandler(ITimerOn_Tick);
			ITimerSpace							= new System.Windows.Forms.Timer();
			ITimerSpace.Interval				= mainmenu.def.nIntervalSpace;
			ITimerSpace.Tick					+= new EventHandler(ITimerSpace_Tick);
			int nAlt							= mainmenu.def.Buttons.Count - 1;
			IntervalList						= new ArrayList();
			int n								= 0;
			for (int i = 0; i < 100; i++)
			{
				IntervalList.Add(n++);
				if (n == nAlt)
					n = 0;
			}
			int nInterval						= mainmenu.def.nIntervalLen;
			foreach (Stim s in run.Stims)
			{
				s.buffer.SetLength(nInterval);
			}
		}
		#endregion

		#region Exit Functions
		/// <summary>
		/// Steps: close the .dat writer, write results if the test did not finish, close the
		/// results writer, stop timers and the player, and finally show the main menu even if
		/// stopping throws; errors in each step are swallowed.
		/// </summary>
		private void Star_Closing(object sender, CancelEventArgs e)
		{
			if (iwriter != null)
			{
				try
				{
					iwriter.Flush();
					iwriter.Close();
				}
				catch (Exception) {}
			}
			if (!Summary)  
				WriteResults();
			if (output != null)
			{
				try
				{
					output.Close();
				}
				catch (Exception) {}
			}
			try
			{
				timer.Stop();
				timer2.Stop();
				timer3.Stop();
				player.Stop();
				player.Close();
				player.Dispose();
				System.GC.Collect();
			}
			catch (Exception)
			{
			}
			finally
			{
				mainmenu.Show();
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// A press while answers are closed is not scored; in single-tone mode, if a presentation
		/// is pending, timer2 is restarted so the next tone waits a full interval after the press.
		/// </summary>
		private void Button_Click(object sender, System.EventArgs e)
		{
			if (!bButtons && !player.ibolArscRunning)
			{
				// This will force a re-click if the sound is still playing
				if (!bInterval)
				{
					if (timer2.Enabled)
					{
						timer2.Stop();
						timer2.Start();
					}
				}
			}
			else
			{
				timer.Stop();
				timerCatch.Stop();
				// Pressing ends the answer window and any catch timeout, and the pressed button's
				// Tag is kept for later scoring.
				Button b		= (Button)sender;
				strButton		= (string)b.Tag;
				if (bButtons && player.ibolArscRunning && !bInterval)
				{
					bButtons		= false;
					timer3.Start();
				}
				else
				{
					bButtons		= false;
					if (!bInterval)
					{
                        // Outside ibolArscRunning, the first signal's status still decides whether
                        // scoring can happen now or must wait for timer3; a catch trial plays
                        // nothing, so its press is scored at once.
                        if (run.CatchTrial || player.Signals[0].Status == WaveBuffer.WaveStatus.Done)
							CheckButton(strButton);
						else
							timer3.Start();
					}
					else
					{
						// In interval mode the answer is the button's 0-based position in
						// def.Buttons, matching the interval index stored as the desired response;
						// the first button gives "0".
						strButton = mainmenu.def.Buttons.IndexOf(b).ToString();
						CheckIntervalButton(strButton);
					}
				}
			}
		}
		/// <summary>
		/// Catch trials do not reach the tracker: a press other than the desired one (including the
		/// "Catch" timeout) counts in nCatches, a matching one in nFalse. The level added for the
		/// catch presentation is removed so Levels again matches Responses.
		/// </summary>
		private void CheckButton(string strButton)
		{
			nGameCount++;
			if (run.CatchTrial)
			{
				if (run.CurrentStim.strDesiredResponse != strButton)
					run.nCatches++;
				else if (run.CurrentStim.strDesiredResponse == strButton)
					run.nFalse++;
				run.Levels.RemoveAt(run.Levels.Count - 1);
			}
			else
			{
				// A normal trial is scored only when exactly one level is pending past the
				// recorded responses, e.g. 5 levels for 4 responses; otherwise the stimulus is
				// presented again without scoring.
				if (run.Levels.Count != ar.Responses.Count + 1)
				{
					timer2.Stop();
					timer2.Start();
					return;
				}
				Action a;
				if (run.CurrentStim.strDesiredResponse == strButton)
				{
					WriteRes("{0},{1},{2},{3},{4}", run.CurrentStim.nFreq, run.nCurrentLevel, strButton, run.CurrentStim.strDesiredResponse, "Correct");
					a			= EvaluateResponse(true);
					// The first correct answer while in step type 1 at the initial step size
					// switches to the primary step size.
					if (run.nStepSize == mainmenu.def.nInitialStep && run.nStepType == 1)
					    run.nStepSize = mainmenu.def.nPrimaryStep;
					nGameCorrect++;
				}
				else
				{
					WriteRes("{0},{1},{2},{3},{4}", run.CurrentStim.nFreq, run.nCurrentLevel, strButton, run.CurrentStim.strDesiredResponse, "Incorrect");
					a			= EvaluateResponse(false);
				}
				// Complete handles the game step and next presentation itself, so the rest of this
				// method is skipped.
				if (a == Action.Complete)
				{
					Complete();
					return;
				}
				else if (a == Action.NStepSizeChange || a == Action.PStepSizeChange)
				{
					// A step-size change discards the recorded threshold levels and reversal count
					// and moves to the next step type; type 2 is where CheckReversals starts
					// recording levels.
					run.CalcLevels.Clear();
					nReversals = 0;
					run.nStepType++;
					run.nStepSize = mainmenu.def.nSecondaryStep;
				}
				// PStepSizeChange lowers the level like PositiveReturn, and NStepSizeChange raises
				// it like NegativeReturn.
				if (a == Action.PositiveReturn || a == Action.PStepSizeChange)
					PositiveReturn();
				else if (a == Action.NegativeReturn || a == Action.NStepSizeChange)
					NegativeReturn();
			}
			res.ShowResponses(ar.Responses, run.Levels);
			res.ShowStdErr(ar.standardError);
			if (nGameCount >= nGameDelay)
			{
				// Type 0 steps the game once per correct answer in the batch, any other type once
				// per batch; with a delay of 3 and 2 correct answers, type 0 steps twice.
				if (mainmenu.def.nGameDelayType == 0)
				{
					for (int i = 0; i < nGameCorrect; i++)
						StepGame();
				}
				else
					StepGame();
				nGameCount = 0;
				nGameCorrect = 0;
			}
			Random rand = new Random(DateTime.Now.Millisecond);
			// Rounding NextDouble gives 0 or 1, so the gap is nDelay or nDelay + nJitter; 1000 and
			// 500 give 1000 or 1500 ms.
			double r = System.Math.Round(rand.NextDouble(), 0);
			timer2.Interval = (int)(mainmenu.def.nDelay + (r * mainmenu.def.nJitter));
			timer2.Start();
		}
		/// <summary>
		/// Same scoring as CheckButton for interval answers, without catch trials or the
		/// pending-level check; here the jitter is not rounded, so r = 0.37 with 1000 and 500 gives
		/// 1185 ms.
		/// </summary>
		private void CheckIntervalButton(string strButton)
		{
			nGameCount++;
			Action a;
			if (run.CurrentStim.strDesiredResponse == strButton)
			{
				a			= EvaluateResponse(true);
				WriteRes("{0},{1},{2},{3},{4}", run.CurrentStim.nFreq, run.nCurrentLevel, strButton, run.CurrentStim.strDesiredResponse, "Correct");
				if (run.nStepSize == mainmenu.def.nInitialStep && run.nStepType == 1)
					run.nStepSize = mainmenu.def.nPrimaryStep;
				nGameCorrect++;
			}
			else
			{
				a			= EvaluateResponse(false);
				WriteRes("{0},{1},{2},{3},{4}", run.CurrentStim.nFreq, run.nCurrentLevel, strButton, run.CurrentStim.strDesiredResponse, "Incorrect");
			}
			if (a == Action.Complete)
			{
				Complete();
				return;
			}
			else if (a == Action.NStepSizeChange || a == Action.PStepSizeChange)
			{
				run.CalcLevels.Clear();
				run.nStepType++;
				nReversals = 0;
				run.nStepSize = mainmenu.def.nSecondaryStep;
			}
			if (a == Action.PositiveReturn || a == Action.PStepSizeChange)
				PositiveReturn();
			else if (a == Action.NegativeReturn || a == Action.NStepSizeChange)
				NegativeReturn();
			res.ShowResponses(ar.Responses, run.Levels);
			res.ShowStdErr(ar.standardError);
			if (nGameCount >= nGameDelay)
			{
				if (mainmenu.def.nGameDelayType == 0)
				{
					for (int i = 0; i < nGameCorrect; i++)
						StepGame();
				}
				else
					StepGame();
				nGameCount = 0;
				nGameCorrect = 0;
			}
			Random rand = new Random(DateTime.Now.Millisecond);
			double r = rand.NextDouble();
			timer2.Interval = (int)(mainmenu.def.nDelay + (r * mainmenu.def.nJitter));
			timer2.Start();
		}
		private void WriteRes(string astrFormat, params object[] aobj_)
		{
			// Logging is skipped once the writer is missing or its stream can no longer be
			// written, e.g. after closing.
			if (iwriter == null)
				return;
			if (!iwriter.BaseStream.CanWrite)
				return;
			iwriter.WriteLine(astrFormat, aobj_);
		}
		private void StepGame()
		{
			// When the current game reports it cannot step further, the next feedback game is
			// loaded, wrapping from the last to the first; with 3 games, game 2 goes to game 0.
			if (!game.StepGame(this.PointToScreen(panelgame.Location)))
			{
				run.nCurrentGame++;
                if (run.nCurrentGame == mainmenu.def.Feedback.Count)
					run.nCurrentGame = 0;
				SetupGame(run.nCurrentGame);
			}
		}
		private Action EvaluateResponse(bool b)
		{
			return ar.AddResponse(b, run.nCurrentLevel);
		}
		/// <summary>
		/// Advances the game as scoring does, then ends the current stimulus: in NORMAL mode it
		/// moves to the next stimulus, or into masking if CheckForMasking finds any; in MASKING
		/// mode Masking reruns or advances. When nothing is left, results are written, timers and
		/// player stop and signals 0–2 are cleared.
		/// </summary>
		private void Complete()
		{
			if (nGameCount >= nGameDelay)
			{
				if (mainmenu.def.nGameDelayType == 0)
				{
					for (int i = 0; i < nGameCorrect; i++)
						StepGame();
				}
				else
					StepGame();
				nGameCount = 0;
				nGameCorrect = 0;
			}
			if (Mode == NORMAL)
			{
				if (!GetNextStim())
				{
					// Hold on to this code, as the masking system is not perfect yet, this will allow
					// the automatic checking for masking.
					if (CheckForMasking())
					{
						Mode = MASKING;
						run.CurrentStim = (Stim) listMasking[0];
						StartMasking();
						timer2.Start();
					}
					else
					{
						res.Done();
                        WriteResults();
						MessageBox.Show(res, "Test Complete", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
						bButtons = false;
						timer.Stop();
						timer.Enabled = false;
						timer2.Stop();
						timer.Enabled = false;
						timer3.Stop();
						timer.Enabled = false;
						player.Stop();
						player.Signals[0] = null;
						player.Signals[1] = null;
						player.Signals[2] = null;
					}
				}
				else
					timer2.Start();
			}
			else
			{
				if (Masking())
					timer2.Start();
				else
				{
					res.Done();
					WriteResults();
					MessageBox.Show(res, "Test Complete", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
					bButtons = false;
					timer.Stop();
					timer.Enabled = false;
					timer2.Stop();
					timer.Enabled = false;
					timer3.Stop();
					timer.Enabled = false;
					player.Stop();
					player.Signals[0] = null;
					player.Signals[1] = null;
					player.Signals[2] = null;
				}
			}
		}
		/// <summary>
		/// A positive return lowers the level and counts toward the forced catch trial.
		/// </summary>
		private void PositiveReturn()
		{
			run.nHits++;
			run.bCurrentResponse		= true;
			run.strAction				= "+";
			bFirst						= false;
			nCatchCount++;
			DecreaseLevel();
		}
		private void NegativeReturn()
		{
			run.bCurrentResponse		= false;
			run.strAction				= "-";
			IncreaseLevel();
		}

		/// <summary>
		/// The check looks at the two levels before the one just presented, i.e. presentations
		/// already scored.
		/// </summary>
		private void DecreaseLevel()
		{
			run.nCurrentLevel			-= run.nStepSize;
            // Levels at or below -20 are pulled back to -15, the floor GetLevel also enforces; if
            // the two previous presentations were already at -15, the threshold is set to -15
            // (also when no final-phase level was gathered yet) and the stimulus is completed.
            if (run.nCurrentLevel <= -20)
			{
               run.nCurrentLevel        = -15;
				if (run.Levels.Count >= 3 && (int)run.Levels[run.Levels.Count - 2] == -15 && (int)run.Levels[run.Levels.Count - 3] == -15)
				{
                    run.CalcLevels.Clear();
                    run.CalcLevels.Add(-15);
					Complete();
				}
			}
		}
		/// <summary>
		/// The ceiling is the smaller of the calibration value (truncated) and def.nMaxLevel; with
		/// 95.6 and 90 it is 90, so 85 + 10 is held at 90. If the two earlier presentations were
		/// also at the ceiling, the threshold is recorded as ceiling + 10 (here 100) and the
		/// stimulus ends.
		/// </summary>
		private void IncreaseLevel()
		{
			int nMaxLevel				= (int) mainmenu.CalDb;
			if (mainmenu.CalDb > mainmenu.def.nMaxLevel) nMaxLevel = mainmenu.def.nMaxLevel;     
			run.nCurrentLevel			+= run.nStepSize;
			if (run.nCurrentLevel > nMaxLevel)
			{
				run.nCurrentLevel		= nMaxLevel;
				// If the last 2 trials are at the largest allowable, this is unstestable, else complete at max
				if (run.Levels.Count >= 3 && (int)run.Levels[run.Levels.Count - 2] == nMaxLevel && (int)run.Levels[run.Levels.Count - 3] == nMaxLevel)
				{
                    run.CalcLevels.Clear();
					run.CalcLevels.Add(nMaxLevel + 10);
				    Complete();
				}
			}
		}
		private void StartStar()
		{
            // Marks results as unwritten so closing mid-test still writes them.
            Summary = false;
			// Blocks the UI thread for two seconds before the first presentation.
			System.Threading.Thread.Sleep(2000);
			try
			{
				if (GetNextStim())
				{
					res.ShowStatus("Working");
					GetThreshold();
				}
			}
			catch(Exception e)
			{
				// On any startup error the form closes, and Star_Closing then writes results and
				// shows the menu.
				MessageBox.Show("Error: " + e.Message);
				mainmenu.Show();
				this.Close();
			}
		}
		/// <summary>
		/// First finishes the current stimulus when the level is above -100: stores its responses
		/// and levels, sets the threshold to the mean of the recorded levels (30, 35, 40 give 35),
		/// plots it unless skipped and advances. Then it picks the next stimulus in list or random
		/// order and resets all per-stimulus state; false means the list is exhausted.
		/// </summary>
		private bool GetNextStim()
		{
			nCatchCount = 0;
			if (run.nCurrentLevel > -100)
			{
				Stim s				 		= run.CurrentStim;
				s.Responses					= ar.Responses;
				s.Levels					= run.Levels;
				// NOTE: This is here for the masking procedure, so that each stimulus carries with it all necessary information
				SetMethod(s.nMethod);
				// Set previous stimulus threshold
				float fThreshold				= 0;
				int c = 0;
				for (; c < run.CalcLevels.Count; c++)
				{
					fThreshold += (int)run.CalcLevels[run.CalcLevels.Count - 1 - c];
				}
				s.fThreshold					= fThreshold / run.CalcLevels.Count;
				if (!s.bSkipped)
					res.AddAudPoint(s, ar.standardError, nReversals);
				// Removing and reinserting at the same index keeps the stimulus in its place in
				// run.Stims.
				int n						= run.Stims.IndexOf(s);
				run.Stims.RemoveAt(n);
				run.Stims.Insert(n, s);
				run.nCurrentStim++;
			 	ar.Clear();
				int i = 0;
				// Waits at most 5 × 100 ms for the last tone to finish before switching buffers.
				while (player.Signals[0].Status != WaveBuffer.WaveStatus.Done && i < 5)
				{
					System.Threading.Thread.Sleep(100);
					i++;
				}
			}
			if (run.Stims.Count <= run.nCurrentStim)
				return false;
			if (mainmenu.def.bRandom)
			{
				int n						= (int) run.RandomOrder[run.nCurrentStim];
				run.CurrentStim					= (Stim) run.Stims[n];
			}
			else
			{
				run.CurrentStim					= (Stim) run.Stims[run.nCurrentStim];
			}
			ar.Clear();
			run.Levels						= new System.Collections.ArrayList();
			run.CalcLevels.Clear();
            // Step type 1 with the initial step size lets the first correct answer switch to the
            // primary step.
            run.nStepType                   = 1;
			run.nStepSize					= mainmenu.def.nInitialStep;
			run.nCurrentLevel				= run.CurrentStim.nOrigin;
			run.nTrialCount					= 0;
			run.StdErr						= 5.0;
			run.bZeroed						= false;
			run.CatchTrial					= false;
			nReversals						= 0;
			// The player's first signal becomes the new stimulus's buffer, which PresentStim
			// plays.
			player.Signals[0]				= run.CurrentStim.buffer;
			ar.SetMethod(run.CurrentStim.nMethod);
			return true;
		}
		/// <summary>
		/// Maps method 1, 2, 3 to the 50%, 70% and 30% tracking targets; any other value leaves
		/// ar.Method unchanged.
		/// </summary>
		private void SetMethod(int n)
		{
			if (n == 1)
				ar.Method = ARMethod.Fifty;
			else if (n == 2)
				ar.Method = ARMethod.Seventy;
			else if (n == 3)
				ar.Method = ARMethod.Thirty;
		}
		private void GetThreshold()
		{
			// The first presentation expects the first numbered button.
			run.CurrentStim.strDesiredResponse		= "1";
			PresentStim(run.nCurrentLevel);
		}
		/// <summary>
		/// A level already pending without a response is overwritten rather than added, keeping
		/// Levels one longer than Responses while a trial is open. run.nCurrentLevel keeps the
		/// unclamped level; only the amplitude is clamped.
		/// </summary>
		private void PresentStim(int nLevel)
		{
			run.V2									= GetLevel(nLevel);
			if (run.Levels.Count > ar.Responses.Count)
				run.Levels[run.Levels.Count - 1] = nLevel;
			else
				run.Levels.Add(nLevel);
			run.nTrialCount++;
			run.nCurrentLevel						= nLevel;
			res.ShowCurrentLevel(run.CurrentStim, run.nCurrentLevel);
			if (!bInterval)
			{
   				DoNonInterval();
			}
			else if (bInterval)
			{
				DoInterval();
			}
		}
		/// <summary>
		/// Clamps the level to -15..def.nMaxLevel before conversion, so -30 is played as -15, then
		/// caps the amplitude at MaxAmplitude.
		/// </summary>
		private int GetLevel(int nLevel)
		{
            if (nLevel <= -15)
                nLevel = -15;
			if (nLevel > mainmenu.def.nMaxLevel)
				nLevel							= mainmenu.def.nMaxLevel;
			int nAmplitude								= mainmenu.GetV2(nLevel, run.CurrentStim.nFreq, run.CurrentStim.strEar);
			if (nAmplitude > mainmenu.MaxAmplitude)
				nAmplitude 							= mainmenu.MaxAmplitude;
			return nAmplitude;
		}
		private void DoNonInterval()
		{
			// A catch trial replaces the tone; the level stays recorded until CheckButton removes
			// it.
			if (DoCatchTrial())
				return;
			run.CatchTrial							= false;
			CheckReversals();
			run.CurrentStim.strDesiredResponse		= "1";
			// An answer is awaited from the tone's start; a press while it plays clears bButtons
			// and is scored by timer3, so no answer timeout is started for it.
			bButtons = true;
			if (player.Signals[0] != null)
			{
				player.Signals[0].SetLevel((int)run.V2);
				player.Signals[0].Play();
				// After the first failed Play the trial goes on silently; a second failure in a
				// row shows an error and returns without starting the answer window.
				if (!player.Play())
				{
					if (!bCheck)
					{
						MessageBox.Show(res, "Audio Error!");
						bCheck = true;
						bButtons = true;
						return;
					}
					bCheck = false;
				}
			}
			res.Update();
			if (bButtons)
				timer.Start();
		}
		private void DoInterval()
		{
			bButtons								= false;
			// The last button is not an interval; it is reset to the form colour while intervals
			// play.
			Button b								= (Button)mainmenu.def.Buttons[mainmenu.def.Buttons.Count - 1];
			b.BackColor								= this.BackColor;
			Random rand								= new Random(DateTime.Now.Millisecond);
			// Refills the pool once one entry or fewer remains. Drawing without replacement keeps
			// the intervals balanced, e.g. 50 zeros and 50 ones before a refill.
			if (IntervalList.Count <= 1)
			{
				int nAlt							= mainmenu.def.Buttons.Count - 1;
				int n								= 0;
				for (int i = 0; i < 100; i++)
				{
					IntervalList.Add(n++);
					if (n == nAlt)
						n = 0;
				}
			}
			int nRand								= rand.Next(IntervalList.Count);
			run.CatchTrial							= false;
			run.nInterval							= (int)IntervalList[nRand];
			run.nCurrentInterval					= 0;
			IntervalList.RemoveAt(nRand);
			CheckReversals();
			run.CurrentStim.strDesiredResponse		= run.nInterval.ToString();
			IntervalPlay();
		}
		/// <summary>
		/// Walks the interval buttons one at a time, lighting each: the target interval plays the
		/// tone and moves on through ITimerSpace, a silent one stays lit for ITimerOn. There are
		/// Buttons.Count − 1 intervals, or − 2 with bWaitForNextButton, so 4 buttons with that flag
		/// give intervals 0 and 1. After the last interval, answers open and the last button is
		/// lit.
		/// </summary>
		private void IntervalPlay()
		{
			int nBtn								= 1;
			if (mainmenu.def.bWaitForNextButton)
				nBtn++;
			if (run.nCurrentInterval < mainmenu.def.Buttons.Count - nBtn)
			{
				Button b							= (Button)mainmenu.def.Buttons[run.nCurrentInterval];
				b.BackColor							= Color.White;
				this.Update();
				if (run.nInterval == run.nCurrentInterval)
				{
					if (player.Signals[0] != null)
					{
						player.Signals[0].SetLevel((int)run.V2);
						player.Signals[0].Play();
						if (!player.PlaySingleSignal())
						{
							if (!bCheck)
							{
								MessageBox.Show(res, "Audio Error!");
								bCheck = true;
								bButtons = true;
								return;
							}
							bCheck = false;
						}
					}
					// The target button is dimmed once PlaySingleSignal returns.
					b.BackColor						= this.BackColor;
					this.Update();
					run.nCurrentInterval++;
					if (run.nCurrentInterval < mainmenu.def.Buttons.Count - nBtn)
						ITimerSpace.Start();
					else
						IntervalPlay();
				}
				else
				{
					this.Update();
					ITimerOn.Start();
				}
			}
			else
			{
				bButtons							= true;
				Button b							= (Button)mainmenu.def.Buttons[mainmenu.def.Buttons.Count - 1];
				b.BackColor							= Color.White;
			}
		}
		/// <summary>
		/// No catch trials with catches off, in interval mode, right after a catch when
		/// back-to-back is off, or at the floor right after a catch. Otherwise a catch happens when
		/// rand.Next(100) falls below nCatchFreq (20 gives 20 of 100 outcomes), when the level
		/// presented is exactly -15, or after 5 positive returns.
		/// </summary>
		private bool DoCatchTrial()
		{
			if (!mainmenu.def.bCatchTrial)
				return false;
			if (mainmenu.def.bInterval)
				return false;
			if (!mainmenu.def.bBackToBackCatch && run.CatchTrial)
				return false;
            if (run.nCurrentLevel <= -15 && run.CatchTrial)
			{
				return false;
			}
			Random rand								= new Random(DateTime.Now.Millisecond);
			int n									= rand.Next(100);
            // The last stored level is the one PresentStim just added, so this clause means the
            // current presentation is at -15.
            if (n < mainmenu.def.nCatchFreq || (run.nCurrentLevel <= -15 && (int)run.Levels[run.Levels.Count - 1] == -15) || nCatchCount == 5)
			{
				nCatchCount							= 0;
				res.ShowCatchTrial();
				run.CatchTrial						= true;
				// A catch plays nothing; answers are open and timerCatch scores "Catch" if no
				// press arrives.
				bButtons							= true;
				timerCatch.Start();
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// Runs on every presentation and counts up to ar.Reversals; only in step type 2 is the
		/// level recorded into CalcLevels, which GetNextStim averages into the threshold. With
		/// ar.Reversals 6, at most 6 levels are recorded per step phase.
		/// </summary>
		private void CheckReversals()
		{
            if (run.nStepType == 2 && nReversals < ar.Reversals)
			{
				run.CalcLevels.Add(run.nCurrentLevel);
				nReversals++;
				res.ShowReversals("Secondary", nReversals);
			}
			else if (nReversals < ar.Reversals)
			{
				nReversals++;
				res.ShowReversals("Primary", nReversals);
			}
		}
		#endregion

		#region Timer Callbacks
		/// <summary>
		/// The answer window expired: "abcdef" cannot match "1" or an interval index, so it scores
		/// as incorrect, or as a catch in a catch trial. If the results window is inactive, the
		/// three main timers are disabled instead.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			if (res.IsActive())
			{
				bButtons						= false;
				timer.Stop();
				CheckButton("abcdef");
			}
			else
				ModifyAllTimers(false);
		}
		/// <summary>
		/// Presents the stimulus at the current level, which scoring has already moved.
		/// </summary>
		private void timer2_Tick(object sender, EventArgs e)
		{
			if (res.IsActive())
			{
				timer2.Enabled					= false;
				timer2.Stop();
				PresentStim(run.nCurrentLevel);
			}
			else
				ModifyAllTimers(false);
		}
		/// <summary>
		/// Polls every 100 ms until the first signal is done, then scores the stored press.
		/// </summary>
		private void timer3_Tick(object sender, EventArgs e)
		{
			if (res.IsActive())
			{
				timer3.Stop();
				if (player.Signals[0].Status == WaveBuffer.WaveStatus.Done)
					CheckButton(strButton);
				else
					timer3.Start();
			}
			else
				ModifyAllTimers(false);
		}
		private void ModifyAllTimers(bool bStatus)
		{
			timer.Enabled					= bStatus;
			timer2.Enabled					= bStatus;
			timer3.Enabled					= bStatus;
		}
		/// <summary>
		/// No press came during the catch length; "Catch" differs from "1", so CheckButton counts
		/// it in nCatches.
		/// </summary>
		private void timerCatch_Tick(object sender, EventArgs e)
		{
			timerCatch.Stop();
			bButtons							= false;
			CheckButton("Catch");
		}
		/// <summary>
		/// A silent interval ended: all buttons are dimmed, then the next interval follows after
		/// the gap, or the answer phase starts if none is left.
		/// </summary>
		private void ITimerOn_Tick(object sender, EventArgs e)
		{
			ITimerOn.Stop();
			foreach (Button b in mainmenu.def.Buttons)
				b.BackColor						= this.BackColor;
			this.Update();
			run.nCurrentInterval++;
			int nBtn							= 1;
			if (mainmenu.def.bWaitForNextButton)
				nBtn++;
			if (run.nCurrentInterval < mainmenu.def.Buttons.Count - nBtn)
				ITimerSpace.Start();
			else
				IntervalPlay();
		}
		private void ITimerSpace_Tick(object sender, EventArgs e)
		{
			ITimerSpace.Stop();
			IntervalPlay();
		}
		#endregion

		#region Public Access
		/// <summary>
		/// Restarts the current stimulus from its origin level with fresh tracking and level
		/// history; timer2 brings the first presentation.
		/// </summary>
		public void Reset()
		{
                player.Stop();
                ar.Clear();
                run.Levels.Clear();
                run.CalcLevels.Clear();
                run.nStepType                   = 1;
                run.nStepSize = mainmenu.def.nInitialStep;
                run.nCurrentLevel = run.CurrentStim.nOrigin;
                run.nTrialCount = 0;
                run.StdErr = 5.0;
                run.bZeroed = false;
                run.CatchTrial = false;
                timerCatch.Stop();
                timer.Stop();
                timer3.Stop();
                timer2.Start();
		}
        public void Skip()
        {
            // Once the test is done there is nothing left to skip.
            if (!res.IsActive())
                return;
            timerCatch.Stop();
            timer2.Stop();
            timer3.Stop();
            timer.Stop();
            // A skipped stimulus is logged as "SKIPPED", not plotted by GetNextStim, and written
            // as SKIPPED in the results.
            run.CurrentStim.bSkipped = true;
            res.Skip(run.CurrentStim);
            iwriter.WriteLine("{0},{1},{2},{3},{4}", run.CurrentStim.nFreq, run.nCurrentLevel, strButton, run.CurrentStim.strDesiredResponse, "SKIPPED");
            Complete();
        }
		/// <summary>
		/// Reads a results file in WriteResults' layout: skip to SUBJECT DATA, read the five
		/// subject lines (the values are not used), skip to RESULTS, then parse one block per
		/// stimulus until SUMMARY. Any error closes the reader, shows a message and returns false.
		/// </summary>
		private bool ReadResultFile()
		{
			FileInfo f					= new FileInfo(mainmenu.txtResultFile.Text);
			if (!f.Exists)
				return false;
			StreamReader sr					= null;
			try
			{
				run.PreviousStims			= new ArrayList();
				sr							= new StreamReader(mainmenu.txtResultFile.Text);
				string s					= sr.ReadLine();
				while (s.Trim() != "SUBJECT DATA")
					s = sr.ReadLine();
				string strSubjId			= sr.ReadLine();
				string strBirthday			= sr.ReadLine();
				string strGender			= sr.ReadLine();
				string strGroup				= sr.ReadLine();
				string strId				= sr.ReadLine();
				s							= sr.ReadLine().Trim();
				while (s != "RESULTS")
					s						= sr.ReadLine().Trim();
				s							= sr.ReadLine();
				char[] cDiv1				= {'\t', ' '};
				char[] cDiv2				= {'\t', ':', '='};
				string[] strArray;
				Stim stim;
				string strMethod;
				int nResponse;
				while (s != null && s != "SUMMARY")
				{
					// "Ear: left\t Method: 50%\t Frequency: 1000" splits on tab, colon and '='
					// into "Ear", " left", " Method", " 50%", " Frequency", " 1000", so parts 1, 3
					// and 5 hold the values; int.Parse accepts the leading space.
					strArray			= s.Split(cDiv2, 6);
					stim				= new Stim();
					stim.strEar			= strArray[1].Trim();
					strMethod			= strArray[3].Trim();
					if (strMethod == "70%")
						stim.nMethod		= 2;
					else if (strMethod == "30%")
						stim.nMethod		= 3;
					else
						stim.nMethod		= 1;
					stim.nFreq			= int.Parse(strArray[5]);
					// Read next header
					s					= sr.ReadLine();
					nResponse			= -1;
					s					= sr.ReadLine();
					// Response lines are read until one contains "Threshold" or "SKIPPED"; each is
					// "response level", with 1 meaning a correct response.
					stim.bSkipped		= s.IndexOf("SKIPPED") >= 0;
					while (s.IndexOf("Threshold") < 0 && !stim.bSkipped)
					{
						strArray		= s.Split(cDiv1, 2);
						nResponse		= int.Parse(strArray[0]);
						if (nResponse == 1)
							stim.Responses.Add(true);
						else
							stim.Responses.Add(false);
						stim.Levels.Add(int.Parse(strArray[1]));
						s				= sr.ReadLine();
						stim.bSkipped	= s.IndexOf("SKIPPED") >= 0;
					}
					// "Threshold = 42" splits into "Threshold " and " 42".
					strArray			= s.Split(cDiv2, 2);
					// The threshold is written as a whole number ("0" format), so int.Parse reads it.
					if (!stim.bSkipped)
						stim.fThreshold	= int.Parse(strArray[1]);
					
					// Skips the blank line after the threshold and reads the next block header or
					// "SUMMARY".
					s					= sr.ReadLine();
					s					= sr.ReadLine().Trim();
					run.PreviousStims.Add(stim);
				}
				sr.Close();
				// Keeps a copy of the read file with ".old" added, replacing any earlier copy.
				FileInfo f2				= new FileInfo(f.FullName + ".old");
				if (f2.Exists)
					f2.Delete();
				f.CopyTo(f.FullName + ".old", true);
			}
			catch (Exception e)
			{
				if (sr != null)
					sr.Close();
				MessageBox.Show(res, "Error processing append file: " + e.Message);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Previous stimuli not retested (no current stimulus with the same frequency and ear) are
		/// added first. The file is then rewritten with subject data, calibration, a stimulus list
		/// (left ears, then right), one response block per stimulus and a summary table. Summary is
		/// set even when writing fails, so closing does not try again.
		/// </summary>
		private void WriteResults()
		{
			try
			{
				// Here is where we attach old stims
				if (run.PreviousStims != null)
				{
					foreach (Stim s in run.PreviousStims)
					{
						bool bFound = false;
						foreach (Stim s2 in run.Stims)
						{
							if (s.nFreq == s2.nFreq)
							{
								if (s.strEar == s2.strEar)
									bFound = true;
							}
						}
						if (!bFound)
							run.Stims.Add(s);
					}
				}
				// Start the output
				output					= new StreamWriter(outfile.FullName, false);
				output.AutoFlush		= true;
				output.WriteLine("HAL Results");
				output.WriteLine(string.Empty);
				output.WriteLine("SUBJECT DATA");
				output.WriteLine(mainmenu.txtName.Text);
				output.WriteLine(mainmenu.txtBirth.Text);
				output.WriteLine(mainmenu.cmbGender.Text);
				output.WriteLine(mainmenu.txtGroup.Text);
				output.WriteLine(mainmenu.txtId.Text);
				output.WriteLine(strInitFile);
				output.WriteLine(DateTime.Now.ToShortDateString());
				output.WriteLine(DateTime.Now.ToShortTimeString());
				output.WriteLine(string.Empty);
				output.WriteLine("Calibration: " + mainmenu.GetCal());
                output.WriteLine(string.Empty);
                output.WriteLine("TEST STIMULI");
                string strOutput;
                foreach (Stim s in run.Stims)
                {
                    // The ear match ignores case, so stimuli with other ear text are absent from
                    // this list but still appear under RESULTS.
                    if (s.strEar.ToLower() == "left")
                    {
                        if (!s.bMasking)
                        {
                            strOutput = string.Format("{0},{1},{2}", s.strEar, s.nMethod, s.nFreq);
                        }
                        else
                        {
                            strOutput = string.Format("{0},{1},{2},MASKED", s.strEar, s.nMethod, s.nFreq);
                        }
                        output.WriteLine(strOutput);
                    }
                }
                foreach (Stim s in run.Stims)
                {
                    if (s.strEar.ToLower() == "right")
                    {
                        if (!s.bMasking)
                        {
                            strOutput = string.Format("{0},{1},{2}", s.strEar, s.nMethod, s.nFreq);
                        }
                        else
                        {
                            strOutput = string.Format("{0},{1},{2},MASKED", s.strEar, s.nMethod, s.nFreq);
                        }
                        output.WriteLine(strOutput);
                    }
                }

				output.WriteLine(string.Empty);
				output.WriteLine("RESULTS");
				foreach (Stim s in run.Stims)
				{
					string strMethod		= string.Empty;
					if (s.nMethod == 1)
						strMethod			= "50%";
					else if (s.nMethod == 2)
						strMethod			= " 70%";
					else if (s.nMethod == 3)
						strMethod			= " 30%";
					// Method text "50%" has no leading space while " 70%" and " 30%" do;
					// ReadResultFile trims the split part before comparing.
					strOutput				= string.Format("Ear: {0}\t Method: {1}\t Frequency: {2}", s.strEar, strMethod, s.nFreq);
					output.WriteLine(strOutput);
					output.WriteLine("Response\t Level");
					int n					= 0;
					foreach (bool b in s.Responses)
					{
						if (b)
						{
							// A response with no matching level is written with "??".
							if (n < s.Levels.Count)
								strOutput		= string.Format("1\t {0}", s.Levels[n]);
							else
								strOutput		= "1\t ??";
						}
						else
						{
							if (n < s.Levels.Count)
								strOutput		= string.Format("0\t {0}", s.Levels[n]);
							else
								strOutput		= "0\t ??";
						}
						output.WriteLine(strOutput);
						n++;
					}
					if (s.bSkipped)
						strOutput				= string.Format("SKIPPED!");
					else
						strOutput				= string.Format("Threshold = {0}", s.fThreshold.ToString("0"));
					output.WriteLine(strOutput);
					output.WriteLine(string.Empty);
				}
				output.WriteLine("SUMMARY");
				output.WriteLine("Ear\tFreq\tThreshold\tMethod");
				foreach (Stim s in run.Stims)
				{
					if (s.bSkipped)
						strOutput					= string.Format("{0}\t{1}\t{2}\t{3}", s.strEar, s.nFreq, "SKIPPED", s.nMethod);
					else
						strOutput					= string.Format("{0}\t{1}\t{2}\t{3}", s.strEar, s.nFreq, s.fThreshold.ToString("###"), s.nMethod);
					output.WriteLine(strOutput);
				}
				output.WriteLine("ENDSUMMARY");
				output.Flush();
				output.Close();
			}
			catch (Exception)
			{
				MessageBox.Show(res, "Error writing results file!");
			}
            Summary = true;
		}
		
#region Masking
		/// <summary>
		/// Merges previous stimuli as WriteResults does, then compares each left/right pair at the
		/// same frequency (case-sensitive ear text). When their thresholds differ by 40 or more,
		/// the ear with the lower threshold is marked for masked retest; left 70 and right 20 marks
		/// the right ear. A noise is loaded for each marked stimulus, and indexing restarts at 0.
		/// </summary>
		private bool CheckForMasking()
		{
			if (run.PreviousStims != null)
			{
				foreach (Stim s in run.PreviousStims)
				{
					bool bFound						= false;
					foreach (Stim s2 in run.Stims)
					{
						if (s.nFreq == s2.nFreq)
						{
							if (s.strEar == s2.strEar)
								bFound				= true;
						}
					}
					if (!bFound)
						run.Stims.Add(s);
				}
			}
			listMasking					= new ArrayList();
			foreach (Stim s in run.Stims)
			{
				if (s.strEar == "left")
				{
					foreach (Stim s2 in run.Stims)
					{
						if (s2.strEar == "right")
						{
							if (s.nFreq == s2.nFreq)
							{
								if (Math.Abs(s.fThreshold - s2.fThreshold) >= 40)
								{
									if (s.fThreshold > s2.fThreshold)
									{
										s2.bMasking		= true;
										listMasking.Add(s2);
									}
									else
									{
										s.bMasking		= true;
										listMasking.Add(s);
									}
								}
							}
						}
					}
				}
			}
			if (listMasking.Count == 0)
				return false;
			listNoise					= new ArrayList();
			foreach (Stim s in listMasking)
			{
				NarrowBandNoise n		= new NarrowBandNoise();
				n.Load(s.nFreq, s.strEar);
				listNoise.Add(n);
			}
			run.nCurrentStim			= 0;
			return true;
		}
		/// <summary>
		/// Finishes a masked run: the new threshold is the mean of the last three recorded levels,
		/// or fewer if fewer exist; 50, 45, 55 give 50. If it exceeds the stored threshold by more
		/// than 4, that becomes the stored value and the same stimulus reruns with noise set from
		/// it. Otherwise the stimulus is plotted and the next masked one starts; false means none
		/// are left.
		/// </summary>
		private bool Masking()
		{
			Mode = MASKING;
			Stim s						= run.CurrentStim;
			s.Responses					= ar.Responses;
			s.Levels					= run.Levels;
			// NOTE: This is here for the masking procedure, so that each stimulus carries with it all necessary information
			SetMethod(s.nMethod);
			// Set previous stimulus threshold
			float fThreshold				= 0;
			int c = 0;
			int nMax = 3;
			if (run.CalcLevels.Count < 3)
				nMax = run.CalcLevels.Count;
			for (; c < nMax; c++)
			{
				fThreshold += (int)run.CalcLevels[run.CalcLevels.Count - 1 - c];
			}
			fThreshold				/= nMax;
			if (fThreshold > run.CurrentStim.fThreshold + 4)
			{
				run.CurrentStim.fThreshold		= fThreshold;
			}
			else
			{
				res.AddAudPoint(s, ar.standardError, nReversals);
				int nIndex					= listMasking.IndexOf(s);
				listMasking.RemoveAt(nIndex);
				listMasking.Insert(nIndex, s);
				run.nCurrentStim++;
				ar.Clear();
				int i						= 0;
				while (player.Signals[0].Status != WaveBuffer.WaveStatus.Done && i < 5)
				{
					System.Threading.Thread.Sleep(100);
					i++;
				}
				if (listMasking.Count <= run.nCurrentStim)
					return false;
				run.CurrentStim				= (Stim) listMasking[run.nCurrentStim];
			}
			return StartMasking();
		}
		/// <summary>
		/// Resets tracking as GetNextStim does and starts the noise on signal 1. The noise is
		/// picked by frequency; without a match the loop ends on the last loaded noise, and only an
		/// empty list gives null.
		/// </summary>
		private bool StartMasking()
		{
			ar.Clear();
			run.Levels						= new System.Collections.ArrayList();
			run.CalcLevels.Clear();
            run.nStepType                   = 1;
			run.nStepSize					= mainmenu.def.nInitialStep;
			run.nCurrentLevel				= run.CurrentStim.nOrigin;
			run.nTrialCount					= 0;
			run.StdErr						= 5.0;
			run.bZeroed						= false;
			run.CatchTrial					= false;
			player.Signals[0]				= run.CurrentStim.buffer;
			ar.SetMethod(run.CurrentStim.nMethod);
			
			NarrowBandNoise nbn				= null;
			for (int i = 0; i < listNoise.Count; i++)
			{
				nbn							= (NarrowBandNoise) listNoise[i];
				if (nbn.nFreq == run.CurrentStim.nFreq)
				{
					break;
				}
			}
			if (nbn == null)
			{
				MessageBox.Show("Error loading narrow band noise!");
				return false;
			}
			player.Signals[1]					= nbn.buf;
			// Noise level is threshold − 10, with results at or below 0 set to 5 and values above
			// the calibration set to it; 45 gives 35 and 8 gives 5. It is converted at 1000 Hz for
			// both ears and capped at MaxAmplitude.
			int n2								= (int)run.CurrentStim.fThreshold - 10;
			if (n2 <= 0)
				n2								= 5;
			else if (n2 > mainmenu.CalDb)
				n2								= (int)mainmenu.CalDb;
			int n								= mainmenu.GetV2(n2, 1000, "both");
            if (n > mainmenu.MaxAmplitude)
                n = mainmenu.MaxAmplitude;
			player.Signals[1].SetLevel(n);
			player.Signals[1].Play();
			player.Play();
			return true;
		}
		/// <summary>
		/// Marks every stimulus for masking, loads a noise for each and starts the masking phase,
		/// with timer2 bringing the first presentation.
		/// </summary>
		public void TestMasking()
		{
			player.Stop();
			Mode							= MASKING;
			MessageBox.Show("Starting Masking");
			listMasking						= new ArrayList();
			foreach (Stim s in run.Stims)
			{
				s.bMasking					= true;
				listMasking.Add(s);
			}
			listNoise						= new ArrayList();
			foreach (Stim s in listMasking)
			{
				NarrowBandNoise n			= new NarrowBandNoise();
				n.Load(s.nFreq, s.strEar);
				listNoise.Add(n);
			}
			Masking();
			MessageBox.Show("GO");
			timer2.Start();
		}
		#endregion
		#endregion

        /// <summary>
        /// Keyboard shortcuts on the response buttons, in either case: R resets the stimulus, S
        /// skips it, P pauses through the results window, C continues.
        /// </summary>
        private void b_KeyPress(object sender, KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                case 'R':
                case 'r':
                    Reset();
                    break;
                case 'S':
                case 's':
                    Skip();
                    break;
                case 'P':
                case 'p':
                    EventArgs ee = new EventArgs();
                    res.btnPause_Click(sender, ee);
                    break;
                case 'C':
                case 'c':
                    res.Continue();
                    break;
            }
        }
	}
}
