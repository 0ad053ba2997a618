/*
 * Plays stereo 32-bit audio through an ARSC device by cycling four segments of one pinned byte
 * buffer. A caller sets iintBufferLength and optionally ifrmParentForm, then calls Init and Open
 * before Play or PlayMemoryStream. Play blocks on the calling thread, pumping window messages,
 * while the library calls pOutputTransfer for each finished segment; that callback refills the
 * segment either from imsSingle or by mixing the Signals slots marked ToBePlayed, and flags it
 * done when there is nothing left to supply. The wait loop ends on that flag or when Stop clears
 * ibolArscRunning, and Stop then halts the device and resets the flags.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Media;

namespace WaveLib
{
	public class WavePlayer: IDisposable	
	{
		/// <summary>
		/// Optional; Init searches its top-level controls for a TextBox named tbCurSeg to show the
		/// current segment number.
		/// </summary>
		public Form  ifrmParentForm;
		/// <summary>
		/// True while a playback loop runs; Play returns at once when it is already set, and Stop
		/// clears it to end the loop.
		/// </summary>
		public bool  ibolArscRunning;

		/// <summary>
		/// The device buffer is split into this many segments, played in turn.
		/// </summary>
		private const  int  NUM_SEGMENTS=4;
		/// <summary>
		/// Passed as nswp; the wait loop, not a sweep count, ends playback.
		/// </summary>
		private const  int  INFINITE_SWEEPS  =  0;
		private const  double SAMPLE_RATE  =  44100.0;	
		private const  int  INPUT_CHANNELS  =  0;
		private const  int  OUTPUT_CHANNELS  =  2;
		/// <summary>
		/// Each sample is one 32-bit int with the audio in its upper 24 bits, as pMixSignals and
		/// pAdjust32BitTo24Bit produce it.
		/// </summary>
		private const  int  BYTES_PER_SAMPLE  =  4;

    private TextBox itbCurSeg;
		/// <summary>
		/// Non-null only while PlayMemoryStream is playing; it switches pOutputTransfer from mixing
		/// Signals to reading this stream.
		/// </summary>
		private MemoryStream imsSingle;
		/// <summary>
		/// Frames per segment, derived by Init from SAMPLE_RATE and iintBufferLength.
		/// </summary>
		private int  iintSegmentSize;
		private int  iintDevice;
		/// <summary>
		/// The ring buffer handed to the library; pOutputTransfer copies each refilled segment into
		/// it.
		/// </summary>
		private byte[]  ibytOutData;
    /// <summary>
    /// Held in a field so the delegate passed to ar_set_xfer_stdcall stays reachable while the
    /// library may call it.
    /// </summary>
    private ARSC.XferDelegate fnOut;	

		/// <summary>
		/// Segment length in milliseconds; Init turns 100 into 44100 * 100 / 1000 = 4410 frames, so
		/// it must be set before Init.
		/// </summary>
		public int iintBufferLength=100;
		/// <summary>
		/// Up to three signals mixed by pOutputTransfer when no single stream is playing; empty
		/// slots are null.
		/// </summary>
		public WaveBuffer[] Signals=new WaveBuffer[3];
		public string deviceName="";

    // The flag array:  element n indicates that the nth buffer has been collected and consumed
    private bool[] ibolSegmentDone=new bool[NUM_SEGMENTS];

	public WavePlayer()
	{
		fnOut = new ARSC.XferDelegate (pOutputTransfer);
	}

		public bool Init()
	{
		ARSC.ARSCWrite ("Init(): initializing.\r\n");
		iintSegmentSize  =  (int)( (SAMPLE_RATE  *  iintBufferLength)/ 1000.0);				
		//we assume the secondary buffers are empty
		for (int cnt=0; cnt<3; cnt++) {Signals[cnt]=null;}
		for (int cnt=0; cnt<NUM_SEGMENTS; cnt++) {ibolSegmentDone[cnt]=false;}
    //try to get the textbox where to write the current segment
    if (ifrmParentForm!=null)
    {
      // Picks tbCurSeg if present; a form without one shows no segment.
      for (int c=0; c<ifrmParentForm.Controls.Count; c++)
      {
        if (ifrmParentForm.Controls[c].GetType()==typeof(System.Windows.Forms.TextBox))
        {
          itbCurSeg=(TextBox)ifrmParentForm.Controls[c];
          if (itbCurSeg.Name=="tbCurSeg") {break;}
        }
      }
      // When no TextBox is named tbCurSeg the loop leaves the last TextBox it saw in itbCurSeg, so
      // this clears it; controls nested inside containers are not searched.
      if ((itbCurSeg!=null) && (itbCurSeg.Name!="tbCurSeg")) {itbCurSeg=null;}
    }
		return true;
	}

	public bool Open()
	{
		// Opens whichever device ar_find_dev reports first; ARSCOpenSoundCard already stored the
		// name in ARSC.strArscDeviceName, and it is read again below for this instance.
		iintDevice = ARSC.ARSCOpenSoundCard(SAMPLE_RATE, INPUT_CHANNELS, OUTPUT_CHANNELS,
				BYTES_PER_SAMPLE, 1);
		if (iintDevice!=-1) {deviceName=ARSC.ARSCGetDeviceName(iintDevice);}
		return (iintDevice!=(-1));
	}

	public bool Close()
	{
		// A failing close is only logged; the method still returns true.
		ARSC.intArscError = ARSC.ar_io_close(iintDevice);
		if (ARSC.intArscError != 0) {
			Console.WriteLine("Error doing ar_io_close(): [{0}]", ARSC.intArscError);
		}
		return true;
	}

	public bool Play()
	{
		// A second Play while one is running returns true without starting another loop.
		if (ibolArscRunning) {return true;}
		try
		{
			if (!pStartPlay()) {return false;}
		}
		catch (Exception Ex)
		{
			Console.WriteLine("Play(): "+Ex.Message);
			return false;
		}

		return true;
	}
	
 	private unsafe bool pStartPlay() 
	{
		int[] iapiBufferSizes = new int[NUM_SEGMENTS];
		int intCurrentSegment;
		try 
		{
      // Set before any library call so the wait loop keeps running until Stop or a done segment
      // ends it; the catch below clears it on failure.
      ibolArscRunning=true;

			for (int c=0; c<NUM_SEGMENTS; c++) {iapiBufferSizes[c] = iintSegmentSize;}

			ARSC.ARSCWrite ("StartPlay(): Setting Xfer functions.\r\n");
      // Only an output callback is registered, since INPUT_CHANNELS is 0.
      ARSC.intArscError = ARSC.ar_set_xfer_stdcall(iintDevice, null, fnOut);
			if (ARSC.intArscError<0) {throw new ARSC.ARSCException ("Error on Setting Xfer Function(s)", null);}

      // At the default buffer length: 4410 frames * 4 segments * 4 bytes * 2 channels = 141120
      // bytes.
      ibytOutData = new byte[iintSegmentSize*NUM_SEGMENTS*BYTES_PER_SAMPLE*OUTPUT_CHANNELS];

			// The buffer stays pinned through prepare, the whole wait loop and Stop, because the
			// device plays from this address until it is stopped.
			fixed (byte *ptrOutput=ibytOutData)
			{
				ARSC.ARSCWrite ("StartPlay(): about to call ar_io_prepare_vb_byte.\r\n");
				ARSC.ARSCWrite ("StartPlay(): NUM_SEGMENTS [{0}] sweeps [{1}].\r\n", NUM_SEGMENTS, INFINITE_SWEEPS);
				ARSC.ARSCWrite ("ibytOutData: {0}  ptrOutput: {1}\r\n", ibytOutData, (int)ptrOutput);
				// The input pointer is null because no input channels were opened.
				ARSC.intArscError = ARSC.ar_io_prepare_vb_byte (iintDevice, null, ptrOutput, 
					iapiBufferSizes, NUM_SEGMENTS, INFINITE_SWEEPS);
				if (ARSC.intArscError != 0) {throw new ARSC.ARSCException ("Error on Device Prepare", null);}

				ARSC.ARSCWrite ("StartPlay(): called ar_io_prepare_vb_byte\r\n");
				Application.DoEvents ();
				ARSC.ARSCWrite ("StartPlay(): about to call ar_io_start.\r\n");
				ARSC.intArscError = ARSC.ar_io_start (iintDevice);
				if (ARSC.intArscError != 0) {throw new ARSC.ARSCException ("Error on Device Start", null);}

        intCurrentSegment=0;
        ARSC.ARSCWrite("outchoo(): segment starts at 0.\r\n", intCurrentSegment);
        do
        {
          // Pumping messages lets UI events, such as a button calling Stop, run during this
          // blocking loop; a Play arriving this way is turned away by the ibolArscRunning check.
          Application.DoEvents();
          // Blocks until the library reports its current segment; a negative value ends the loop.
          intCurrentSegment = ARSC.ar_io_wait_seg(iintDevice);
          if ( (intCurrentSegment<0) || (!ibolArscRunning))
          {
           ARSC.ARSCWrite("choo(): Exiting intCurrentSegment [{0}] ibolArscRunning [{1}] INFINITE_SWEEPS [{2}] NUM_SEGMENTS [{3}].\r\n", intCurrentSegment, ibolArscRunning, INFINITE_SWEEPS, NUM_SEGMENTS);
           break;
          }
          ARSC.ARSCWrite("choo(): intCurrentSegment [{0}] .\r\n", intCurrentSegment);
          Console.WriteLine("Played segment [{0}]",intCurrentSegment);
          if (itbCurSeg!=null) {itbCurSeg.Text=intCurrentSegment.ToString();}
        } while (!ibolSegmentDone[intCurrentSegment%NUM_SEGMENTS]);
        ARSC.ARSCWrite("choo(): buffer [{0}] says done.\r\n", intCurrentSegment%NUM_SEGMENTS);

        GC.Collect();

				// Called inside the fixed block so the device halts before the output buffer is
				// unpinned.
				Stop ();
			}
		} 
		catch (Exception Ex) 
		{
			// Clears the running flag so a later Play is not turned away.
			ibolArscRunning=false;
			MessageBox.Show(string.Format ("StartPlay(): {0}", Ex.Message));
			return false;
		}
		return true;
	}

	/// <summary>
	/// May run from a UI event during the loop: clearing ibolArscRunning makes the loop exit after
	/// the next ar_io_wait_seg returns. It also stops queued Signals, halts the device, throwing if
	/// that fails, and resets the done flags for the next run.
	/// </summary>
	public bool Stop()
	{
		ibolArscRunning = false;
		for (int cnt=0; cnt<Signals.Length; cnt++)
		{
			if ( (Signals[cnt]!=null) && (Signals[cnt].ToBePlayed) )
				{Signals[cnt].Stop();}
		}
    ARSC.ARSCWrite("Stop(): about to stop device in player.\r\n");
		ARSC.intArscError = ARSC.ar_io_stop(iintDevice);
		if (ARSC.intArscError != 0) {throw new ARSC.ARSCException ("Error on Device Stop", null);}
		for (int cnt=0; cnt<NUM_SEGMENTS; cnt++) {ibolSegmentDone[cnt]=false;}
		return true;
	}

	/// <summary>
	/// Library callback that refills the slot of the segment just played; segment 6 fills slot 2,
	/// at offset 2 * 35280 = 70560 bytes when a segment holds 4410 stereo frames.
	/// </summary>
	private void pOutputTransfer (int aintSegmentJustPlayed)
	{
    ARSC.ARSCWrite ("\tEntering pOutputTransfer\r\n"); 
		int intSegmentToFill = aintSegmentJustPlayed % NUM_SEGMENTS;
		ARSC.ARSCWrite ("pOutputTransfer(): intSegmentToFill [{0}] from aintSegmentJustPlayed [{1}].\r\n",
			intSegmentToFill, aintSegmentJustPlayed);

    int intBytesPerSegment = iintSegmentSize*BYTES_PER_SAMPLE*OUTPUT_CHANNELS;
    int intDataOffset      = intSegmentToFill*intBytesPerSegment;

    // A fresh array is all zeros, so any bytes no source writes play as silence.
    byte[] abytOutBuff=new byte[intBytesPerSegment];

   
		if (imsSingle==null)
		{
			ArrayList ial=new ArrayList();
			for (int cnt=0; cnt<Signals.Length; cnt++)
			{
				if ( (Signals[cnt]!=null) && (Signals[cnt].ToBePlayed) ) {ial.Add(Signals[cnt]);}
			}

			// With nothing to mix, the slot is filled with zeros and marked done, which lets the
			// wait loop end.
			if (ial.Count<1) 
			{
				ibolSegmentDone[intSegmentToFill] = true;
				abytOutBuff.CopyTo(ibytOutData, intDataOffset);
				ARSC.ARSCWrite ("pOutputTransfer(): set ibolSegmentDone to true for [{0}].\r\n", intSegmentToFill);
				return;
			}

			MemoryStream msOut=new MemoryStream();
			// pMixSignals writes exactly iintSegmentSize frames of 8 bytes each, matching
			// intBytesPerSegment.
			if (!pMixSignals(ref msOut,ial)) {return;}

			abytOutBuff=msOut.ToArray();
      msOut.Close();
		}
		else
		{
	    // Reads continue from the stream's position, so successive callbacks walk through the
	    // stream a segment at a time.
	    int intBytesRead       = imsSingle.Read(abytOutBuff, 0, intBytesPerSegment);

			// A short read marks the slot done; the unread tail of abytOutBuff stays zero.
			if (intBytesRead!=intBytesPerSegment)
			{
		    ARSC.ARSCWrite ("pOutputTransfer(): got [{0}] bytes of [{1}] from imsSingle.\r\n", 
					                                 intBytesRead, 
	                                     intBytesPerSegment);
				ibolSegmentDone[intSegmentToFill] = true;
			}
		}

    // The library sees the new samples only through this copy into the pinned ring buffer.
    abytOutBuff.CopyTo(ibytOutData, intDataOffset);
    ARSC.ARSCWrite ("pOutputTransfer(): wrote [{0}] bytes into ibytOutData at position [{1}] for pending segment [{2}] in segment [{3}].\r\n",
											intBytesPerSegment,
                      intDataOffset,
                      aintSegmentJustPlayed,
                      intSegmentToFill);
    ARSC.ARSCWrite ("\tExiting pOutputTransfer\r\n"); 
  }

  /// <summary>
  /// Mixes one segment: each signal yields left then right per frame, summed as ints and shifted
  /// left 8 bits into the upper 24 bits of each 32-bit sample. Sums past the 24-bit range are
  /// clipped to it, so a loud mix does not wrap round to the opposite sign.
  /// </summary>
  private bool pMixSignals(ref MemoryStream mem,ArrayList list)
  {
		BinaryWriter bw=new BinaryWriter(mem);
    // Each frame takes 8 bytes, so 4410 frames give the 35280 bytes of one segment.
    for (int sample=0; sample<iintSegmentSize; sample++)
    {
      int out1;
      int out2;
		out1 = 0;
		out2 = 0;
      for (int cnt=0; cnt<list.Count; cnt++)
      {
        WaveBuffer wb=(WaveBuffer)list[cnt];
        out1+=wb.Read();
        out2+=wb.Read();
      }
      // Example: a sum of 9000000 clips to 8388607, and the shift then gives 0x7FFFFF00; the lower
      // bound is -8388607, not -8388608.
      out1 = Math.Max(-8388607, Math.Min(8388607, out1));
      out2 = Math.Max(-8388607, Math.Min(8388607, out2));
      bw.Write(out1<<8);
      bw.Write(out2<<8);
    }
    // Rewinds the stream; pOutputTransfer reads it with ToArray, which ignores the position.
    mem.Seek(0, SeekOrigin.Begin);
    return true;
  }

  /// <summary>
  /// Copies a stream of 32-bit ints, shifting each left 8 bits so its low 24 bits land at the top,
  /// for example 0x00123456 becomes 0x12345600; trailing bytes short of a whole int are dropped,
  /// and on any exception it shows a message box and returns null.
  /// </summary>
  private MemoryStream pAdjust32BitTo24Bit(MemoryStream ms)
  {
    try
    {
      ms.Seek(0, SeekOrigin.Begin);
      MemoryStream msReturn=new MemoryStream((int)ms.Length);
      BinaryReader br=new BinaryReader(ms);
      BinaryWriter bw=new BinaryWriter(msReturn);
      for (int cnt=0; cnt<ms.Length/BYTES_PER_SAMPLE; cnt++)
      {
        int intTemp=br.ReadInt32();
        intTemp<<=8;
        bw.Write(intTemp);
      }
      msReturn.Seek(0, SeekOrigin.Begin);
      return msReturn;
    }
    catch (Exception ex)
    {
			MessageBox.Show(ex.Message);
      return null;
    }
  }

	public bool PlaySingleSignal()
	{
		// Signals[0] must be set; ToArray copies its whole contents regardless of position, and
		// working on a copy leaves Signals[0].ms where it was.
		MemoryStream msTemp=new MemoryStream((int)Signals[0].ms.Length);
		msTemp.Write(Signals[0].ms.ToArray(),0,(int)Signals[0].ms.Length);
		this.PlayMemoryStream(msTemp);
		// Play returns only after its wait loop ends, or at once if a loop is already running, so
		// normally the stream is closed after its last segment was read.
		msTemp.Close();
		return true;
	}

	public bool PlayMemoryStream(MemoryStream ams_)
	{
		// imsSingle doubles as a busy marker: set for the duration of Play and cleared afterwards,
		// so a nested call, for instance from a UI event pumped during playback, returns false.
		if (imsSingle==null)
		{
			imsSingle=pAdjust32BitTo24Bit(ams_);
			Play();
			imsSingle=null;
			return true;
		}
		ARSC.ARSCWrite ("PlayMemoryStream(): Could not play memorystream because imsSingle is not null.\r\n");
		return false;
	}

  /// <summary>
  /// Stops playback and releases the device; unlike Close, it does not log the close result.
  /// </summary>
  public void Dispose()
  {
    this.Stop();
    ARSC.ar_io_close(iintDevice);
  }
  }
}
