/*
 * Asks the gateway's /onlinePay/refund endpoint to refund an order, using amount, orderId,
 * notifyUrl, collect and subsidy fields and a JSON list of refund-collect details from the form.
 * The RefundEntity is signed with the client pfx, encrypted with a fresh AES key and posted with
 * identifying headers. The reply must pass a signature check against the server certificate, then
 * its SUCCESS or FAILED result is written HTML-encoded.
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
    public class RefundRequest : BaseRequest
    {
        public override void OnProcessRequest(HttpContext context)
        {
            string url = System.Web.Configuration.WebConfigurationManager.AppSettings["gatewayUrl"] + "/onlinePay/refund";
            // MapPath resolves both key files against this handler's virtual directory.
            string privatepfxpath = HttpContext.Current.Server.MapPath("../cfca/client.pfx");
            string pfxpassword = "YOUR_PFX_PASSWORD";
            string publiccerpath = HttpContext.Current.Server.MapPath("../cfca/server.cer");
            string aeskey = Aes.GenerateRandomNumber(16);
            RefundEntity rf = new RefundEntity();
            rf.MerchantId = context.Request.Form["merchantId"];
            rf.RequestId = context.Request.Form["requestId"];
            rf.PartnerId = context.Request.Form["partnerId"];
            // Absent form fields come back null and are stored as null.
            rf.Amount = context.Request.Form["amount"];
            rf.OrderId = context.Request.Form["orderId"];
            rf.NotifyUrl = context.Request.Form["notifyUrl"];
            rf.IsCollect = context.Request.Form["isCollect"];
            rf.Remark = context.Request.Form["remark"];
            rf.RefundSubsidy = context.Request.Form["refundSubsidy"];
            rf.SubsidyMoney = context.Request.Form["subsidyMoney"];
            // refundCollectDetail must be a JSON array of RefundCollectDetail objects; JsonConvert
            // throws on a missing field or malformed JSON.
            List<RefundCollectDetail> refundcollectdetail = JsonConvert.DeserializeObject<List<RefundCollectDetail>>(context.Request.Form["refundCollectDetail"]);
            rf.RefundCollectDetail = refundcollectdetail;

            JObject objParam = JObject.Parse(rf.Json);
            // Values are joined without a separator, so 10.00 and O1 become "10.00O1" before the
            // SHA1 digest is signed.
            string signstr = string.Join("", GetValue.GetValues(objParam));
            String signdigest = SHA1.EncryptToSHA1(signstr);
            String hmac = Rsa.privateSign(privatepfxpath, signdigest, pfxpassword);
            // Assigned after signing, so the signature covers Json as it stood before this line.
            rf.Hmac = hmac;
            StringBuilder aftersign = new StringBuilder();
            aftersign.Append(signstr);
            aftersign.Append(hmac);
            aftersign.Append("#");
            // The AES key encrypted for the server certificate, sent as the encryptKey header.
            String encryptKey = Rsa.CFCAencryption(publiccerpath, aeskey);
            string merchantId = context.Request.Form["merchantId"];
            string requestId = context.Request.Form["requestId"];
            string partnerId = context.Request.Form["partnerId"];
            string request = Aes.Encrypt(rf.Json.ToString(), aeskey);

            HttpClient httpClient = new HttpClient(url, merchantId, encryptKey, requestId, partnerId);
            string response = httpClient.Post(request.ToString(), privatepfxpath, pfxpassword);

            JObject tempobjparam = JObject.Parse(response);
            // Removing hmac lets the digest be rebuilt over the other fields, matching how the
            // request was signed.
            tempobjparam.Remove("hmac");

            string respsignstr = string.Join("", GetValue.GetValues(tempobjparam));
            String respdigest = SHA1.EncryptToSHA1(respsignstr);
            PayResponse payResponse = new PayResponse(response);
            bool verifyResult = Rsa.VerifySign(respdigest, publiccerpath, payResponse.Hmac);

            // Verification precedes the Status check, so an unverified reply is never displayed.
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
                // Any Status outside SUCCESS and FAILED is an error carrying the raw reply.
                throw new ResponseException(response);
            }
        }
    }
}
