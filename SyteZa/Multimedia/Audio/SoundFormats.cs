namespace SyteZa.Multimedia.Audio
{
	/// <summary>
	/// Formats a Recorder can record in.
	/// </summary>
	public enum SoundFormats
	{
		/// <summary>PCM, mono, 11025 Hz, 8 bits per sample.</summary>
		Mono11k8Bit,
		/// <summary>AMR narrow band at 12.2 kbit/s, mono, 8000 Hz.</summary>
		WallceAmr122
	}

	/// <summary>
	/// Raised when a recording has ended, at its time limit or when it is stopped.
	/// </summary>
	public delegate void WaveFinishedHandler();
}
