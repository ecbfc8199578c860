using System;
using System.Security.Cryptography;
using System.Text;

namespace Core.Utils
{
	/// <summary>
	/// Symmetric cipher of text: AES-CBC with a key derived from a key phrase and a salt, and an IV derived
	/// from a vector phrase; the cipher text is written as base64.
	/// </summary>
	public class DataCipher
	{
		private readonly byte[] _key;
		private readonly byte[] _iv;

		public DataCipher(string key, string salt, string vector)
		{
			_key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(key), SHA256.HashData(Encoding.UTF8.GetBytes(salt)), 1000, HashAlgorithmName.SHA256, 32);
			_iv = SHA256.HashData(Encoding.UTF8.GetBytes(vector)).AsSpan(0, 16).ToArray();
		}

		public string Encrypt(string plainText)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = _key;
				return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), _iv));
			}
		}

		public string Decrypt(string cipherText)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = _key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), _iv));
			}
		}
	}
}
