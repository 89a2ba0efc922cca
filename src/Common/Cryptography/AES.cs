using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common.Cryptography
{
	/// <summary>
	/// AES Encrypt and Decrypt string class.
	/// </summary>
	public static class AES
	{
	    /// <summary>
	    /// The same 16 ASCII bytes go to both encryptor and decryptor. The length must stay equal
	    /// to the 128-bit block size.
	    /// </summary>
	    private const string m_initVector = "1nit14lvect0r123";

		/// <summary>
		/// Encrypt a string with the specified password (straight byte by byte encoding).
		/// </summary>
		/// <param name="plainText">Text to encrypt.</param>
		/// <param name="password">The password.</param>
		/// <returns>The cipher text.</returns>
		public static string Encrypt (string plainText, string password)
		{
            return Convert.ToBase64String (EncryptToBytes (plainText, password));
		}

        /// <summary>
        /// Encrypt a string with the specified password.
        /// </summary>
        /// <param name="plainText">Text to encrypt.</param>
        /// <param name="password">The password.</param>
        /// <returns>A byte array of the encrypted string.</returns>
        public static byte[] EncryptToBytes(string plainText, string password) 
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            return EncryptToBytes(plainTextBytes, password);
        }

        /// <summary>
        /// Encrypt a byte array with the specified password.
        /// </summary>
        /// <param name="plainTextBytes">Bytes to encrypt.</param>
        /// <param name="password">The password.</param>
        /// <returns>A byte array of the encrypted data.</returns>
        public static byte[] EncryptToBytes(byte[] plainTextBytes, string password) 
        {
		    // The key is the ASCII bytes of the Md5Sum result, so that string's length sets the
		    // key size: 32 characters give a 256-bit key.
		    password = MD5Wrapper.Md5Sum(password);

		    using (RijndaelManaged algorithm = new RijndaelManaged()) 
            {
		        algorithm.Mode    = CipherMode.ECB;
		        // Zero padding fills only the last partial block: 20 plaintext bytes encrypt to
		        // 32. A multiple of 16 gets no extra block.
		        algorithm.Padding = PaddingMode.Zeros;

		        using(ICryptoTransform transform = algorithm.CreateEncryptor(Encoding.ASCII.GetBytes(password), Encoding.ASCII.GetBytes(m_initVector))) 
                using (MemoryStream memoryStream = new MemoryStream()) 
                using (CryptoStream  cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write)) 
                {
		            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
		            // FlushFinalBlock writes the padded last block; reading the stream before it
		            // would miss that block.
		            cryptoStream.FlushFinalBlock();
		            return memoryStream.ToArray();
		        }
            }
        }

        /// <summary>
        /// Decrypt a string with the specified cipher text and password.
        /// </summary>
        /// <param name="cipherText">Cipher-text to decrypt</param>
        /// <param name="password">The password</param>
        /// <returns>The decrypted string</returns>
        public static string Decrypt(string cipherText, string password)
        {
            // Spaces are turned back into '+', which become spaces when Base64 text passes through
            // URL query decoding.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText.Replace(' ', '+').Trim());
            
            // Stripping the zero padding also removes any NUL characters that really ended the
            // plaintext.
            return Decrypt(cipherTextBytes, password).TrimEnd('\0');
        }

        /// <summary>
        /// Decrypt a byte array with the specified cipher-text and password.
        /// </summary>
        /// <param name="cipherTextBytes">Cipher-text to decrypt</param>
        /// <param name="password">The password</param>
        /// <returns>The decrypted string</returns>
        public static string Decrypt(byte[] cipherTextBytes, string password)
        {
		    password = MD5Wrapper.Md5Sum(password);

            // Decrypted output never exceeds the ciphertext length. The count returned by the
            // single Read bounds the decoded text.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

		    using (RijndaelManaged algorithm = new RijndaelManaged()) 
            {
		        algorithm.Mode    = CipherMode.ECB;
		        algorithm.Padding = PaddingMode.Zeros;

		        using(ICryptoTransform transform = algorithm.CreateDecryptor(Encoding.ASCII.GetBytes(password), Encoding.ASCII.GetBytes(m_initVector))) 
                using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes)) 
                using (CryptoStream  cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read)) 
                {
		            int byteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
		            return Encoding.UTF8.GetString(plainTextBytes, 0, byteCount);
		        }
            }
        }
    }
}
