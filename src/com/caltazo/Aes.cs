/*
 * Makes 16-character keys and runs AES in ECB mode with PKCS7 padding over UTF-8 text, with Base64
 * on the ciphertext side. Encrypt and Decrypt both build their cipher through Create, so the same
 * key string must be used on both sides.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace com.caltazo
{
    /// <summary>
    /// AES (ECB, PKCS7) under a key of 16 characters: text in, Base64 out, and back.
    /// </summary>
    public class Aes
    {
        private const string KeyChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        public static string GenerateRandomNumber(int length)
        {
            byte[] bs = new byte[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bs);
            }
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bs)
            {
                // Each random byte picks a character by its remainder. For example, byte 200 gives
                // 200 % 62 = 14, which is 'E'.
                sb.Append(KeyChars[b % KeyChars.Length]);
            }
            return sb.ToString();
        }

        public static string Encrypt(string text, string key)
        {
            byte[] bs = Encoding.UTF8.GetBytes(text);
            using (SymmetricAlgorithm aes = Create(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bs, 0, bs.Length));
            }
        }

        public static string Decrypt(string text, string key)
        {
            byte[] bs = Convert.FromBase64String(text);
            using (SymmetricAlgorithm aes = Create(key))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bs, 0, bs.Length));
            }
        }

        private static SymmetricAlgorithm Create(string key)
        {
            SymmetricAlgorithm aes = System.Security.Cryptography.Aes.Create();
            // The key's UTF-8 bytes must number 16, 24 or 32, or setting Key throws. The 16
            // characters from GenerateRandomNumber give 16 bytes, so AES-128.
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}
