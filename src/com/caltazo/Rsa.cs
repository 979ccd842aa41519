/*
 * Wraps RSA with PKCS#1 v1.5 over UTF-8 text. Encryption and signature checks use the public key
 * of a certificate file, while decryption and signing use the private key of a password-protected
 * PFX. Each call loads its file anew and disposes the key at the end. Ciphertext and signatures
 * travel as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace com.caltazo
{
    /// <summary>
    /// RSA with the key of a certificate (.cer) or key file (.pfx): PKCS#1 v1.5 padding, SHA-1
    /// signatures, Base64 text.
    /// </summary>
    public class Rsa
    {
        public static string CFCAencryption(string cerPath, string text)
        {
            using (RSA rsa = new X509Certificate2(cerPath).GetRSAPublicKey())
            {
                // PKCS#1 v1.5 encryption can only hold a short text, at most the key's byte length
                // minus 11, such as the 16-character key in the tests.
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), RSAEncryptionPadding.Pkcs1));
            }
        }

        public static string CFCADencryption(string pfxPath, string text, string password)
        {
            using (RSA rsa = new X509Certificate2(pfxPath, password).GetRSAPrivateKey())
            {
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(text), RSAEncryptionPadding.Pkcs1));
            }
        }

        public static string privateSign(string pfxPath, string text, string password)
        {
            using (RSA rsa = new X509Certificate2(pfxPath, password).GetRSAPrivateKey())
            {
                return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(text), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            }
        }

        // False where sign is missing, is not Base64, or does not verify text.
        public static bool VerifySign(string text, string cerPath, string sign)
        {
            if (string.IsNullOrEmpty(sign))
            {
                return false;
            }
            using (RSA rsa = new X509Certificate2(cerPath).GetRSAPublicKey())
            {
                // Only a signature that is not Base64 is caught here; a missing certificate file
                // still throws.
                try
                {
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(text), Convert.FromBase64String(sign), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }
    }
}
