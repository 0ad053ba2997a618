/*
 * Creates bandpass-filtered noise around one frequency and loads it into buf for the ear opposite
 * the one given.
 */
using System;
using WaveLib;
using System.IO;

namespace SelvaLix
{
	public class NarrowBandNoise
	{
		public WaveBuffer buf;
		public int nFreq;
		public string strEar; 
		public int MaxAmplitude;
		public NarrowBandNoise()
		{
			buf= new WaveBuffer();
			nFreq=0;
		}
		public bool Load(int Freq,string Ear)
		{
			// Any Ear other than "left", null included, selects the left channel.
			if(Ear =="left")
				strEar="right";
			else
				strEar="left";
			nFreq=Freq;
			try
			{
				// Band edges lie a quarter octave on each side, so 1000 gives 840 and 1189.
				int hlow=(int)(Freq/Math.Pow(2,.25));
				int hhigh=(int)(Freq*Math.Pow(2,.25));
				MemoryStream ms=null;
				SigPro.GenerateFilteredNoise(out ms, 1000,"bandpass",hlow,
					hhigh,20,20);
				buf.SetMS(ms,strEar);
				buf.AmplificationType = AmplificationTypes.RMS;
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

	}
}
