/*
 * Holds the changing state of one test run: the current stimulus and level, step settings, the
 * levels seen and the counts of hits, catches, false and missed responses. It has no methods, so
 * all updates happen outside.
 */
using System.Collections;
namespace SelvaLix
{
	/// <summary>
	/// Summary description for Run.
	/// </summary>
	public class Run
	{
		public double V2;
		public Stim CurrentStim;
		public ArrayList PreviousStims;
		public int nCurrentGame;
		public int nTotalStims;
		public int nCurrentStim;
		public string CurrentResponse;
		public bool bCurrentResponse;
		public ArrayList Levels;
		public ArrayList CalcLevels;
		public string strAction;
		public int nCurrentLevel;
		public int nCurrentCutoff;
		public ArrayList RandomOrder;
		public bool CatchTrial;
		public bool bZeroed;
		public AdaptiveTypes AdaptType;
		public ArrayList Stims;
		public int nTrialCount;
		public int nStepType;
		public int nStepSize;
		public int nCalDb;
		public double Variance1;
		public double StdErr;
		public int F2;
		public int nInterval;
		public int nCurrentInterval;
		public int nHits;
		public int nCatches;
		public int nFalse;
		public int nMiss;
		public Run()
		{
			V2=0;
			PreviousStims = new ArrayList();
			nCurrentGame=0;
			nTotalStims=0;
			nCurrentStim=0;
			bCurrentResponse=false;
			Levels = new ArrayList();
			CalcLevels = new ArrayList();
			nCurrentLevel=-100;
			bZeroed=false;
			CatchTrial=false;
			nTrialCount=0;
			nStepType=0;
			nStepSize=20;
			nCalDb=0;
			Variance1=0;
			StdErr=0;
			F2=0;
			nInterval=-1;
			Stims=new ArrayList();
			// CurrentStim starts as a new Stim rather than null. CurrentResponse, strAction and
			// RandomOrder are left null, and nCurrentCutoff and nCurrentInterval are left at 0.
			CurrentStim = new Stim();
			nHits=0;
			nCatches=0;
			nFalse=0;
			nMiss=0;
		}
	}
}
