using System;
using System.Text;

namespace com.caltazo
{
    public class SHA1
    {
        // The SHA-1 digest of the text's UTF-8 bytes, as lower-case hex.
        public static string EncryptToSHA1(string text)
        {
            using (System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }
    }
}
