using System.Collections;
using System.Windows.Forms;
using System.Drawing;
namespace SelvaLix
{
	/// <summary>
	/// Summary description for Definitions.
	/// </summary>
	public class Definitions
	{
		/// <summary>
		/// Holds one test configuration, with defaults set by the constructor and by Clear. LAtten,
		/// LFreqs, RAtten and RFreqs are left null by both and must be assigned before use.
		/// </summary>
		public string strStimDirectory;	//stim directory
		/// <summary>
		/// PrimaryStims is typed. The other lists hold object, so their entries need a cast on
		/// read.
		/// </summary>
		public System.Collections.Generic.List<Stim> PrimaryStims;		//array of primary stims
		public ArrayList SecondaryStims;	//array of secondary stims
		public ArrayList PairedStims;		//array of stim pairs
		public ArrayList Buttons;			//array of buttons
		public int nButtons;				//number of non-directional buttons
		public ArrayList Feedback;			//array of feedback stims
		public string strFeedbackDir;		//Feedback dir
		public string strGameDir;			//Game dir
		public Point FeedbackLoc;			//feedback loc
		public Point FeedbackSize;			//feedback size
		public string strInitFile;			//init file name
		public string strResultFile;		//result file name
		public ArrayList listRes;			//resulting data results
		public bool bWaitForNextButton;		//wait for start button for each stim
		public bool bInterval;				//2 interval forced choice
		public bool bSingleScreen;			//single screen
		public bool bBandwidth;				//bandwidth training
		public bool bRandom;				//random stims
		public bool bCatchTrial;			//include catch trial
		public bool bBackToBackCatch;		//put catch trial back to back
		public bool bSecondaryContinuous;	//secondary stims back to back
		public bool bCue;					//use cue before each stim
		public bool bFrequencyShaping;		//use frequency shaping
		public int nFreqShapeSecondary;		//don't apply freq shaping until trial
		public bool bCL;					//use conventional loudness
			
		
		public bool bAnchoredTrials;		//anchored (skip ahead)
		/// <summary>
		/// Masker starts null after both the constructor and Clear, so code reading it has to allow
		/// for a test with no masker.
		/// </summary>
		public Stim Masker;					//masker stim
		public ArrayList Methods;
		public bool bMixSecondary;
		/// <summary>
		/// Neither the constructor nor Clear sets this, so it starts false and keeps its value
		/// across Clear.
		/// </summary>
		public bool bIndependentTrials;
		public bool bPlayLRStereo;
		public int nAdaptType;				//type of adaptive algorithm
		public int nPrimaryFilterOrder;
		public int nSecondaryFilterOrder;
		public int nStepSize;				//step size
		public int nRange;				//fixed range
		public int nCatchLength;			//catch trial chance out of 10
		public int nCatchFreq;				//fixed catch trial frequency
		public int nPrimaryStep;			//primary step
		public int nSecondaryStep;			//secondary step
		public int nInitialStep;			//initial step
		public int nReps;					//number of reps
		public int nTimer;					//length of game
		public int nDelay;					//delay
		public int nJitter;					//jitter
		public int nGameDelay;				//delay between each stim
		public int nGameDelayType;			//choice of before or after stim
		public int nStopReversals;			//reversals before end
		public int nChangeReversals;		//reversals before change
		public int nIntervalLen;			//2 interval length
		public int nIntervalSpace;			//2 interval let spacing
		public int nNumberOfTrials;			//Concurrent Method: number of trials
		public int nMaxLevel;				//Concurrent Method: maximum level
		public int nStopMode;				//Concurrent Method: stipulation method
		public int nCLButtons;				//buttons while doing CL test
		public int nSpecialPatNextButton;	//special pat only
		public int nChangeFeedback;			//when to change feedback
		public double dwStdErrVal;			//Concurrent Method: standard error value
		public int CLButtonsLayout;			//layout of cl buttons
		public bool CLUseAdaptive;			//use adaptive for CL stims
		public string strSecondaryOrder;	//single or mixed
		public AdaptiveTypes PrimaryAdapt;
		public float[] LAtten;
		public float[] LFreqs;
		public float[] RAtten;
		public float[] RFreqs;
		public Definitions()
		{
			strStimDirectory=string.Empty;
			PrimaryStims=new System.Collections.Generic.List<Stim>();
			SecondaryStims=new ArrayList();
			PairedStims=new ArrayList();
			Buttons = new ArrayList();
			Feedback= new ArrayList();
			// These are bare file names, so they resolve against the current working directory
			// unless a caller adds a path.
			strInitFile="Init.def";
			strResultFile="Result.txt";
			listRes=new ArrayList();
			Masker=null;
			bWaitForNextButton=false;
			bInterval=false;
			bSingleScreen=false;
			bBandwidth=false;
			bRandom=true;
			bCatchTrial=false;
			bBackToBackCatch=false;
			bSecondaryContinuous=false;
			bCue=false;
			bFrequencyShaping=false;
			nFreqShapeSecondary=0;
			bCL=false;
			bAnchoredTrials=false;
			bMixSecondary=false;
			bPlayLRStereo=false;
			nAdaptType=0;
			nIntervalLen=2000;
			nIntervalSpace=250;
			nMaxLevel=120;
			nNumberOfTrials=-1;
			nStopMode=0;
			nStopReversals=6;
			nChangeReversals=5;
			nStepSize=0;
			nRange=0;
			nButtons=2;
			nPrimaryStep=10;
			nSecondaryStep=5;
			nInitialStep=20;
			nCatchLength=500;
			nCatchFreq=5;
			nReps=1;
			nTimer=600000;
			nDelay=1000;
			nJitter=0;
			nGameDelay=1;
			nGameDelayType=0;
			nCLButtons=11;
			nSpecialPatNextButton=0;
			dwStdErrVal=1.8;
			nChangeFeedback=1;
			PrimaryAdapt = AdaptiveTypes.None;
			strFeedbackDir=string.Empty;
			strGameDir=string.Empty;
			strSecondaryOrder="Block";
			FeedbackLoc=new Point(100,10);
			FeedbackSize= new Point(600,500);
			Methods = new ArrayList();
			CLButtonsLayout=0;
			CLUseAdaptive=true;
			
		}

		/// <summary>
		/// Clear sets the defaults the constructor sets. It leaves bIndependentTrials, which
		/// neither sets, and the four attenuation and frequency arrays as they were. A new field
		/// has to be set in both places.
		/// </summary>
		public void Clear()
		{
			strStimDirectory = string.Empty;
			PrimaryStims=new System.Collections.Generic.List<Stim>();
			SecondaryStims=new ArrayList();
			PairedStims=new ArrayList();
			Buttons = new ArrayList();
			Feedback= new ArrayList();
			strInitFile="Init.def";
			strResultFile="Result.txt";
			listRes=new ArrayList();
			Masker=null;
			bWaitForNextButton=false;
			bInterval=false;
			bSingleScreen=false;
			bBandwidth=false;
			bRandom=true;
			bCatchTrial=false;
			bBackToBackCatch=false;
			bSecondaryContinuous=false;
			bCue=false;
			bFrequencyShaping=false;
			nFreqShapeSecondary=0;
			bCL=false;
			bAnchoredTrials=false;
			bMixSecondary=false;
			bPlayLRStereo=false;
			nAdaptType=0;
			nIntervalLen=2000;
			nIntervalSpace=250;
			nMaxLevel=120;
			nNumberOfTrials=-1;
			nStopMode=0;
			nStopReversals=6;
			nChangeReversals=5;
			nStepSize=0;
			nRange=0;
			nButtons=2;
			nPrimaryStep=10;
			nSecondaryStep=5;
			nInitialStep=20;
			nCatchLength=500;
			nCatchFreq=5;
			nReps=1;
			nTimer=600000;
			nDelay=1000;
			nJitter=0;
			nGameDelay=1;
			nGameDelayType=0;
			nCLButtons=11;
			nSpecialPatNextButton=0;
			dwStdErrVal=1.8;
			nChangeFeedback=1;
			PrimaryAdapt = AdaptiveTypes.None;
			strFeedbackDir=string.Empty;
			strGameDir=string.Empty;
			strSecondaryOrder="Block";
			FeedbackLoc=new Point(100,10);
			FeedbackSize= new Point(600,500);
			Methods = new ArrayList();
			CLButtonsLayout=0;
			CLUseAdaptive=true;
		}
	}	
}
