// Stand-in for the host's WCF web programming model (System.ServiceModel.Web), which Mono 6.8 lacks:
// only the members the services call, over the current ASP.NET request.
using System;
using System.Net;
using System.Web;

namespace System.ServiceModel.Web
{
    public enum WebMessageFormat { Xml, Json }

    public enum WebMessageBodyStyle { Bare, Wrapped, WrappedRequest, WrappedResponse }

    public abstract class WebAttribute : Attribute
    {
        internal string HttpMethod;
        public string UriTemplate { get; set; }
        public WebMessageFormat ResponseFormat { get; set; }
        public WebMessageBodyStyle BodyStyle { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class WebGetAttribute : WebAttribute
    {
        public WebGetAttribute() { HttpMethod = "GET"; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class WebInvokeAttribute : WebAttribute
    {
        public WebInvokeAttribute() { HttpMethod = "POST"; }
        public string Method { get { return HttpMethod; } set { HttpMethod = value; } }
    }

    /// <summary>
    /// This derives from Exception here, unlike WCF, where WebFaultException derives from
    /// FaultException and WebFaultException&lt;T&gt; from FaultException&lt;T&gt;.
    /// </summary>
    public class WebFaultException : Exception
    {
        internal object Detail;
        public HttpStatusCode StatusCode { get; private set; }
        public WebFaultException(HttpStatusCode statusCode) { StatusCode = statusCode; }
    }

    public class WebFaultException<T> : WebFaultException
    {
        public WebFaultException(T detail, HttpStatusCode statusCode) : base(statusCode) { Detail = detail; }
    }

    public class WebOperationContext
    {
        public static WebOperationContext Current { get { return new WebOperationContext(); } }
        public OutgoingWebResponseContext OutgoingResponse { get { return new OutgoingWebResponseContext(); } }
        public IncomingWebRequestContext IncomingRequest { get { return new IncomingWebRequestContext(); } }
    }

    public class OutgoingWebResponseContext
    {
        public string ContentType
        {
            get { return HttpContext.Current.Response.ContentType; }
            set { HttpContext.Current.Response.ContentType = value; }
        }
    }

    public class IncomingWebRequestContext
    {
        public long ContentLength { get { return HttpContext.Current.Request.ContentLength; } }
    }
}
