using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Torrobex.Game
{
	/// <summary>
	/// The encryption of the SecurePrefs files: AES-256 in CBC mode, a fresh IV written in front of
	/// each file. Encrypt gives null and Decrypt gives null when they fail.
	/// </summary>
	public static class Crypto
	{
		static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Torrobex.SecurePrefs"));

		public static byte[] Encrypt(string text)
		{
			try
			{
				using (Aes aes = Aes.Create())
				{
					aes.Key = key;
					aes.GenerateIV();
					using (MemoryStream stream = new MemoryStream())
					{
						stream.Write(aes.IV, 0, aes.IV.Length);
						using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
						{
							byte[] plain = Encoding.UTF8.GetBytes(text);
							crypto.Write(plain, 0, plain.Length);
						}
						return stream.ToArray();
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static string Decrypt(byte[] data)
		{
			try
			{
				using (Aes aes = Aes.Create())
				{
					aes.Key = key;
					byte[] iv = new byte[aes.BlockSize / 8];
					Array.Copy(data, iv, iv.Length);
					aes.IV = iv;
					using (ICryptoTransform decryptor = aes.CreateDecryptor())
					{
						byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
						return Encoding.UTF8.GetString(plain);
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
