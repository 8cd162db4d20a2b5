using System;
using System.Text;
using xBrainLab.Security.Cryptography;

public static class Utils
{
	/// <summary>
	/// Calculates the HMAC-MD5 signature for a message given a key.
	/// </summary>
	/// <param name="key">The key used to sign the message.</param>
	/// <param name="message">The message to be signed.</param>
	/// <returns>The signature as a lowercase hex string.</returns>
	public static string ComputeHashSignature(string key, string message)
	{
		// Key and message are both hashed as UTF-8 bytes.
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] keyBytes = encoding.GetBytes(key);
		byte[] messageBytes = encoding.GetBytes(message);
		HMACMD5 hmac = new HMACMD5(keyBytes);

		byte[] hashMessage = hmac.ComputeHash(messageBytes);

		// Dashes are removed and letters lowercased, so the 16-byte MD5 becomes 32 hex characters.
		return BitConverter.ToString(hashMessage).Replace("-", string.Empty).ToLower();
	}
}
