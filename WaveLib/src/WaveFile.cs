using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace WaveLib {
	// Works with file input only.

	public enum AmplificationTypes { Peak, RMS, Phon, None = -1 };

	/// <summary>
	/// Reads a wave file into 32-bit stereo integer samples held in ms. Each output frame is eight
	/// bytes: left then right. The ear not selected gets zeros.
	/// </summary>
	public class WaveFile {
		private const int SAMPLING_RATE = 44100;
		private const int BYTES_PER_SAMPLE = 4;
		public const int MaxAmplitude = 4194304;
		public const int Max16 = 32767;

		// Sound properties

		public Wave.WAVEFORMATEX m_wfmt;

		protected Wave.WAVEHDR[] m_whdr;
		protected int m_bufferSize;

		protected int m_curBlock;
		
		protected BinaryReader m_rdr; // Used for input.
		protected FileStream fs; // Used for input.
		public MemoryStream ms;
		private MemoryStream mstemp;

		private WaveBuffer.Ears Ear;
		private AmplificationTypes AmplificationType;

		// Length of data, in bytes.
		protected uint m_dataLength;

		public uint Milliseconds
		{
			get
			{
				// Length in milliseconds. For example, 176400 data bytes at 176400 average bytes
				// per second gives 1000.
				return (uint)((1000L * m_dataLength) / m_wfmt.nAvgBytesPerSec);
			}
		}

		public WaveFile(FileInfo f, WaveBuffer.Ears ear, AmplificationTypes AmpType)
		{
			Ear = ear;
			AmplificationType = AmpType;

			// Create wave headers.
			//
			m_whdr = new Wave.WAVEHDR[2];

			// A missing file leaves fs null, and Open then returns false.
			if(!f.Exists)
				return;

			try
			{
				// FileShare.None blocks other openers of the file until fs is closed.
				fs = new FileStream(f.FullName, FileMode.Open, FileAccess.Read, FileShare.None);
			}
			catch(Exception E)
			{
				MessageBox.Show("Unable to access wave file: " + f.FullName + "  "+ E.Message);
			}
		}

		public WaveFile(FileInfo f, int iear, AmplificationTypes AmpType) : this(f, (WaveBuffer.Ears)iear, AmpType)
		{ }




		public bool Open()
		{
			if(fs == null)
				return false;

			m_rdr = new BinaryReader(fs);

			if(m_rdr == null)
				return false;

			// Read wave header.
			m_wfmt = new Wave.WAVEFORMATEX();
			m_wfmt.SeekTo(fs);
			m_wfmt.Read(m_rdr);

			// The data length assumes a 44-byte header ahead of the samples.
			m_dataLength = (uint) (m_rdr.BaseStream.Length - 44);

			if(m_wfmt.nSamplesPerSec == 0 || m_wfmt.nBlockAlign == 0 || m_wfmt.nAvgBytesPerSec == 0)
				return false;
			// Rejects a header that claims more sample bytes than remain after the header
			// position.
			if(m_wfmt.dataLength > fs.Length - fs.Position)
				return false;

			// Estimates the growth from input to output bytes. For 22050 Hz, 16-bit stereo:
			// 44100/22050 = 2, times 2 bytes, times 2 channels, gives 8.
			int a = SAMPLING_RATE / (int)m_wfmt.nSamplesPerSec;
			a *= (m_wfmt.wBitsPerSample /8);
			a *= m_wfmt.nChannels;
			
			ms = new MemoryStream();
			long capacity = fs.Length * (long)a;
			// The MemoryStream constructor takes an int, so a product that overflows or goes past
			// int.MaxValue falls back to a stream that grows as needed.
			if(capacity >= 0 && capacity <= int.MaxValue)
				mstemp = new MemoryStream( (int) capacity );
			else
				mstemp = new MemoryStream();
			
			try
			{
				if(m_wfmt.wBitsPerSample == 16)
					Read16();
				else if(m_wfmt.wBitsPerSample == 24)
					Read24();
				else if(m_wfmt.wBitsPerSample == 32)
					Read32();
				else
				{
					return false;
				}
			}
			catch(EndOfStreamException)
			{
				return false;
			}
			// The input file is closed once conversion is done. The amplification and copy steps
			// after this use only the memory streams.
			fs.Close();

			if(AmplificationType != AmplificationTypes.None)
				Amplify();
			else
			{
				// With no amplification, the converted samples are copied into ms unchanged.
				mstemp.Seek(0, SeekOrigin.Begin);
				ms.Seek(0, SeekOrigin.Begin);
				ms.Write(mstemp.ToArray(), 0, (int)mstemp.Length);
			}
			mstemp.Close();
			mstemp = null;
			// Clean up.
			GC.Collect();

			return true;
		}

		// All files should have the same header. Assume that all input files have a 16 bit header.
		public bool WriteHdr(BinaryWriter br)
		{
			// Returns false when no header has been read yet. Any exception from writing is also
			// reported as false.
			if(m_wfmt == null)
				return false;
			try
			{
				m_wfmt.Write(br);
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

		public bool Close()
		{
			if(m_rdr == null)
				return false;

			// Closes the underlying stream and then the reader. m_rdr is nulled so a second Close
			// returns false.
			m_rdr.BaseStream.Close();
			m_rdr.Close();

			m_rdr = null;

			return true;
		}


		// Works with an stereo or mono file, 16 bit.
		private void Read16()
		{
			BinaryWriter bw = new BinaryWriter(mstemp);
			short s1, s2;
			int l, r;
			
			if(m_wfmt.nChannels == 1)
			{
				// Read Mono.
				//
				for(int i=0; i < (m_wfmt.dataLength); i += 2)
				{
					s1 = m_rdr.ReadInt16();
					l = ConvertTo32(s1);
					// Input frame k fills output frames k*44100/rate up to (k+1)*44100/rate, so any
					// rate makes 44,100 samples a second.
					for(long j=i/2*(long)SAMPLING_RATE/m_wfmt.nSamplesPerSec; j < (i/2+1)*(long)SAMPLING_RATE/m_wfmt.nSamplesPerSec; j++)
					{
						// Write to the mono stream.
						if(Ear ==WaveBuffer.Ears.Left || Ear == WaveBuffer.Ears.Both)
							bw.Write(l);
						else
							bw.Write((int)0);

						if(Ear ==WaveBuffer.Ears.Right || Ear == WaveBuffer.Ears.Both)
							bw.Write(l);
						else
							bw.Write((int)0);
					}
				}
			}
			else if(m_wfmt.nChannels == 2)
			{
				for(long i=0; i < (m_wfmt.dataLength); i += 4)
				{
					s1 = m_rdr.ReadInt16();
					l = ConvertTo32(s1);
					s2 = m_rdr.ReadInt16();
					r = ConvertTo32(s2);

					// Write each of the 44,100 sample a second, as in the mono case.
					for(long j=i/4*SAMPLING_RATE/m_wfmt.nSamplesPerSec; j < (i/4+1)*SAMPLING_RATE/m_wfmt.nSamplesPerSec; j++)
					{
						//Write left.
						if(Ear == WaveBuffer.Ears.Left || Ear == WaveBuffer.Ears.Both)
							bw.Write(l);
						else
							bw.Write(0);
						// Write right.
						if(Ear == WaveBuffer.Ears.Right || Ear == WaveBuffer.Ears.Both)
							bw.Write(r);
						else
							bw.Write(0);
					}
				}
			}
		}



		// Works with a 24 bit, mono or stereo file.
		private void Read24()
		{
			BinaryWriter bw = new BinaryWriter(mstemp);

			int l = 0;
			int r = 0;
			int sign = 0;
			
			if(m_wfmt.nChannels == 1)
			{
				// Read Mono.
				//
				for(int i=0; i < (m_wfmt.dataLength - (m_wfmt.nBlockAlign)); i +=(m_wfmt.nBlockAlign))
				{
					if(m_wfmt.nBlockAlign == 4)
					{
						l = m_rdr.ReadInt32();
					}
					else if(m_wfmt.nBlockAlign == 3)
					{
						l = m_rdr.ReadInt32();
						// Need to check the Most significant byte of the sample for minus.
						m_rdr.BaseStream.Position -= 1;
						// Bit 23 is the sign of a 24-bit sample. For 0xFFFFFF the masked value is
						// 0x7FFFFF, and -(0x800000 - 0x7FFFFF) gives -1.
						if((l & 0x800000) == 0x800000)
							sign = -1;
						else
							sign = 1; 
						l &= 0x7FFFFF;	// Throw out the sign.
						if(sign == -1)
							l = sign*(0x800000 - l);
					}

					// Write to the mono stream.
					if(Ear ==WaveBuffer.Ears.Left || Ear == WaveBuffer.Ears.Both)
						bw.Write(l);
					else
						bw.Write((int)0);

					if(Ear ==WaveBuffer.Ears.Right || Ear == WaveBuffer.Ears.Both)
						bw.Write(l);
					else
						bw.Write((int)0);
				}
			}
			else if(m_wfmt.nChannels == 2)
			{
				for(int i=0; i < (m_wfmt.dataLength - (m_wfmt.nBlockAlign)); i += (m_wfmt.nBlockAlign))
				{
					l = m_rdr.ReadInt32();
					if(m_wfmt.nBlockAlign == 6)
					{
						// Same three-byte alignment and sign handling as the mono case, applied to
						// each channel.
						m_rdr.BaseStream.Position -= 1;
						if((l & 0x800000) == 0x800000)
							sign = -1;
						else
							sign = 1; 
						l &= 0x7FFFFF;	// Throw out the sign.
						if(sign == -1)
							l = sign*(0x800000 - l);
					}
					
					r = m_rdr.ReadInt32();
					if(m_wfmt.nBlockAlign == 6)
					{
						m_rdr.BaseStream.Position -= 1;
						if((r & 0x800000) == 0x800000)
							sign = -1;
						else
							sign = 1; 
						r &= 0x7FFFFF;	// Throw out the sign.
						if(sign == -1)
							r = sign*(0x800000 - r);
					}

					//Write left.
					if(Ear == WaveBuffer.Ears.Left || Ear == WaveBuffer.Ears.Both)
						bw.Write(l);
					else
						bw.Write(0);
					// Write right.
					if(Ear == WaveBuffer.Ears.Right || Ear == WaveBuffer.Ears.Both)
						bw.Write(r);
					else
						bw.Write(0);
				}
			}
		}

		private void Read32()
		{
			BinaryWriter bw = new BinaryWriter(mstemp);
			float fl1, fr1;
			int l, r;
			

			if(m_wfmt.nChannels == 1)
			{
				// Read Mono.
				//
				for(int i=0; i < (m_wfmt.dataLength);)
				{
					// Format 3 is IEEE_FLOAT Mono or Stereo. 
					if(m_wfmt.wFormatTag == 3)
					{
						fl1 = m_rdr.ReadSingle();
						// Float samples in the range -1.0 to 1.0 are scaled to integers here.
						l = (int)(0x7FFFFF * fl1);
					}
					else
						l = m_rdr.ReadInt32();

					// Write each of the 44,100 samples a second, as in Read16.
					for(long j=i/m_wfmt.nBlockAlign*(long)SAMPLING_RATE/m_wfmt.nSamplesPerSec; j < (i/m_wfmt.nBlockAlign+1)*(long)SAMPLING_RATE/m_wfmt.nSamplesPerSec; j++)
					{
						// Write to the mono stream.
						if(Ear ==WaveBuffer.Ears.Left || Ear == WaveBuffer.Ears.Both)
							bw.Write(l);
						else
							bw.Write((int)0);

						if(Ear ==WaveBuffer.Ears.Right || Ear == WaveBuffer.Ears.Both)
							bw.Write(l);
						else
							bw.Write((int)0);
					}
					i += (m_wfmt.nBlockAlign);
				}
			}
			else if(m_wfmt.nChannels == 2)
			{
				for(int i=0; i < (m_wfmt.dataLength - 8); )
				{
					if(m_wfmt.wFormatTag == 3)
					{
						fl1 = m_rdr.ReadSingle();
						l = (int)((MaxAmplitude-1) *fl1);
						fr1 = m_rdr.ReadSingle();
						r = (int)((MaxAmplitude-1) *fr1);
					}
					else
					{
						l = m_rdr.ReadInt32();
						r = m_rdr.ReadInt32();
					}

					// Write each of the 44,100 sample a second, as in Read16.
					for(long j=i/m_wfmt.nBlockAlign*(long)SAMPLING_RATE/m_wfmt.nSamplesPerSec; j < (i/m_wfmt.nBlockAlign+1)*(long)SAMPLING_RATE/m_wfmt.nSamplesPerSec; j++)
					{
						//Write left.
						if(Ear == WaveBuffer.Ears.Left || Ear == WaveBuffer.Ears.Both)
							bw.Write(l);
						else
							bw.Write(0);
						// Write right.
						if(Ear == WaveBuffer.Ears.Right || Ear == WaveBuffer.Ears.Both)
							bw.Write(r);
						else
							bw.Write(0);
					}
					i += (m_wfmt.nBlockAlign);
				}
			}
		}


		private int ConvertTo24(short n)
		{
			double c;
			int result;

			// A full-scale short maps to MaxAmplitude. For example, 32767 gives 4194304.
			c = n/ (double)Max16;
			result = (int)(c * (MaxAmplitude));

			return result;
		}

		private int ConvertTo32(short n)
		{
			double c;
			int result;

			c = n/ (double)Max16;
			// A full-scale short maps to 0x7FFFFF. For example, 32767 gives 8388607, and -16384
			// gives about -4194560.
			result = (int)(0x7FFFFF * c);

			return result;
		}

		// First, make a first pass through the file and calculate a gain ratio. In other
		// words, you compute the largest unamplified sample in the file, then divide the
		// largest amplitude value requested by it. This gives you a ratio. Any samples in the
		// unamplified file which equal the largest sample will be set to peak amplitude, and all
		// other values will be amplified by a proportional amount.
		private void Amplify()
		{
			BinaryWriter bw = new BinaryWriter(ms);
			BinaryReader br = new BinaryReader(mstemp);
			
			int n;
			int AbsMax = 0;

			// This is the pass used to find the largest sample.
			mstemp.Seek(0, SeekOrigin.Begin);
			// Treats every four bytes as one sample, so both channels and the zero-filled ear
			// count toward the peak.
			for(int i=0; i < mstemp.Length/4; i++)
			{
				n = br.ReadInt32();
				if(n != 0)
					n = Math.Abs(Math.Max(n, -int.MaxValue));
				if(n > AbsMax)
					AbsMax = n;
			}
			// Rewinds so the second pass reads the same samples that the first pass measured.
			mstemp.Seek(0, SeekOrigin.Begin);
			
			// Set up the gain function.
			double GainRatio;

			// The gain brings the largest absolute sample up to MaxAmplitude. For example, a peak
			// of 1048576 gives a ratio of 4.0. Silent files and files already at or above
			// MaxAmplitude keep a gain of 1.
			if(AbsMax > 0 && AbsMax < WaveFile.MaxAmplitude)
				GainRatio = (double)WaveFile.MaxAmplitude / AbsMax;
			else
				GainRatio = 1;

			for(int i=0; i < (mstemp.Length/4); i++)
			{
				n = br.ReadInt32();
				n = (int)(n * GainRatio);
				bw.Write(n);
			}
		
			// Move to the start of the output stream.
			ms.Seek(0, SeekOrigin.Begin);
		}
	}
}
