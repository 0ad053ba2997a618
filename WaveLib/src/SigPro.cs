using System;
using System.IO;
using System.Runtime.InteropServices;

namespace WaveLib
{
	/// <summary>
	/// Sample rate conversion and other signal processing library.
	/// </summary>
	/// <remarks>
	/// Interop routines for the C-portion of the signal processing library
	/// </remarks>
	public class SigPro
	{
		// function prototypes
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_cdb(float *x, float *y, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_convert(float *x1, int n1, float *x2, int n2, double rr, int wrap);
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_copy(float *x, float *y, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_cph(float *x, float *y, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_crfft(float *x, float n); 
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_fft(float *x, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_fftfilt(float *b, int nb, float *x, float *y, int n, int wrap);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_fftfiltz(float *b, int nb, float *x, float *y, int n, int wrap, float *z);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_filter(float *b, int nb, float *a, int na, float *x, float *y, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_filterz(float *b, int nb, float *a, int na, float *x, float *y, int n, float *z);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_firdb(float *b, int nb, double fs, float *ft, float *at, int nt);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_freqshape(float *f, float *x, float *y, int n, float *ft, float *at, int nt);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_frqshp(float *x, float *y, int n, int nb, double fs, float *ft, float *at, int nt, int wrap);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_ifft(float *x, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_interp(float *x1, float *y1, int n1, float *x2, float *y2, int n2);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_linspace(float *x, int n, double a, double b);
		[DllImport("sigpro.dll")]
		public static extern int sp_nxtpow2(int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_rand(float *x, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_randflat(float *x, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_randn(float *x, int n);
		[DllImport("sigpro.dll")]
		public static extern void sp_randseed(ulong s);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_rcfft(float *x, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_sadd(float *x, float *y, int n, double a);
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_sma(float *x, float *y, int n, double b, double a);
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_smul(float *x, float *y, int n, double b);
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_unwrap(float *x, float *y, int n);	
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_vadd(float *x, float *y, float *z, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe double sp_vdot(float *x, float *y, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe void sp_vmul(float *x, float *y, float *z, int n);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_window(float *x, int n, int wt);
		[DllImport("sigpro.dll")]
		public static extern unsafe int sp_zero(float *y, int n);

		// Constants
		public const int SCALE_32BIT = 0x7fffffff;
		public const int SCALE_24BIT = 0x7fffff;
		private const int SAMPLING_RATE = 44100;

		public static unsafe bool GenerateNoise(out MemoryStream ms, int nMilliSeconds)
		{
			// Gaussian Noise (sp_randn) produce random numbers with a mean of zero and a variance of one.			
			try
			{
				int data_length = (int)((nMilliSeconds / 1000.0) * SAMPLING_RATE);
				float[] n = new float[data_length];
				float max = 0;

				fixed (float* x = &n[0])
				{
					// create a Gaussian random distribution of the requested length.
					ulong seed = (ulong)DateTime.Now.Ticks;
					sp_randseed(seed);
					sp_randn(x, data_length);

					// find the max value as part of the normalization procedure
					for (int k = 0; k < data_length; k++) 
						if (Math.Abs(n[k])>max) 
							max = Math.Abs(n[k]);

					// normalize, put in buffer and return
					ms = new MemoryStream(data_length * 4 * 2);
					BinaryWriter bw = new BinaryWriter(ms);
					int i = 0;			
					for (int k = 0; k < data_length; k++) 
					{
						// Dividing by the peak magnitude maps samples to -1..1, so the output
						// peaks at exactly the 24-bit full scale. An all-zero draw would divide by
						// zero.
						i = (int)((n[k] / max) * SCALE_24BIT); //24 bit max amplitude.
						bw.Write(i);	// fill up the left channel
						bw.Write(i);	// then the right channel
					}
				}
			}
			catch (Exception) 
			{
				// handle exception 
				ms = null;
				return false; 
			}

			return true;
		}

		public static unsafe bool GenerateFilteredNoise(out MemoryStream ms, int nMilliSeconds, string Type, int nPole1, int nPole2, int Rise, int Fall)
		{
			// Uniform Noise (sp_rand), shifted and scaled below to the interval between -1 and 1.
			try
			{
				int data_length =    (int)((nMilliSeconds / 1000.0) * SAMPLING_RATE); 
				int wavebuffer_size = 32768;
				// Rounds the FFT buffer up to a power of two, never below 32768; for 2000 ms,
				// 88200 samples gives 131072. Only the first data_length samples are written out,
				// the rest is shaping padding.
				for (; wavebuffer_size < data_length; wavebuffer_size<<=1);
				float[] n = new float[wavebuffer_size];
				float max = 0, min = 1;

				fixed(float *x = &n[0])
				{
					// create a uniform random distribution of the buffer length.
					sp_rand(x, wavebuffer_size);
				}

				for(int k = 0; k < data_length; k++)
				{
					if(Math.Abs(n[k]) > max) 
						max = Math.Abs(n[k]);
					if(n[k] < min) 
						min = n[k];
				}

				for(int k=0; k < data_length; k++) 
				{
					n[k] -= .5f;
					n[k] *= 2;
				}

				for(int k=0; k < data_length; k++) 
				{
					if(n[k] > max)
						max = n[k];
					if(n[k] < min)
						min = n[k];
				}

				float[] fc = null;
				float[] at = null;
				// A real FFT of wavebuffer_size points has wavebuffer_size/2+1 bins, so the
				// frequency axis needs that many points to match sp_freqshape's spectrum.
				int float_length = wavebuffer_size/2+1;
				float[] f = new float[float_length];
				float[] s = new float[wavebuffer_size];				
				int result = 0;
				int array_len = 4;

				if(Type.ToLower()=="lowpass") 
				{
					/* build frequency and attenuate vectors. */
					int p = (int)((double)nPole1 * 1.1);
					// Lowpass profile: 0 dB up to nPole1, 100 attenuation from 10% above it up to
					// the last frequency point. For nPole1=1000, the transition is 1000..1100.
					fc = new float[] {0, nPole1, p, wavebuffer_size/2};
					at = new float[] {0,    0,   100,  100}; 
				}
				else if(Type.ToLower()=="hipass") 
				{
					// Hipass mirrors lowpass, with the transition from 10% below nPole1 up to
					// nPole1.
					int p = (int)((double)nPole1 * 0.9);
					fc = new float[] {0, p, nPole1, wavebuffer_size/2};
					at = new float[] {100,    100,   0,  0}; 		
				}
				else if(Type.ToLower()=="bandpass") 
				{
					// Bandpass keeps nPole1..nPole2 with 10% transition bands on both sides; six
					// points instead of four, hence array_len=6.
					int p1 = (int)((double)nPole1 * 0.9);
					int p2 = (int)((double)nPole2 * 1.1);
					fc = new float[] {0, p1, nPole1, nPole2, p2, wavebuffer_size/2};
					at = new float[] {100, 100,  0,   0,   100, 100}; 
					array_len = 6;
				}
				else if(Type.ToLower()=="bandstop") 
				{
					// Bandstop attenuates between 10% above nPole1 and 10% below nPole2, so nPole2
					// must exceed nPole1 by more than that margin for the points to rise in order.
					int p1 = (int)((double)nPole1 * 1.1);
					int p2 = (int)((double)nPole2 * 0.9);
					fc = new float[] {0, nPole1, p1, p2, nPole2, wavebuffer_size/2};
					at = new float[] {0, 0,  100,   100,   0, 0}; 
					array_len = 6;
				}

				fixed (float *x = &f[0])
				{
					// Create a 0 to 22050 Hz frequency axis.
					sp_linspace(x, float_length, 0, 22050 );

					fixed (float *nx = &n[0])
					{
						fixed (float *y = &s[0])
						{
							fixed (float *fcs = &fc[0])
							{
								fixed (float *ats = &at[0])
								{
									// Shapes the whole padded buffer, not just data_length, so
									// random samples past the signal also pass through the filter.
									result = sp_freqshape(x, nx, y, wavebuffer_size, fcs, ats, array_len); 
								}
							}
						}
					}
				}

				if (result !=0) 
				{
					// houston, we have a problem.
					ms = null;
					return false;
				}
         
				n = s; // output from sp_freqshape.
           
				// as a simple check for conformance to the shape profile, create an output file with the weighted noise.
				// this can be verified quickly in matlab.					
	              
				System.IO.FileStream myFile = new System.IO.FileStream(Path.Combine(Path.GetTempPath(), "sigpro.dat"), System.IO.FileMode.Create);
				System.IO.StreamWriter myWriter = new System.IO.StreamWriter(myFile);

				// Writes the samples to the file.
				try
				{
					for (int d=0; d < data_length; d++) 
					{
						myWriter.WriteLine("{0}", n[d]);
						myWriter.Flush();
					}
					myFile.Close();
				}
				catch (Exception) 
				{
					ms = null;
					return false;
				}

				// Shaped noise is not renormalised here; the uniform input in -1..1 is trusted to
				// stay near unit range after attenuation, so large passband gain can overflow the
				// int cast below.
				max = 1;

				// shape the envelope, put in buffer and return
				ms = new MemoryStream(data_length*4*2);
				BinaryWriter bw = new BinaryWriter(ms);
				int i = 0;

				double _pulse = 1.0 / SAMPLING_RATE; // pulse = 1/44100 seconds
				double _rim = 0;
				double _ris = Rise / 1000.0;
				double _fas = Fall / 1000.0; 
				double _pwi = (double)nMilliSeconds / 1000.0;  
				// Degrees-to-radians factor (pi/180) used in the cosine envelope.
				double _pau = 0.0174532925199433;
				double _rt = _pwi;
				double _r;
				for (int k = 0; k < data_length; k++) 
				{
					if(_ris > 0 && _rim < _ris) 
					{
						// Raised-cosine rise: at _rim=0 the factor is 0.5*(1+cos 180°)=0, at
						// _rim=_ris it is 0.5*(1+cos 360°)=1. _pau is the degrees-to-radians
						// factor.
						_r = .5 * (1 + Math.Cos(_pau * (180 + 180*(_rim/_ris))));
					}
					else if(_fas > 0 && _rim > (_rt - _fas)) 
					{
						// Mirror of the rise, measured back from the end _rt, so the factor falls
						// to 0 at the last sample.
						_r = .5 * (1 + Math.Cos(_pau * (180 + 180*((_rt - _rim)/_fas))));
					}
					else 
					{
						_r = 1;
					}

					i = (int)(_r * n[k] * SCALE_32BIT); //32 bit max amplitude.
					bw.Write(i);	// fill up the left channel
					bw.Write(i);	// then the right channel

					_rim += _pulse;
				}
			}
			catch (Exception) 
			{
				// handle exception 
				ms = null;
				return false; 
			}
			return true;
		}

		public static unsafe bool GeneratePulsedNoise(out MemoryStream ms, int nMilliSeconds, int nInterval, int nPole1, int nPole2, int Rise, int Fall)
		{
			const int _osec = 1000;
			const double _rate = 44100;
			// Gaussian Noise (sp_randn) produce random numbers with a mean of zero and a variance of one.			
			try
			{
				int data_length = (int)((nMilliSeconds / (double)_osec) * _rate); 
				int interval_length = (int)((nInterval / (double)_osec) * _rate);
				// Three pulses with two gaps: for 500 ms pulses and 100 ms gaps, 3*22050+2*4410 =
				// 74970 samples.
				int total_length = (3 * data_length) + (2 * interval_length);
				float[] n = new float[data_length];
				float max = 0;

				int wavebuffer_size = 32768;
				for(; wavebuffer_size < total_length;wavebuffer_size<<=1);
				float[] s = new float[wavebuffer_size];

				// Generate three shaped pulses separated by the interval.

				double _pulse = 1 / _rate; // pulse = 1/44100 seconds
				double _rim = 0;
				double _ris = Rise / (double)_osec;
				double _fas = Fall / (double)_osec; 
				double _pwi = ((double)nMilliSeconds / (double)_osec);  
				double _pau = 0.0174532925199433;
				double _rt = _pwi;
				double _r;

				int _os = 0;
				for(int i = 0; i < 3; i++) 
				{
					fixed (float *x = &n[0])
					{
						// create a Gaussian random distribution of the pulse length.
						sp_randn(x, data_length);
					}

					// find the max value as part of the normalization procedure
					max = 0;
					for (int k = 0; k < data_length; k++) 
						if (Math.Abs(n[k])>max) 
							max = Math.Abs(n[k]);

					// The envelope clock restarts for each pulse, so every pulse gets its own rise
					// and fall.
					_rim = 0;
					for (int k = 0; k < data_length; k++) 
					{
						if(_ris > 0 && _rim < _ris) 
						{
							_r = .5 * (1 + Math.Cos(_pau * (180 + 180*(_rim/_ris))));
						}
						else if(_fas > 0 && _rim > (_rt - _fas)) 
						{
							_r = .5 * (1 + Math.Cos(_pau * (180 + 180*((_rt - _rim)/_fas))));
						}
						else 
						{
							_r = 1;
						}

						s[_os++] = (float)((n[k] / max) * _r);
						_rim += _pulse;
					}
					// Skipping interval_length leaves the zero-filled gap between pulses untouched
					// in s.
					_os += interval_length;
				}

				// as a simple check for conformance to the shape profile, create an output file with the weighted noise.
				// this can be verified quickly in matlab.					
	              
				System.IO.FileStream myFile = new System.IO.FileStream(Path.Combine(Path.GetTempPath(), "sigpro.dat"), System.IO.FileMode.Create);
				System.IO.StreamWriter myWriter = new System.IO.StreamWriter(myFile);

				// Writes the samples to the file.
				try
				{
					for (int i=0; i < s.Length; i++) 
					{
						myWriter.WriteLine("{0}", s[i]);
						myWriter.Flush();
					}
					myFile.Close();
				}
				catch (Exception) 
				{
					ms = null;
					return false;
				}

				float[] fc = null;
				float[] at = null;
				int float_length = wavebuffer_size/2+1;
				float[] f = new float[float_length];
				float[] shaped = new float[wavebuffer_size];
   
				int result = 0;
				int array_len = 6;

				// Pulsed noise is always band-passed between nPole1 and nPole2, with the same 10%
				// transition bands as bandpass above.
				int p1 = (int)((double)nPole1 * 0.9);
				int p2 = (int)((double)nPole2 * 1.1);
				fc = new float[] {0, p1, nPole1, nPole2, p2, wavebuffer_size/2};
				at = new float[] {100, 100,  0,   0,   100, 100}; 

				fixed (float *x = &f[0])
				{
					// Create a 0 to 22050 Hz frequency axis.
					sp_linspace(x, float_length, 0, 22050 );

					fixed (float *sx = &s[0])
					{
						fixed (float *y = &shaped[0])
						{
							fixed (float *fcs = &fc[0])
							{
								fixed (float *ats = &at[0])
								{
									result = sp_freqshape(x, sx, y, wavebuffer_size, fcs, ats, array_len); 
								}
							}
						}
					}
				}

				if (result !=0) 
				{
					// houston, we have a problem.
					ms = null;
					return false;
				}
         
				n = shaped; // output from sp_freqshape.

				// put in buffer and return
				ms = new MemoryStream(total_length*4*2);
				BinaryWriter bw = new BinaryWriter(ms);
				int i1 = 0;

				for (int k = 0; k < total_length; k++) 
				{
					// After shaping, the gaps may hold filter ringing, since the whole buffer
					// including gaps is shaped.
					i1 = (int)(n[k] * SCALE_32BIT); //32 bit max amplitude.
					bw.Write(i1);	// fill up the left channel
					bw.Write(i1);	// then the right channel
				}
			}
			catch (Exception) 
			{
				// handle exception 
				ms = null;
				return false; 
			}
			return true;
		}

		/// <summary>
		/// Executes a frequency shape of the given wave file and returns a new adjusted WaveBuffer.
		/// </summary>
		/// <param name="f">Wave file</param>
		/// <param name="LAtten">Attenuation array (left)</param>
		/// <param name="LFreqs">Frequency array (left)</param>
		/// <param name="RAtten">Attenuation array (right)</param>
		/// <param name="RFreqs">Frequency array (right)</param>
		/// <param name="V2">Level to set before shaping, ignored when not positive</param>
		/// <returns>The shaped WaveBuffer, or null on failure.</returns>
		public static unsafe WaveBuffer FreqShape(FileInfo f, float[] LAtten, float[] LFreqs, float[] RAtten, float[] RFreqs, int V2)
		{
			/*
			 * Sample: LAtten = {100, 100, 0, 0, 100, 100}; LFreqs = {0, 120, 125, 150, 175, 16384};
			**/

			if(LAtten.Length != LFreqs.Length) return null;
			if(RAtten.Length != RFreqs.Length) return null;

			WaveBuffer wb = new WaveBuffer();									
			// The stream holds interleaved left/right 32-bit ints, 8 bytes per frame, which is why
			// data_length is length/4/2.
			wb.WaveFile(f, 0x3fffff, WaveBuffer.Ears.Both, false, AmplificationTypes.RMS);

			if(V2 > 0) 
				wb.SetLevel(V2);
			wb.GetRMS();
			int data_length = (int)(wb.ms.Length / 4 / 2);

			// Ok so now we have our left buffer and our right buffer.  Each one needs to be
			// freq shaped.  To do this we will call an external module, SIGPRO to help us do this.
			int waveSize = 32768;
			for(;waveSize < data_length; waveSize<<=1);

			float[] LBuffer = new float[waveSize];
			float[] RBuffer = new float[waveSize];
            
			// loops through each channel and fills up the left and right buffers for shaping
			int i = 0;
			wb.ms.Seek(0, SeekOrigin.Begin);
			// Reads frames in left-then-right order; the buffers are at least 32768 and a power of
			// two not below the frame count, so i stays in range.
			while(wb.ms.Length>0 && wb.ms.Position < wb.ms.Length) 
			{
				LBuffer[i] = wb.reader.ReadInt32();
				RBuffer[i++] = wb.reader.ReadInt32();				
			}
			wb.ms.Seek(0, SeekOrigin.Begin);

			// compute number of points in freqency array.
			int nFloats = waveSize / 2 + 1;
			float[] fc = new float[nFloats];
			// Frequency axis with waveSize/2+1 points, one per real-FFT bin, shared by both
			// channels.
			fixed(float *x = &fc[0])
				sp_linspace(x, nFloats, 0, 22050);

			// Shape the Left.
			if(!DoFreqShape(fc, ref LBuffer, LAtten, LFreqs, waveSize)) 
				return null;

			if(!DoFreqShape(fc, ref RBuffer, RAtten, RFreqs, waveSize)) 
				return null;

			// all set, write freq adjusted buffers to memory stream.
			MemoryStream ms = new MemoryStream((int)wb.ms.Length);
			BinaryWriter bw = new BinaryWriter(ms);

			// track whether any sample exceeds the 24 bit range.
			bool clipped = false;
			for(int y = 0; y < data_length; y++) 
			{
				bw.Write((int)LBuffer[y]);
				// Only positive overshoot above the 24-bit range is flagged; the values are still
				// written, truncated to int.
				if(LBuffer[y] > SCALE_24BIT)
					clipped = true;
				bw.Write((int)RBuffer[y]);
				if(RBuffer[y] > SCALE_24BIT)
					clipped = true;
			}
            
			if(clipped)
				System.Windows.Forms.MessageBox.Show("Clipping found in file: " + f.Name, "Overamplification found", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

			wb.SetMS(ms, "both");

			return wb;
		}

		private static unsafe bool DoFreqShape(float[] f, ref float[] x, float[] Atten, float[] Freqs, int Samples) 
		{
			int wsize = x.Length;
			int atts = Atten.Length;
			float[] y = new float[wsize];
			int result = 0;
			// Stretches the last profile frequency to at least Samples/2 so the profile covers the
			// whole axis. This writes into the caller's Freqs array.
			if(Freqs[atts - 1] < Samples/2) 
			{
				Freqs[atts - 1] = Samples/2;
			}
			fixed (float *px = &x[0])
				fixed (float *py = &y[0])
					fixed (float *pf = &f[0])
						fixed (float *pFreqs = &Freqs[0])
							fixed (float *pAtten = &Atten[0])
								result = sp_freqshape(pf, px, py, Samples, pFreqs, pAtten, atts); 

			if (result != 0 ) 
				return false;

			// The shaped output replaces the caller's buffer only on success; on failure x is left
			// unchanged.
			x = y;
			return true;
		}
	}
}
