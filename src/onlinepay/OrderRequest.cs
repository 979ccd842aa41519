/*
 * Places a payment order at the gateway's /onlinePay/order endpoint from a form post. Order
 * fields, a JSON list of product details and the payer's details are gathered into an OrderEntity.
 * The entity is signed with the client pfx, encrypted with a fresh AES key and posted with the
 * identifying headers. The reply is checked for a valid signature from the server certificate.
 * Then the browser is redirected, or a success or failure page is written, according to Status.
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
    public class OrderRequest : BaseRequest
    {
        public override void OnProcessRequest(HttpContext context)
        {
            string url = System.Web.Configuration.WebConfigurationManager.AppSettings["gatewayUrl"] + "/onlinePay/order";
            // Both key files are found through MapPath relative to this handler's virtual
            // directory.
            string privatepfxpath = HttpContext.Current.Server.MapPath("../cfca/client.pfx");
            string pfxpassword = "YOUR_PFX_PASSWORD";
            string publiccerpath = HttpContext.Current.Server.MapPath("../cfca/server.cer");
            string aeskey = Aes.GenerateRandomNumber(16);
            OrderEntity od = new OrderEntity();
            // Form lookups give null for absent fields, and those nulls go into the entity
            // unchanged.
            od.MerchantId = context.Request.Form["merchantId"];
            od.RequestId = context.Request.Form["requestId"];
            od.PartnerId = context.Request.Form["partnerId"];
            od.OrderAmount = context.Request.Form["orderAmount"];
            od.OrderCurrency = context.Request.Form["orderCurrency"];
            od.NotifyUrl = context.Request.Form["notifyUrl"];
            od.CallbackUrl = context.Request.Form["callbackUrl"];
            od.Remark = context.Request.Form["remark"];
            od.PaymentModeCode = context.Request.Form["paymentModeCode"];
            od.AuthCode = context.Request.Form["authCode"];
            od.AppId = context.Request.Form["appId"];
            od.OpenId = context.Request.Form["openId"];
            od.SplitMark = context.Request.Form["splitMark"];
            od.ClientIp = context.Request.Form["clientIp"];
            od.Timeout = context.Request.Form["timeout"];
            od.MerchantUserId = context.Request.Form["merchantUserId"];
            od.BindCardId = context.Request.Form["bindCardId"];
            od.ReportSerialNo = context.Request.Form["reportSerialNo"];
            od.ReportTerminalNo = context.Request.Form["reportTerminalNo"];
            od.LimitAccType = context.Request.Form["limitAccType"];
            od.SubsidyMark = context.Request.Form["subsidyMark"];
            od.SubsidyAmount = context.Request.Form["subsidyAmount"];
            od.NeedOpenLink = context.Request.Form["needOpenLink"];

            // productDetail must hold a JSON array of ProductDetail objects; JsonConvert throws
            // when the field is absent or is not valid JSON.
            List<ProductDetail> productdetail = JsonConvert.DeserializeObject<List<ProductDetail>>(context.Request.Form["productDetail"]);
            od.ProductDetails = productdetail;
            // Payer fields are gathered into their own object and nested in the order entity.
            Payer payer = new Payer();
            payer.Name = context.Request.Form["payerName"];
            payer.PhoneNum = context.Request.Form["phoneNum"];
            payer.IdType = context.Request.Form["idType"];
            payer.IdNum = context.Request.Form["idNum"];
            payer.BankCardNum = context.Request.Form["bankCardNum"];
            payer.Email = context.Request.Form["email"];
            od.Payer = payer;


            JObject objParam = JObject.Parse(od.Json);
            // The values are joined with no separator; for example, values 100 and CNY become
            // "100CNY" before hashing.
            string signstr = string.Join("", GetValue.GetValues(objParam));
            String signdigest = SHA1.EncryptToSHA1(signstr);
            String hmac = Rsa.privateSign(privatepfxpath, signdigest, pfxpassword);
            // Assigned after signstr is taken, so the signature covers the Json produced before
            // this line.
            od.Hmac = hmac;
            StringBuilder aftersign = new StringBuilder();
            aftersign.Append(signstr);
            aftersign.Append(hmac);
            aftersign.Append("#");
            // The per-request AES key, encrypted with the server certificate, so the gateway can
            // decrypt the body.
            String encryptKey = Rsa.CFCAencryption(publiccerpath, aeskey);
            string merchantId = context.Request.Form["merchantId"];
            string requestId = context.Request.Form["requestId"];
            string partnerId = context.Request.Form["partnerId"];
            // Encrypts the Json as read after Hmac was set, using the same key that encryptKey
            // carries.
            string request = Aes.Encrypt(od.Json.ToString(), aeskey);

            HttpClient httpClient = new HttpClient(url, merchantId, encryptKey, requestId, partnerId);
            string response = httpClient.Post(request.ToString(), privatepfxpath, pfxpassword);

            JObject tempobjparam = JObject.Parse(response);
            // The hmac field is removed so the digest covers only the other fields, built the same
            // way as on the request side.
            tempobjparam.Remove("hmac");

            string respsignstr = string.Join("", GetValue.GetValues(tempobjparam));
            String respdigest = SHA1.EncryptToSHA1(respsignstr);
            PayResponse payResponse = new PayResponse(response);
            bool verifyResult = Rsa.VerifySign(respdigest, publiccerpath, payResponse.Hmac);

            // Verification runs before Status is read, so an unverified reply never redirects the
            // browser.
            if (!verifyResult)
            {
                throw new HmacVerifyException(response);
            }
            if (payResponse.Status == "REDIRECT")
            {
                // Response.Redirect ends the current response, so the browser goes to the
                // gateway's RedirectUrl and no page text is written.
                context.Response.Redirect(payResponse.RedirectUrl);
            }
            else if (payResponse.Status == "SUCCESS")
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
                // A Status outside REDIRECT, SUCCESS and FAILED raises an exception holding the
                // raw reply.
                throw new ResponseException(response);
            }
        }
    }
}
