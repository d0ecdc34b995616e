using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The game protocol's encodings. packetKey is the session's AES key, the "aeskey" prelogin
/// returns; nextPacketKey is the one-time key each reply hands on for the next request. AES runs
/// in CBC mode with PKCS7 padding; its key is the UTF-8 bytes of packetKey, zero-padded to 16, 24
/// or 32 bytes, and its IV the first 16 of them. Ciphertext and XOR output travel as Base64.
/// </summary>
public static class CryptUtil
{
	public static string packetKey;
	public static string nextPacketKey;

	private static Aes CreateAes()
	{
		byte[] key = Encoding.UTF8.GetBytes(packetKey ?? string.Empty);
		Array.Resize(ref key, key.Length <= 16 ? 16 : key.Length <= 24 ? 24 : 32);
		Aes aes = Aes.Create();
		aes.Key = key;
		return aes;
	}

	public static string AESEncrypt(string text)
	{
		using (Aes aes = CreateAes())
		{
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.Key.AsSpan(0, 16)));
		}
	}

	/// <summary>
	/// Empty text, such as an empty reply, stays empty.
	/// </summary>
	public static string AESDecrypt(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		using (Aes aes = CreateAes())
		{
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.Key.AsSpan(0, 16)));
		}
	}

	/// <summary>
	/// AESDecrypt of a value that came through a URL: the URL-safe Base64 letters '-' and '_' and a
	/// '+' turned into a space are taken back, and missing '=' padding is added.
	/// </summary>
	public static string AESDecryptURL(string text)
	{
		text = text.Replace('-', '+').Replace('_', '/').Replace(' ', '+');
		return AESDecrypt(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
	}

	public static string PacketEncode(string text)
	{
		return AESEncrypt(text);
	}

	public static string PacketDecode(string text)
	{
		return AESDecrypt(text);
	}

	/// <summary>
	/// The UTF-8 bytes XORed in turn with those of packetKey, then Base64.
	/// </summary>
	public static string XOREncode(string text)
	{
		byte[] data = Encoding.UTF8.GetBytes(text);
		byte[] key = Encoding.UTF8.GetBytes(packetKey ?? string.Empty);
		for (int i = 0; i < data.Length && key.Length > 0; i++)
		{
			data[i] ^= key[i % key.Length];
		}
		return Convert.ToBase64String(data);
	}

	public static string Base64Encode(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}
}
