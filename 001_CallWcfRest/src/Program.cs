/*
 * Logs in to a web service, then fetches data using the session from that login. Main reads a user
 * name and password from the console and posts them as JSON to the login address from the
 * settings. It keeps the response's Set-Cookie header. Only when the login body is exactly "true"
 * does it send a GET to the data address with that cookie and print one field of the returned
 * JSON.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text;

namespace CallWcfRest
{
    /// <summary>
    /// Json.NET writes the property names as declared, so the login body looks like
    /// {"userName":"...","userPassword":"..."}.
    /// </summary>
    public class UserInfo
    {
        public string userName { get; set; }
        public string userPassword { get; set; }
    }
    class Program
    {
        static void Main(string[] args)
        {
            X509Certificate2 x509 = GetX509Certificate();
            string dataUrl = CallWcfRest.Properties.Settings.Default["DataUrl"].ToString();
            string loginUrl = CallWcfRest.Properties.Settings.Default["LoginUrl"].ToString();
            // Stays true unless the login body is exactly "true", so an empty, quoted or
            // differently cased reply counts as a failed login.
            bool loginFailed = true;
            Console.WriteLine("请输入用户名:");
            string userName = Console.ReadLine();
            Console.WriteLine("请输入密码:");
            string userPassword = Console.ReadLine();
            UserInfo loginUser = new UserInfo() {userName=userName,userPassword=userPassword};
            HttpWebRequest loginRequest = (HttpWebRequest)HttpWebRequest.Create(loginUrl);
            loginRequest.ContentType = "application/json;charset=utf-8";
            loginRequest.Method = "POST";
            loginRequest.KeepAlive = true;
            string loginBody = JsonConvert.SerializeObject(loginUser);
            byte[] bytes = Encoding.UTF8.GetBytes(loginBody);
            // The length is the UTF-8 byte count rather than the string length, so names with
            // Chinese characters still send their full body.
            loginRequest.ContentLength = bytes.Length;
            using (Stream stream = loginRequest.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            WebResponse loginResponse = loginRequest.GetResponse();
            // The raw header value is passed unchanged as the data request's Cookie, which is what
            // carries the session to the second call.
            string cookieString = loginResponse.Headers["Set-Cookie"];
            using (Stream stream = loginResponse.GetResponseStream())
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    if (sr.ReadToEnd()== "true")
                    {
                        Console.WriteLine("登录成功");
                        loginFailed = false;
                    }
                }
            }
            if (loginFailed)
            {
                Console.WriteLine("登录失败");
            }
            else
            {
                HttpWebRequest dataRequest = (HttpWebRequest)HttpWebRequest.Create(dataUrl);
                dataRequest.Method = "GET";
                dataRequest.Headers["Cookie"] = cookieString; 
                WebResponse dataResponse = dataRequest.GetResponse();
                using (Stream stream = dataResponse.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        string retString = sr.ReadToEnd();
                        // The reply is expected to be a JSON array. retObj[1] is its second
                        // element, and StringValue is looked up on it at run time.
                        dynamic retObj = JsonConvert.DeserializeObject<object>(retString);
                        Console.WriteLine("......你将得到数据.....");
                        Console.WriteLine(retObj[1].StringValue);
                    }
                }
            }
        }
        /// <summary>
        /// Opens the local machine's trusted root store read-only and finds certificates by subject
        /// name, including ones that are not valid. col[0] throws ArgumentOutOfRangeException when
        /// nothing matches.
        /// </summary>
        private static X509Certificate2 GetX509Certificate()
        {
            // 获取证书
            X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection col = store.Certificates.Find(X509FindType.FindBySubjectName, "ZalleTix", false);
            store.Close();
            return col[0];
        }
    }
}
