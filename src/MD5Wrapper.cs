/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 lowercase hex
 * digits.
 */
using System.Security.Cryptography;
using System.Text;

public static class MD5Wrapper
{
	public static string Md5Sum(string strToEncrypt)
	{
		byte[] hashBytes = MD5.HashData(Encoding.UTF8.GetBytes(strToEncrypt));
		StringBuilder hash = new StringBuilder(32);
		foreach (byte b in hashBytes)
		{
			// "x2" writes two digits per byte and keeps leading zeros, so 0x0a becomes "0a".
			hash.Append(b.ToString("x2"));
		}
		return hash.ToString();
	}
}
