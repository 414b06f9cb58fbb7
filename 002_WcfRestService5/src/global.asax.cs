/*
 * At application start, registers three URL prefixes that send requests to DataService,
 * LoginService and FileService. Each is hosted through WebServiceHostFactory, so its operation
 * templates resolve relative to that prefix.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.ServiceModel.Activation;
using System.Web.Routing;

namespace WcfRestService5
{
    public class Global : System.Web.HttpApplication
    {

        private void Application_Start(object sender, EventArgs e)
        {
            RegisterRoutes();
        }
        private void RegisterRoutes()
        {
            //添加资源路由
            RouteTable.Routes.Add(new ServiceRoute("DataService", new WebServiceHostFactory(), typeof(DataService)));
            //添加登录路由
            RouteTable.Routes.Add(new ServiceRoute("LoginService", new WebServiceHostFactory(), typeof(LoginService)));
            RouteTable.Routes.Add(new ServiceRoute("FileService", new WebServiceHostFactory(), typeof(FileService)));
        }
    }
}
