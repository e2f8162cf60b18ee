using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SyteZa.Multimedia.Audio
{
	/// <summary>
	/// Records sound from the wave input device (coredll waveIn*) into a stream, as a RIFF WAVE file whose
	/// header fills the first 256 bytes: a recording that caught nothing is exactly 256 bytes long.
	/// </summary>
	public class Recorder : IDisposable
	{
		private const string CoreDll = "coredll.dll";
		private const uint WaveMapper = unchecked((uint)-1);
		private const uint CallbackNull = 0;
		private const int HeaderSize = 256;
		private const ushort WaveFormatPcm = 1;
		private const ushort WaveFormatAmrNb = 0x7A21;

		[StructLayout(LayoutKind.Sequential, Pack = 2)]
		private struct WAVEFORMATEX
		{
			public ushort wFormatTag;
			public ushort nChannels;
			public uint nSamplesPerSec;
			public uint nAvgBytesPerSec;
			public ushort nBlockAlign;
			public ushort wBitsPerSample;
			public ushort cbSize;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct WAVEHDR
		{
			public IntPtr lpData;
			public uint dwBufferLength;
			public uint dwBytesRecorded;
			public IntPtr dwUser;
			public uint dwFlags;
			public uint dwLoops;
			public IntPtr lpNext;
			public IntPtr reserved;
		}

		[DllImport(CoreDll)]
		private static extern uint waveInGetNumDevs();
		[DllImport(CoreDll)]
		private static extern int waveInOpen(out IntPtr hWaveIn, uint deviceId, ref WAVEFORMATEX format, IntPtr callback, IntPtr instance, uint flags);
		[DllImport(CoreDll)]
		private static extern int waveInPrepareHeader(IntPtr hWaveIn, IntPtr header, uint size);
		[DllImport(CoreDll)]
		private static extern int waveInAddBuffer(IntPtr hWaveIn, IntPtr header, uint size);
		[DllImport(CoreDll)]
		private static extern int waveInStart(IntPtr hWaveIn);
		[DllImport(CoreDll)]
		private static extern int waveInReset(IntPtr hWaveIn);
		[DllImport(CoreDll)]
		private static extern int waveInUnprepareHeader(IntPtr hWaveIn, IntPtr header, uint size);
		[DllImport(CoreDll)]
		private static extern int waveInClose(IntPtr hWaveIn);

		private readonly ManualResetEvent m_stop = new ManualResetEvent(false);
		private Thread m_thread;

		public event WaveFinishedHandler RecordFinished;

		/// <summary>
		/// The number of wave input devices (0 where there is no microphone).
		/// </summary>
		public static int NumDevices
		{
			get { return (int)waveInGetNumDevs(); }
		}

		/// <summary>
		/// Starts recording into stream for at most seconds; returns at once. RecordFinished is raised when
		/// the time is up or Dispose stops the recording.
		/// </summary>
		public void RecordFor(Stream stream, short seconds, SoundFormats format)
		{
			if (m_thread != null)
				throw new InvalidOperationException("Recording is already running");

			WAVEFORMATEX fmt = CreateFormat(format);
			IntPtr hWaveIn;
			int result = waveInOpen(out hWaveIn, WaveMapper, ref fmt, IntPtr.Zero, IntPtr.Zero, CallbackNull);
			if (result != 0)
				throw new IOException("waveInOpen failed: " + result);

			uint length = (uint)(fmt.nAvgBytesPerSec * seconds);
			uint headerSize = (uint)Marshal.SizeOf(typeof(WAVEHDR));
			IntPtr header = Marshal.AllocHGlobal((int)headerSize);
			WAVEHDR hdr = new WAVEHDR { lpData = Marshal.AllocHGlobal((int)length), dwBufferLength = length };
			Marshal.StructureToPtr(hdr, header, false);

			if ((result = waveInPrepareHeader(hWaveIn, header, headerSize)) != 0
				|| (result = waveInAddBuffer(hWaveIn, header, headerSize)) != 0
				|| (result = waveInStart(hWaveIn)) != 0)
			{
				waveInReset(hWaveIn);
				waveInUnprepareHeader(hWaveIn, header, headerSize);
				waveInClose(hWaveIn);
				Marshal.FreeHGlobal(hdr.lpData);
				Marshal.FreeHGlobal(header);
				throw new IOException("wave input failed: " + result);
			}

			m_thread = new Thread(() =>
			{
				m_stop.WaitOne(seconds * 1000, false);
				waveInReset(hWaveIn);
				waveInUnprepareHeader(hWaveIn, header, headerSize);
				WAVEHDR done = (WAVEHDR)Marshal.PtrToStructure(header, typeof(WAVEHDR));
				byte[] data = new byte[done.dwBytesRecorded];
				Marshal.Copy(done.lpData, data, 0, data.Length);
				waveInClose(hWaveIn);
				Marshal.FreeHGlobal(done.lpData);
				Marshal.FreeHGlobal(header);

				WriteWave(stream, fmt, data);
				if (RecordFinished != null)
					RecordFinished();
			});
			m_thread.IsBackground = true;
			m_thread.Start();
		}

		/// <summary>
		/// Stops a running recording; RecordFinished follows.
		/// </summary>
		public void Dispose()
		{
			m_stop.Set();
		}

		private static WAVEFORMATEX CreateFormat(SoundFormats format)
		{
			if (format == SoundFormats.WallceAmr122)
				return new WAVEFORMATEX { wFormatTag = WaveFormatAmrNb, nChannels = 1, nSamplesPerSec = 8000, nAvgBytesPerSec = 1525, nBlockAlign = 32 };

			return new WAVEFORMATEX { wFormatTag = WaveFormatPcm, nChannels = 1, nSamplesPerSec = 11025, nAvgBytesPerSec = 11025, nBlockAlign = 1, wBitsPerSample = 8 };
		}

		/// <summary>
		/// RIFF header, "fmt " chunk, a "JUNK" chunk that pads the header to 256 bytes, then the "data" chunk.
		/// </summary>
		private static void WriteWave(Stream stream, WAVEFORMATEX fmt, byte[] data)
		{
			var writer = new BinaryWriter(stream, Encoding.ASCII);
			writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			writer.Write(HeaderSize - 8 + data.Length);
			writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			writer.Write(16);
			writer.Write(fmt.wFormatTag);
			writer.Write(fmt.nChannels);
			writer.Write(fmt.nSamplesPerSec);
			writer.Write(fmt.nAvgBytesPerSec);
			writer.Write(fmt.nBlockAlign);
			writer.Write(fmt.wBitsPerSample);
			writer.Write(Encoding.ASCII.GetBytes("JUNK"));
			writer.Write(HeaderSize - 44 - 8);
			writer.Write(new byte[HeaderSize - 44 - 8]);
			writer.Write(Encoding.ASCII.GetBytes("data"));
			writer.Write(data.Length);
			writer.Write(data);
			writer.Flush();
		}
	}
}
