/*
 * Binary data that grows by appending and is read back as a stream.
 */
using System.IO;

namespace Mitevo.Common.Serialization
{
	public interface IBinaryDataContainer
	{
		int Length { get; }

		void Append(byte[] data);

		Stream GetReadStream();
	}
}
