/*
 * Edits one Definitions object. DefToControls copies its fields into every tab, and ControlsToDef
 * reads them back just before Save writes the file through the reflection-based writer at the end.
 * The list tabs (primary, secondary, paired, feedback, buttons) edit def's own lists directly.
 * After each add, update, remove or move, Refill rebuilds the whole ListView, so a view index
 * always equals the list index. The Primary and Secondary slots are driven by the Slots table: up
 * to eight label/box pairs, each bound by name to a Stim field and read or written by reflection.
 * Link captions show their Help text by the link's Name.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using WaveLib;
using StarGame;

namespace SelvaLix
{
	/// <summary>
	/// The .def file editor: its controls, its handlers and the .def writer. It edits one
	/// Definitions; fields that have no control keep the value they were loaded with.
	/// </summary>
	public partial class DefEditor
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabConstants;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TextBox txtChangeFeedback;
		private System.Windows.Forms.LinkLabel lblFeedbackChange;
		private System.Windows.Forms.LinkLabel linkMixSecondary;
		private System.Windows.Forms.ComboBox cmbMixSecondary;
		private System.Windows.Forms.LinkLabel linkBackToBack;
		private System.Windows.Forms.ComboBox BacktoBackCatch;
		private System.Windows.Forms.ComboBox GameDelayType;
		private System.Windows.Forms.LinkLabel linkGameDelayType;
		private System.Windows.Forms.LinkLabel linkIntervalSpace;
		private System.Windows.Forms.LinkLabel linkIntervalLength;
		private System.Windows.Forms.LinkLabel linkInterval;
		private System.Windows.Forms.LinkLabel linkReps;
		private System.Windows.Forms.LinkLabel linkRange;
		private System.Windows.Forms.LinkLabel linkStepSize;
		private System.Windows.Forms.LinkLabel linkCatchFreq;
		private System.Windows.Forms.LinkLabel linkCatchLength;
		private System.Windows.Forms.LinkLabel linkCatchTrials;
		private System.Windows.Forms.LinkLabel linkCue;
		private System.Windows.Forms.LinkLabel LinkWaitForNext;
		private System.Windows.Forms.LinkLabel linkJitter;
		private System.Windows.Forms.LinkLabel linkIsi;
		private System.Windows.Forms.LinkLabel linkTimer;
		private System.Windows.Forms.LinkLabel linkGameDelay;
		private System.Windows.Forms.LinkLabel linkMaxTrials;
		private System.Windows.Forms.LinkLabel linkMaxLevel;
		private System.Windows.Forms.LinkLabel linkSecondaryContinuous;
		private System.Windows.Forms.LinkLabel linkSecondaryOrder;
		private System.Windows.Forms.LinkLabel linkPrimaryOrder;
		private System.Windows.Forms.ComboBox PrimaryOrder;
		private System.Windows.Forms.ComboBox Interval;
		private System.Windows.Forms.ComboBox CatchTrials;
		private System.Windows.Forms.ComboBox Cue;
		private System.Windows.Forms.ComboBox WaitForNext;
		private System.Windows.Forms.ComboBox SecondaryContinuous;
		private System.Windows.Forms.ComboBox SecondaryOrder;
		private System.Windows.Forms.TextBox IntervalSpace;
		private System.Windows.Forms.TextBox IntervalLength;
		private System.Windows.Forms.TextBox Reps;
		private System.Windows.Forms.TextBox Range;
		private System.Windows.Forms.TextBox StepSize;
		private System.Windows.Forms.TextBox CatchFreq;
		private System.Windows.Forms.TextBox CatchLength;
		private System.Windows.Forms.TextBox Jitter;
		private System.Windows.Forms.TextBox ISI;
		private System.Windows.Forms.TextBox Timer;
		private System.Windows.Forms.TextBox GameDelay;
		private System.Windows.Forms.TextBox MaxTrials;
		private System.Windows.Forms.TextBox MaxLevel;
		private System.Windows.Forms.TabPage tabCL;
		private System.Windows.Forms.LinkLabel linkLabel9;
		private System.Windows.Forms.ComboBox cmbUseAdaptive;
		private System.Windows.Forms.LinkLabel linkLabel8;
		private System.Windows.Forms.ComboBox cmbButtonLayout;
		private System.Windows.Forms.LinkLabel linkLabel6;
		private System.Windows.Forms.TextBox CLReps;
		private System.Windows.Forms.LinkLabel linkLabel7;
		private System.Windows.Forms.ComboBox CLAnchored;
		private System.Windows.Forms.LinkLabel linkLabel5;
		private System.Windows.Forms.TextBox CLButtons;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.LinkLabel linkLabel2;
		private System.Windows.Forms.LinkLabel linkLabel3;
		private System.Windows.Forms.LinkLabel linkLabel4;
		private System.Windows.Forms.ComboBox CLPrimaryOrder;
		private System.Windows.Forms.TextBox CLIsiJitter;
		private System.Windows.Forms.TextBox CLIsi;
		private System.Windows.Forms.TextBox CLMaxLevel;
		private System.Windows.Forms.CheckBox chkCL;
		private System.Windows.Forms.TabPage tabPrimary;
		private System.Windows.Forms.Button btnPrimaryDown;
		private System.Windows.Forms.Button btnPrimaryUp;
		private System.Windows.Forms.LinkLabel linkPrimaryHelp;
		private System.Windows.Forms.Button btnPSUpdate;
		private System.Windows.Forms.Button btnPSBrowse;
		private System.Windows.Forms.Button btnPSRemove;
		private System.Windows.Forms.Button btnPSAdd;
		private System.Windows.Forms.ListView listPrimary;
		private System.Windows.Forms.Label PS4lbl;
		private System.Windows.Forms.Label PS3lbl;
		private System.Windows.Forms.Label PS2lbl;
		private System.Windows.Forms.Label PS1lbl;
		private System.Windows.Forms.TextBox PS6txt;
		private System.Windows.Forms.TextBox PS7txt;
		private System.Windows.Forms.TextBox PS8txt;
		private System.Windows.Forms.TextBox PS5txt;
		private System.Windows.Forms.Label PS8lbl;
		private System.Windows.Forms.Label PS7lbl;
		private System.Windows.Forms.Label PS6lbl;
		private System.Windows.Forms.Label PS5lbl;
		private System.Windows.Forms.TextBox PS2txt;
		private System.Windows.Forms.TextBox PS3txt;
		private System.Windows.Forms.TextBox PS4txt;
		private System.Windows.Forms.TextBox PS1txt;
		private System.Windows.Forms.RadioButton rdoPsWav;
		private System.Windows.Forms.RadioButton rdoPsPnbn;
		private System.Windows.Forms.RadioButton rdoPsNbn;
		private System.Windows.Forms.RadioButton rdoPsPulse;
		private System.Windows.Forms.RadioButton rdoPsTone;
		private System.Windows.Forms.TabPage tabSecondary;
		private System.Windows.Forms.Button btnDownSecondary;
		private System.Windows.Forms.Button btnUpSecondary;
		private System.Windows.Forms.LinkLabel linkSecondaryHelp;
		private System.Windows.Forms.Button btnSSUpdate;
		private System.Windows.Forms.Button btnSSBrowse;
		private System.Windows.Forms.Button btnSSRemove;
		private System.Windows.Forms.Button btnSSAdd;
		private System.Windows.Forms.ListView listSecondary;
		private System.Windows.Forms.TextBox SS6txt;
		private System.Windows.Forms.TextBox SS7txt;
		private System.Windows.Forms.TextBox SS8txt;
		private System.Windows.Forms.TextBox SS5txt;
		private System.Windows.Forms.Label SS8lbl;
		private System.Windows.Forms.Label SS7lbl;
		private System.Windows.Forms.Label SS6lbl;
		private System.Windows.Forms.Label SS5lbl;
		private System.Windows.Forms.TextBox SS2txt;
		private System.Windows.Forms.TextBox SS3txt;
		private System.Windows.Forms.TextBox SS4txt;
		private System.Windows.Forms.TextBox SS1txt;
		private System.Windows.Forms.Label SS4lbl;
		private System.Windows.Forms.Label SS3lbl;
		private System.Windows.Forms.Label SS2lbl;
		private System.Windows.Forms.Label SS1lbl;
		private System.Windows.Forms.RadioButton rdoSsWav;
		private System.Windows.Forms.RadioButton rdoSsPnbn;
		private System.Windows.Forms.RadioButton rdoSsNbn;
		private System.Windows.Forms.RadioButton rdoSsPulse;
		private System.Windows.Forms.RadioButton rdoSsTone;
		private System.Windows.Forms.TabPage tabPaired;
		private System.Windows.Forms.CheckBox cbPlayLR;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.ComboBox cmbAmpType;
		private System.Windows.Forms.TextBox txtPaired4;
		private System.Windows.Forms.Label lblPaired4;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Button btnPairedUpdate;
		private System.Windows.Forms.Button btnPairedRemove;
		private System.Windows.Forms.Button btnPairedAdd;
		private System.Windows.Forms.TextBox txtPaired1;
		private System.Windows.Forms.TextBox txtPaired2;
		private System.Windows.Forms.TextBox txtPaired3;
		private System.Windows.Forms.Label lblPaired3;
		private System.Windows.Forms.Label lblPaired2;
		private System.Windows.Forms.Label lblPaired1;
		private System.Windows.Forms.ListView listPaired;
		private System.Windows.Forms.Button btnPairedFolder;
		private System.Windows.Forms.TextBox txtPairedFolder;
		private System.Windows.Forms.LinkLabel lnkPairedHelp;
		private System.Windows.Forms.RadioButton rbPairedWave;
		private System.Windows.Forms.TabPage tabAdaptive;
		private System.Windows.Forms.LinkLabel linkReversalsStop;
		private System.Windows.Forms.LinkLabel linkReversals;
		private System.Windows.Forms.LinkLabel linkStandardError;
		private System.Windows.Forms.LinkLabel linkStopMode;
		private System.Windows.Forms.LinkLabel linkSecondaryStepSize;
		private System.Windows.Forms.LinkLabel linkPrimaryStepSize;
		private System.Windows.Forms.LinkLabel linkOnCorrect;
		private System.Windows.Forms.LinkLabel linkMethod;
		private System.Windows.Forms.LinkLabel linkAdaptive;
		private System.Windows.Forms.ComboBox StopMode;
		private System.Windows.Forms.ComboBox OnCorrect;
		private System.Windows.Forms.TextBox NumOfStopReversals;
		private System.Windows.Forms.TextBox NumOfReversals;
		private System.Windows.Forms.TextBox StandardError;
		private System.Windows.Forms.TextBox SecondaryStep;
		private System.Windows.Forms.TextBox PrimaryStep;
		private System.Windows.Forms.ComboBox Method;
		private System.Windows.Forms.ComboBox Adaptive;
		private System.Windows.Forms.TabPage tabResults;
		private System.Windows.Forms.LinkLabel linkResultsHelp;
		private System.Windows.Forms.TextBox txtResults;
		private System.Windows.Forms.CheckBox ResAltCat;
		private System.Windows.Forms.CheckBox ResStimCat;
		private System.Windows.Forms.CheckBox ResSecondary;
		private System.Windows.Forms.CheckBox ResPrimary;
		private System.Windows.Forms.CheckBox ResMethod;
		private System.Windows.Forms.CheckBox ResEar;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton ResFreq;
		private System.Windows.Forms.RadioButton ResPerf;
		private System.Windows.Forms.TabPage tabFeedback;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txtFeedHgt;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.TextBox txtFeedWid;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.TextBox txtFeedY;
		private System.Windows.Forms.TextBox txtFeedX;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Button btnDownFeedback;
		private System.Windows.Forms.Button btnUpFeedback;
		private System.Windows.Forms.LinkLabel linkFeedbackHelp;
		private System.Windows.Forms.ListView listFeedback;
		private System.Windows.Forms.Button btnFeedbackRemove;
		private System.Windows.Forms.Button btnFeedbackAdd;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TabPage tabButtons;
		private System.Windows.Forms.LinkLabel linkButtonsHelp;
		private System.Windows.Forms.Button btnBtnBrowse;
		private System.Windows.Forms.Button BtnUpdate;
		private System.Windows.Forms.Button BtnRemove;
		private System.Windows.Forms.Button BtnAdd;
		private System.Windows.Forms.ListView listButtons;
		private System.Windows.Forms.TextBox BtnPic;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox BtnText;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox BtnResponseCat;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox BtnFontSize;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox BtnYLoc;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox BtnYSize;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox BtnXLoc;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox BtnXSize;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabPage tabComplex;
		private System.Windows.Forms.TreeView treeComplex;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button btnComplexRemove;
		private System.Windows.Forms.Button btnComplexAdd;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem FileNew;
		private System.Windows.Forms.MenuItem FileLoad;
		private System.Windows.Forms.MenuItem FileSave;
		private System.Windows.Forms.MenuItem FileSaveAs;
		private System.Windows.Forms.ToolBar toolBarDef;
		private System.Windows.Forms.ToolBarButton toolBarNew;
		private System.Windows.Forms.ToolBarButton toolBarOpen;
		private System.Windows.Forms.ToolBarButton toolBarSave;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarManual;
		private System.Windows.Forms.ImageList imageListDef;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.Label PS9lbl;
		private System.Windows.Forms.Label PS10lbl;
		/// <summary>
		/// Peak/RMS choice and attenuation box of a primary .wav stim, shown only for the wave
		/// type.
		/// </summary>
		private System.Windows.Forms.RadioButton rdPeak;
		private System.Windows.Forms.RadioButton rdRms;
		private System.Windows.Forms.TextBox tbAttenuate;
		private System.Windows.Forms.Panel pnlMode;

		/// <summary>
		/// The main menu, when the editor was opened from it: its .def is loaded first, and it
		/// re-reads that .def after the editor saves it.
		/// </summary>
		public Form1 mainmenu;
		/// <summary>
		/// Replaced by a new object on File New and on a successful Open; its lists are changed in
		/// place by the tabs.
		/// </summary>
		private Definitions def;
		private string strFile;		//file Save writes to, null until loaded or saved as
		private string strPSDir;	//folder of the primary .wav file being entered
		private string strSSDir;	//folder of the secondary .wav file being entered
		/// <summary>
		/// Slot i of a Slots entry uses PSlbl[i]/PStxt[i] on the Primary tab and SSlbl[i]/SStxt[i]
		/// on the Secondary tab.
		/// </summary>
		private Label[] PSlbl;
		private TextBox[] PStxt;
		private Label[] SSlbl;
		private TextBox[] SStxt;

		/// <summary>
		/// ComboValue/ComboItem map these by index. AdaptiveItems start at 0 (Primary = 1) and
		/// StopModeItems at 0. MethodItems start at 1, so "50" is 1, "70" is 2 and "30" is 3.
		/// </summary>
		private static readonly string[] AdaptiveItems = {"None","Primary","Secondary","Across Primary"};
		private static readonly string[] MethodItems = {"50","70","30"};
		private static readonly string[] StopModeItems = {"StdErr","Reversals","Both"};
		/// <summary>
		/// Pairs by index with the check boxes returned by ResBoxes; the two arrays must keep the
		/// same order.
		/// </summary>
		private static readonly string[] ResItems = {"ear","method","primarystim","secondarystim","stimcat","altcat"};

		/// <summary>
		/// The stim slots of the Primary and Secondary tabs for each type: "label|Stim field",
		/// left column first; null leaves the slot hidden. Rise/Fall takes "rise" or "rise/fall".
		/// </summary>
		private static readonly Hashtable Slots = new Hashtable();
		/// <summary>
		/// What each link's setting does, by the link's name.
		/// </summary>
		private static readonly Hashtable Help = new Hashtable();
		/// <summary>
		/// Each Slots array has eight entries to match the eight boxes per tab. Each Help key must
		/// equal the Name of the LinkLabel that shows it.
		/// </summary>
		static DefEditor()
		{
			// Apart from the special "nRise/nFall", a field after '|' must name a public field of
			// Stim, since StimToSlots reads it with GetField.
			Slots["tone"] = new string[] {"Frequency (Hz):|nFreq","Length (ms):|nLength","Rise/Fall (ms):|nRise/nFall","Phase:|nPhase","Level (dB):|nOrigin","Ear:|strEar","Response:|strDesiredResponse","Category:|strInfo"};
			Slots["pulse"] = new string[] {"Frequency (Hz):|nFreq","Length (ms):|nLength","Rise/Fall (ms):|nRise/nFall","Interval (ms):|nInterval","Level (dB):|nOrigin","Ear:|strEar","Response:|strDesiredResponse","Category:|strInfo"};
			Slots["nbn"] = new string[] {"Frequency (Hz):|nFreq","Length (ms):|nLength","Rise/Fall (ms):|nRise/nFall","Octave:|nOctave","Level (dB):|nOrigin","Ear:|strEar","Response:|strDesiredResponse","Category:|strInfo"};
			Slots["pnbn"] = new string[] {"Frequency (Hz):|nFreq","Length (ms):|nLength","Rise/Fall (ms):|nRise/nFall","Octave:|nOctave","Level (dB):|nOrigin","Ear:|strEar","Response:|strDesiredResponse","Interval (ms):|nInterval"};
			// The nulls hide slots 5 and 8 for .wav stims. The AmpType slot is kept only on the
			// Secondary tab; SlotFields drops it for Primary, which uses the Peak/RMS buttons
			// instead.
			Slots["wave"] = new string[] {"File:|strFile","Category:|strInfo","Response:|strDesiredResponse","Level (dB):|nOrigin",null,"Ear:|strEar","Amplitude:|AmpType",null};

			Help["linkPrimaryOrder"] = "Fixed plays the primary stimuli in list order; Random shuffles them, and shuffles again each time the list has been played through.";
			Help["linkSecondaryOrder"] = "How the secondary stimuli go with the primaries. Block: one secondary for a whole pass through the primaries, in list order. InOrder: the next secondary each trial. RandomTrial: a random secondary each trial. RandomInterval: a random secondary for each interval of a MIFC trial. Random: primary and secondary pairs in random order (with Random primary order).";
			Help["linkSecondaryContinuous"] = "True loops each secondary stimulus, so it plays on without a break under the primaries.";
			Help["linkMaxLevel"] = "The highest level (dB) a stimulus is raised to; the calibration's maximum applies when it is lower.";
			Help["linkMaxTrials"] = "The test ends after this many trials. NA runs until the stimuli (or the adaptive tracks) are done.";
			Help["linkGameDelay"] = "The number of answers between steps of the feedback picture.";
			Help["linkGameDelayType"] = "Store and Show: after each block of Game Delay answers the picture takes one step for each correct answer in the block. 1 Step every X Trials: one step per block.";
			Help["linkTimer"] = "Time (ms) the listener has to answer. When it runs out the trial is scored as no answer (\"9\").";
			Help["linkIsi"] = "Time (ms) from an answer to the next stimulus.";
			Help["linkJitter"] = "A random part of up to this many ms is added to the ISI each trial.";
			Help["LinkWaitForNext"] = "True: each trial waits for the listener's 'next' button instead of starting after the ISI.";
			Help["linkCue"] = "True plays the stimulus once as a cue before each trial.";
			Help["linkCatchTrials"] = "True mixes in catch trials, trials with no stimulus (not in MIFC tests).";
			Help["linkBackToBack"] = "False never gives two catch trials in a row.";
			Help["linkCatchLength"] = "How long (ms) a catch trial waits for an answer. It must be at least 1.";
			Help["linkCatchFreq"] = "The chance, in percent, that a trial is a catch trial.";
			Help["linkStepSize"] = "Fixed tests: each primary is played at its level and at levels this many dB lower, down to the Total Range. 0 plays each at its own level only.";
			Help["linkRange"] = "Fixed tests: how far (dB) below each primary's level the steps of Step Size go.";
			Help["linkReps"] = "How many times each primary stimulus (at each level) is played in a fixed test.";
			Help["linkInterval"] = "True runs a multi-interval forced choice: the stimulus plays in one of the intervals (one for each interval button) and the listener picks which.";
			Help["linkIntervalLength"] = "Length (ms) of each interval of a MIFC trial.";
			Help["linkIntervalSpace"] = "Gap (ms) between the intervals of a MIFC trial, and after a cue.";
			Help["linkAdaptive"] = "None runs a fixed test. Primary adapts the level of the primary stimuli, Secondary that of the secondaries, Across Primary carries one track across all the primaries.";
			Help["linkMethod"] = "The adaptive rule: 50 (one down one up), 70 (two down one up, 70.7%) or 30 (29.3%).";
			Help["linkOnCorrect"] = "What a correct answer does to the level: Decrease Level makes the task harder, Increase Level (bandwidth training) the other way round.";
			Help["linkPrimaryStepSize"] = "Step (dB) of the track until the reversals set by '# of Reversals, Primary to Secondary'.";
			Help["linkSecondaryStepSize"] = "Step (dB) of the track after those reversals.";
			Help["linkStopMode"] = "When a track stops: StdErr once the standard error of the levels is down to Standard Error, Reversals after '# of Reversals to Stop', Both at whichever comes first.";
			Help["linkStandardError"] = "The standard error (dB) of the reversal levels at which a StdErr track stops.";
			Help["linkReversals"] = "The number of reversals after which the Initial Step Size changes to the Final Step Size.";
			Help["linkReversalsStop"] = "The number of reversals after which a Reversals track stops.";
			Help["linkPrimaryHelp"] = "Pick a type, fill in its boxes and click Add. Click an entry to see it, change the boxes and click Update; Remove deletes it and the arrows move it. Ears are left, right or both; Response is the button category that is correct; Rise/Fall is one number or rise/fall. A .wav file is chosen with Browse; its level is adjusted by peak or RMS.";
			Help["linkSecondaryHelp"] = "Secondary stimuli play with the primaries (see Secondary Order). Pick a type, fill in its boxes and click Add; click an entry to change it with Update, Remove deletes it, the arrows move it.";
			Help["linkResultsHelp"] = "The columns of the results. Fixed tests: Performance (correct/incorrect) or Frequency first, then the ticked items. Other column names (such as response) go in the box, separated by commas.";
			Help["linkFeedbackHelp"] = "The pictures the listener uncovers step by step, in list order; all are taken from one folder. The dimensions place the picture area in the listener's window (toolbar: Set Manual Location drags it out).";
			Help["linkButtonsHelp"] = "The listener's buttons, in list order. Response Category is what a press answers: the stimulus' Response, an interval number, or respond, repeat or nextstim. Location 0,0 lets the test place the button.";
		}

		public DefEditor()
		{
			InitializeComponent();
			// The arrays follow the box numbers, so box 1 is slot 0.
			PSlbl = new Label[] {PS1lbl,PS2lbl,PS3lbl,PS4lbl,PS5lbl,PS6lbl,PS7lbl,PS8lbl};
			PStxt = new TextBox[] {PS1txt,PS2txt,PS3txt,PS4txt,PS5txt,PS6txt,PS7txt,PS8txt};
			SSlbl = new Label[] {SS1lbl,SS2lbl,SS3lbl,SS4lbl,SS5lbl,SS6lbl,SS7lbl,SS8lbl};
			SStxt = new TextBox[] {SS1txt,SS2txt,SS3txt,SS4txt,SS5txt,SS6txt,SS7txt,SS8txt};
			// All ten type buttons share one handler, which picks the tab from the button's
			// parent.
			foreach(RadioButton r in new RadioButton[] {rdoPsTone,rdoPsPulse,rdoPsNbn,rdoPsPnbn,rdoPsWav,rdoSsTone,rdoSsPulse,rdoSsNbn,rdoSsPnbn,rdoSsWav})
				r.CheckedChanged += new EventHandler(StimType_CheckedChanged);
			foreach(ListView l in new ListView[] {listPrimary,listSecondary,listPaired,listFeedback,listButtons})
			{
				// Single selection makes Selected's first index the only one. Keeping the
				// highlight visible matters because focus moves to the boxes and buttons while an
				// entry is edited.
				l.MultiSelect = false;
				l.HideSelection = false;
			}
			// Mono draws no LinkLabel text that is aligned right: each caption is made as wide as
			// its text and put at the right end of its place, aligned left.
			foreach(TabPage page in tabControl1.TabPages)
				foreach(Control c in page.Controls)
				{
					LinkLabel l = c as LinkLabel;
					if(l==null || l.TextAlign!=ContentAlignment.MiddleRight)
						continue;
					// The right edge is kept. For example, Right 200, Width 150 and PreferredWidth
					// 90 give x 110 and width 90; Min keeps a long caption inside its original
					// place.
					int width = Math.Min(l.PreferredWidth,l.Width);
					l.Bounds = new Rectangle(l.Right-width,l.Top,width,l.Height);
					l.TextAlign = ContentAlignment.MiddleLeft;
				}
			listPrimary.SelectedIndexChanged += new EventHandler(listPrimary_SelectedIndexChanged);
			listSecondary.SelectedIndexChanged += new EventHandler(listSecondary_SelectedIndexChanged);
			listButtons.SelectedIndexChanged += new EventHandler(listButtons_SelectedIndexChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void DefEditor_Load(object sender, System.EventArgs e)
		{
			// Checking the tone button raises its CheckedChanged when it was unchecked, which lays
			// out the Primary slots. The Secondary slots are laid out by the explicit call.
			rdoPsTone.Checked = true;
			ShowSlots(false);
			// With a main menu whose init file exists and reads, that file is opened. Otherwise
			// the editor starts on a new definition; File.Exists returns false for a null path.
			if(mainmenu!=null && File.Exists(mainmenu.def.strInitFile) && Open(mainmenu.def.strInitFile))
				return;
			FileNew_Click(sender,e);
		}

		#region File
		private void FileNew_Click(object sender, System.EventArgs e)
		{
			// A new object with the constructor's defaults. strFile is null, so the next Save asks
			// for a name.
			def = new Definitions();
			strFile = null;
			DefToControls();
			statusBar1.Text = "New definition";
		}

		private void FileLoad_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Definition files (*.def)|*.def|All files (*.*)|*.*";
			if(dlg.ShowDialog(this)==DialogResult.OK)
				Open(dlg.FileName);
		}

		private void FileSave_Click(object sender, System.EventArgs e)
		{
			// A definition not yet loaded or saved goes through the Save As dialog.
			if(strFile==null)
				FileSaveAs_Click(sender,e);
			else
				Save(strFile);
		}

		private void FileSaveAs_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "Definition files (*.def)|*.def|All files (*.*)|*.*";
			dlg.DefaultExt = "def";
			if(dlg.ShowDialog(this)==DialogResult.OK)
				Save(dlg.FileName);
		}

		private void toolBarDef_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Toolbar buttons other than these four do nothing here.
			if(e.Button==toolBarNew)
				FileNew_Click(sender,e);
			else if(e.Button==toolBarOpen)
				FileLoad_Click(sender,e);
			else if(e.Button==toolBarSave)
				FileSave_Click(sender,e);
			else if(e.Button==toolBarManual)
				SetManualLocation();
		}

		/// <summary>
		/// Reads a .def with the menu's reader into a fresh Definitions and shows it.
		/// </summary>
		private bool Open(string file)
		{
			// Reading into a separate object means a failed read leaves def, strFile and the tabs
			// as they were.
			Definitions d = new Definitions();
			if(!Form1.ReadDefinitions(file,d))
				return false;
			// strInitFile records where this definition came from; Save compares it with the main
			// menu's file.
			d.strInitFile = file;
			def = d;
			strFile = file;
			DefToControls();
			statusBar1.Text = file;
			return true;
		}

		private void Save(string file)
		{
			try
			{
				// Controls are read first, so a bad box stops the save before the file is opened.
				// Fields read before the failing box are already changed in def, and strFile stays
				// as it was.
				ControlsToDef();
				WriteDefinitions(file,def);
			}
			catch(Exception ex)
			{
				Form1.ErrorMsg("Unable to save " + file + ": " + ex.Message);
				return;
			}
			strFile = file;
			def.strInitFile = file;
			statusBar1.Text = "Saved " + file;
			// Full paths let a relative and an absolute name of the same file match. The main menu
			// then re-reads the file so it runs the saved version.
			if(mainmenu!=null && Path.GetFullPath(file)==Path.GetFullPath(mainmenu.def.strInitFile))
				mainmenu.ReadInitFile(null);
		}

		/// <summary>
		/// The feedback area is dragged out with the mouse in a window standing for the
		/// listener's, which closes when the button is let go; its place and size go to the
		/// Feedback tab.
		/// </summary>
		private void SetManualLocation()
		{
			// The window covers the primary screen's working area. The panel starts at def's
			// stored feedback area, not at the Feedback tab's boxes.
			Form f = new Form();
			f.Text = "Drag out the feedback area";
			f.StartPosition = FormStartPosition.Manual;
			f.Bounds = Screen.PrimaryScreen.WorkingArea;
			Panel p = new Panel();
			p.BackColor = Color.Gray;
			p.BorderStyle = BorderStyle.FixedSingle;
			p.Bounds = new Rectangle(def.FeedbackLoc.X,def.FeedbackLoc.Y,def.FeedbackSize.X,def.FeedbackSize.Y);
			f.Controls.Add(p);
			// Captured by the handlers below: the point where the drag began.
			Point start = Point.Empty;
			f.MouseDown += delegate(object s, MouseEventArgs me) { start = me.Location; };
			f.MouseMove += delegate(object s, MouseEventArgs me)
			{
				// Min and Max let a drag go up or left. Starting at (300,200) and moving to
				// (100,50) gives x 100, y 50, width 200, height 150.
				if(me.Button==MouseButtons.Left)
					p.Bounds = Rectangle.FromLTRB(Math.Min(start.X,me.X),Math.Min(start.Y,me.Y),Math.Max(start.X,me.X),Math.Max(start.Y,me.Y));
			};
			// Any button release closes the window. A click without a drag leaves the panel at its
			// starting bounds.
			f.MouseUp += delegate(object s, MouseEventArgs me) { f.Close(); };
			f.ShowDialog(this);
			// Read after ShowDialog returns. The values are the panel's place within the window's
			// client area.
			txtFeedX.Text = p.Left.ToString();
			txtFeedY.Text = p.Top.ToString();
			txtFeedWid.Text = p.Width.ToString();
			txtFeedHgt.Text = p.Height.ToString();
			f.Dispose();
		}
		#endregion

		#region Definitions <-> controls
		/// <summary>
		/// Shows def in every tab.
		/// </summary>
		private void DefToControls()
		{
			// Settings shared by the Constants and CL tabs are shown in both; ControlsToDef reads
			// the tab of the chosen test.
			PrimaryOrder.Text = CLPrimaryOrder.Text = def.bRandom ? "Random" : "Fixed";
			SecondaryOrder.Text = ComboText(SecondaryOrder,def.strSecondaryOrder);
			SecondaryContinuous.Text = def.bSecondaryContinuous.ToString();
			cmbMixSecondary.Text = def.bMixSecondary ? "Mix" : "Do not Mix";
			MaxLevel.Text = CLMaxLevel.Text = Str(def.nMaxLevel);
			// A negative trial count shows as "NA", and ControlsToDef turns "NA" back into -1.
			MaxTrials.Text = def.nNumberOfTrials<0 ? "NA" : Str(def.nNumberOfTrials);
			GameDelay.Text = Str(def.nGameDelay);
			// 0 shows "Store and Show" and any other value shows the other item; reading back
			// gives only 0 or 1.
			GameDelayType.Text = def.nGameDelayType==0 ? "Store and Show" : "1 Step every X Trials";
			Timer.Text = Str(def.nTimer);
			ISI.Text = CLIsi.Text = Str(def.nDelay);
			Jitter.Text = CLIsiJitter.Text = Str(def.nJitter);
			WaitForNext.Text = def.bWaitForNextButton.ToString();
			Cue.Text = def.bCue.ToString();
			CatchTrials.Text = def.bCatchTrial.ToString();
			BacktoBackCatch.Text = def.bBackToBackCatch.ToString();
			CatchLength.Text = Str(def.nCatchLength);
			CatchFreq.Text = Str(def.nCatchFreq);
			StepSize.Text = Str(def.nStepSize);
			Range.Text = Str(def.nRange);
			Reps.Text = CLReps.Text = Str(def.nReps);
			Interval.Text = def.bInterval.ToString();
			IntervalLength.Text = Str(def.nIntervalLen);
			IntervalSpace.Text = Str(def.nIntervalSpace);
			txtChangeFeedback.Text = Str(def.nChangeFeedback);

			chkCL.Checked = def.bCL;
			// Called directly because setting Checked to its current value raises no event, and
			// the CL boxes' enabled state must still match.
			chkCL_CheckedChanged(chkCL,EventArgs.Empty);
			CLButtons.Text = Str(def.nCLButtons);
			cmbButtonLayout.Text = def.CLButtonsLayout==(int)ButtonLayout.ISO ? "ISO Layout" : "Default";
			cmbUseAdaptive.Text = def.CLUseAdaptive ? "Yes" : "No";
			CLAnchored.Text = def.bAnchoredTrials ? "Yes" : "No";

			// A value outside the item list shows as its number, which ComboValue reads back
			// unchanged: nAdaptType 7 shows "7" and saves 7.
			Adaptive.Text = ComboItem(AdaptiveItems,def.nAdaptType,0);
			// Only the first method is edited here; an empty list shows "50".
			Method.Text = def.Methods.Count>0 ? ComboItem(MethodItems,(int)def.Methods[0],1) : MethodItems[0];
			OnCorrect.Text = def.bBandwidth ? "Increase Level" : "Decrease Level";
			PrimaryStep.Text = Str(def.nPrimaryStep);
			SecondaryStep.Text = Str(def.nSecondaryStep);
			StopMode.Text = ComboItem(StopModeItems,def.nStopMode,0);
			StandardError.Text = Str(def.dwStdErrVal);
			NumOfReversals.Text = Str(def.nChangeReversals);
			NumOfStopReversals.Text = Str(def.nStopReversals);

			// With neither "perf" nor "freq" in the list, both radio buttons start unchecked.
			ResPerf.Checked = def.listRes.Contains("perf");
			ResFreq.Checked = def.listRes.Contains("freq");
			CheckBox[] res = ResBoxes();
			for(int i=0;i<res.Length;i++)
				res[i].Checked = def.listRes.Contains(ResItems[i]);
			txtResults.Text = string.Empty;
			// Names that have no check box go comma-separated into the box. For listRes
			// {"perf","ear","response"} this ticks Performance and ear and puts "response" in the
			// box.
			foreach(string s in def.listRes)
				if(s!="perf" && s!="freq" && Array.IndexOf(ResItems,s)<0)
					txtResults.Text += (txtResults.Text.Length>0 ? "," : "") + s;

			txtFeedX.Text = Str(def.FeedbackLoc.X);
			txtFeedY.Text = Str(def.FeedbackLoc.Y);
			txtFeedWid.Text = Str(def.FeedbackSize.X);
			txtFeedHgt.Text = Str(def.FeedbackSize.Y);
			cbPlayLR.Checked = def.bPlayLRStereo;

			FillList(listFeedback,def.Feedback);
			FillList(listButtons,def.Buttons);
			FillList(listPaired,def.PairedStims);
			// Refreshes both stim lists and the complex tree together.
			FillStims();
		}

		/// <summary>
		/// Takes every tab's settings into def. A value that is not a number throws
		/// FormatException naming its box.
		/// </summary>
		private void ControlsToDef()
		{
			// Set first, because it chooses which tab supplies the shared settings below.
			def.bCL = chkCL.Checked;
			// The CL tab edits the same fields as Constants: the tab of the chosen test wins.
			def.bRandom = Is(def.bCL ? CLPrimaryOrder : PrimaryOrder,"Random");
			def.nMaxLevel = Num(def.bCL ? CLMaxLevel : MaxLevel);
			def.nDelay = Num(def.bCL ? CLIsi : ISI);
			def.nJitter = Num(def.bCL ? CLIsiJitter : Jitter);
			def.nReps = Num(def.bCL ? CLReps : Reps);
			def.strSecondaryOrder = SecondaryOrder.Text.Trim().ToLower();
			def.bSecondaryContinuous = Bool(SecondaryContinuous);
			def.bMixSecondary = Is(cmbMixSecondary,"Mix");
			// "NA" in any case stores -1; anything else must be a whole number.
			def.nNumberOfTrials = Is(MaxTrials,"NA") ? -1 : Num(MaxTrials);
			def.nGameDelay = Num(GameDelay);
			def.nGameDelayType = Is(GameDelayType,"Store and Show") ? 0 : 1;
			def.nTimer = Num(Timer);
			def.bWaitForNextButton = Bool(WaitForNext);
			def.bCue = Bool(Cue);
			def.bCatchTrial = Bool(CatchTrials);
			def.bBackToBackCatch = Bool(BacktoBackCatch);
			def.nCatchLength = Num(CatchLength);
			def.nCatchFreq = Num(CatchFreq);
			def.nStepSize = Num(StepSize);
			def.nRange = Num(Range);
			def.bInterval = Bool(Interval);
			def.nIntervalLen = Num(IntervalLength);
			def.nIntervalSpace = Num(IntervalSpace);
			def.nChangeFeedback = Num(txtChangeFeedback);

			def.nCLButtons = Num(CLButtons);
			def.CLButtonsLayout = Is(cmbButtonLayout,"ISO Layout") ? (int)ButtonLayout.ISO : (int)ButtonLayout.Default;
			def.CLUseAdaptive = Is(cmbUseAdaptive,"Yes");
			def.bAnchoredTrials = Is(CLAnchored,"Yes");

			def.nAdaptType = ComboValue(Adaptive,AdaptiveItems,0);
			int method = ComboValue(Method,MethodItems,1);
			// Later entries of Methods are kept as loaded; only the first is replaced or added.
			if(def.Methods.Count==0)
				def.Methods.Add(method);
			else
				def.Methods[0] = method;
			def.bBandwidth = Is(OnCorrect,"Increase Level");
			def.nPrimaryStep = Num(PrimaryStep);
			def.nSecondaryStep = Num(SecondaryStep);
			def.nStopMode = ComboValue(StopMode,StopModeItems,0);
			// This box's FormatException carries no box name; Save shows it with the file name.
			def.dwStdErrVal = double.Parse(StandardError.Text.Trim(),CultureInfo.InvariantCulture);
			def.nChangeReversals = Num(NumOfReversals);
			def.nStopReversals = Num(NumOfStopReversals);

			// perf or freq first: the fixed test reads listRes[0]
			def.listRes = new ArrayList();
			if(ResPerf.Checked)
				def.listRes.Add("perf");
			else if(ResFreq.Checked)
				def.listRes.Add("freq");
			CheckBox[] res = ResBoxes();
			for(int i=0;i<res.Length;i++)
				if(res[i].Checked)
					def.listRes.Add(ResItems[i]);
			// Empty pieces from extra or trailing commas are skipped, and each name is trimmed.
			foreach(string s in txtResults.Text.Split(','))
				if(s.Trim().Length>0)
					def.listRes.Add(s.Trim());

			// Feedback place and size are stored as Points, with width and height in X and Y.
			def.FeedbackLoc = new Point(Num(txtFeedX),Num(txtFeedY));
			def.FeedbackSize = new Point(Num(txtFeedWid),Num(txtFeedHgt));
			def.bPlayLRStereo = cbPlayLR.Checked;
		}

		private CheckBox[] ResBoxes()
		{
			return new CheckBox[] {ResEar,ResMethod,ResPrimary,ResSecondary,ResStimCat,ResAltCat};
		}

		/// <summary>
		/// The invariant culture keeps 1.5 as "1.5" where the local decimal separator is a comma,
		/// matching the parsing side.
		/// </summary>
		private static string Str(object v)
		{
			return Convert.ToString(v,CultureInfo.InvariantCulture);
		}

		private static int Num(TextBox t)
		{
			int n;
			// NumberStyles.Integer allows surrounding blanks and a leading sign. Text that fails,
			// including a value too large for int, throws with the box's Name so the message shows
			// which box is wrong.
			if(!int.TryParse(t.Text.Trim(),NumberStyles.Integer,CultureInfo.InvariantCulture,out n))
				throw new FormatException(t.Name + ": '" + t.Text + "' is not a whole number");
			return n;
		}

		private static bool Is(Control c, string text)
		{
			// Compared without case after trimming, so "random" matches "Random".
			return string.Compare(c.Text.Trim(),text,true)==0;
		}

		private static bool Bool(ComboBox c)
		{
			// bool.Parse accepts True or False in any case; other text throws a FormatException
			// that Save reports.
			return bool.Parse(c.Text.Trim());
		}

		/// <summary>
		/// The value of the combo's item (the first item's value is first), compared without
		/// case; a value that has no item is shown and read as its number.
		/// </summary>
		private static int ComboValue(ComboBox c, string[] items, int first)
		{
			// For example, Method text "70" matches item 1 and, with first 1, returns 2.
			for(int i=0;i<items.Length;i++)
				if(Is(c,items[i]))
					return first+i;
			int n;
			if(!int.TryParse(c.Text.Trim(),NumberStyles.Integer,CultureInfo.InvariantCulture,out n))
				throw new FormatException(c.Name + ": '" + c.Text + "' is not one of " + string.Join(", ",items));
			return n;
		}

		private static string ComboItem(string[] items, int value, int first)
		{
			// The inverse of ComboValue: with first 1, value 3 gives MethodItems[2], "30".
			int i = value-first;
			return i>=0 && i<items.Length ? items[i] : Str(value);
		}

		/// <summary>
		/// The combo's item that matches text without case, else text.
		/// </summary>
		private static string ComboText(ComboBox c, string text)
		{
			// Returns the item's own spelling, so a stored value in another case shows exactly as
			// the list has it.
			foreach(string s in c.Items)
				if(string.Compare(s,text,true)==0)
					return s;
			return text;
		}
		#endregion

		#region Lists
		private static string ItemText(object o)
		{
			// The empty directory makes any directory a stim has appear in its list line.
			if(o is Stim)
				return StimRecord((Stim)o,string.Empty);
			if(o is Button)
				return ButtonRecord((Button)o);
			return o.ToString();
		}

		/// <summary>
		/// Tag keeps the object itself. BeginUpdate/EndUpdate redraw once, and Clear drops the
		/// selection, which Refill then restores.
		/// </summary>
		private static void FillList(ListView l, IList items)
		{
			l.BeginUpdate();
			l.Items.Clear();
			foreach(object o in items)
			{
				ListViewItem item = new ListViewItem(ItemText(o));
				item.Tag = o;
				l.Items.Add(item);
			}
			l.EndUpdate();
		}

		private static int Selected(ListView l)
		{
			// -1 when nothing is selected; callers treat -1 as "do nothing".
			return l.SelectedIndices.Count>0 ? l.SelectedIndices[0] : -1;
		}

		private static void Select(ListView l, int i)
		{
			// An out-of-range index, such as -1 after the last entry is removed, selects nothing.
			if(i>=0 && i<l.Items.Count)
			{
				l.Items[i].Selected = true;
				l.Items[i].Focused = true;
				l.EnsureVisible(i);
			}
		}

		private delegate void Fill(object o);

		/// <summary>
		/// Fills o from the tab's boxes and adds it; when a box can't be read, says so and adds nothing.
		/// </summary>
		private void AddItem(ListView l, IList items, object o, Fill fill)
		{
			try
			{
				// The object is filled before it is added, so a box that can't be read leaves the
				// list unchanged and the half-filled object is dropped.
				fill(o);
			}
			catch(Exception ex)
			{
				Form1.ErrorMsg(ex.Message);
				return;
			}
			items.Add(o);
			Refill(l,items,items.Count-1);
		}

		private void UpdateItem(ListView l, IList items, Fill fill)
		{
			int i = Selected(l);
			if(i<0)
				return;
			try
			{
				// Fields set before a failing box keep their new values, and the list is still
				// refilled to show them.
				fill(items[i]);
			}
			catch(Exception ex)
			{
				Form1.ErrorMsg(ex.Message);
			}
			Refill(l,items,i);
		}

		private void RemoveSelected(ListView l, IList items)
		{
			int i = Selected(l);
			if(i<0)
				return;
			items.RemoveAt(i);
			// Selection moves to the entry that took the removed one's place, or to the new last
			// entry. An emptied list gives -1, so nothing is selected.
			Refill(l,items,Math.Min(i,items.Count-1));
		}

		/// <summary>
		/// Moves the selected entry one place up (step -1) or down (step 1), in the list and on screen.
		/// </summary>
		private void MoveSelected(ListView l, IList items, int step)
		{
			int i = Selected(l);
			int j = i+step;
			// Moving the first entry up or the last down does nothing, as does having no
			// selection.
			if(i<0 || j<0 || j>=items.Count)
				return;
			object o = items[i];
			items[i] = items[j];
			items[j] = o;
			Refill(l,items,j);
		}

		private void Refill(ListView l, IList items, int select)
		{
			// The stim lists go through FillStims so the complex tree is rebuilt with them.
			if(l==listPrimary || l==listSecondary)
				FillStims();
			else
				FillList(l,items);
			Select(l,select);
		}

		/// <summary>
		/// Both stim lists and the tree of complex stims, which are kept in them.
		/// </summary>
		private void FillStims()
		{
			FillList(listPrimary,def.PrimaryStims);
			FillList(listSecondary,def.SecondaryStims);
			treeComplex.BeginUpdate();
			treeComplex.Nodes.Clear();
			AddComplexNodes("Primary: ",def.PrimaryStims);
			AddComplexNodes("Secondary: ",def.SecondaryStims);
			treeComplex.ExpandAll();
			treeComplex.EndUpdate();
		}

		private void AddComplexNodes(string strList, IList stims)
		{
			foreach(Stim s in stims)
			{
				// Only complex stims get a node; plain stims and pauses are skipped.
				ComplexStim c = s as ComplexStim;
				if(c==null)
					continue;
				// The top node's Tag is the ComplexStim that Remove deletes. Member nodes carry no
				// Tag.
				TreeNode node = treeComplex.Nodes.Add(strList + StimRecord(c,string.Empty));
				node.Tag = c;
				foreach(Stim m in c.listStims)
					node.Nodes.Add(StimRecord(m,string.Empty));
			}
		}
		#endregion

		#region Primary and Secondary stims
		private string StimType(bool primary)
		{
			// Tone is the fallback when no type button is checked.
			if(primary)
				return rdoPsPulse.Checked ? "pulse" : rdoPsNbn.Checked ? "nbn" : rdoPsPnbn.Checked ? "pnbn" : rdoPsWav.Checked ? "wave" : "tone";
			return rdoSsPulse.Checked ? "pulse" : rdoSsNbn.Checked ? "nbn" : rdoSsPnbn.Checked ? "pnbn" : rdoSsWav.Checked ? "wave" : "tone";
		}

		private void StimType_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires for the button being unchecked too; only the newly checked one
			// acts. Its parent decides the tab, so the type buttons must sit directly on their tab
			// page.
			if(((RadioButton)sender).Checked)
				ShowSlots(((Control)sender).Parent==tabPrimary);
		}

		/// <summary>
		/// The slot (label and box) of the tab for its Stim field, after its type's layout; the
		/// Primary .wav layout takes the amplitude from Peak/RMS and adds the attenuation.
		/// </summary>
		private string[] SlotFields(bool primary)
		{
			// Cloned so that nulling a slot does not change the shared Slots table.
			string[] spec = (string[])((string[])Slots[StimType(primary)]).Clone();
			for(int i=0;i<spec.Length;i++)
				if(primary && spec[i]!=null && spec[i].EndsWith("|AmpType"))
					spec[i] = null;
			return spec;
		}

		private void ShowSlots(bool primary)
		{
			string[] spec = SlotFields(primary);
			Label[] lbl = primary ? PSlbl : SSlbl;
			TextBox[] txt = primary ? PStxt : SStxt;
			for(int i=0;i<spec.Length;i++)
			{
				// Every box is cleared on a type change, so values typed for the previous type are
				// lost.
				txt[i].Text = string.Empty;
				lbl[i].Visible = txt[i].Visible = spec[i]!=null;
				if(spec[i]!=null)
					lbl[i].Text = spec[i].Substring(0,spec[i].IndexOf('|'));
			}
			bool wav = StimType(primary)=="wave";
			if(primary)
				btnPSBrowse.Visible = PS9lbl.Visible = PS10lbl.Visible = pnlMode.Visible = rdPeak.Visible = rdRms.Visible = tbAttenuate.Visible = wav;
			else
				btnSSBrowse.Visible = wav;
		}

		/// <summary>
		/// Sets s from the tab's type and slots. A box left empty keeps the field's value.
		/// </summary>
		private void SlotsToStim(bool primary, Stim s)
		{
			string[] spec = SlotFields(primary);
			TextBox[] txt = primary ? PStxt : SStxt;
			s.strType = StimType(primary);
			for(int i=0;i<spec.Length;i++)
			{
				if(spec[i]==null)
					continue;
				// The Stim field named after '|'.
				string field = spec[i].Substring(spec[i].IndexOf('|')+1);
				string val = txt[i].Text.Trim();
				if(field=="strEar")
					val = val.ToLower();
				if(field=="nRise/nFall")
				{
					// "10" sets rise and fall to 10, and "5/20" gives rise 5 and fall 20. A
					// non-number throws a FormatException without a box name, which
					// AddItem/UpdateItem show.
					string[] rf = val.Split('/');
					if(val.Length==0)
						continue;
					s.nRise = int.Parse(rf[0],CultureInfo.InvariantCulture);
					s.nFall = int.Parse(rf[rf.Length-1],CultureInfo.InvariantCulture);
				}
				else if(val.Length>0)
					Form1.SetField(s,field,val);
			}
			// tones and pulses are made at their peak, noises at their RMS (WaveBuffer's generators)
			if(s.strType!="wave")
			{
				// The amplitude type follows from the generated type; no box sets it.
				s.AmpType = s.strType=="nbn" || s.strType=="pnbn" ? AmplificationTypes.RMS : AmplificationTypes.Peak;
				return;
			}
			// the runs take a stim with a frequency for a tone
			s.nFreq = 0;
			string dir = primary ? strPSDir : strSSDir;
			// The folder comes from Browse or from the last entry shown in the tab, and falls back
			// to the definition's stim directory.
			s.strStimDirectory = dir!=null ? dir : def.strStimDirectory;
			if(primary)
			{
				s.AmpType = rdRms.Checked ? AmplificationTypes.RMS : AmplificationTypes.Peak;
				// An empty attenuation box keeps the stim's attenuation; other text must parse as
				// a float in the invariant culture.
				if(tbAttenuate.Text.Trim().Length>0)
					s.attenuation = float.Parse(tbAttenuate.Text.Trim(),CultureInfo.InvariantCulture);
			}
		}

		private void StimToSlots(bool primary, Stim s)
		{
			RadioButton[] types = primary ? new RadioButton[] {rdoPsTone,rdoPsPulse,rdoPsNbn,rdoPsPnbn,rdoPsWav} : new RadioButton[] {rdoSsTone,rdoSsPulse,rdoSsNbn,rdoSsPnbn,rdoSsWav};
			// The index matches the order of the radio-button arrays above.
			int t = Array.IndexOf(new string[] {"tone","pulse","nbn","pnbn","wave"},s.strType);
			if(t<0)
				return;		// PAUSE and complex stims have no slots
			// This runs before the boxes are filled, because checking a different type button
			// triggers ShowSlots, which clears the boxes.
			types[t].Checked = true;
			string[] spec = SlotFields(primary);
			TextBox[] txt = primary ? PStxt : SStxt;
			for(int i=0;i<spec.Length;i++)
			{
				if(spec[i]==null)
					continue;
				string field = spec[i].Substring(spec[i].IndexOf('|')+1);
				if(field=="nRise/nFall")
					txt[i].Text = s.nRise==s.nFall ? Str(s.nRise) : Str(s.nRise) + "/" + Str(s.nFall);
				else if(field=="AmpType")
					txt[i].Text = s.AmpType.ToString().ToLower();
				else
					txt[i].Text = Str(s.GetType().GetField(field).GetValue(s));
			}
			if(primary)
			{
				// Keeps the entry's folder so a later Update or Add without Browse uses it.
				strPSDir = s.strStimDirectory;
				rdRms.Checked = s.AmpType==AmplificationTypes.RMS;
				rdPeak.Checked = !rdRms.Checked;
				tbAttenuate.Text = Str(s.attenuation);
			}
			else
				strSSDir = s.strStimDirectory;
		}

		private void AddStim(bool primary)
		{
			// The cast gives the conditional one IList type for both branches. The delegate
			// captures which tab to read.
			AddItem(primary ? listPrimary : listSecondary,primary ? (IList)def.PrimaryStims : def.SecondaryStims,new Stim(),
				delegate(object o) { SlotsToStim(primary,(Stim)o); });
		}

		private void UpdateStim(bool primary)
		{
			ListView l = primary ? listPrimary : listSecondary;
			IList stims = primary ? (IList)def.PrimaryStims : def.SecondaryStims;
			int i = Selected(l);
			// complex stims are edited on their own tab, pauses have nothing to edit
			if(i<0 || stims[i] is ComplexStim || ((Stim)stims[i]).strType=="PAUSE")
				return;
			UpdateItem(l,stims,delegate(object o) { SlotsToStim(primary,(Stim)o); });
		}

		private void BrowseWave(bool primary)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Wave files (*.wav)|*.wav|All files (*.*)|*.*";
			if(dlg.ShowDialog(this)!=DialogResult.OK)
				return;
			(primary ? PS1txt : SS1txt).Text = Path.GetFileName(dlg.FileName);
			if(primary)
				strPSDir = Path.GetDirectoryName(dlg.FileName);
			else
				strSSDir = Path.GetDirectoryName(dlg.FileName);
		}

		private void listPrimary_SelectedIndexChanged(object sender, EventArgs e)
		{
			int i = Selected(listPrimary);
			if(i>=0)
				StimToSlots(true,def.PrimaryStims[i]);
		}

		private void listSecondary_SelectedIndexChanged(object sender, EventArgs e)
		{
			int i = Selected(listSecondary);
			if(i>=0)
				StimToSlots(false,(Stim)def.SecondaryStims[i]);
		}

		private void btnPSAdd_Click(object sender, System.EventArgs e)
		{
			AddStim(true);
		}

		private void btnPSRemove_Click(object sender, System.EventArgs e)
		{
			RemoveSelected(listPrimary,def.PrimaryStims);
		}

		private void btnPSUpdate_Click(object sender, System.EventArgs e)
		{
			UpdateStim(true);
		}

		private void btnPSBrowse_Click(object sender, System.EventArgs e)
		{
			BrowseWave(true);
		}

		private void btnPrimaryUp_Click(object sender, System.EventArgs e)
		{
			MoveSelected(listPrimary,def.PrimaryStims,-1);
		}

		private void btnPrimaryDown_Click(object sender, System.EventArgs e)
		{
			MoveSelected(listPrimary,def.PrimaryStims,1);
		}

		private void btnSSAdd_Click(object sender, System.EventArgs e)
		{
			AddStim(false);
		}

		private void btnSSRemove_Click(object sender, System.EventArgs e)
		{
			RemoveSelected(listSecondary,def.SecondaryStims);
		}

		private void btnSSUpdate_Click(object sender, System.EventArgs e)
		{
			UpdateStim(false);
		}

		private void btnSSBrowse_Click(object sender, System.EventArgs e)
		{
			BrowseWave(false);
		}

		private void btnUpSecondary_Click(object sender, System.EventArgs e)
		{
			MoveSelected(listSecondary,def.SecondaryStims,-1);
		}

		private void btnDownSecondary_Click(object sender, System.EventArgs e)
		{
			MoveSelected(listSecondary,def.SecondaryStims,1);
		}
		#endregion

		#region Paired stims
		/// <summary>
		/// A paired entry is a .wav stim: its folder, category, response, level, ear and
		/// amplification type.
		/// </summary>
		private void PairedToStim(object o)
		{
			// The type is always "wave", whatever the stim was before.
			Stim s = (Stim)o;
			s.strType = "wave";
			s.strStimDirectory = txtPairedFolder.Text.Trim();
			s.strInfo = txtPaired1.Text.Trim();
			s.strDesiredResponse = txtPaired2.Text.Trim();
			// An empty level box keeps nOrigin.
			if(txtPaired3.Text.Trim().Length>0)
				s.nOrigin = Num(txtPaired3);
			s.strEar = txtPaired4.Text.Trim().ToLower();
			// Parsed without case, so "rms" gives RMS. Text that names no member throws, and
			// AddItem/UpdateItem show the message.
			s.AmpType = (AmplificationTypes)Enum.Parse(typeof(AmplificationTypes),cmbAmpType.Text.Trim(),true);
		}

		private void btnPairedAdd_Click(object sender, System.EventArgs e)
		{
			AddItem(listPaired,def.PairedStims,new Stim(),new Fill(PairedToStim));
		}

		private void btnPairedRemove_Click(object sender, System.EventArgs e)
		{
			RemoveSelected(listPaired,def.PairedStims);
		}

		private void btnPairedUpdate_Click(object sender, System.EventArgs e)
		{
			UpdateItem(listPaired,def.PairedStims,new Fill(PairedToStim));
		}

		private void btnPairedFolder_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.SelectedPath = txtPairedFolder.Text;
			if(dlg.ShowDialog(this)==DialogResult.OK)
				txtPairedFolder.Text = dlg.SelectedPath;
		}

		private void listPaired_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int i = Selected(listPaired);
			if(i<0)
				return;
			Stim s = (Stim)def.PairedStims[i];
			txtPairedFolder.Text = s.strStimDirectory;
			txtPaired1.Text = s.strInfo;
			txtPaired2.Text = s.strDesiredResponse;
			txtPaired3.Text = Str(s.nOrigin);
			txtPaired4.Text = s.strEar;
			cmbAmpType.Text = s.AmpType.ToString().ToLower();
		}

		private void listPaired_Click(object sender, System.EventArgs e)
		{
			// A click on the entry already selected reloads the boxes, which the selection event
			// alone would not.
			listPaired_SelectedIndexChanged(sender,e);
		}

		/// <summary>
		/// The paired inputs are those of the .wav type, the only one the tab offers.
		/// </summary>
		private void DisplayPairedControls(object sender, System.EventArgs e)
		{
			foreach(Control c in new Control[] {txtPairedFolder,btnPairedFolder,txtPaired1,txtPaired2,txtPaired3,txtPaired4,cmbAmpType})
				c.Enabled = rbPairedWave.Checked;
		}
		#endregion

		#region Feedback
		private void btnFeedbackAdd_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Pictures (*.bmp;*.jpg;*.gif;*.png)|*.bmp;*.jpg;*.gif;*.png|All files (*.*)|*.*";
			dlg.Multiselect = true;
			if(dlg.ShowDialog(this)!=DialogResult.OK)
				return;
			// the pictures are read from one folder, strFeedbackDir
			def.strFeedbackDir = Path.GetDirectoryName(dlg.FileNames[0]);
			foreach(string file in dlg.FileNames)
				def.Feedback.Add(Path.GetFileName(file));
			Refill(listFeedback,def.Feedback,def.Feedback.Count-1);
		}

		private void btnFeedbackRemove_Click(object sender, System.EventArgs e)
		{
			RemoveSelected(listFeedback,def.Feedback);
		}

		private void btnUpFeedback_Click(object sender, System.EventArgs e)
		{
			MoveSelected(listFeedback,def.Feedback,-1);
		}

		private void btnDownFeedback_Click(object sender, System.EventArgs e)
		{
			MoveSelected(listFeedback,def.Feedback,1);
		}

		private void txtFeedY_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Only digits and control keys such as Backspace get through.
			e.Handled = !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar);
		}

		private void txtFeedHgt_TextChanged(object sender, System.EventArgs e)
		{
			// the height is taken with the other feedback dimensions when the file is saved
		}
		#endregion

		#region Buttons
		private void SlotsToButton(object o)
		{
			Button b = (Button)o;
			// A new tag each time, replacing the button's previous one.
			ButtonTag tag = new ButtonTag();
			tag.strCat = BtnResponseCat.Text.Trim();
			tag.strPic = BtnPic.Text.Trim();
			b.Text = BtnText.Text;
			// An empty location box gives 0, the value that lets the test place the button.
			b.Location = new Point(BtnXLoc.Text.Trim().Length>0 ? Num(BtnXLoc) : 0,BtnYLoc.Text.Trim().Length>0 ? Num(BtnYLoc) : 0);
			// An empty size box keeps the button's current size, which for a new Button is its
			// default size.
			b.Size = new Size(BtnXSize.Text.Trim().Length>0 ? Num(BtnXSize) : b.Width,BtnYSize.Text.Trim().Length>0 ? Num(BtnYSize) : b.Height);
			if(BtnFontSize.Text.Trim().Length>0)
				b.Font = new Font(b.Font.FontFamily,float.Parse(BtnFontSize.Text.Trim(),CultureInfo.InvariantCulture));
			b.Tag = tag;
		}

		private void BtnAdd_Click(object sender, System.EventArgs e)
		{
			AddItem(listButtons,def.Buttons,new Button(),new Fill(SlotsToButton));
		}

		private void BtnRemove_Click(object sender, System.EventArgs e)
		{
			RemoveSelected(listButtons,def.Buttons);
		}

		private void BtnUpdate_Click(object sender, System.EventArgs e)
		{
			UpdateItem(listButtons,def.Buttons,new Fill(SlotsToButton));
		}

		private void btnBtnBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Pictures (*.bmp;*.jpg;*.gif;*.png)|*.bmp;*.jpg;*.gif;*.png|All files (*.*)|*.*";
			if(dlg.ShowDialog(this)==DialogResult.OK)
				BtnPic.Text = dlg.FileName;
		}

		private void listButtons_SelectedIndexChanged(object sender, EventArgs e)
		{
			int i = Selected(listButtons);
			if(i<0)
				return;
			Button b = (Button)def.Buttons[i];
			// The tag holds the response category and picture, which the boxes show along with the
			// button's own properties.
			ButtonTag tag = (ButtonTag)b.Tag;
			BtnText.Text = b.Text;
			BtnResponseCat.Text = tag.strCat;
			BtnPic.Text = tag.strPic;
			BtnXLoc.Text = Str(b.Left);
			BtnYLoc.Text = Str(b.Top);
			BtnXSize.Text = Str(b.Width);
			BtnYSize.Text = Str(b.Height);
			BtnFontSize.Text = Str(b.Font.Size);
		}
		#endregion

		#region Complex stims and CL
		private void btnComplexAdd_Click(object sender, System.EventArgs e)
		{
			ComplexWizard w = new ComplexWizard();
			if(w.ShowDialog(this)!=DialogResult.OK)
				return;
			// The wizard's choice decides the list; FillStims then updates both lists and the
			// tree.
			if(w.bPrimary)
				def.PrimaryStims.Add(w.complex);
			else
				def.SecondaryStims.Add(w.complex);
			FillStims();
			w.Dispose();
		}

		private void btnComplexRemove_Click(object sender, System.EventArgs e)
		{
			TreeNode node = treeComplex.SelectedNode;
			if(node==null)
				return;
			// A member node has no Tag, so the search climbs to its complex stim's top node.
			while(node.Parent!=null)
				node = node.Parent;
			// Remove returns false when the stim is not a primary; it is then removed from the
			// secondaries.
			if(!def.PrimaryStims.Remove((Stim)node.Tag))
				def.SecondaryStims.Remove(node.Tag);
			FillStims();
		}

		private void chkCL_CheckedChanged(object sender, System.EventArgs e)
		{
			// The CL boxes are editable only when CL is ticked, which is also when ControlsToDef
			// reads them in place of the Constants boxes.
			foreach(Control c in new Control[] {CLPrimaryOrder,CLReps,CLMaxLevel,CLIsi,CLIsiJitter,CLButtons,cmbButtonLayout,cmbUseAdaptive,CLAnchored})
				c.Enabled = chkCL.Checked;
		}
		#endregion

		#region Help
		private void LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			LinkLabel l = (LinkLabel)sender;
			l.LinkVisited = true;
			// The box's title is the link's caption without its trailing colon; its text comes
			// from Help by the link's Name.
			MessageBox.Show(this,(string)Help[l.Name],l.Text.TrimEnd(':'),MessageBoxButtons.OK,MessageBoxIcon.Information);
		}
		#endregion

		#region The .def writer
		/// <summary>
		/// Stim fields that are not written: the reader sets them itself.
		/// </summary>
		private static readonly string[] NotWritten = {"strText","bIsComplexMember","nNumberOfStims"};

		/// <summary>
		/// Writes d as a .def that Form1.ReadDefinitions reads back: one Key=Value line for each
		/// field that holds a plain value, then the lists, each item under its key. strInitFile
		/// is the file's own name and is not written.
		/// </summary>
		public static void WriteDefinitions(string file, Definitions d)
		{
			// The StreamWriter overwrites an existing file.
			using(StreamWriter sw = new StreamWriter(file))
			{
				sw.WriteLine("%SelvaLix definition file");
				ArrayList lists = new ArrayList();
				// Public fields are taken in reflection order. Plain values are written in this
				// first pass, lists in the second.
				foreach(FieldInfo f in typeof(Definitions).GetFields())
				{
					object v = f.GetValue(d);
					// Null fields are not written, so reading the file leaves them at the reader's
					// defaults.
					if(v==null || f.Name=="strInitFile")
						continue;
					// A float[] goes on one line as a comma list, and a single Stim field is
					// treated as a one-item list.
					if(v is Stim || (v is IList && !(v is float[])))
						lists.Add(f);
					else
						sw.WriteLine(f.Name + "=" + Value(v));
				}
				foreach(FieldInfo f in lists)
				{
					object v = f.GetValue(d);
					// A single Stim is wrapped so both cases share the loop.
					foreach(object o in v is IList ? (IList)v : new object[] {v})
					{
						if(o is Button)
							sw.WriteLine(f.Name + "=" + ButtonRecord((Button)o));
						else if(o is Stim)
						{
							sw.WriteLine(f.Name + "=" + StimRecord((Stim)o,d.strStimDirectory));
							// Each member follows its complex stim on a Member= line, in listStims
							// order.
							if(o is ComplexStim)
								foreach(Stim m in ((ComplexStim)o).listStims)
									sw.WriteLine("Member=" + StimRecord(m,d.strStimDirectory));
						}
						else
							sw.WriteLine(f.Name + "=" + Value(o));
					}
				}
			}
		}

		private static string Value(object v)
		{
			// A Point is written as "x,y", e.g. "100,50".
			if(v is Point)
				return Str(((Point)v).X) + "," + Str(((Point)v).Y);
			if(v is float[])
			{
				string[] s = new string[((float[])v).Length];
				for(int i=0;i<s.Length;i++)
					s[i] = Value(((float[])v)[i]);
				return string.Join(",",s);
			}
			if(v is float)
				return ((float)v).ToString("R",CultureInfo.InvariantCulture);
			if(v is double)
				return ((double)v).ToString("R",CultureInfo.InvariantCulture);
			return Str(v);
		}

		/// <summary>
		/// strType, then every plain field whose value differs from a new stim's (the reader
		/// starts from one, with the definition's stim directory).
		/// </summary>
		private static string StimRecord(Stim s, string strStimDirectory)
		{
			// The blank stim has the same type as s, so a complex stim is compared with complex
			// defaults. Giving it the definition's folder drops strStimDirectory from the record
			// when it matches.
			Stim blank = s is ComplexStim ? new ComplexStim() : new Stim();
			blank.strStimDirectory = strStimDirectory;
			string record = "strType:" + s.strType;
			foreach(FieldInfo f in s.GetType().GetFields())
			{
				object v = f.GetValue(s);
				// Lists are skipped because members get their own lines, and sound buffers are not
				// written.
				if(f.Name=="strType" || Array.IndexOf(NotWritten,f.Name)>=0 || v==null || v is IList || v is WaveBuffer)
					continue;
				// Equals compares values. If only nFreq (1000) differs from a new stim, the record
				// is "strType:tone|nFreq:1000".
				if(!v.Equals(f.GetValue(blank)))
					record += "|" + f.Name + ":" + Value(v);
			}
			return record;
		}

		private static string ButtonRecord(Button b)
		{
			// All eight parts are written for every button, default values included.
			ButtonTag tag = (ButtonTag)b.Tag;
			return "Text:" + b.Text + "|strCat:" + tag.strCat + "|X:" + Str(b.Left) + "|Y:" + Str(b.Top) + "|Width:" + Str(b.Width)
				+ "|Height:" + Str(b.Height) + "|FontSize:" + Value(b.Font.Size) + "|strPic:" + tag.strPic;
		}
		#endregion
	}
}
