/*
 * String extension methods that encrypt to Base64 and decrypt back with AES, using a key that
 * Rfc2898DeriveBytes derives from a built-in byte table and the caller's salt. Both methods
 * rebuild the key from the same inputs, so text only round-trips when the salt and ByteKey match
 * on both calls. Any exception in either method is swallowed and returned as an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PlayDesigner.Utilities
{
public static class Security
	{
	static readonly byte[] IVa =
		{
		1,2,3,4,5,6,7,8,9,10,11,12,13
		};

	/// <summary>
	/// Key length in bytes, in a static field shared by every caller; the Key and IV setters accept
	/// 16 here, since the IV is set to the key and must be 16 bytes, so any other value throws and
	/// both methods return an empty string.
	/// </summary>
	static int byteKey = 16;
	public static int ByteKey
		{
		get { return byteKey; }
		set { byteKey = value; }
		}

	public static string Encrypt(this string text, string salt)
		{
		try
			{
			using (var aes = new System.Security.Cryptography.AesManaged())
				{
				string IVsalt = Encoding.UTF8.GetString(IVa, 0, IVa.Length);
				// Rfc2898DeriveBytes rejects salts shorter than eight bytes, so a short or null
				// salt ends in the catch and yields an empty string.
				Byte[] saltbytes = Encoding.UTF8.GetBytes(salt);

				System.Security.Cryptography.Rfc2898DeriveBytes rfc = // Don't change this
					new System.Security.Cryptography.Rfc2898DeriveBytes(IVsalt, saltbytes);

				aes.Key = rfc.GetBytes(byteKey);
				aes.IV = aes.Key;

				using (var encrypter = aes.CreateEncryptor())
					{
					using (var cipherStream = new MemoryStream())
						{
						using (var cryptoStream = new System.Security.Cryptography.CryptoStream(cipherStream, encrypter, System.Security.Cryptography.CryptoStreamMode.Write))
							{
							var buffer = Encoding.UTF8.GetBytes(text);
							cryptoStream.Write(buffer, 0, buffer.Length);
							cryptoStream.FlushFinalBlock();
							}
						var cipherBytes = cipherStream.ToArray();
						string cipherText = Convert.ToBase64String(cipherBytes);
						return cipherText;
						}
					}
				}
			}
		catch
			{
			return string.Empty;
			}
		}

	public static string Decrypt(this string text, string salt)
		{
		try
			{
			// Null is not equal to string.Empty, so null passes this check, makes FromBase64String
			// throw, and is caught like malformed Base64.
			if(text != string.Empty)
				{
				using (var aes = new System.Security.Cryptography.AesManaged())
					{
					string IVsalt = Encoding.UTF8.GetString(IVa, 0, IVa.Length);
					Byte[] saltbytes = Encoding.UTF8.GetBytes(salt);
					System.Security.Cryptography.Rfc2898DeriveBytes rfc = // Don't change this
						new System.Security.Cryptography.Rfc2898DeriveBytes(IVsalt, saltbytes);

					aes.Key = rfc.GetBytes(byteKey);
					aes.IV = aes.Key;

					using (var decrypter = aes.CreateDecryptor())
						{
						using (var plainStream = new MemoryStream())
							{
							using (var decrypterStream = new System.Security.Cryptography.CryptoStream(plainStream, decrypter, System.Security.Cryptography.CryptoStreamMode.Write))
								{
								var buffer = Convert.FromBase64String(text);
								decrypterStream.Write(buffer, 0, buffer.Length);
								// Flush does not finish the transform; disposing the CryptoStream
								// at the end of this using block writes the final block and strips
								// the padding, which is why plainStream is read only after that
								// block. A wrong salt usually fails the padding check there and
								// returns an empty string.
								decrypterStream.Flush();
								}
							var cipherBytes = plainStream.ToArray();
							string plainText = Encoding.UTF8.GetString(cipherBytes, 0, cipherBytes.Length);
							return plainText;
							}
						}
					}
				}
			return string.Empty;
			}
		catch
			{
			return string.Empty;
			}
		}
	}
}
