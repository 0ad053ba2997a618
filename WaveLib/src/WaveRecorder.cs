/*
 * Records two input channels while playing two output channels through one ARSC device, using
 * four-segment input and output buffers kept pinned during the run. After SetSampleRate
 * (optional), Init and Open, a caller assigns iwbOutBuff with its stream and calls Record, which
 * blocks and pumps window messages. For each segment the library calls pOutputTransfer, which
 * feeds the next block of iwbOutBuff.ms to the device and marks the slot done when the stream runs
 * short, and pInputTransfer, which appends the captured block to iwbInBuff.ms. Record's loop ends
 * on a done slot or when Stop clears ibolArscRunning, then stops the device; Clear starts a new,
 * empty input buffer.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace WaveLib
{
  public class WaveRecorder:IDisposable	
  {
    /// <summary>
    /// Source of the played signal; its ms stream must be set before Record and is read from its
    /// current position.
    /// </summary>
    public WaveBuffer iwbOutBuff;
    /// <summary>
    /// Accumulates recorded audio; Init and Clear replace it with an empty stream.
    /// </summary>
    public WaveBuffer iwbInBuff;
    public Form  ifrmParentForm;
    public bool  ibolArscRunning;

    private const  int  NUM_SEGMENTS=4;
    private const  int  INFINITE_SWEEPS  =  0;
    /// <summary>
    /// Input and output both have two channels, so the byte sizes computed with OUTPUT_CHANNELS
    /// also fit the input side.
    /// </summary>
    private const  int  INPUT_CHANNELS  =  2;
    private const  int  OUTPUT_CHANNELS  =  2;
    private const  int  BYTES_PER_SAMPLE  =  4;

    private TextBox itbCurSeg;
    private int  iintSegmentSize;
    private int  iintDevice;
    private byte[]  ibytOutData;
    private byte[]  ibytInData;
    private ARSC.XferDelegate fnIn;
    private ARSC.XferDelegate fnOut;	

    public int iintBufferLength=100;
    /// <summary>
    /// SetSampleRate must come before Init, which derives the segment size from this rate, and
    /// before Open, which opens the device at it.
    /// </summary>
    private double idblSampleRate=44100.0;

    // The flag array:  element n indicates that the nth buffer has been collected and consumed
    private bool[] ibolSegmentDone=new bool[NUM_SEGMENTS];
    public WaveRecorder() 
      {
	fnIn = new ARSC.XferDelegate (pInputTransfer);
	fnOut = new ARSC.XferDelegate (pOutputTransfer);
      }

    public bool Init()
    {
      ARSC.ARSCWrite ("WaveRecorder(): initializing.{0}\r\n", 5);
      // At 44100 Hz and 100 ms this gives 4410 frames per segment; at 48000 Hz it gives 4800.
      iintSegmentSize  =  (int)((idblSampleRate  *  iintBufferLength)/ 1000.0);				
      for (int cnt=0; cnt<ibolSegmentDone.Length; cnt++) {ibolSegmentDone[cnt]=false;}
      // Each Init starts a new, empty input stream, so earlier recordings are dropped.
      iwbInBuff=new WaveBuffer();
      iwbInBuff.ms=new MemoryStream();
      //try to get the textbox where to write the current segment
      if (ifrmParentForm!=null)
      {
	for (int c=0; c<ifrmParentForm.Controls.Count; c++)
	  {
	    if (ifrmParentForm.Controls[c].GetType()==typeof(System.Windows.Forms.TextBox))
	      {
		itbCurSeg=(TextBox)ifrmParentForm.Controls[c];
		if (itbCurSeg.Name=="tbCurSeg") {break;}
	      }
	  }
	// Clears a TextBox left over from the search when none was named tbCurSeg; only top-level
	// controls are searched.
	if ((itbCurSeg!=null) && (itbCurSeg.Name!="tbCurSeg")) {itbCurSeg=null;}
      }
      return true;
    }
    
    public void SetSampleRate(int aintSampleRate)
    {
      idblSampleRate=aintSampleRate;
    }
    
    public bool Open()
    {
      iintDevice = ARSC.ARSCOpenSoundCard(idblSampleRate, INPUT_CHANNELS, OUTPUT_CHANNELS,
		                                      BYTES_PER_SAMPLE, 1);
      // Device failures after the lookup throw ARSCException from ARSCOpenSoundCard rather than
      // returning -1.
      return (iintDevice!=(-1));
    }
    
    public bool Record() 
    {
      ARSC.ARSCWrite ("Start(): Setting Xfer functions.\r\n");
      int[] apiBufferSizes = new int[NUM_SEGMENTS];
    

      try
	{
	  
	  ibolArscRunning=true;
	  
	  for (int cnt=0; cnt<NUM_SEGMENTS; cnt++) {apiBufferSizes[cnt] = iintSegmentSize;}
	  
	  ARSC.ARSCWrite ("Start(): Setting Xfer functions.\r\n");
	  // The delegates are kept in the fields fnIn and fnOut, so they stay reachable while the
	  // driver calls them; the input callback passes the same ones to the driver again.
	  ARSC.intArscError = ARSC.ar_set_xfer_stdcall(iintDevice, fnIn, fnOut);
	  if (ARSC.intArscError<0) {throw new ARSC.ARSCException ("Error on Setting Xfer Function(s)", null);}
	  
    // Allocated at twice the four-segment size, 282240 bytes at defaults; the offsets
    // pOutputTransfer computes reach only the first 141120.
    ibytOutData = new byte[iintSegmentSize*NUM_SEGMENTS*BYTES_PER_SAMPLE*OUTPUT_CHANNELS*2];
    // Sized with OUTPUT_CHANNELS, equal to INPUT_CHANNELS, giving 141120 bytes at defaults.
    ibytInData = new byte[iintSegmentSize*NUM_SEGMENTS*BYTES_PER_SAMPLE*OUTPUT_CHANNELS];

	  unsafe { 
	    // Both buffers stay pinned until Stop has halted the device inside these blocks, since the
	    // device reads and writes them throughout the run.
	    fixed (byte *pOutData=ibytOutData)
	  {
	    fixed (byte *pInData=ibytInData)
	  {
	      ARSC.ARSCWrite ("Start(): about to call ar_io_prepare_vb_byte.\r\n");
	      ARSC.ARSCWrite ("Start(): NUM_SEGMENTS [{0}] sweeps [{1}].\r\n", NUM_SEGMENTS, INFINITE_SWEEPS);
	      ARSC.intArscError = ARSC.ar_io_prepare_vb_byte(iintDevice, pInData, pOutData,
		      apiBufferSizes, NUM_SEGMENTS, INFINITE_SWEEPS);
	      ARSC.ARSCWrite("Return value {0}",ARSC.intArscError);
		if (ARSC.intArscError != 0) {throw new ARSC.ARSCException ("Error on Device Prepare", null);}
	      
	      ARSC.ARSCWrite ("Start(): called ar_io_prepare_vb_byte.\r\n");
	      Application.DoEvents ();
	      ARSC.ARSCWrite ("Start(): about to call ar_io_start.\r\n");
	      ARSC.intArscError = ARSC.ar_io_start (iintDevice);
	      if (ARSC.intArscError != 0) {throw new ARSC.ARSCException ("Error on Device Start", null);}
	      
	      int intCurrentSegment = 0;
	      ARSC.ARSCWrite("outchoo(): segment starts at 0.\r\n", intCurrentSegment);
	      do
		{
		  // Lets UI events, such as a Stop call, run while this loop blocks.
		  Application.DoEvents();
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
	      
    Thread.Sleep(300);
	      GC.Collect();
	      
	      // Inside the fixed blocks, so both buffers remain pinned until the device has stopped.
	      Stop ();
	    }
	  }
     }
      }
    catch (Exception Ex) 
      {
	MessageBox.Show(string.Format ("Start(): {0}", Ex.Message));
	return false;
      }
      return true;
    }
    
    /// <summary>
    /// Same refill scheme as WavePlayer's pOutputTransfer, but reading only from iwbOutBuff.ms;
    /// errors are shown in a message box instead of being thrown back into the library's callback.
    /// </summary>
    private void pOutputTransfer (int aintSegmentJustPlayed)
    {
      try
	{
    int intSegmentToFill = aintSegmentJustPlayed % NUM_SEGMENTS;
	  ARSC.ARSCWrite ("pOutputTransfer(): intSegmentToFill [{0}] from aintSegmentJustPlayed [{1}].\r\n",
			  intSegmentToFill, aintSegmentJustPlayed);
	  
	  // C# % keeps the sign of the dividend, so a negative segment number such as -1 gives -1 and
	  // is skipped.
	  if (intSegmentToFill < 0) {
	    ARSC.ARSCWrite ("pOutputTransfer(): skipped intSegmentToFill [{0}].\r\n", intSegmentToFill);
	    return;
	  }
	  
    int intBytesPerSegment = iintSegmentSize*BYTES_PER_SAMPLE*OUTPUT_CHANNELS;
    int intDataOffset      = intSegmentToFill*intBytesPerSegment;
    byte[] abytOutBuff=new byte[intBytesPerSegment];
	  
	  int intBytesRead       = iwbOutBuff.ms.Read(abytOutBuff, 0, intBytesPerSegment);
	  
	  // A short read marks the slot done and leaves the unread tail zeroed, which plays as
	  // silence.
	  if (intBytesRead!=intBytesPerSegment)
	    {
	      ARSC.ARSCWrite ("pOutputTransfer(): got [{0}] bytes of [{1}] from iwbOutBuff.\r\n", 
			      intBytesRead, 
			      intBytesPerSegment);
	      ibolSegmentDone[intSegmentToFill] = true;
	    }

		abytOutBuff.CopyTo(ibytOutData, intDataOffset);
	  
	  ARSC.ARSCWrite ("pOutputTransfer(): wrote [{0}] bytes into ibytOutData at position [{1}] for pending segment [{2}] in segment [{3}].\r\n",
			  intBytesPerSegment,
			  intDataOffset,
			  aintSegmentJustPlayed,
			  intSegmentToFill);
	}
      catch	(Exception Ex)
	{
	  MessageBox.Show(Ex.Message);
	}
    }

    /// <summary>
    /// Appends the just-filled input slot to iwbInBuff.ms at the stream's current position; at
    /// defaults, segment 5 drains slot 1, bytes 35280 to 70559 of ibytInData.
    /// </summary>
    private void pInputTransfer (int aintSegmentJustPlayed) {
      int intSegmentToDrain = aintSegmentJustPlayed % NUM_SEGMENTS;
      ARSC.ARSCWrite ("pInputTransfer(): intSegmentToDrain [{0}] from aintSegmentJustPlayed [{1}].\r\n",
		      intSegmentToDrain, aintSegmentJustPlayed);
      
      if (intSegmentToDrain < 0) {
	ARSC.ARSCWrite ("pInputTransfer(): skipped intSegmentToDrain [{0}].\r\n", intSegmentToDrain);
	return;
      }
      
      int intBytesPerSegment = iintSegmentSize*BYTES_PER_SAMPLE*OUTPUT_CHANNELS;
      int intDataOffset      = intSegmentToDrain*intBytesPerSegment;
      iwbInBuff.ms.Write(ibytInData, intDataOffset, intBytesPerSegment);
      ARSC.ARSCWrite ("pInputTransfer(): wrote [{0}] bytes into ibytInData at position [{1}] for pending segment [{2}] in segment [{3}].\r\n",
		      intBytesPerSegment,
		      intDataOffset,
		      aintSegmentJustPlayed,
		      intSegmentToDrain);
      
      ARSC.intArscError = ARSC.ar_set_xfer_stdcall(iintDevice, fnIn, fnOut);
      if (ARSC.intArscError<0) {throw new ARSC.ARSCException ("Error on Setting Xfer Function(s)", null);}
    }

    
    /// <summary>
    /// Clearing ibolArscRunning ends Record's loop after the next ar_io_wait_seg; the device is
    /// then stopped, throwing on failure, and the done flags are reset for the next run.
    /// </summary>
    public bool Stop()
    {
      ibolArscRunning=false;
      ARSC.ARSCWrite("Stop(): about to stop device in recorder.\r\n");
      ARSC.intArscError = ARSC.ar_io_stop(iintDevice);
      if (ARSC.intArscError != 0) {throw new ARSC.ARSCException ("Error on Device Stop", null);}
      for (int cnt=0; cnt<NUM_SEGMENTS; cnt++) {ibolSegmentDone[cnt]=false;}
      return true;
    }
    
    /// <summary>
    /// Returns false only when an exception occurs; a nonzero close result is just logged.
    /// </summary>
    public bool Close()
    {
      bool bolReturn=false;
      try
	{
	  ARSC.intArscError = ARSC.ar_io_close(iintDevice);
	  if (ARSC.intArscError != 0) 
	    {
	      Console.WriteLine("Error doing ar_io_close(): [{0}]", ARSC.intArscError);
	    }
	  bolReturn=true;

	}
      catch (Exception Ex)
	{
	  MessageBox.Show(Ex.Message);
	}
      return bolReturn;
    }

    /// <summary>
    /// Replaces the input buffer so the next Record starts empty; otherwise recordings keep
    /// appending to the same stream.
    /// </summary>
    public void Clear()
    {
      iwbInBuff=new WaveBuffer();
      iwbInBuff.ms=new MemoryStream();
    }

    /// <summary>
    /// Has an empty body; the device is released only through Stop and Close.
    /// </summary>
    public void Dispose()
    {
    }
  }
}
