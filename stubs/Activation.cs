// Stand-in for the host's WCF web programming model (System.ServiceModel.Activation), which Mono 6.8
// lacks: a route that runs a service's WebGet/WebInvoke operations on the ASP.NET request thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Routing;
using System.Web.Script.Serialization;

namespace System.ServiceModel.Activation
{
    /// <summary>
    /// This class is empty here, so it builds nothing, unlike WCF, where this factory creates the
    /// WebServiceHost that serves the route.
    /// </summary>
    public class WebServiceHostFactory
    {
    }

    public class ServiceRoute : Route
    {
        /// <summary>
        /// The factory argument is ignored here. Every path under the prefix goes to one handler
        /// that finds the operation by reflection on serviceType, whereas in WCF the route asks the
        /// factory for a service host.
        /// </summary>
        public ServiceRoute(string routePrefix, WebServiceHostFactory factory, Type serviceType)
            : base(routePrefix + "/{*path}", new ServiceHandler(serviceType))
        {
        }
    }

    class ServiceHandler : IRouteHandler, IHttpHandler
    {
        readonly Type serviceType;

        public ServiceHandler(Type serviceType) { this.serviceType = serviceType; }

        public IHttpHandler GetHttpHandler(RequestContext requestContext) { return this; }

        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string path = (string)context.Request.RequestContext.RouteData.Values["path"];
            foreach (MethodInfo method in serviceType.GetMethods())
            {
                var web = method.GetCustomAttribute<WebAttribute>();
                if (web == null || web.HttpMethod != context.Request.HttpMethod)
                {
                    continue;
                }
                var baseUri = new Uri("http://host/");
                UriTemplateMatch match = new UriTemplate(web.UriTemplate ?? "").Match(baseUri, new Uri(baseUri, path ?? ""));
                if (match != null)
                {
                    Run(context, method, web, match);
                    return;
                }
            }
            context.Response.StatusCode = (int)HttpStatusCode.NotFound;
        }

        static void Run(HttpContext context, MethodInfo method, WebAttribute web, UriTemplateMatch match)
        {
            Dictionary<string, object> members = null;
            if (web.BodyStyle == WebMessageBodyStyle.WrappedRequest)
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                members = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(body);
            }
            object[] args = method.GetParameters().Select(p =>
                p.ParameterType == typeof(Stream) ? context.Request.InputStream
                : match.BoundVariables[p.Name] ?? (members != null && members.ContainsKey(p.Name) ? Convert.ChangeType(members[p.Name], p.ParameterType) : null)).ToArray();
            if (method.ReturnType == typeof(Stream))
            {
                context.Response.ContentType = "application/octet-stream";
            }
            bool json = web.ResponseFormat == WebMessageFormat.Json
                || (context.Request.Headers["Accept"] + context.Request.ContentType).Contains("json");
            object result;
            try
            {
                result = method.Invoke(Activator.CreateInstance(method.DeclaringType), args);
            }
            catch (TargetInvocationException e) when (e.InnerException is WebFaultException)
            {
                var fault = (WebFaultException)e.InnerException;
                context.Response.StatusCode = (int)fault.StatusCode;
                Write(context, fault.Detail, json);
                return;
            }
            var stream = result as Stream;
            if (stream != null)
            {
                using (stream)
                {
                    stream.CopyTo(context.Response.OutputStream);
                }
            }
            else if (method.ReturnType != typeof(void))
            {
                Write(context, result, json);
            }
        }

        static void Write(HttpContext context, object value, bool json)
        {
            if (value == null)
            {
                return;
            }
            context.Response.ContentType = json ? "application/json; charset=utf-8" : "application/xml; charset=utf-8";
            XmlObjectSerializer serializer = json ? (XmlObjectSerializer)new DataContractJsonSerializer(value.GetType()) : new DataContractSerializer(value.GetType());
            serializer.WriteObject(context.Response.OutputStream, value);
        }
    }
}
