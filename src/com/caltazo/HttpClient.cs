/*
 * Sends one POST to a payment gateway and returns the decrypted reply text. The five-argument
 * constructor sets a vendor JSON content type and the merchantId, encryptKey, requestId and
 * partnerId headers. Post writes the body as UTF-8 and reads the whole reply. It turns the reply's
 * encryptKey header into an AES key with Rsa.CFCADencryption and the caller's pfx file, then
 * decrypts the reply's Data field with that key.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using com.caltazo.exception;
using com.caltazo.response;
using Newtonsoft.Json;

namespace com.caltazo
{
    public class HttpClient
    {
        /// <summary>
        /// Built in the constructor and sent by Post; an HttpWebRequest can be sent only once, so
        /// each instance serves one call.
        /// </summary>
        private readonly HttpWebRequest _request;

        public HttpClient(string url, string contentType)
        {
            _request = (HttpWebRequest)WebRequest.Create(url);
            _request.ContentType = contentType;
            _request.Method = "POST";
            // 300000 ms is five minutes, covering both getting the request stream and getting the
            // response.
            _request.Timeout = 300000;
            // Skips the Expect: 100-continue handshake; the five-argument constructor leaves the
            // default in place.
            _request.ServicePoint.Expect100Continue = false;
        }

        public HttpClient(string url, string merchantId,string encryptKey,string requestId, string partnerId)
        {
            _request = (HttpWebRequest)WebRequest.Create(url);
            _request.ContentType = "application/vnd.sydetec-v3.0+json";
            _request.Headers.Add("encryptKey", encryptKey);
            _request.Headers.Add("merchantId", merchantId);
            _request.Headers.Add("requestId", requestId);
            _request.Headers.Add("partnerId", partnerId);
            _request.Method = "POST";
            _request.Timeout = 300000;
        }

        public string Post(string data,string privatepfxpath,string pfxPassword)
        {
            byte[] bs = Encoding.GetEncoding("UTF-8").GetBytes(data);
            Stream input = _request.GetRequestStream();
            input.Write(bs, 0, bs.Length);
            input.Close();
            HttpWebResponse response = (HttpWebResponse)_request.GetResponse();
            StringBuilder sb = new StringBuilder();
            string result = "";
            try
            {
                StreamReader myStreamReader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                sb.Append(myStreamReader.ReadToEnd());
                string encryptKey = response.Headers["encryptKey"];
                if (string.IsNullOrEmpty(encryptKey))
                {
                    throw new ResponseException(sb.ToString());
                }
                string aeskey = Rsa.CFCADencryption(privatepfxpath, encryptKey, pfxPassword);
                EncryptedResponse encryptedResponse = new EncryptedResponse(sb.ToString());
                result = Aes.Decrypt(encryptedResponse.Data, aeskey);
            }
            catch (Exception ex)
            {
                // This also catches the ResponseException above, so a reply without an encryptKey
                // header reaches the caller as an UnknownException whose message is the reply
                // body; errors thrown by GetResponse itself are not wrapped.
                throw new UnknownException(ex.Message, ex);
            }
            finally
            {
                response.Close();
            }
            return result;
        }
    }
}
