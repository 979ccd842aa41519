using System;
using System.IO;
using com.caltazo;
using com.caltazo.exception;
using Newtonsoft.Json.Linq;
using Xunit;

namespace tests
{
    /// <summary>
    /// The rules that every job rests on: the AES key and cipher, RSA with the test keys, the signed
    /// string, and a reply that can't be decrypted.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Four levels up from the test binaries' folder is taken as the root, where src/cfca and
        /// stubs/gateway hold the key files.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        static readonly string ClientPfx = Path.Combine(Root, "src/cfca/client.pfx");
        static readonly string ServerCer = Path.Combine(Root, "src/cfca/server.cer");
        const string Password = "YOUR_PFX_PASSWORD";

        [Fact]
        public void AesKeysAreFreshAndTheCipherRoundTripsUnderTheKey()
        {
            string key = Aes.GenerateRandomNumber(16);
            string other = Aes.GenerateRandomNumber(16);
            Assert.Equal(16, key.Length);
            // With 62 choices per character, two fresh keys practically never match.
            Assert.NotEqual(key, other);
            string encrypted = Aes.Encrypt("{\"remark\":\"订单\"}", key);
            Convert.FromBase64String(encrypted);
            Assert.Equal("{\"remark\":\"订单\"}", Aes.Decrypt(encrypted, key));
            Assert.NotEqual(encrypted, Aes.Encrypt("{\"remark\":\"订单\"}", other));
        }

        [Fact]
        public void RsaEncryptsForTheCertificateAndVerifiesOnlyItsOwnSignature()
        {
            string encrypted = Rsa.CFCAencryption(ServerCer, "0123456789abcdef");
            Assert.Equal("0123456789abcdef", Rsa.CFCADencryption(Path.Combine(Root, "stubs/gateway/server.pfx"), encrypted, Password));

            string clientCer = Path.Combine(Root, "stubs/gateway/client.cer");
            string sign = Rsa.privateSign(ClientPfx, "a9993e36", Password);
            Assert.True(Rsa.VerifySign("a9993e36", clientCer, sign));
            // A changed text, the wrong certificate, a null signature and non-Base64 text each
            // give false rather than throwing.
            Assert.False(Rsa.VerifySign("a9993e37", clientCer, sign));
            Assert.False(Rsa.VerifySign("a9993e36", ServerCer, sign));
            Assert.False(Rsa.VerifySign("a9993e36", clientCer, null));
            Assert.False(Rsa.VerifySign("a9993e36", clientCer, "not Base64!"));
        }

        [Fact]
        public void SignedStringIsTheSha1OfTheValuesInOrder()
        {
            JObject obj = JObject.Parse("{\"a\":\"1\",\"b\":{\"c\":\"2\",\"d\":[\"3\",{\"e\":\"4\"}]},\"f\":null,\"g\":\"5\"}");
            // Nested object and array values join in document order, and the null adds nothing: 1,
            // 2, 3, 4, 5.
            Assert.Equal("12345", string.Join("", GetValue.GetValues(obj)));
            // The digest is expected as lower-case hex with no dashes.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", SHA1.EncryptToSHA1("abc"));
        }

        [Fact]
        public void ReplyWithoutEncryptKeyIsUnknownAroundResponseException()
        {
            // The stand-in can't decrypt this, so it answers a plain error without an encryptKey header.
            HttpClient client = new HttpClient("http://127.0.0.1:8090/onlinePay/query", "M1", "not a key", "R1", "P1");
            UnknownException ex = Assert.Throws<UnknownException>(() => client.Post("not a request", ClientPfx, Password));
            Assert.IsType<ResponseException>(ex.InnerException);
        }
    }
}
