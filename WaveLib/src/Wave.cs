using System;
using System.IO;
using System.Text;

namespace WaveLib {
	/// <summary>
	/// The RIFF/WAVE header types shared by WaveFile and the WaveBuffer writers.
	/// </summary>
	public class Wave {
		/// <summary>
		/// The "fmt " chunk of a wave file, plus the size of its "data" chunk. Field widths follow
		/// the file: WORDs are ushort and DWORDs uint, so the writers put 16 bytes in the chunk.
		/// </summary>
		public class WAVEFORMATEX {
			public ushort wFormatTag;
			public ushort nChannels;
			public uint nSamplesPerSec;
			public uint nAvgBytesPerSec;
			public ushort nBlockAlign;
			public ushort wBitsPerSample;

			// Length of the "data" chunk, in bytes, as the header declares it.
			public uint dataLength;

			public void SeekTo(Stream s)
			{
				s.Seek(0, SeekOrigin.Begin);
			}

			/// <summary>
			/// Walks the RIFF chunks and leaves the stream at the first sample of "data". A file
			/// that is not a wave file, or ends early, leaves the rates at 0 and throws nothing.
			/// </summary>
			public void Read(BinaryReader r)
			{
				try
				{
					if(ReadId(r) != "RIFF")
						return;
					r.ReadUInt32();
					if(ReadId(r) != "WAVE")
						return;

					bool fmt = false;
					while(true)
					{
						string id = ReadId(r);
						uint size = r.ReadUInt32();
						if(id == "fmt " && size >= 16)
						{
							wFormatTag = r.ReadUInt16();
							nChannels = r.ReadUInt16();
							nSamplesPerSec = r.ReadUInt32();
							nAvgBytesPerSec = r.ReadUInt32();
							nBlockAlign = r.ReadUInt16();
							wBitsPerSample = r.ReadUInt16();
							Skip(r, size - 16 + (size & 1));
							fmt = true;
						}
						else if(id == "data")
						{
							dataLength = size;
							if(!fmt)
								break;
							return;
						}
						else
							Skip(r, size + (size & 1));
					}
				}
				catch(Exception)
				{
				}
				nSamplesPerSec = 0;
				nAvgBytesPerSec = 0;
				nBlockAlign = 0;
			}

			/// <summary>
			/// Writes the 44-byte header: RIFF, "fmt " with 16 bytes, and the "data" chunk size.
			/// </summary>
			public void Write(BinaryWriter w)
			{
				w.Write(Encoding.ASCII.GetBytes("RIFF"));
				w.Write(36 + dataLength);
				w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				w.Write(16);
				w.Write(wFormatTag);
				w.Write(nChannels);
				w.Write(nSamplesPerSec);
				w.Write(nAvgBytesPerSec);
				w.Write(nBlockAlign);
				w.Write(wBitsPerSample);
				w.Write(Encoding.ASCII.GetBytes("data"));
				w.Write(dataLength);
			}

			private static string ReadId(BinaryReader r)
			{
				byte[] id = r.ReadBytes(4);
				if(id.Length != 4)
					throw new EndOfStreamException();
				return Encoding.ASCII.GetString(id);
			}

			private static void Skip(BinaryReader r, long count)
			{
				Stream s = r.BaseStream;
				if(s.Position + count > s.Length)
					throw new EndOfStreamException();
				s.Seek(count, SeekOrigin.Current);
			}
		}

		public struct WAVEHDR {
		}
	}
}
