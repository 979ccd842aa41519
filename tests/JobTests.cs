using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace tests
{
    /// <summary>
    /// Each job as a user runs it: a form posted to the app behind nginx on 127.0.0.1:8080, with the
    /// gateway stand-in on 127.0.0.1:8090 (both started by run.sh test).
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Sent with every job. R1 comes back as requestId in the reply and in the redirect URL.
        /// </summary>
        const string Ids = "merchantId=M1&requestId=R1&partnerId=P1";

        [Theory]
        [InlineData("OrderRequest", "&orderAmount=100&authCode=A1&payerName=Li&productDetail=[{\"name\":\"Tea\",\"quantity\":\"2\",\"amount\":\"50\"}]")]
        [InlineData("QueryRequest", "")]
        [InlineData("CancelOrderRequest", "")]
        [InlineData("RefundRequest", "&amount=50&orderId=O1&refundCollectDetail=[{\"merchantId\":\"M2\",\"amount\":\"50\"}]")]
        [InlineData("RefundQueryRequest", "")]
        [InlineData("SplitOrderRequest", "&orderId=O1&totalSplitAmount=50&splitDetail=[{\"merchantId\":\"M2\",\"amount\":\"50\"}]")]
        [InlineData("SplitQueryRequest", "&subSplitRequestId=S1")]
        public void JobShowsTheVerifiedReply(string handler, string form)
        {
            string page = Read(Post(handler, Ids + form));
            Assert.StartsWith("处理成功！<br/>", page);
            // The reply follows the prefix HTML-encoded, so it is decoded before parsing.
            JObject reply = JObject.Parse(WebUtility.HtmlDecode(page.Substring("处理成功！<br/>".Length)));
            Assert.Equal("SUCCESS", (string)reply["status"]);
            Assert.Equal("R1", (string)reply["requestId"]);
            Assert.NotEmpty((string)reply["hmac"]);
        }

        [Fact]
        public void OrderWithoutAuthCodeRedirectsToTheGateway()
        {
            HttpWebResponse response = Post("OrderRequest", Ids + "&productDetail=[]");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal("http://127.0.0.1:8090/cashier?requestId=R1", response.Headers["Location"]);
        }

        [Fact]
        public void EmptyRequestIdShowsFailure()
        {
            Assert.StartsWith("处理失败！<br/>", Read(Post("QueryRequest", "merchantId=M1&requestId=&partnerId=P1")));
        }

        [Fact]
        public void OrderWithoutProductDetailFails()
        {
            // With no productDetail field the app fails with ArgumentNullException, shown in a 500
            // page.
            HttpWebResponse response = Post("OrderRequest", Ids + "&authCode=A1");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("ArgumentNullException", Read(response));
        }

        static HttpWebResponse Post(string handler, string form)
        {
            // Each value is encoded as a browser would encode it.
            string body = string.Join("&", form.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Select(p => p[0] + "=" + Uri.EscapeDataString(p[1])));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:8080/onlinepay/" + handler + ".ashx");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.AllowAutoRedirect = false;
            byte[] bs = Encoding.UTF8.GetBytes(body);
            using (Stream input = request.GetRequestStream())
            {
                input.Write(bs, 0, bs.Length);
            }
            // GetResponse throws WebException for error statuses. Its Response is returned so that
            // tests can assert on 500s.
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                return (HttpWebResponse)ex.Response;
            }
        }

        static string Read(HttpWebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
