// A stand-in for the payment gateway, for tests and tries on this machine; it is not the gateway.
// It listens on http://127.0.0.1:8090/ and does the gateway's side of the protocol for real, with
// its own test key (server.pfx, password YOUR_PFX_PASSWORD) and the merchant's test certificate
// (client.cer) beside this file. Orders without authCode are sent to a redirectUrl on it.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace gateway
{
    class Program
    {
        static readonly string[] Paths = { "/onlinePay/order", "/onlinePay/query", "/onlinePay/cancelOrder", "/onlinePay/refund", "/onlinePay/refundQuery", "/split/order", "/split/query" };
        static readonly string Dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..");
        static readonly RSA GatewayKey = new X509Certificate2(Path.Combine(Dir, "server.pfx"), "YOUR_PFX_PASSWORD").GetRSAPrivateKey();
        static readonly RSA MerchantKey = new X509Certificate2(Path.Combine(Dir, "client.cer")).GetRSAPublicKey();

        static void Main()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8090/");
            listener.Start();
            Console.WriteLine("gateway stand-in on http://127.0.0.1:8090/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        static void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod != "POST" || !Paths.Contains(path))
            {
                context.Response.StatusCode = 404;
                return;
            }
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            // The reply is the request's fields without hmac, plus status.
            JObject reply;
            try
            {
                byte[] aesKey = GatewayKey.Decrypt(Convert.FromBase64String(context.Request.Headers["encryptKey"]), RSAEncryptionPadding.Pkcs1);
                reply = JObject.Parse(Crypt(aesKey, Convert.FromBase64String(body), false));
            }
            catch (Exception ex)
            {
                // Answered without an encryptKey header, as there is nothing to encrypt a reply for.
                Write(context, new JObject { ["error"] = "cannot decrypt the request: " + ex.Message });
                return;
            }

            string hmac = (string)reply["hmac"];
            reply.Remove("hmac");
            bool signed = hmac != null && MerchantKey.VerifyData(Encoding.UTF8.GetBytes(Digest(reply)), Convert.FromBase64String(hmac), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            if (!signed || string.IsNullOrEmpty((string)reply["requestId"]))
            {
                reply["status"] = "FAILED";
                reply["cause"] = signed ? "requestId is empty" : "the request's signature does not verify";
            }
            else if (path == "/onlinePay/order" && string.IsNullOrEmpty((string)reply["authCode"]))
            {
                reply["status"] = "REDIRECT";
                reply["redirectUrl"] = "http://127.0.0.1:8090/cashier?requestId=" + Uri.EscapeDataString((string)reply["requestId"]);
            }
            else
            {
                reply["status"] = "SUCCESS";
            }
            reply["hmac"] = Convert.ToBase64String(GatewayKey.SignData(Encoding.UTF8.GetBytes(Digest(reply)), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));

            byte[] key = Encoding.UTF8.GetBytes(Guid.NewGuid().ToString("N").Substring(0, 16));
            context.Response.Headers["encryptKey"] = Convert.ToBase64String(MerchantKey.Encrypt(key, RSAEncryptionPadding.Pkcs1));
            Write(context, new JObject { ["data"] = Crypt(key, Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)), true) });
        }

        // The SHA-1 hex of the values joined in order, nested ones in place, as the merchant joins them.
        static string Digest(JObject json)
        {
            string joined = string.Concat(json.Descendants().OfType<JValue>().Select(v => v.ToString()));
            using (SHA1 sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(joined)).Select(b => b.ToString("x2")));
            }
        }

        // AES (ECB, PKCS7): encrypting gives Base64, decrypting gives the text.
        static string Crypt(byte[] key, byte[] data, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.Mode = CipherMode.ECB;
                ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
                byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                return encrypt ? Convert.ToBase64String(result) : Encoding.UTF8.GetString(result);
            }
        }

        static void Write(HttpListenerContext context, JObject json)
        {
            byte[] bs = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bs, 0, bs.Length);
        }
    }
}
