using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Valradex.Enterprise.Framework
{
    /// <summary>
    /// AES encryption of text kept at rest, such as the stored sign-in token. The key is derived
    /// from the shared secret; the result is Base64 of the IV followed by the cipher text.
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// The shared secret the add-in uses for its stored settings.
        /// </summary>
        public static readonly string Seed = "Valradex.Enterprise.Settings";

        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("Valradex.Enterprise.Salt");

        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            using (var aes = CreateAes(sharedSecret))
            using (var output = new MemoryStream())
            {
                output.Write(aes.IV, 0, aes.IV.Length);
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(plainText);
                    crypto.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Throws CryptographicException when the text was not encrypted with this secret.
        /// </summary>
        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            var bytes = Convert.FromBase64String(cipherText);
            using (var aes = CreateAes(sharedSecret))
            {
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(bytes, iv, iv.Length);
                aes.IV = iv;
                using (var input = new MemoryStream(bytes, iv.Length, bytes.Length - iv.Length))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static Aes CreateAes(string sharedSecret)
        {
            var aes = Aes.Create();
            using (var key = new Rfc2898DeriveBytes(sharedSecret, Salt, 10000))
            {
                aes.Key = key.GetBytes(aes.KeySize / 8);
            }
            aes.GenerateIV();
            return aes;
        }
    }
}
