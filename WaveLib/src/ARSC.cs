/*
 * Declares stdcall bindings to the arsc.dll audio library and a few static helpers built on them.
 * ARSCOpenSoundCard picks a device (the first one ar_find_dev reports, or one the caller names),
 * records its name, opens it for input and output, then sets the sample format, closing the device
 * again if the format step fails. The helpers write the library's result into the shared static
 * intArscError, which WavePlayer and WaveRecorder also overwrite, so it holds the code of
 * whichever call set it last.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace WaveLib
{
	public class ARSC
	{
		/// <summary>
		/// Carries a fixed message for a failed library step; every caller here passes null as the
		/// inner exception and leaves the library's numeric code in intArscError instead.
		/// </summary>
		public class ARSCException: Exception
		{
			/// <summary>
			/// Formatting with "{0}" passes the message through unchanged, and a null message
			/// becomes an empty string.
			/// </summary>
			public ARSCException (string auxMessage, Exception inner):
			base (String.Format ("{0}", auxMessage), inner)
			{
				// HelpLink and Source both receive the same fixed text rather than a link or an
				// assembly name.
				HelpLink = "ARSC Library Error";
				Source = "ARSC Library Error";
			}
		}

		/// <summary>
		/// Bit flags for ar_find_dev; ARSCOpenSoundCard passes 0, the same value as ARSC_PREF_NONE.
		/// </summary>
		public const int ARSC_PREF_NONE = 0x000;
		public const int ARSC_PREF_SYNC = 0x001;
		public const int ARSC_PREF_ASIO = 0x002;
		/// <summary>
		/// Byte length of the buffer ARSCGetDeviceName hands to ar_dev_name.
		/// </summary>
		public const int ARSC_NAMLEN = 40;

		/// <summary>
		/// Full-scale magnitudes for integer samples; 0x7fffff is 8388607, the largest 24-bit
		/// signed value and the same bound pMixSignals in WavePlayer clips its sums to.
		/// </summary>
		public const int SCALE_32BIT = 0x7fffffff;
		public const int SCALE_31BIT = 0x40000000;
		public const int SCALE_24BIT = 0x7fffff;
		public const int SCALE_23BIT = 0x3fffff;

		/// <summary>
		/// Each entry point carries the stdcall decoration, a leading underscore plus @ and the
		/// argument size in bytes; here int, array pointer and int give 4 + 4 + 4 = 12.
		/// </summary>
		[DllImport("arsc.dll", EntryPoint = "_ar_dev_name@12", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_dev_name (int dev, [Out] byte[] name, int len);

		[DllImport("arsc.dll", EntryPoint = "_ar_err_msg@12", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_err_msg (int code, [Out] byte[] message, int len);

		[DllImport("arsc.dll", EntryPoint = "_ar_find_dev@4", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_find_dev (int flags);

		[DllImport("arsc.dll", EntryPoint = "_ar_find_dev_name@4", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_find_dev_name (
			[MarshalAs (UnmanagedType.LPStr)]
			string name
		);

		[DllImport("arsc.dll", EntryPoint = "_ar_get_rate@4", CallingConvention = CallingConvention.StdCall)]
		public static extern double ar_get_rate (int dev);

		[DllImport("arsc.dll", EntryPoint = "_ar_io_close@4", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_io_close (int dev);

		[DllImport("arsc.dll", EntryPoint = "_ar_io_cur_seg@4", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_io_cur_seg (int dev);

		/// <summary>
		/// Opens the device for in_chan inputs and out_chan outputs at the given rate; the helpers
		/// below treat any nonzero result as failure.
		/// </summary>
		[DllImport("arsc.dll", EntryPoint = "_ar_io_open@20", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_io_open (int dev, double rate, int in_chan, int out_chan);

		/// <summary>
		/// size holds one length per segment, nseg entries; the player and recorder pass nswp as 0,
		/// under the name INFINITE_SWEEPS.
		/// </summary>
		[DllImport("arsc.dll", EntryPoint = "_ar_io_prepare@24", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_io_prepare (int dev, int[] in_data, int[] out_data, int[] size, int nseg, int nswp);

		[DllImport("arsc.dll", EntryPoint = "_ar_out_open@16", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_out_open (int dev, double rate, int out_chan);

		[DllImport("arsc.dll", EntryPoint = "_ar_out_prepare@20", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_out_prepare (int dev, int[] out_data, int[] size, int nseg, int nswp);

		/// <summary>
		/// Same export as ar_out_prepare_vb_byte below; a managed byte[] argument is pinned only
		/// for the duration of the call.
		/// </summary>
		[DllImport("arsc.dll", EntryPoint = "_ar_out_prepare_vb@20", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_out_prepare_vb (int dev, byte[] out_data, int[] size, int nseg, int nswp);

		[DllImport("arsc.dll", EntryPoint = "_ar_io_prepare_vb@24", CallingConvention = CallingConvention.StdCall)]
		public unsafe static extern int ar_io_prepare_vb (int dev, byte* in_data, byte* out_data, int[] size, int nseg, int nswp);

		/// <summary>
		/// Binds the same export as ar_out_prepare_vb but takes a raw pointer, so the caller
		/// decides how long the buffer stays pinned.
		/// </summary>
		[DllImport("arsc.dll", EntryPoint = "_ar_out_prepare_vb@20", CallingConvention = CallingConvention.StdCall)]
		public unsafe static extern int ar_out_prepare_vb_byte (int dev, byte* out_data, int[] size, int nseg, int nswp);

		[DllImport("arsc.dll", EntryPoint = "_ar_io_start@4", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_io_start (int dev);

		[DllImport("arsc.dll", EntryPoint = "_ar_io_stop@4", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_io_stop (int dev);

		[DllImport("arsc.dll", EntryPoint = "_ar_io_wait_seg@4", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_io_wait_seg (int dev);

		[DllImport("arsc.dll", EntryPoint = "_ar_set_fmt@8", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_set_fmt (int dev, int[] fmt);

		/// <summary>
		/// The decorated size 32 comes from a 4-byte pointer, a 4-byte int and three 8-byte
		/// doubles.
		/// </summary>
		[DllImport("arsc.dll", EntryPoint = "_fill_tone@32", CallingConvention = CallingConvention.StdCall)]
		public unsafe static extern int fill_tone (int* ptrBlock, int aintBlockSize, double adblDesiredFrequency, double aSAMPLE_RATE, double adblAmplitude);

		/// <summary>
		/// Registers managed callbacks that the library invokes with a segment number; a null
		/// delegate marshals to a null function pointer, as WavePlayer passes for input, and the
		/// delegate objects must stay referenced while the library may call them.
		/// </summary>
		[DllImport("arsc.dll", EntryPoint = "_ar_set_xfer_stdcall@12", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_set_xfer_stdcall (int dev, ARSC.XferDelegate fnIn, ARSC.XferDelegate fnOut);

		[DllImport("arsc.dll", EntryPoint = "_ar_num_devs@0", CallingConvention = CallingConvention.StdCall)]
		public static extern int ar_num_devs ();

		/// <summary>
		/// Same export and signature as ar_io_prepare_vb; WavePlayer and WaveRecorder call this
		/// one, keeping the buffers inside a fixed block until the device has stopped.
		/// </summary>
		[DllImport("arsc.dll", EntryPoint = "_ar_io_prepare_vb@24", CallingConvention = CallingConvention.StdCall)]
		unsafe public static extern int ar_io_prepare_vb_byte (int dev, byte* in_data, byte* out_data, int[] size, int nseg, int nswp);

		/// <summary>
		/// Callers treat any nonzero result as failure for open, format, prepare, start and stop,
		/// but only a negative result for ar_set_xfer_stdcall.
		/// </summary>
		public static int intArscError;
		/// <summary>
		/// Overwritten by each ARSCOpenSoundCard call with the name of the device it opens.
		/// </summary>
		public static string strArscDeviceName;

		/// <summary>
		/// Signature of the transfer callbacks; the int is a segment number, which WavePlayer and
		/// WaveRecorder reduce modulo their segment count.
		/// </summary>
		public delegate void XferDelegate (int di);

		static ARSC ()
		{
			intArscError = 0;
		}

		/// <summary>
		/// Has an empty body, so every trace call made through it produces no output.
		/// </summary>
		public static void ARSCWrite (string astrFormat, params object[] aobj_)
		{
		}

		/// <summary>
		/// Reads into a fixed 40-byte buffer and decodes the whole buffer as ASCII, so the string
		/// keeps any bytes after the name, such as NUL padding; the name is also echoed to the
		/// console.
		/// </summary>
		public static string ARSCGetDeviceName (int aintDevice)
		{
			byte[] adblName = new byte[ARSC.ARSC_NAMLEN];
			ARSC.ar_dev_name (aintDevice, adblName, adblName.Length);

			string strReturn = pByteArrayToString (adblName);
			Console.WriteLine (strReturn);
			return strReturn;
		}

		/// <summary>
		/// A negative device number from ar_find_dev is returned as is, and any exception from that
		/// lookup, for instance when the library cannot be loaded, is logged and turned into -1;
		/// failures after that throw ARSCException instead.
		/// </summary>
		public static int ARSCOpenSoundCard (
			double adblSampleRate,
			int aintInputChannels,
			int aintOutputChannels,
			int aintBps,
			int aintInterleaved)
		{
			int intDevice;
			// Format pair in the order ar_set_fmt receives it; the player and recorder pass 4 and
			// 1.
			int[] aFormat = { aintBps, aintInterleaved };
			try {
				intDevice = ARSC.ar_find_dev(0);

				if (intDevice < 0) {
					return intDevice;
				}
			} catch (Exception ex) {
				Console.WriteLine ("ARSC Error: " + ex.Message);
				return -1;
			}
			ARSC.strArscDeviceName = ARSC.ARSCGetDeviceName(intDevice);
			// If the open fails nothing has been acquired yet, so it throws without closing.
			ARSC.intArscError = ARSC.ar_io_open(intDevice, adblSampleRate, aintInputChannels, aintOutputChannels);
			if (ARSC.intArscError != 0) {
				throw new ARSCException ("Error on Device Open", null);
			}
      
      ARSC.intArscError = ARSC.ar_set_fmt(intDevice, aFormat);
			if (ARSC.intArscError != 0) {
				// Once the device is open, a format failure releases it before throwing, so no
				// caller receives an open device from a failed call.
				ARSC.ar_io_close(intDevice);
				throw new ARSCException ("Error on Set Format", null);
			}

			return intDevice;
		}

		/// <summary>
		/// Same open and format sequence for a caller-chosen device, with no lookup and no
		/// try/catch, so exceptions from the library calls reach the caller.
		/// </summary>
		public static int ARSCOpenSoundCard (
			double adblSampleRate,
			int aintInputChannels,
			int aintOutputChannels,
			int aintBps,
			int aintInterleaved,
			int aintDevice)
		{
			int intDevice;
			int[] aFormat = { aintBps, aintInterleaved };

			intDevice = aintDevice;
			ARSC.strArscDeviceName = ARSC.ARSCGetDeviceName(intDevice);
			ARSC.intArscError = ARSC.ar_io_open(intDevice, adblSampleRate, aintInputChannels, aintOutputChannels);
			if (ARSC.intArscError != 0) {
				throw new ARSCException ("Error on Device Open", null);
			}
      
      ARSC.intArscError = ARSC.ar_set_fmt(intDevice, aFormat);
			if (ARSC.intArscError != 0) {
				ARSC.ar_io_close(intDevice);
				throw new ARSCException ("Error on Set Format", null);
			}

			return intDevice;
		}

		/// <summary>
		/// Decodes every byte of the array, including those past the first NUL.
		/// </summary>
		private static string pByteArrayToString (byte[] abytArray)
		{
			System.Text.ASCIIEncoding objEncode = new ASCIIEncoding ();
			return objEncode.GetString (abytArray);
		}
	}
}
