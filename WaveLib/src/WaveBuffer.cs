/*
 * Builds a stereo test signal as interleaved 32-bit integer frames, left then right, and hands it
 * out one sample at a time. Each signal lives in two in-memory streams: basestream keeps the
 * unscaled samples and ms keeps the copy that is played, routed to the chosen ear and, after
 * SetLevel, scaled. Tone, Chirp, Pulse, the noise methods, WaveFile, SetMS and ManualBuffer store
 * their parameters in fields first, then rebuild both streams and a reader over ms. Play rewinds
 * ms and raises the flags, and Read returns values until it reports the end or rewinds for
 * looping. The Write methods export ms as 24-bit or 32-bit WAV files and rewind it afterwards.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace WaveLib
{
	/// <summary>
	/// Every buffer is a sequence of 8-byte frames, a left Int32 then a right Int32, and every
	/// reader and writer here steps through ms and basestream in that order, so writing a partial
	/// frame would move each later sample into the other channel.
	/// </summary>
	public class WaveBuffer : IDisposable //CWaveBuffer wraps around the stream functions we want to play
	{
    /*****************************************
    *
    *  Constructors and Main Methods
    *
    * **************************************/
		public enum Ears {Left = 0x01, Right = 0x02, Both = 0x03};
    /// <summary>
    /// Status becomes ToBePlayed in Play, Done in Stop or when Read reaches the end without
    /// looping, and IsLooping when Read rewinds.
    /// </summary>
    public enum WaveStatus {None=0x00, ToBePlayed=0x01, ibolArscRunning=0x02, IsLooping=0x03, Done=0x04}

    public WaveStatus Status;
		/// <summary>
		/// Cleared by Tone, Chirp, Pulse, WaveFile and the noise methods, and by Stop. Set by Play,
		/// and cleared by Read at the end of a non-looping buffer. SetLevel holds it false while it
		/// rewrites ms.
		/// </summary>
		public bool ToBePlayed;
    public bool Loading;

		/// <summary>
		/// Tone, pulse and white-noise samples and SetLength's duration math use this fixed 44100
		/// Hz. Only CreateChirp and the WAV headers use the SampleRate field.
		/// </summary>
		const int SAMPLING_RATE = 44100; //Hz
		/// <summary>
		/// Used as bytes per channel sample. Stream sizes multiply it by 2 for the two channels,
		/// giving 8 bytes per frame, for example 44100 × 4 × 2 = 352800 bytes per second of stereo
		/// signal.
		/// </summary>
		const int BYTES_PER_SAMPLE = 4; //16 bit * 2 channels = 32bits = 4 bytes: (2 bytes per int32 sample), 

    /// <summary>
    /// Peak scaling divides the requested level by this value (2^22), so a level equal to
    /// MaxAmplitude leaves the base samples unchanged.
    /// </summary>
    public const int MaxAmplitude = 4194304; // 32bit (we lie...) (2^31-1)/(2^9)
		public const int Max16 = 32767; // 16 bit int32

		private Ears oEar;
		/// <summary>
		/// Used as the peak sample value by the tone, pulse and white-noise generators and, before
		/// its 8-bit shift, by the chirp. SetLevel also stores its target here.
		/// </summary>
		private int nLevel; //amplitude max=2^9 if 24bits in int32 format dropping the 8 MSBs + bool to check for looping

    public Ears Ear { get { return oEar; } set { oEar = value; } }
    /// <summary>
    /// Setting Level rescales ms at once through SetLevel, which reads basestream, so a buffer must
    /// exist first. The generators write nLevel directly and do not pass through this setter.
    /// </summary>
    public int Level { 
      get { return nLevel; } 
      set { nLevel = value; SetLevel(nLevel); } 
    }

    private int nFreq;
    public int Freq { get { return nFreq; } set { nFreq = value; } }

    /// <summary>
    /// Tone and Pulse store milliseconds here and WhiteNoise stores whole seconds. Chirp stores its
    /// Seconds here as well, though CreateChirp does not read it.
    /// </summary>
    private int nSeconds;
    private int nPhase;

    /// <summary>
    /// When true, Read rewinds ms to the start instead of ending playback.
    /// </summary>
    public bool bLooping;
    public AmplificationTypes AmplificationType = AmplificationTypes.Peak;

    /// <summary>
    /// Ramp times in milliseconds, read by CreateTone and CreatePulse. CreateChirp overwrites both
    /// with 10.
    /// </summary>
    public double Rise   = 20;
    public double Fall   = 20;
    /// <summary>
    /// Silent gap in milliseconds between CreatePulse's bursts.
    /// </summary>
    public int Interval = 20;
    /// <summary>
    /// Declared in the WAV headers and used for CreateChirp's time step. Chirp sets it from its sam
    /// argument.
    /// </summary>
    public int SampleRate = SAMPLING_RATE;
    /// <summary>
    /// Cached by GetRMS as the root mean square of the nonzero base samples. SetLevel divides by it
    /// in RMS mode.
    /// </summary>
    public double RMS = 1;

    /// <summary>
    /// The file OpenWaveFile loads. OpenWaveFile returns false if it is null or does not exist.
    /// </summary>
    public FileInfo oFile;
    /// <summary>
    /// Loader kept from the last WaveFile call. Its stream becomes basestream, and it is closed
    /// before another file is loaded.
    /// </summary>
    private WaveFile wf;

    // public variables
    public MemoryStream ms;
    /// <summary>
    /// Reads ms for Read and the Write methods. The builders create a new one after replacing ms,
    /// because a reader stays bound to the stream it was made with.
    /// </summary>
    public BinaryReader reader;
    /// <summary>
    /// Writes into ms. SetLevel uses it to overwrite the played samples in place, so it must wrap
    /// the current ms.
    /// </summary>
    private BinaryWriter writer;

    // management / control variables:
    private MemoryStream basestream;
    /// <summary>
    /// basewriter and basereader wrap basestream, the unscaled copy. GetRMS and SetLevel make a new
    /// reader each time, since basestream is often replaced.
    /// </summary>
    private BinaryWriter basewriter;
    private BinaryReader basereader;

    public IntPtr lpData;

    /// <summary>
    /// Leaves every stream null. A builder such as Tone, WaveFile or SetMS must run before Play has
    /// any effect, and before Level, SetLevel, Reset or the Write methods can be used.
    /// </summary>
    public WaveBuffer()
    {
    }

    /// <summary>
    /// Takes a caller-made stereo buffer. basestream and ms each get their own byte copy, so later
    /// scaling of ms touches neither basestream nor the caller's stream. The copied samples are not
    /// routed. strEar is only stored for a later SetLevel. Any exception, such as a null stream,
    /// returns false.
    /// </summary>
    public bool SetMS(System.IO.MemoryStream inMs, string strEar)
    {
      try
      {
        byte[] buf = inMs.ToArray();
        // A MemoryStream built over a byte array cannot grow, so these streams keep exactly the
        // caller's length. SetLevel rewrites whole frames within that length.
        basestream  = new System.IO.MemoryStream(buf);
        ms = new System.IO.MemoryStream(inMs.ToArray());
        ms.Seek(0, System.IO.SeekOrigin.Begin);

        basewriter = new System.IO.BinaryWriter(basestream);
        basereader = new System.IO.BinaryReader(basestream);
        writer = new System.IO.BinaryWriter(ms);
        reader = new System.IO.BinaryReader(ms);

        // Matching is exact and case-sensitive here, unlike the string overloads of Tone and
        // Pulse. Anything other than "left" or "right", including "Left", gives Both.
        if (strEar == "left")
          oEar = Ears.Left;
        else if (strEar == "right")
          oEar = Ears.Right;
        else
          oEar = Ears.Both;
      }
      catch (Exception)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// The string is lowercased and must be "left", "right" or "both". Any other value builds
    /// nothing and returns false without a message, and a null string throws.
    /// </summary>
    public bool Tone(int Level, int Freq, int Phase, int MilliSeconds, int dRise, int dFall, string strEar, bool Looping)
    {
      bool rval=false;
      string ear = strEar.ToLower();
      if (ear == "left")
        rval = Tone(Level, Freq, Phase, MilliSeconds, dRise, dFall, WaveBuffer.Ears.Left, Looping);
      else if (ear == "right")
        rval = Tone(Level, Freq, Phase, MilliSeconds, dRise, dFall, WaveBuffer.Ears.Right, Looping);
      else if (ear == "both")
        rval = Tone(Level, Freq, Phase, MilliSeconds, dRise, dFall, WaveBuffer.Ears.Both, Looping);
      return rval;
    }

    /// <param name="dRise">Rise time in ms</param>
    /// <param name="dFall">Fall time in ms</param>
    public bool Tone(int Level, //int, max=1024*0
                     int Freq, //int, Hz
                     int Phase, //int, degrees 
                     int MilliSeconds, //int, ms
                     int dRise, //ms
                     int dFall, //ms
                     WaveBuffer.Ears ear,
                     bool Looping) 
    {
      // Every parameter goes into fields first because CreateTone reads only the fields. The level
      // is written straight into the samples with no SetLevel pass. Peak mode is set, so a later
      // SetLevel scales these base samples by newLevel/MaxAmplitude.
      ToBePlayed = false;
      nLevel = Level;
      nFreq = Freq;
      nSeconds = MilliSeconds;
      Rise = dRise;
      Fall = dFall;
      nPhase = Phase;

      oEar = ear;
      bLooping = Looping;
      AmplificationType = AmplificationTypes.Peak;

      // CreateTone closes the old ms and makes a new one, so the reader is rebuilt here over the
      // new stream.
      if (CreateTone())
      {
        reader = new System.IO.BinaryReader(ms);
        return true;
      }
      // A failure shows a modal message box and also returns false.
      System.Windows.Forms.MessageBox.Show("Tone creation Error!", "Wave Error", 
                                           System.Windows.Forms.MessageBoxButtons.OK, 
                                           System.Windows.Forms.MessageBoxIcon.Error);
      return false;
    }


    /// <summary>
    /// Same ear dispatch as the string Tone overload: an unrecognised ear returns false and builds
    /// nothing.
    /// </summary>
    public bool Chirp(int Level, int Freq, int Seconds, string strEar, bool Looping, int sam)
    {
      bool rval = false;
      string ear = strEar.ToLower();
      if (ear == "left")
        rval = Chirp(Level, Freq, Seconds, WaveBuffer.Ears.Left, Looping, sam);
      else if (ear == "right")
        rval = Chirp(Level, Freq, Seconds, WaveBuffer.Ears.Right, Looping, sam);
      else if (ear == "both")
        rval = Chirp(Level, Freq, Seconds, WaveBuffer.Ears.Both, Looping, sam);
      return rval;
    }

    public bool Chirp(int Level, //int, max=1024*0
                      int Freq, //int, Hz
                      int Seconds, //int, secs
                      WaveBuffer.Ears ear,
                      bool Looping,
                      int sam) 
    {
      // sam replaces SampleRate before CreateChirp runs. That value sets the sweep's time step and
      // the rate the WAV headers later declare.
      SampleRate = sam;
      ToBePlayed = false;
      nLevel = Level;
      nFreq = Freq;
      nSeconds = Seconds;

      oEar = ear;
      bLooping = Looping;

      // The chirp's length does not come from Seconds: CreateChirp always writes 8 sweeps of 8192
      // frames.
      if (CreateChirp())
      {
        reader = new System.IO.BinaryReader(ms);
        return true;
      }
      System.Windows.Forms.MessageBox.Show("Chirp creation Error!", "Wave Error", 
                                           System.Windows.Forms.MessageBoxButtons.OK, 
                                           System.Windows.Forms.MessageBoxIcon.Error);
      return false;
    }

    /// <summary>
    /// Builds three bursts of the tone separated by two silent gaps of nInterval milliseconds.
    /// Unlike Tone, a failure shows only CreatePulse's own error box.
    /// </summary>
    public bool Pulse(int Level, //int, max=1024*0
                      int Freq, //int, Hz
                      int Phase, //int, degrees 
                      int MilliSeconds, //int, ms
                      int dRise, int dFall, int nInterval, 
                      WaveBuffer.Ears ear,
                      bool Looping) 
    {
      ToBePlayed = false;
      nLevel = Level;
      nFreq = Freq;
      nSeconds = MilliSeconds;
      Rise = dRise;
      Fall = dFall;
      nPhase = Phase;
      Interval = nInterval;
      oEar = ear;
      bLooping = Looping;
      AmplificationType = AmplificationTypes.Peak;

      if (CreatePulse())
      {
        reader = new System.IO.BinaryReader(ms);
        return true;
      }
      else
        return false;
    }

    public bool Pulse(int Level, //int, max=1024*0
                      int Freq, //int, Hz
                      int Phase, //int, degrees 
                      int MilliSeconds, //int, ms
                      int dRise, int dFall, int nInterval, 
                      string strEar,
                      bool Looping) 
    {
      // Same lowercase ear dispatch as the other string overloads: an unknown ear returns false.
      bool rval=false;
      string ear = strEar.ToLower();
      if (ear == "left")
        rval = Pulse(Level, Freq, Phase, MilliSeconds, dRise, dFall, nInterval, Ears.Left, Looping);
      else if (ear == "right")
        rval = Pulse(Level, Freq, Phase, MilliSeconds, dRise, dFall, nInterval, Ears.Right, Looping);
      else if (ear == "both")
        rval = Pulse(Level, Freq, Phase, MilliSeconds, dRise, dFall, nInterval, Ears.Both, Looping);
      return rval;
    }

    /// <summary>
    /// generic WaveFile wrapper function that allows you to specify ear
    /// and whether or not the file should loop
    /// </summary>
    /// <param name="file">file to open</param>
    /// <param name="Level">amplification level</param>
    /// <param name="ear">e.g., WaveBuffer.Ears.Both</param>
    /// <param name="Looping">looping T/F</param>
    /// <param name="AmpType">amplication type shoud be AmplificationTypes.Peak or AmplificationTypes.RMS</param>
    public bool WaveFile(System.IO.FileInfo file, int Level, WaveBuffer.Ears ear, bool Looping, AmplificationTypes AmpType)
    {
      // Loads the file through the WaveFile class, then rebuilds ms at Level with ear routing. The
      // played copy is scaled per AmpType while basestream keeps the file's samples. The fields
      // are set first because OpenWaveFile passes oFile, oEar and AmplificationType to the loader.
      ToBePlayed = false;
      oFile = file;
      nLevel = Level;
      oEar = ear;
      bLooping = Looping;
      AmplificationType = AmpType;
      if (OpenWaveFile())
      { 
        reader = new System.IO.BinaryReader(ms);
        GetRMS();
        // SetLevel overwrites ms from basestream. In Peak mode a Level of 2097152 halves the
        // file's samples; in RMS mode the factor is Level divided by the measured RMS; in None
        // mode the samples are copied unchanged.
        SetLevel(Level);
        return true;  
      }
      System.Windows.Forms.MessageBox.Show("Error Loading Wave File! " + oFile.Name);
      return false;
    }

    public bool WaveFile(System.IO.FileInfo file, int Level, string strEar, bool Looping, AmplificationTypes AmpType)
    {
      // AmplificationType is set before the ear check, so it changes even when an unknown ear
      // string makes the call return false.
      AmplificationType = AmpType;
      bool rval = false;
      string ear = strEar.ToLower();
      if (ear == "left")
        rval = this.WaveFile(file, Level, WaveBuffer.Ears.Left, Looping, AmpType);
      else if (ear == "right")
        rval = this.WaveFile(file, Level, WaveBuffer.Ears.Right, Looping, AmpType);
      else if (ear == "both")
        rval = this.WaveFile(file, Level, WaveBuffer.Ears.Both, Looping, AmpType);
      return rval;
    }

    /// <summary>
    /// Asks SigPro for bandpass noise in basestream, copies it into ms and records the ear and
    /// level, but neither scales nor routes ms. Level and ear take effect only when SetLevel runs,
    /// in RMS mode, against the new basestream.
    /// </summary>
    public bool NarrowBandNoise(int Level, //int, max=1024*0
                      int Freq, //int, Hz
                      int Octave, //int, band in terms of fraction of an octave   
                      int MilliSeconds, //int, ms
                      int dRise, int dFall,
                      string strEar)
    {
      // The band is centred geometrically on Freq and spans 1/Octave of an octave. Freq 1000 with
      // Octave 1 gives 2^0.5 ≈ 1.414, so lo 707 and hi 1414. Octave 3 gives 2^(1/6) ≈ 1.122, so lo
      // 890 and hi 1122. Octave is a divisor, so it must not be zero.
      int lo = (int)(Freq / Math.Pow(2, 1.0/(2*Octave)));   // 1 octave =sqrt(2);
      int hi = (int)(Freq * Math.Pow(2, 1.0/(2*Octave)));   //median(sqrt(2)) = 0

      // The old basestream is closed before SigPro assigns the new one through the out argument.
      if (basestream != null)
        basestream.Close();
      if (!SigPro.GenerateFilteredNoise(out basestream, MilliSeconds, "bandpass", lo, hi, dRise, dFall))
        return false;

      // ms is a separate fixed-size byte copy, so later scaling writes into it without touching
      // basestream.
      byte[] buf = basestream.ToArray();
      ms = new System.IO.MemoryStream(buf);
      ms.Seek(0, System.IO.SeekOrigin.Begin);

      basewriter = new System.IO.BinaryWriter(basestream);
      writer = new System.IO.BinaryWriter(ms);
      // An unknown ear string leaves oEar as it was, unlike SetMS, which falls back to Both.
      string ear = strEar.ToLower();
      if (ear == "left")
        oEar = Ears.Left;
      else if (ear == "right")
        oEar = Ears.Right;
      else if (ear == "both")
        oEar = Ears.Both;

      ToBePlayed = false;
      nLevel = Level;
      bLooping = false;
      AmplificationType = AmplificationTypes.RMS;
      reader = new System.IO.BinaryReader(ms);
      return true;
    }


    /// <summary>
    /// Same flow as NarrowBandNoise, but with SigPro's pulsed noise and nInterval. Here any
    /// exception returns false instead of propagating.
    /// </summary>
    public bool NarrowBandPulse(int Level, 
                                int Freq, 
                                int Octave, 
                                int MilliSeconds, 
                                int nInterval,
                                int dRise, int dFall,
                                string strEar)
    {
      try
      {
        int lo = (int)(Freq / Math.Pow(2, 1.0/(2*Octave)));   // 1 octave =sqrt(2);
        int hi = (int)(Freq * Math.Pow(2, 1.0/(2*Octave)));   //median(sqrt(2)) = 0

        if (basestream != null)
          basestream.Close();
        if (!SigPro.GeneratePulsedNoise(out basestream, MilliSeconds, nInterval, lo, hi, dRise, dFall))
          return false;

        byte[] buf = basestream.ToArray();
        ms = new System.IO.MemoryStream(buf);
        ms.Seek(0, System.IO.SeekOrigin.Begin);

        basewriter = new System.IO.BinaryWriter(basestream);
        writer = new System.IO.BinaryWriter(ms);
        ToBePlayed = false;

        nLevel = Level;
        string ear = strEar.ToLower();
        if (ear == "left")
          oEar = Ears.Left;
        else if (ear == "right")
          oEar = Ears.Right;
        else if (ear == "both")
          oEar = Ears.Both;

        bLooping = false;
        AmplificationType = AmplificationTypes.RMS;
        reader = new System.IO.BinaryReader(ms);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }


    /// <summary>
    /// Fills both streams with uniform random integers for Seconds whole seconds at 44100 frames
    /// per second. Base frames hold the same value twice, and ms routes it to the chosen ear. A
    /// negative Level makes Random.Next throw, which is shown and returns false. Level 0 gives an
    /// all-zero buffer whose RMS is NaN.
    /// </summary>
    public bool WhiteNoise(int Level, int Seconds, Ears ear, bool Looping)
    {
      ToBePlayed = false;
      nLevel = Level;
      nSeconds = Seconds;
      oEar = ear;
      bLooping = Looping;
      AmplificationType = AmplificationTypes.RMS;

      // Only ms is closed; the old basestream is replaced without closing.
      if (ms != null)
        ms.Close();
      
      int sa=0;
      try
      {
        // Capacity for the whole signal, for example 2 seconds gives 44100 × 4 × 2 × 2 = 705600
        // bytes. The streams can still grow past it.
        ms = new System.IO.MemoryStream(SAMPLING_RATE * BYTES_PER_SAMPLE * 2 * nSeconds);
        basestream = new System.IO.MemoryStream(SAMPLING_RATE * BYTES_PER_SAMPLE * 2 * nSeconds);
        basewriter = new System.IO.BinaryWriter(basestream);
        writer = new System.IO.BinaryWriter(ms);
        // Seeded from the millisecond part of the clock, so there are only 1000 seeds, and calls
        // whose millisecond values match produce identical noise.
        System.Random oRand = new System.Random(DateTime.Now.Millisecond);

        for (int i=0; i<SAMPLING_RATE * nSeconds; i++)
        {
          // Next excludes its upper bound, so values run from -Level to Level − 1.
          sa = oRand.Next(-nLevel, nLevel);
          basewriter.Write(sa);
          basewriter.Write(sa);
          if (oEar == Ears.Left || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
          if (oEar == Ears.Right || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
        }
        // reset to start of the buffers...
        ms.Seek(0, System.IO.SeekOrigin.Begin);
        basestream.Seek(0, System.IO.SeekOrigin.Begin);
        reader = new System.IO.BinaryReader(ms);
      }
      catch (Exception e)
      {
        System.Windows.Forms.MessageBox.Show("Noise Generation Error: " + e.Message, 
                                             "WaveLib Error",
                                             System.Windows.Forms.MessageBoxButtons.OK, 
                                             System.Windows.Forms.MessageBoxIcon.Error);
        return false;
      }
      // Caches the RMS of the new noise. The samples are not rescaled, so their peak is already
      // set by Level.
      GetRMS();
      return true;
    }

    /// <summary>
    /// mem is assigned, not copied, so ms is the caller's own stream object: SetLevel writes scaled
    /// samples back into it and Read moves its position. The ear is forced to Both, and
    /// AmplificationType keeps its previous value.
    /// </summary>
    public bool ManualBuffer(ref System.IO.MemoryStream mem)
    {
      try
      {
        // ms plays the caller's stream; basestream keeps its own copy, so SetLevel rebuilds ms
        // from the unscaled samples, both channels as the caller routed them.
        ms = mem;
        basestream = new System.IO.MemoryStream(mem.ToArray());
        reader = new System.IO.BinaryReader(ms);
        writer = new System.IO.BinaryWriter(ms);
        oEar = Ears.Both;
        ms.Seek(0, System.IO.SeekOrigin.Begin);
        return true;
      }
      catch (Exception e)
      {
        // Errors go to the console, not a message box, and return false.
        Console.WriteLine("ManualBuffer(): " + e.Message);
        return false;
      }
    }

    /// <summary>
    /// Reads basestream as Int32 values over both channels and averages the squares of the nonzero
    /// ones only, so silence and padding do not lower the result. For example, 3, -4, 0, 0 gives n
    /// 2, sum 25 and RMS √12.5 ≈ 3.54. An all-zero or empty buffer divides 0 by 0 and stores NaN.
    /// </summary>
    public double GetRMS()
    {
      // A new reader each call, since basestream may have been replaced since the last one. A null
      // basestream throws here.
      basereader = new System.IO.BinaryReader(basestream);
      basestream.Seek(0, System.IO.SeekOrigin.Begin);
      double dd;
      double sum=0;
      double rms=0;
      double n=0;
      double max=0;
      // Length/4 values are read, so a trailing partial value is ignored.
      for (int i=0; i<basestream.Length/4; i++)
      {
        dd = (double)basereader.ReadInt32();
        if (dd != 0)
        {
          n++;
          sum = sum + (dd * dd);
          if (dd != 0)
            dd = System.Math.Abs(dd);
          if (dd > max) 
            max = dd;
        }
      }
      basestream.Seek(0, System.IO.SeekOrigin.Begin);
      rms = sum/n;
      RMS = System.Math.Sqrt(rms);
      return RMS;
    }

 
    /// <summary>
    /// Only rewinds ms and raises the flags; the samples come out through Read. With no buffer,
    /// nothing changes.
    /// </summary>
    public void Play()
    {
      //reset play head
      if (ms!=null)
      {
        ms.Seek(0,System.IO.SeekOrigin.Begin);
        ToBePlayed = true;
        Status = WaveStatus.ToBePlayed;
      }
    }

    /// <summary>
    /// Does not rewind; Play rewinds on the next start. Always returns true.
    /// </summary>
    public bool Stop()
    {
      ToBePlayed = false;
      Status = WaveStatus.Done;
      return true;
    }

		/// <summary>
		/// Rewinds without touching the flags. Throws if no buffer has been built.
		/// </summary>
		public void Reset()
		{
			//reset play head
			ms.Seek(0,System.IO.SeekOrigin.Begin);
		}

		/// <summary>
		/// Each call returns the next Int32 of the interleaved stream, so successive calls
		/// alternate left and right samples. A returned 0 can be a silent sample or the end; Status
		/// and ToBePlayed tell them apart.
		/// </summary>
		public int Read() // return 0 if play is finished
		{
			//reads signal up to flag
      try
      {
			  if (ms == null) // Nothing read into WaveBuffer yet...
			  {
				  ToBePlayed = false;
          Status = WaveStatus.Done;
				  return 0;
			  }

        // Reading stops once fewer than 8 bytes remain past the position. For an 80-byte buffer
        // (10 frames), reads at positions 0 to 68 succeed: 18 values, or 9 frames, and the last
        // frame is not returned.
        if (ms.Position < (ms.Length-8))
        {
          return reader.ReadInt32();
        }
			  else
			  {
				  if (bLooping == true)
				  {
					  ARSC.ARSCWrite("Read(): Signal rewind.  Total length [{0}] bytes [{1}] segments.\r\n", ms.Length, (ms.Length/2/4/4410));
					  // Restarts at byte 0, so the first left sample is returned in place of the
					  // end.
					  ms.Seek(0,System.IO.SeekOrigin.Begin);
            Status = WaveStatus.IsLooping;
            return reader.ReadInt32();
          }
					ToBePlayed = false;
          Status = WaveStatus.Done;
					return 0;
			  } 
      }
      catch (Exception e)
      {
        // A read error is shown and returns 0 but leaves ToBePlayed and Status as they were.
        MessageBox.Show("Read(): " + e.Message);
        return 0;
      }
		}

		/// <summary>
		/// Rewrites ms from basestream. Each base frame is multiplied by a factor chosen by
		/// AmplificationType, clamped and routed to oEar, with zeros written in the muted channel.
		/// Writing goes through writer from position 0, so writer must wrap the current ms.
		/// </summary>
		public bool SetLevel(int newLevel) //change level without re-loading
		{
      GetRMS(); //get rms into double public 'RMS'
			// In None mode the base bytes are copied over ms unchanged in both channels, so oEar
			// is not applied and nLevel is not updated.
			if (AmplificationType == AmplificationTypes.None) // no need to change levels...
			{
				basestream.Seek(0, System.IO.SeekOrigin.Begin);
				ms.Seek(0, System.IO.SeekOrigin.Begin);
				ms.Write(basestream.ToArray(), 0, (int)basestream.Length);
				return true;
			}

			// ToBePlayed is held false while ms is rewritten and restored at the end. If an
			// exception stops the loop, it stays false.
			bool oldToBePlayed = ToBePlayed;
			ToBePlayed = false;

			basereader = new System.IO.BinaryReader(basestream);
			double factor=1;
      // Peak: for example, newLevel 2097152 with MaxAmplitude 4194304 halves
      // every sample. Any other type scales to RMS: for newLevel 1000 and RMS 250, the factor is
      // 4. A silent buffer has no RMS (NaN) and keeps a factor of 1.
      if (AmplificationType == AmplificationTypes.Peak) // peak...
        factor = (double)newLevel / (double)MaxAmplitude;
      else
      {
        GetRMS();
        if (RMS > 0)
          factor = (double)newLevel / RMS;
      }
			nLevel = newLevel;

			ms.Seek(0, System.IO.SeekOrigin.Begin);
			basestream.Seek(0, System.IO.SeekOrigin.Begin);

			try
			{
				//amplifying from the basestream		
				int val1, val2;
				// One pass per 8-byte base frame: val1 goes to the left slot and val2 to the
				// right.
				for (int ind=0; ind<(int)(basestream.Length/8); ind++)
				{
					val1 = basereader.ReadInt32();
					val2 = basereader.ReadInt32();

					val1 = (int)((double)val1*factor);
					val2 = (int)((double)val2*factor);

					// Values beyond ±8388607 (2^23 − 1, the largest signed 24-bit value) become
					// ±8388600; for example, 9000000 becomes 8388600. This keeps them within the
					// three bytes that WriteWave and WriteStereoWave keep.
					if (val1 > 8388607) 
						val1 = 8388600;
					if (val2 > 8388607) 
						val2 = 8388600;
					if (val1 < -8388607) 
						val1 = -8388600;
					if (val2 < -8388607) 
						val2 = -8388600;

					if (oEar == Ears.Left || oEar == Ears.Both)
						writer.Write(val1);
					else
						writer.Write((int)0);
					if (oEar == Ears.Right || oEar == Ears.Both)
						writer.Write(val2);
					else
						writer.Write((int)0);
				}

				//reset position of wavebuffer
				ms.Seek(0, System. IO.SeekOrigin.Begin);
				basestream.Seek(0, System.IO.SeekOrigin.Begin);
				ToBePlayed = oldToBePlayed;
			}
			catch (Exception e)
			{
				Console.WriteLine("SetLevel(): " + e.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only updates oEar, matching exact lowercase strings; an unknown string changes nothing.
		/// ms keeps its current routing until SetLevel rebuilds it.
		/// </summary>
		public void SetEar(string strEar)
		{
			if (strEar == "left")
				oEar = Ears.Left;
			else if (strEar == "right")
				oEar = Ears.Right;
			else if (strEar == "both")
				oEar = Ears.Both;
		}


		/// <summary>
		/// Pads the base signal with equal silence before and after, so its length becomes about
		/// nLength + 100 ms. It then replaces ms with an unscaled, unrouted copy of the padded
		/// base, so SetLevel must run again to restore level and ear. A target shorter than the
		/// current length changes nothing.
		/// </summary>
		public void SetLength(int nLength) //change length by padding with silence
		{
      nLength += 100;
			// Current length in ms from the frame count at 44100 Hz: a 352800-byte ms is 44100
			// frames, or 1000 ms.
			int currMilliSeconds = (int)(ms.Length/2/BYTES_PER_SAMPLE*1000/(double)SAMPLING_RATE);
			//prepostpad
			if (nLength < currMilliSeconds)
				return;
			// Half the shortfall goes to each end. Current 1000 ms with nLength 2000 becomes 2100
			// after the +100, a shortfall of 1100 ms, so 550 ms and 550 × 44.1 = 24255 silent
			// frames go on each side. An odd shortfall loses 1 ms.
			int siglength = nLength - currMilliSeconds;
			int tailmsec = siglength/2;
			int nzero = (int)(tailmsec*44.1);
			// The capacity is only a starting size; the stream grows as frames are written.
			System.IO.MemoryStream newms = new System.IO.MemoryStream(nLength*2*4);
			System.IO.BinaryWriter newwriter = new System.IO.BinaryWriter(newms);

			int ind;
			for (ind=0; ind<nzero; ind++)
			{
				newwriter.Write(0);
				newwriter.Write(0);
			}

			basestream.Seek(0, System.IO.SeekOrigin.Begin);
			// ToArray holds exactly the data, whatever the stream's capacity or how it was built.
			byte[] buf = basestream.ToArray();
			newms.Write(buf, 0, buf.Length);

			for (int ind2=0; ind2<nzero; ind2++)
			{
				newwriter.Write(0);
				newwriter.Write(0);
			}

			// The padded stream becomes the new base. ms becomes a fresh expandable copy of it,
			// and the reader and writer are remade to point at that copy.
			basestream = newms;
			buf = basestream.ToArray();
			ms = new System.IO.MemoryStream(buf.Length);
			ms.Write(buf, 0, buf.Length);
			ms.Seek(0, System.IO.SeekOrigin.Begin);
			basestream.Seek(0, System.IO.SeekOrigin.Begin);
			reader = new System.IO.BinaryReader(ms);
			writer = new System.IO.BinaryWriter(ms);
		}

    /// <summary>
    /// // Write current buffer to file
    /// </summary>
    /// <param name="file">file name and location (e.g., C:\DXOAE\bannana.wav)</param>
    /// <returns>success status</returns>
    public bool WriteWave(System.IO.FileInfo file)
    {
      // Writes a mono 24-bit PCM file from the left samples of ms, reading through reader from the
      // start and rewinding ms at the end. File errors are not caught here.
      ms.Seek(0, System.IO.SeekOrigin.Begin);
      // Open file for writing...
      FileStream pOutputFile = new System.IO.FileStream(file.FullName, FileMode.Create);
      // Associate a writer with file
      BinaryWriter pWriter = new System.IO.BinaryWriter(pOutputFile);
      // Data bytes for one channel at three bytes per sample: an 80-byte ms (10 frames) gives 80/2
      // × 0.75 = 30.
      double len = ms.Length/2*0.75;
      // Write wave header info into wave file
      pWriter.Write('R');
      pWriter.Write('I');
      pWriter.Write('F');
      pWriter.Write('F');

      // The RIFF size counts 4 bytes for WAVE, 24 for the fmt chunk and 8 for the data chunk
      // header, plus the data length.
      int pcm_size = 36 + (int)len;
      pWriter.Write(pcm_size);
      pWriter.Write('W');
      pWriter.Write('A');
      pWriter.Write('V');
      pWriter.Write('E');
      pWriter.Write('f');
      pWriter.Write('m');
      pWriter.Write('t');
      pWriter.Write(' ');
      // fmt chunk length of 16, written as a 4-byte int.
      pWriter.Write(16);

      // Mono, 24 bits, 3-byte blocks, format tag 1 (integer PCM). At 44100 Hz the average is 3 ×
      // 44100 = 132300 bytes per second.
      Wave.WAVEFORMATEX wfx = new Wave.WAVEFORMATEX();
      wfx.nSamplesPerSec = (uint)SampleRate;
      wfx.wBitsPerSample = 24;
      wfx.nChannels = 1;
      wfx.nBlockAlign = 3;
      wfx.nAvgBytesPerSec = wfx.nBlockAlign * wfx.nSamplesPerSec;
      wfx.wFormatTag = 1;

      pWriter.Write(wfx.wFormatTag);
      pWriter.Write(wfx.nChannels);
      pWriter.Write(wfx.nSamplesPerSec);
      pWriter.Write(wfx.nAvgBytesPerSec);
      pWriter.Write(wfx.nBlockAlign);
      pWriter.Write(wfx.wBitsPerSample);
      
      pWriter.Write('d');
      pWriter.Write('a');
      pWriter.Write('t');
      pWriter.Write('a');
      pWriter.Write((int)len);

      // Every frame except the last is copied. For 10 frames the loop writes 9 samples, 27 bytes,
      // and the trailing zero writes supply a silent last sample so the data matches len.
      int j = (int)((ms.Length/8f)-1f);
      int right;
      for (int i=0; i< j; i++)
      {
        // pcm_size is reused to hold each left sample; the right sample is read only to skip it.
        pcm_size=reader.ReadInt32();
        right=reader.ReadInt32();
        pWriter.Write(pcm_size);
        // Stepping back one byte lets the next write overwrite the high byte, so each sample
        // occupies three little-endian bytes. This holds only while values stay within ±8388607.
        pOutputFile.Position -=1;
      }
      // For an odd len, one extra zero byte is written. The char and short zeros (3 bytes) then
      // form the final silent sample and also overwrite the byte left by the last step back.
      if (len % 2 == 1)
        pWriter.Write('\0');
      pWriter.Write('\0');
      pWriter.Write((short)0);
      pOutputFile.Flush();
      pOutputFile.Close();
      // ms is rewound so Read or another write starts from the beginning.
      ms.Seek(0, System.IO.SeekOrigin.Begin);
      return true;
    }
    
    public bool WriteStereoWave(System.IO.FileInfo file)
    {
      // Same layout as WriteWave with both channels in 6-byte frames, each sample kept as its low
      // three bytes. len = ms.Length × 0.75, so 80 bytes give 60: 9 copied frames make 54 bytes,
      // and the two trailing zero samples add 6.
      ms.Seek(0, System.IO.SeekOrigin.Begin);
      // Open file for writing...
      FileStream pOutputFile = new System.IO.FileStream(file.FullName, FileMode.Create);
      // Associate a writer with file
      BinaryWriter pWriter = new System.IO.BinaryWriter(pOutputFile);
      double len = ms.Length*0.75;
      // Write wave header info into wave file
      pWriter.Write('R');
      pWriter.Write('I');
      pWriter.Write('F');
      pWriter.Write('F');

      int pcm_size = 36 + (int)len;
      pWriter.Write(pcm_size);
      pWriter.Write('W');
      pWriter.Write('A');
      pWriter.Write('V');
      pWriter.Write('E');
      pWriter.Write('f');
      pWriter.Write('m');
      pWriter.Write('t');
      pWriter.Write(' ');
      pWriter.Write(16);

      // Two channels of 24 bits in 6-byte blocks, so 6 × 44100 = 264600 bytes per second at 44100
      // Hz.
      Wave.WAVEFORMATEX wfx = new Wave.WAVEFORMATEX();
      wfx.nSamplesPerSec = (uint)SampleRate;
      wfx.wBitsPerSample = 24;
      wfx.nChannels = 2;
      wfx.nBlockAlign = 6;
      wfx.nAvgBytesPerSec = wfx.nBlockAlign * wfx.nSamplesPerSec;
      wfx.wFormatTag = 1;

      pWriter.Write(wfx.wFormatTag);
      pWriter.Write(wfx.nChannels);
      pWriter.Write(wfx.nSamplesPerSec);
      pWriter.Write(wfx.nAvgBytesPerSec);
      pWriter.Write(wfx.nBlockAlign);
      pWriter.Write(wfx.wBitsPerSample);
      
      pWriter.Write('d');
      pWriter.Write('a');
      pWriter.Write('t');
      pWriter.Write('a');
      pWriter.Write((int)len);

      int j = (int)((ms.Length/8f)-1f);
      int right;
      int left;
      for (int i=0; i< j; i++)
      {
        left =reader.ReadInt32();
        pWriter.Write(left);
        pOutputFile.Position -=1;
        right=reader.ReadInt32();
        pWriter.Write(right);
        pOutputFile.Position -=1;
      }
      if (len % 2 == 1)
        pWriter.Write('\0');
      pWriter.Write('\0');
      pWriter.Write((short)0);
      pWriter.Write('\0');
      pWriter.Write((short)0);
      pOutputFile.Flush();
      pOutputFile.Close();
      ms.Seek(0, System.IO.SeekOrigin.Begin);
      return true;
    }

    public bool Write32StereoWave(System.IO.FileInfo file)
    {
      // Writes ms as a 32-bit IEEE float stereo file. Each Int32 is divided by 8388607, so
      // ±8388607 maps to ±1.0 and 4194304 to about 0.5. len is the full byte length of ms, since
      // each 4-byte int becomes a 4-byte float: 10 frames give 80 bytes.
      ms.Seek(0, System.IO.SeekOrigin.Begin);
      // Open file for writing...
      FileStream pOutputFile = new System.IO.FileStream(file.FullName, FileMode.Create);
      // Associate a writer with file
      BinaryWriter pWriter = new System.IO.BinaryWriter(pOutputFile);
      double len = (double)(ms.Length);
      // Write wave header info into wave file
      pWriter.Write('R');
      pWriter.Write('I');
      pWriter.Write('F');
      pWriter.Write('F');

      int pcm_size = 36 + (int)len;
      pWriter.Write(pcm_size);
      pWriter.Write('W');
      pWriter.Write('A');
      pWriter.Write('V');
      pWriter.Write('E');
      pWriter.Write('f');
      pWriter.Write('m');
      pWriter.Write('t');
      pWriter.Write(' ');
      pWriter.Write(16);

      Wave.WAVEFORMATEX wfx = new Wave.WAVEFORMATEX();
      wfx.nSamplesPerSec = (uint)SampleRate;
      wfx.wBitsPerSample = 32; 
      wfx.nChannels = 2;
      wfx.nBlockAlign = 8;
      wfx.nAvgBytesPerSec = wfx.nBlockAlign * wfx.nSamplesPerSec;
      wfx.wFormatTag = 3;  // IEEE PCM FLOAT

      pWriter.Write(wfx.wFormatTag);
      pWriter.Write(wfx.nChannels);
      pWriter.Write(wfx.nSamplesPerSec);
      pWriter.Write(wfx.nAvgBytesPerSec);
      pWriter.Write(wfx.nBlockAlign);
      pWriter.Write(wfx.wBitsPerSample);
      
      pWriter.Write('d');
      pWriter.Write('a');
      pWriter.Write('t');
      pWriter.Write('a');
      pWriter.Write((int)len);

      int j = (int)((ms.Length/8f)-1f);
      int right;
      for (int i=0; i< j; i++)
      {
        pcm_size=reader.ReadInt32();
        // pcm_size holds the left sample here before it is converted to a float.
        Single s = ((Single)pcm_size/8388607f);
        pWriter.Write(s);
        right=reader.ReadInt32();
        s = ((Single)right/8388607f);
        pWriter.Write(s);
      }
      // A silent frame stands in for the skipped last frame, so the data is as long as the header
      // says.
      if (len % 2 == 1)
        pWriter.Write('\0');
      pWriter.Write(0f);
      pWriter.Write(0f);
      pOutputFile.Flush();
      pOutputFile.Close();
      ms.Seek(0, System.IO.SeekOrigin.Begin);
      return true;
    }

    /// <summary>
    /// Writes an unaltered 16bit-in-int32 format to file;  
    /// Used for putting through wavetools, e.g., dpNlpm mitrl, compareDP dpNlpm up (writeing pulses) etc
    /// </summary>
    public bool Write244StereoWave(System.IO.FileInfo file)
    {
      // Copies each Int32 of ms unchanged into the data chunk, so the data length equals
      // ms.Length. The header declares format 1 and 24 bits per sample, while each frame takes 8
      // bytes (nBlockAlign 8), matching the 4-byte values actually written.
      ms.Seek(0, System.IO.SeekOrigin.Begin);
      // Open file for writing...
      FileStream pOutputFile = new System.IO.FileStream(file.FullName, FileMode.Create);
      // Associate a writer with file
      BinaryWriter pWriter = new System.IO.BinaryWriter(pOutputFile);
      double len = (double)(ms.Length);
      // Write wave header info into wave file
      pWriter.Write('R');
      pWriter.Write('I');
      pWriter.Write('F');
      pWriter.Write('F');

      int pcm_size = 36 + (int)len;
      pWriter.Write(pcm_size);
      pWriter.Write('W');
      pWriter.Write('A');
      pWriter.Write('V');
      pWriter.Write('E');
      pWriter.Write('f');
      pWriter.Write('m');
      pWriter.Write('t');
      pWriter.Write(' ');
      pWriter.Write(16);

      Wave.WAVEFORMATEX wfx = new Wave.WAVEFORMATEX();
      wfx.nSamplesPerSec = (uint)SampleRate;
      wfx.wBitsPerSample = 24; 
      wfx.nChannels = 2;
      wfx.nBlockAlign = 8;
      // nAvgBytesPerSec = 8 × SampleRate, for example 352800 at 44100 Hz.
      wfx.nAvgBytesPerSec = wfx.nBlockAlign * wfx.nSamplesPerSec;
      wfx.wFormatTag = 1;

      pWriter.Write(wfx.wFormatTag);
      pWriter.Write(wfx.nChannels);
      pWriter.Write(wfx.nSamplesPerSec);
      pWriter.Write(wfx.nAvgBytesPerSec);
      pWriter.Write(wfx.nBlockAlign);
      pWriter.Write(wfx.wBitsPerSample);
      
      pWriter.Write('d');
      pWriter.Write('a');
      pWriter.Write('t');
      pWriter.Write('a');
      pWriter.Write((int)len);

      int j = (int)((ms.Length/8f)-1f);
      int right;
      for (int i=0; i< j; i++)
      {
        pcm_size=reader.ReadInt32();
        pWriter.Write(pcm_size);
        right=reader.ReadInt32();
        pWriter.Write(right);
      }
      // A silent frame stands in for the skipped last frame, so the data is as long as the header
      // says.
      if (len % 2 == 1)
        pWriter.Write('\0');
      pWriter.Write((int)0);
      pWriter.Write((int)0);
      pOutputFile.Flush();
      pOutputFile.Close();
      ms.Seek(0, System.IO.SeekOrigin.Begin);
      return true;
    }

    /// <summary>
    /// Builds dur seconds of a sine at nFreq, offset by nPhase degrees, with peak nLevel and
    /// raised-cosine ramps. Each sample goes twice into basestream and into the ear-selected
    /// channels of ms, with zero in a muted channel. It closes the old ms, so the caller must
    /// rebuild reader.
    /// </summary>
    private bool CreateTone()
    {
      if (ms != null)
        ms.Close();

      try
      {  
        double dt = 1.0 / SAMPLING_RATE;
        double t=0.0;
        double rise  = Rise/1000;
        double fall  = Fall/1000;
        double dur   = (double)nSeconds/1000;
        double d2r   = Math.PI/180;
        double tend = dur;
        double scale, ramp;
        double phaseoffset = d2r*nPhase;

        // Initial capacity for the whole tone, for example 500 ms gives 0.5 × 44100 × 4 × 2 =
        // 176400 bytes.
        this.ms = new System.IO.MemoryStream((int)(dur * SAMPLING_RATE * BYTES_PER_SAMPLE * 2));
        writer = new System.IO.BinaryWriter(this.ms);
        basestream = new System.IO.MemoryStream((int)(dur * SAMPLING_RATE * BYTES_PER_SAMPLE * 2));
        basewriter = new System.IO.BinaryWriter(basestream);

        int sa=0;
        // The frame count is 44100 × dur, so 500 ms gives 22050 frames. Because i is compared
        // against a double, a fractional count rounds up: 10.5 gives 11 frames.
        for (int i=0; i<SAMPLING_RATE*dur; i++)
        {
          scale = Math.Sin(2 * Math.PI * nFreq * t + phaseoffset);
          // Raised-cosine onset: the angle runs from 180° at t = 0 (ramp 0), through 270° at half
          // the rise (ramp 0.5), to 360° at t = rise (ramp 1). The fall mirrors this using the
          // time left before tend. Where rise and fall overlap, the rise branch wins.
          if (rise > 0f && t < rise)
            ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*(t/rise)))); 
          else if (fall > 0 && t > tend - fall)
            ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*((t*-1+tend)/fall)))); 
          else 
            ramp = 1;
          // Truncated toward zero. With |scale| and ramp at most 1, |sa| never exceeds |nLevel|.
          sa = (int)(nLevel * scale * ramp);
          basewriter.Write(sa);
          basewriter.Write(sa);
          if (oEar == Ears.Left || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
          if (oEar == Ears.Right || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
          t += dt;
        }
        // reset to start of the buffers...
        this.ms.Seek(0, System.IO.SeekOrigin.Begin);
        basestream.Seek(0, System.IO.SeekOrigin.Begin);
      }
      catch (Exception e)
      {
        System.Windows.Forms.MessageBox.Show("Tone Generation Error: " + e.Message, 
                                             "WaveLib Error",
                                             System.Windows.Forms.MessageBoxButtons.OK, 
                                             System.Windows.Forms.MessageBoxIcon.Error);
        return false;
      }
      return true;
    }

    // <summary>
    // CreateChirp() makes a chirp that sweeps upward from zero frequency,
    // repeated 8 times
    // </summary>
    private bool CreateChirp()
    {
      // N is the frame count of one sweep. The whole chirp is 8 × 8192 = 65536 frames, or 524288
      // bytes, whatever nSeconds holds.
      double N = 8192;
      int lower_freq = 0;
      // Integer division: Freq 1001 gives 500.
      int upper_freq = nFreq/2;
      double Ts = N/SampleRate;
      // The phase 2π·expTs·t² has instantaneous frequency 2·expTs·t, rising linearly from 0 to
      // 2·upper_freq at t = Ts. At 44100 Hz, Ts = 8192/44100 ≈ 0.186 s, and Freq 1000 sweeps from
      // 0 to 1000 Hz.
      double expTs = (upper_freq-lower_freq)/Ts;

      if (ms != null)
        ms.Close();

      try
      {
        // N*8 is one sweep's bytes; the streams grow to hold all 8 sweeps.
        ms = new System.IO.MemoryStream((int)N*8);
        basestream = new System.IO.MemoryStream((int)N*8);
        basewriter = new System.IO.BinaryWriter(basestream);

        writer = new System.IO.BinaryWriter(ms);

        double dt = 1 / (float)SampleRate;
        double t = 0;
        // Gives 10 ms ramps at both ends of every sweep and leaves 10 in the public Rise and Fall
        // fields.
        Rise = 10;
        Fall = 10;
        double rise = Rise/1000;
        double fall = Fall/1000;
        double d2r  = Math.PI/180;
        double tend = N/SampleRate;

        double scale, ramp;

        int sa;

        for (int j=0;j<8; j++)
        {
          // t restarts for each sweep, so every repetition starts again from 0 Hz with its own
          // ramps.
          t=0;
          for (int i=0; i<N; i++)
          {
            scale = nLevel * Math.Sin(2 * Math.PI * expTs * t * t);
            if (rise > 0f && t < rise)
              ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*(t/rise)))); 
            else if (fall > 0 && t > tend - fall)
              ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*((t*-1+tend)/fall)))); 
            else 
              ramp = 1;
            sa = (int)(scale * ramp);
            // Shifting left by 8 multiplies by 256, so Level 8191 gives peaks near 2096896. The
            // shifted value must fit an Int32, so |Level| must stay below 2^23.
            sa = sa << 8;  // 24  
            basewriter.Write(sa);  // 32-bit  (write out full length so we don't need to do the foldback thing..)
            basewriter.Write(sa);  // 32-bit 
            if (oEar == Ears.Left || oEar == Ears.Both)
              writer.Write(sa);
            else
              writer.Write((int)0);
            if (oEar == Ears.Right || oEar == Ears.Both)
              writer.Write(sa);
            else
              writer.Write((int)0);
            t+=dt;
          }
        }

        // reset to start of the buffers...
        ms.Seek(0, System.IO.SeekOrigin.Begin);
        basestream.Seek(0, System.IO.SeekOrigin.Begin);
      }
      catch (Exception e)
      {
        System.Windows.Forms.MessageBox.Show("Chirp Generation Error: " + e.Message, 
                                             "WaveLib Error",
          System.Windows.Forms.MessageBoxButtons.OK, 
          System.Windows.Forms.MessageBoxIcon.Error);
        return false;
      }
      return true;
    }


    // Pulsed Waveform measured as for Bekesy Asymmetry (spring 2003)
	  private bool CreatePulse()
	  {
      // Builds three identical bursts, each dur long with its own rise and fall ramps, separated
      // by two silent gaps of Interval ms. Both streams are written as in CreateTone.
      if (ms != null)
        ms.Close();
	
	    try
		  { 
        double dt = 1.0 / SAMPLING_RATE;
        double t=0.0;
        double rise  = Rise/1000;
        double fall  = Fall/1000;
        double d2r   = Math.PI/180;
        double dur   = (double)nSeconds/1000;
        double Ms    = (double)Interval/1000;
        double tend  = dur;
        // Total seconds of burst, gap, burst, gap, burst: 200 ms tones with a 100 ms Interval give
        // 0.8 s, or a capacity of 44100 × 4 × 2 × 0.8 = 282240 bytes.
        double Mend  = dur + Ms + dur + Ms + dur;
        double scale, ramp;
        double phaseoffset = d2r * nPhase;

        this.ms =     new System.IO.MemoryStream((int)(SAMPLING_RATE * BYTES_PER_SAMPLE * 2 * Mend));
        writer =      new System.IO.BinaryWriter(this.ms);
        basestream =  new System.IO.MemoryStream((int)(SAMPLING_RATE * BYTES_PER_SAMPLE * 2 * Mend));
        basewriter =  new System.IO.BinaryWriter(basestream);

        // The unramped sine is computed once and replayed for every burst, so each burst starts at
        // the same phase.
        ArrayList sine = new ArrayList();
        int i,sa;
        for (i=0; i<SAMPLING_RATE*dur; i++)
        {
          scale = (float)nLevel * Math.Sin(2 * Math.PI * nFreq * t + phaseoffset);
          t += dt;
          sine.Add(scale);
        }

        // t restarts so the ramp is measured from this burst's own start.
        t=0f;
        foreach (double f in sine)
        {
          if (rise > 0f && t < rise)
            ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*(t/rise)))); 
          else if (fall > 0 && t > tend - fall)
            ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*((t*-1+tend)/fall)))); 
          else 
            ramp = 1;
          sa = (int)(f * ramp);
          if (oEar == Ears.Left || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
          if (oEar == Ears.Right || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
          basewriter.Write(sa);
          basewriter.Write(sa);

          t += dt;
        }
        // Gap of 44100 × Interval/1000 frames, zero in both channels of both streams.
        for (i=0; i<SAMPLING_RATE*Ms; i++)
        {
          writer.Write((int)0);
          writer.Write((int)0);
          basewriter.Write((int)0);
          basewriter.Write((int)0);
        }

        t=0f;
        foreach (double f in sine)
        {
          if (rise > 0f && t < rise)
            ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*(t/rise)))); 
          else if (fall > 0 && t > tend - fall)
            ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*((t*-1+tend)/fall)))); 
          else 
            ramp = 1;
          sa = (int)(f * ramp);
          if (oEar == Ears.Left || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
          if (oEar == Ears.Right || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
          basewriter.Write(sa);
          basewriter.Write(sa);

          t += dt;
        }
        // The second gap is Interval long, as the first.
        for (i=0; i<SAMPLING_RATE*Ms; i++)
        {
          writer.Write((int)0);
          writer.Write((int)0);
          basewriter.Write((int)0);
          basewriter.Write((int)0);
        }
        t=0f;
        foreach (double f in sine)
        {
          if (rise > 0f && t < rise)
            ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*(t/rise)))); 
          else if (fall > 0 && t > tend - fall)
            ramp = 0.5 * (1 + Math.Cos(d2r*(180+180*((t*-1+tend)/fall)))); 
          else 
            ramp = 1;
          sa = (int)(f * ramp);
          if (oEar == Ears.Left || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
          if (oEar == Ears.Right || oEar == Ears.Both)
            writer.Write(sa);
          else
            writer.Write((int)0);
          basewriter.Write(sa);
          basewriter.Write(sa);

          t += dt;
        }

        // reset to start of the buffers...
        this.ms.Seek(0, System.IO.SeekOrigin.Begin);
        // BinaryWriter.Seek moves the underlying stream, so this rewinds basestream itself.
        basewriter.Seek(0, System.IO.SeekOrigin.Begin);
      }
		  catch (Exception e)
		  {
        System.Windows.Forms.MessageBox.Show("Tone Generation Error: " + e.Message, 
                                             "WaveLib Error",
					                                   System.Windows.Forms.MessageBoxButtons.OK, 
					                                   System.Windows.Forms.MessageBoxIcon.Error);
		    return false;
		  }
		  return true;
	  }



    /// <summary>
    /// Returns false when no file is set or it does not exist. Any earlier loader is closed before
    /// a new one is made with the current oEar and AmplificationType, so callers set those first.
    /// </summary>
    private bool OpenWaveFile()
    {
      if ( oFile == null )
        return false;
      if ( !oFile.Exists )
        return false;

      if (wf != null)
        wf.Close();
      wf =new WaveFile(oFile, oEar, AmplificationType);
      if(!wf.Open())
        return false;
      // basestream is the loader's own stream object, not a copy, while ms is a fixed-size byte
      // copy of it.
      basestream = wf.ms;
      byte[] buf = basestream.ToArray();
      ms = new System.IO.MemoryStream(buf);
      ms.Seek(0, System.IO.SeekOrigin.Begin);

      basewriter = new System.IO.BinaryWriter(basestream);
      writer = new System.IO.BinaryWriter(ms);
      return true;
    }


    /// <summary>
    /// Returns raw integer sample values as floats, not scaled to ±1. They come from basestream
    /// when it exists and otherwise from ms. The stream is left past the last frame read; GetRMS
    /// and SetLevel seek on their own, but Read needs Play or Reset first when ms was used.
    /// </summary>
    public float[] ToFloatArray()
    {
      System.IO.MemoryStream memory;
      if (basestream != null)
        memory = basestream;
      else
        memory = ms;

      // Only the left channel of each frame is read. For example, 80 bytes hold 10 frames, giving
      // an array of 10 values.
      float [] fl = new float[memory.Length/8];
      memory.Seek(0, System.IO.SeekOrigin.Begin);
      basereader = new System.IO.BinaryReader(memory);
      int ind=0;
      // i only counts bytes in steps of 8; the two reads are what move the stream one frame per
      // pass.
      for (int i=1; i<memory.Length; i=i+8)
      {
        fl[ind++] = (float)basereader.ReadInt32();
        basereader.ReadInt32();
      }
      return fl;
    }

    /// <summary>
    /// Empty: no stream, reader or writer is closed here.
    /// </summary>
    public void Dispose() 
    { 
    }  
	}
}
