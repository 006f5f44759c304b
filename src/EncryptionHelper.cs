using System;
using System.Security.Cryptography;
using System.Text;

namespace RenviRa
{
    /// <summary>
    /// AES-256 (CBC) of payload text: the key is the SHA-256 of GameConfig.EncryptionKey, a random
    /// IV is put before the cipher text and the whole is base64. The server uses the same scheme.
    /// </summary>
    public sealed class EncryptionHelper
    {
        public static readonly EncryptionHelper Instance = new EncryptionHelper();
        private readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes(GameConfig.EncryptionKey));

        private EncryptionHelper()
        {
        }

        public string Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
                byte[] output = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(output, 0);
                cipher.CopyTo(output, aes.IV.Length);
                return Convert.ToBase64String(output);
            }
        }

        /// <summary>
        /// Throws on text that Encrypt did not make with the same key.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            byte[] input = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                int ivLength = aes.BlockSize / 8;
                byte[] plain = aes.DecryptCbc(input.AsSpan(ivLength), input.AsSpan(0, ivLength));
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
