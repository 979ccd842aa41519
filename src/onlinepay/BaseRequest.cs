using System.Web;

namespace onlinepay
{
    /// <summary>
    /// The handler that ASP.NET calls: it hands the request's context to OnProcessRequest.
    /// </summary>
    public abstract class BaseRequest : IHttpHandler
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            OnProcessRequest(context);
        }

        public abstract void OnProcessRequest(HttpContext context);
    }
}
