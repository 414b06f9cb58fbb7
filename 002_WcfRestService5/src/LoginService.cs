/*
 * Compares a posted user name and password against two appSettings values. On a match it issues an
 * encrypted forms-authentication cookie and returns true; otherwise it returns false. The GET
 * operation always answers with a 401 fault.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web.Security;
using System.Net;
using System.Web;
using System.Web.Configuration;

namespace WcfRestService5
{
   
    /// <summary>
    /// 用户登录、
    /// </summary>
    [ServiceContract, AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed),ServiceBehavior(InstanceContextMode=InstanceContextMode.PerCall)]
    public class LoginService
    {
        /// <summary>
        /// WrappedRequest means both arguments arrive as named members of a single body object.
        /// </summary>
        [OperationContract,WebInvoke(UriTemplate="",Method="POST",BodyStyle=WebMessageBodyStyle.WrappedRequest)]
        public bool Login(string userName, string userPassword)
        {
            // On a match, a version-1 ticket is built and encrypted into the cookie named by
            // FormsCookieName. The ticket lasts ten minutes, is marked persistent, and carries the
            // user name as its data.
            if(userName==WebConfigurationManager.AppSettings["UserName"] && userPassword==WebConfigurationManager.AppSettings["UserPassword"])//如果登录成功
            {
                //创建身份验证对象
                FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, userName, DateTime.Now, DateTime.Now.AddMinutes(10), true, userName);
                //加密
                var myticket = FormsAuthentication.Encrypt(ticket);
                //将输出的流写入cookie中
                HttpContext.Current.Response.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName, myticket));
                return true;
            }
            return false;
        }

        //如果没有登录、就输出该方法
        [OperationContract, WebGet(UriTemplate="",ResponseFormat=WebMessageFormat.Json)]
        public void ShowError()
        {
            throw new WebFaultException<string>("非法用户", HttpStatusCode.Unauthorized);
        }
    }
}
