/*
 * Describes one stimulus: its audio buffer, ear, timing, flags and response and level history.
 * ComplexStim sums several member Stims into one stereo buffer by time window, and sets or checks
 * the levels of members flagged bAdapt.
 */
using System.Collections;
using System.IO;
using WaveLib;
namespace SelvaLix
{
	public class Stim
	{
		
		public string strText;
		public bool bWav;
		public bool bLoop;
		public string strEar;
		public int nMethod; 
		public int nFreq;
		public int nLength;
		public int nRise;
		public int nFall;
		public int nOctave;
		public int nInterval;
		public string strType;
		public string strDesiredResponse;
		public string strInfo;
		public bool bMasking;
		public float fThreshold;
		public string strFile;
		public string strStimDirectory;
		public WaveBuffer buffer;
		public ArrayList Responses;
		public ArrayList Levels;
		public int nOrigin;
		public bool bSkipped;
		public int nPhase;
		public int nInitialPhase;
		public int nStart;
		public int nStop;
		public bool bAdapt;
		public bool bIsComplexMember;
		public float attenuation;
		public AmplificationTypes AmpType=AmplificationTypes.None;
		public Stim()
		{
			strText=string.Empty;
			buffer = new WaveBuffer();
			bWav=false;
			strEar=string.Empty;
			nMethod=0;
			nFreq=0;
			nLength=0;
			nRise=0;
			nFall=0;
			nInterval=0;
			strType=string.Empty;
			strDesiredResponse="1";
			bMasking=false;
			fThreshold=0;
			strFile=string.Empty;
			bLoop=false;
			nOrigin=40;
			strInfo=string.Empty;
			Responses= new ArrayList();
			Levels=new ArrayList();
			bSkipped=false;
			nPhase=0;
			nInitialPhase=0;
			nStart=0;
			nStop=0;
			bAdapt=false;
            bIsComplexMember = false;
			attenuation = 0;
		}
		/// <summary>
		/// Shares the same WaveBuffer with the original, so level changes to one affect both.
		/// Responses and Levels are shallow copies. strText, nInitialPhase and bSkipped keep
		/// constructor defaults, and calling it on a ComplexStim still returns a plain Stim.
		/// </summary>
		public Stim Clone()
		{
			Stim ret = new Stim();
			ret.buffer = buffer;
			ret.bWav = bWav;
			ret.bLoop = bLoop;
			ret.strEar = strEar;
			ret.nMethod = nMethod;
			ret.nFreq = nFreq;
			ret.nLength = nLength;
			ret.nRise = nRise;
			ret.nFall = nFall;
			ret.nOctave = nOctave;
			ret.nInterval = nInterval;
			ret.strType = strType;
			ret.strDesiredResponse = strDesiredResponse;
			ret.strInfo = strInfo;
			ret.bMasking = bMasking;
			ret.fThreshold = fThreshold;
			ret.strFile = strFile;
			ret.Responses = (ArrayList)Responses.Clone();
			ret.Levels = (ArrayList)Levels.Clone();
			ret.nOrigin = nOrigin;
			ret.AmpType = AmpType;
			ret.nPhase = nPhase;
			ret.nStart = nStart;
			ret.nStop = nStop;
			ret.bAdapt = bAdapt;
			ret.bIsComplexMember = bIsComplexMember;
			ret.strStimDirectory = strStimDirectory;
			ret.attenuation = attenuation;
			return ret;
		}

		/// <summary>
		/// Same as Clone, but gives the result a newly built WaveBuffer instead of sharing the
		/// original's.
		/// </summary>
		public Stim Copy()
		{
			Stim ret = new Stim();
			ret.buffer = new WaveBuffer();
			ret.bWav = bWav;
			ret.bLoop = bLoop;
			ret.strEar = strEar;
			ret.nMethod = nMethod;
			ret.nFreq = nFreq;
			ret.nLength = nLength;
			ret.nRise = nRise;
			ret.nFall = nFall;
			ret.nOctave = nOctave;
			ret.nInterval = nInterval;
			ret.strType = strType;
			ret.strDesiredResponse = strDesiredResponse;
			ret.strInfo = strInfo;
			ret.bMasking = bMasking;
			ret.fThreshold = fThreshold;
			ret.strFile = strFile;
			ret.Responses = (ArrayList)Responses.Clone();
			ret.Levels = (ArrayList)Levels.Clone();
			ret.nOrigin = nOrigin;
			ret.AmpType = AmpType;
			ret.nPhase = nPhase;
			ret.nStart = nStart;
			ret.nStop = nStop;
			ret.bAdapt = bAdapt;
			ret.bIsComplexMember = bIsComplexMember;
			ret.strStimDirectory = strStimDirectory;
			ret.attenuation = attenuation;
			return ret;
		}

	}
	/// <summary>
	/// Every loop runs to nNumberOfStims rather than listStims.Count, so the two have to agree or
	/// indexing throws.
	/// </summary>
	public class ComplexStim : Stim
	{
		public int nTotalLength;
		public int nNumberOfStims;
		public ArrayList listStims;
		public ComplexStim()
		{
			nTotalLength=0;
			nNumberOfStims=0;
			listStims= new ArrayList();
		}
		/// <summary>
		/// Each adaptive member's level is nOrigin plus nLevel, for example 40 + (-10) = 30.
		/// main.GetV2 maps that level to the value given to the member buffer, and non-adaptive
		/// members are left untouched.
		/// </summary>
		public void SetLevel(int nLevel, Form1 main)
		{
			for(int i=0;i<nNumberOfStims;i++)
			{
				Stim s =(Stim)listStims[i];
				if(s.bAdapt==true)
				{
					int temp= s.nOrigin+nLevel;
					int nV2=main.GetV2(temp,s.nFreq,s.strEar);
					s.buffer.SetLevel(nV2);
				}
			}
		}
		public void Mix()
		{
			// This is only the starting capacity at 8 bytes per frame and 44100 frames per second.
			// Integer division truncates, so 1500 ms reserves room for 1 s, 352800 bytes, and the
			// stream grows as needed.
			int size = nTotalLength/1000*44100*8;
			MemoryStream newmem = new MemoryStream(size);
			BinaryWriter newWriter = new BinaryWriter(newmem);
			newmem.Seek(0,SeekOrigin.Begin);
			double SamplePeriod=1.0/44100;
			double CurrentTime=0;
			int data;
			BinaryReader[] readers = new BinaryReader[nNumberOfStims];
			Stim[] stims = new Stim[nNumberOfStims];
			for(int i=0;i<nNumberOfStims;i++)
			{
				stims[i]=(Stim)listStims[i];
				readers[i] = stims[i].buffer.reader;
				// The readers are the buffers' own, so mixing starts each member at its first
				// frame and leaves its position moved.
				stims[i].buffer.ms.Seek(0,SeekOrigin.Begin);
			}
			// Steps in 1/44100 s. A member adds one left and one right Int32 only while the time
			// is inside its nStart to nStop window in ms, inclusive. A member whose stream ends
			// sooner makes ReadInt32 throw.
			while(CurrentTime<(nTotalLength/1000.0))
			{
				int sumLeft=0;
				int sumRight=0;
				for(int i=0;i<nNumberOfStims;i++)
				{
					if(CurrentTime>=(stims[i].nStart/1000.0) && CurrentTime<=(stims[i].nStop/1000.0))
					{
						data=readers[i].ReadInt32();
						sumLeft+=data;
						data=readers[i].ReadInt32();
						sumRight+=data;
					}
				}
				newWriter.Write(sumLeft);
				newWriter.Write(sumRight);
				CurrentTime+=SamplePeriod;
			}
            buffer.ManualBuffer(ref newmem);
		}

		/// <summary>
		/// Returns true as soon as any adaptive member's nOrigin + nLevel is above Max: 40 + 85 =
		/// 125 against 120 is true. With no adaptive members it returns false.
		/// </summary>
		public bool AtMax(int nLevel,int Max)
		{

			for(int i=0;i<nNumberOfStims;i++)
			{
				Stim s =(Stim)listStims[i];
				if(s.bAdapt==true)
				{
					int temp= s.nOrigin+nLevel;
					if(temp>Max)return true;
				}
			}
			return false;
		
		}

		/// <summary>
		/// Same as AtMax, but true when any adaptive member's sum is below Min.
		/// </summary>
		public bool AtMin(int nLevel,int Min)
		{

			for(int i=0;i<nNumberOfStims;i++)
			{
				Stim s =(Stim)listStims[i];
				if(s.bAdapt==true)
				{
					int temp= s.nOrigin+nLevel;
					if(temp<Min)return true;
				}
			}
			return false;
		
		}

	}
}
