/*
 * Encrypts a long JSON text with AES and checks that decryption returns it only under the same
 * password.
 */
using Common.Cryptography;
using Xunit;

public class CryptographyTests
{
	[Fact]
	public void AesGivesTheTextBackWithTheSamePasswordOnly()
	{
		string text = "{\"m_coins\":1234,\"m_name\":\"player one\"}" + new string('x', 5000);
		string cipher = AES.Encrypt(text, "secret");

		Assert.NotEqual(text, cipher);
		Assert.Equal(text, AES.Decrypt(cipher, "secret"));
		Assert.NotEqual(text, AES.Decrypt(cipher, "another"));
	}
}
