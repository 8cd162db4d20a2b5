/*
 * Encrypts and decrypts strings with Rijndael using a 16-byte key that each instance derives once
 * from a salt and a base key. Without an explicit base key, the key comes from a value kept in
 * PlayerPrefs, so it stays the same across runs on one device. Encrypt turns UTF-8 text into
 * ciphertext, puts a fresh random IV in front of it and returns uppercase hex. Decrypt undoes
 * these steps in reverse order and needs the same salt and base key.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

using xBrainLab.Security.Cryptography;

using UnityEngine;

/// <summary>
/// A service for handling cryptography easily in Unity.
/// </summary>
internal class EncryptionService
{
    private byte[] key;

    public EncryptionService(string salt)
    {
        this.InitKey(salt);
    }

    public EncryptionService(string salt, string defaultBaseKey)
    {
        this.InitKey(salt, defaultBaseKey);
    }

    public string Encrypt(string plaintext)
    {
        Encoding encoding = new UTF8Encoding();
        return HexStringFromBytes(this.Encrypt(encoding.GetBytes(plaintext), key));
    }

    public string Decrypt(string encryptedText)
    {
        Encoding encoding = new UTF8Encoding();
        return encoding.GetString(this.Decrypt(HexBytesFromString(encryptedText), key));
    }

    private void InitKey(string salt, string optionalDefaultBaseKey = null)
    {
        string baseKey = this.GetBaseKey(optionalDefaultBaseKey);

        xBrainLab.Security.Cryptography.HMACMD5 hmac = new xBrainLab.Security.Cryptography.HMACMD5(salt);
        byte[] hash = hmac.ComputeHash(baseKey);

        // Only the first 16 bytes of the hash are kept, which gives a 128-bit key.
        this.key = new byte[16];
        Array.Copy(hash, this.key, 16);
    }

    private string GetBaseKey(string optionalDefaultBaseKey = null)
    {
        if (optionalDefaultBaseKey == null)
        {
            // The default string is generated on every call, but it is only used and stored when
            // "en-hash" is not already set.
            var baseKey = PlayerPrefs.GetString("en-hash", EncryptionService.GenerateRandomString());
            PlayerPrefs.SetString("en-hash", baseKey);
            return baseKey;
        }
        else return optionalDefaultBaseKey;
    }

    /// <summary>
    /// The output is the 16-byte IV followed by the ciphertext. For example, 5 plaintext bytes are
    /// padded to one 16-byte block, which gives 32 bytes or 64 hex characters.
    /// </summary>
    private byte[] Encrypt(byte[] bytes, byte[] key)
    {
        MemoryStream encryptedStream = new MemoryStream();

        // Generate a random IV
        byte[] iv = new byte[16];
        RandomNumberGenerator.Create().GetBytes(iv);

        RijndaelManaged RMCrypto = new RijndaelManaged();
        ICryptoTransform encryptor = RMCrypto.CreateEncryptor(key, iv);

        CryptoStream encrypt = new CryptoStream(encryptedStream, encryptor, CryptoStreamMode.Write);

        encrypt.Write(bytes, 0, bytes.Length);
        encrypt.FlushFinalBlock();

        encryptedStream.Position = 0;

        // Insert IV in to final output.
        byte[] encrypted = new byte[encryptedStream.Length + 16];
        Array.Copy(iv, encrypted, iv.Length);
        encryptedStream.Read(encrypted, iv.Length, (int)encryptedStream.Length);

        encrypt.Close();
        encryptedStream.Close();

        return encrypted;
    }

    private byte[] Decrypt(byte[] bytes, byte[] key)
    {
        // Prevent exceptions.
        if (bytes.Length < 16 || key.Length < 16) return new byte[0] { };

        // Extract IV
        byte[] iv = new byte[16];
        Array.Copy(bytes, iv, iv.Length);

        RijndaelManaged RMCrypto = new RijndaelManaged();
        ICryptoTransform decryptor = RMCrypto.CreateDecryptor(key, iv);

        MemoryStream cipherStream = new MemoryStream();
        CryptoStream decrypt = new CryptoStream(cipherStream, decryptor, CryptoStreamMode.Write);

        decrypt.Write(bytes, iv.Length, bytes.Length - iv.Length);
        decrypt.FlushFinalBlock();

        cipherStream.Position = 0;
        byte[] decrypted = new byte[cipherStream.Length];
        cipherStream.Read(decrypted, 0, decrypted.Length);

        cipherStream.Close();

        return decrypted;
    }

    private static byte[] HexBytesFromString(string s)
    {
        // An odd-length string cannot be split into pairs, so it becomes an empty array.
        if (s.Length % 2 == 1) return new byte[0] { };

        byte[] bytes = new byte[s.Length >> 1];

        for (int i = 0; i < (s.Length >> 1); ++i)
        {
            // Each pair of characters forms one byte, high nibble first. For example, "1F" gives
            // (1 << 4) + 15 = 31.
            bytes[i] = (byte)((HexValFromChar(s[i << 1]) << 4) + (HexValFromChar(s[(i << 1) + 1])));
        }

        return bytes;
    }

    private static string HexStringFromBytes(byte[] bytes)
    {
        return BitConverter.ToString(bytes).Replace("-", string.Empty);
    }

    private static int HexValFromChar(char hex)
    {
        int x = (int)hex;
        // Digits are below 58, so subtracting 48 maps '0' to 0. Other characters have 55
        // subtracted, so 'A' (65) maps to 10.
        return x - (x < 58 ? 48 : 55);
    }

    public static string GenerateRandomString()
    {
        byte[] randomBytes = new byte[8];
        RandomNumberGenerator.Create().GetBytes(randomBytes);
        // Masking with Int64.MaxValue clears the sign bit, so the number is never negative and has
        // at most 19 digits.
        Int64 randomInt = BitConverter.ToInt64(randomBytes, 0) & Int64.MaxValue;

        return randomInt.ToString();
    }
}
