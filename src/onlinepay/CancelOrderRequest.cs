/*
 * Cancels an order at the gateway for the merchantId, requestId and partnerId posted in the form.
 * The fields are signed, encrypted with a fresh AES key and sent to /onlinePay/cancelOrder. The
 * decrypted reply's signature is checked against the server certificate before its SUCCESS or
 * FAILED result is written to the page, HTML-encoded.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Text;
using com.caltazo;
using com.caltazo.entity;
using com.caltazo.exception;
using com.caltazo.response;

namespace onlinepay
{
    public class CancelOrderRequest : BaseRequest
    {
        public override void OnProcessRequest(HttpContext context)
        {
            string url = System.Web.Configuration.WebConfigurationManager.AppSettings["gatewayUrl"] + "/onlinePay/cancelOrder";
            // MapPath resolves these relative to the handler's own virtual directory, so moving
            // the page changes which cfca folder is read.
            string privatepfxpath = HttpContext.Current.Server.MapPath("../cfca/client.pfx");
            string pfxpassword = "YOUR_PFX_PASSWORD";
            string publiccerpath = HttpContext.Current.Server.MapPath("../cfca/server.cer");
            // A new key on every request; it encrypts the body and also travels, encrypted, in the
            // encryptKey header.
            String aeskey = Aes.GenerateRandomNumber(16);
            com.caltazo.entity.QueryEntity q = new com.caltazo.entity.QueryEntity();
            q.MerchantId = context.Request.Form["merchantId"];
            q.RequestId = context.Request.Form["requestId"];
            q.PartnerId = context.Request.Form["partnerId"];

            JObject objParam = JObject.Parse(q.Json);
            // Values are concatenated with no separator, so values M1, R1 and P1 give "M1R1P1";
            // the SHA1 digest of this string is what privateSign signs with the client pfx.
            string signstr = string.Join("", GetValue.GetValues(objParam));
            String signdigest = SHA1.EncryptToSHA1(signstr);
            String hmac = Rsa.privateSign(privatepfxpath, signdigest, pfxpassword);
            // Set only after signstr is built, so the signature covers the Json read before Hmac
            // was assigned; the encrypted body below reads Json again.
            q.Hmac = hmac;
            StringBuilder aftersign = new StringBuilder();
            aftersign.Append(signstr);
            aftersign.Append(hmac);
            aftersign.Append("#");
            String encryptKey = Rsa.CFCAencryption(publiccerpath, aeskey);
            string merchantId = context.Request.Form["merchantId"];
            string requestId = context.Request.Form["requestId"];
            string partnerId = context.Request.Form["partnerId"];
            string request = Aes.Encrypt(q.Json.ToString(), aeskey);

            HttpClient httpClient = new HttpClient(url, merchantId, encryptKey, requestId, partnerId);
            string response = httpClient.Post(request.ToString(), privatepfxpath, pfxpassword);

            JObject tempobjparam = JObject.Parse(response);
            // The reply's own hmac is dropped, and the digest is then rebuilt the same way the
            // request's was.
            tempobjparam.Remove("hmac");

            string respsignstr = string.Join("", GetValue.GetValues(tempobjparam));
            String respdigest = SHA1.EncryptToSHA1(respsignstr);
            PayResponse payResponse = new PayResponse(response);
            bool verifyResult = Rsa.VerifySign(respdigest, publiccerpath, payResponse.Hmac);

            // Signature failure throws before Status is looked at, so nothing from an unverified
            // reply is shown.
            if (!verifyResult)
            {
                throw new HmacVerifyException(response);
            }
            if (payResponse.Status == "SUCCESS")
            {
                context.Response.Clear();
                context.Response.Write("处理成功！<br/>");
                context.Response.Write(HttpUtility.HtmlEncode(response));
            }
            else if (payResponse.Status == "FAILED")
            {
                context.Response.Clear();
                context.Response.Write("处理失败！<br/>");
                context.Response.Write(HttpUtility.HtmlEncode(response));
            }
            else
            {
                // Any Status other than SUCCESS or FAILED is treated as an error and carries the
                // raw reply.
                throw new ResponseException(response);
            }
        }

    }
}
