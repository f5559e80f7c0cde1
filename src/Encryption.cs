using System;
using System.Security.Cryptography;
using System.Text;

public class Encryption {

	static readonly byte[] key = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes("save-data key"));
	static readonly byte[] nonce = new byte[12];

	// The same text always gives the same result, so stored values can be compared.
	public static string Encrypt(string text)
	{
		byte[] plain = Encoding.UTF8.GetBytes(text);
		byte[] data = new byte[plain.Length + 16];
		using (AesGcm aes = new AesGcm(key, 16))
			aes.Encrypt(nonce, plain, data.AsSpan(0, plain.Length), data.AsSpan(plain.Length));
		return Convert.ToBase64String(data);
	}

	// Throws on any text that Encrypt did not make.
	public static string Decrypt(string text)
	{
		byte[] data = Convert.FromBase64String(text);
		if (data.Length < 16) throw new CryptographicException("Not an encrypted value");
		byte[] plain = new byte[data.Length - 16];
		using (AesGcm aes = new AesGcm(key, 16))
			aes.Decrypt(nonce, data.AsSpan(0, plain.Length), data.AsSpan(plain.Length), plain);
		return Encoding.UTF8.GetString(plain);
	}

	public static string SHA256(string text)
	{
		return Convert.ToHexStringLower(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(text)));
	}
}
