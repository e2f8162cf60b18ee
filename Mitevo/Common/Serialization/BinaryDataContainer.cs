using System.IO;

namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// Binary side data kept in memory; each read stream is a new read-only view of it.
	/// </summary>
	public class BinaryDataContainer : IBinaryDataContainer
	{
		private readonly MemoryStream m_stream = new MemoryStream();

		public int Length { get { return (int)m_stream.Length; } }

		public void Append(byte[] data)
		{
			m_stream.Seek(0, SeekOrigin.End);
			m_stream.Write(data, 0, data.Length);
		}

		public Stream GetReadStream()
		{
			return new MemoryStream(m_stream.GetBuffer(), 0, (int)m_stream.Length, false);
		}
	}
}
