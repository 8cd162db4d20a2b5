// Stand-in for xBrainLab.Security.Cryptography.HMACMD5: HMAC-MD5 over System.Security.Cryptography, strings taken as UTF-8.
using System.Text;

namespace xBrainLab.Security.Cryptography
{
	public class HMACMD5
	{
		readonly byte[] key;

		public HMACMD5(string key) : this(Encoding.UTF8.GetBytes(key)) {}

		public HMACMD5(byte[] key)
		{
			this.key = key;
		}

		public byte[] ComputeHash(string text)
		{
			return ComputeHash(Encoding.UTF8.GetBytes(text));
		}

		public byte[] ComputeHash(byte[] data)
		{
			return System.Security.Cryptography.HMACMD5.HashData(key, data);
		}
	}
}
