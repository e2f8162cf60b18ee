using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace SyteZa.Common.Security
{
	public class Crypter
	{
		public static string GoogleKey = "YOUR_GOOGLE_MAPS_API_KEY";
		
		/// <summary>
		/// Returns the MD5 digest of the UTF-8 bytes of the input as 32 lowercase hex characters,
		/// two per byte.
		/// </summary>
		public static string HashMD5(string input)
		{
			byte[] hash = ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(Encoding.UTF8.GetBytes(input));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				// Invariant culture keeps the hex output independent of the thread's culture.
				sb.Append(hash[i].ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
			}

			return sb.ToString();
		}
	}
}
