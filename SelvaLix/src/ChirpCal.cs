/*
 * Turns a requested level in dB into an integer sample amplitude. Init builds a reference level
 * from the input voltage and a gain-dependent Vref, and CalcInt and GetMax add the Cal entry for a
 * frequency index to it. Init has to run first, or Ref and MaxIntegerValue stay at 0.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using WaveLib;
namespace SelvaLix
{
	/// <summary>
	/// Summary description for ChirpCal.
	/// </summary>
	public class ChirpCal
	{
		
		public ArrayList Cal;
		public ArrayList Response;
		public double dLevel;
		public int nMic;
		public int nMaxInt;
		public double dMaxOut;
		public double dMaxIn;
		public double Gain;
		public double InputVoltage;
		public double Vref;
		public double Ref;
		public double TargetLevel;
		public double MaxIntegerValue;
		public string strFile;

		
		public ChirpCal()
		{
			strFile="";
			dLevel=2000000;
			nMic=1;
			nMaxInt=8388607;
			dMaxOut=4.875;
			dMaxIn=10.2;
			Gain=0;
			InputVoltage=0;
			Vref=0;
			Ref=0;
			TargetLevel=0;
			MaxIntegerValue=0;
			Response=new ArrayList();
			Cal=new ArrayList();

		}

		public void Init()
		{
			if(nMic==0)
				Gain=1;
			else
				Gain=nMic;

			// 0.707 is about 1/√2, the RMS of a sine with peak dMaxIn.
			InputVoltage=dMaxIn*.707;
			
			if(Gain==20)
				Vref=.00001;
			
			else if(Gain==40)
				Vref=.0001;
			
			else Vref=.000001;
			
			Ref=20*(Math.Log10(InputVoltage/Vref));

			TargetLevel=dLevel;
			MaxIntegerValue=nMaxInt;
		}

		public int CalcInt(double db,int Freq)
		{
			try
			{
				double iout=Ref+(double)Cal[Freq];
				// Each dB below iout divides the amplitude by 10^(1/20), so 20 dB below gives
				// MaxIntegerValue/10. A bad index or a non-double Cal entry throws; the message is
				// then shown and 0 is returned.
				return (int)(MaxIntegerValue*Math.Pow(10,(db-iout)/20));
			}
			catch(Exception e)
			{
               MessageBox.Show(e.Message+"  "+Freq.ToString());
			}

			return 0;
		}

		public double GetMax(int Freq)
		{
			return Ref+(double)Cal[Freq];
		}
	}
}
