using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Reversible encryption of save text: AES-CBC with a fixed key and IV, as base64. The same text
/// always gives the same output (an encrypted UDID is used as a server key).
/// </summary>
public static class SecurityUtils
{
	private static readonly byte[] _key = Encoding.ASCII.GetBytes("cafe-save-text-key-0123456789abc");
	private static readonly byte[] _iv = Encoding.ASCII.GetBytes("cafe-save-iv-012");

	public static string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = _key;
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), _iv));
		}
	}

	/// <summary>
	/// Text that is not base64, fails the padding or does not give valid UTF-8 answers string.Empty.
	/// </summary>
	public static string Decrypt(string text)
	{
		try
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				byte[] plain = aes.DecryptCbc(Convert.FromBase64String(text), _iv);
				return new UTF8Encoding(false, true).GetString(plain);
			}
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}
}
