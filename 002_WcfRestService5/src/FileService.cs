/*
 * Serves images and downloadable files from two site folders, and saves uploaded request bodies
 * into the files folder. Each path built from a URL segment goes through ResolveInside first. Each
 * caller handles a rejected path in its own way: a 400 fault, an empty response, or false. The
 * download writes directly to the ASP.NET response, so it depends on ASP.NET compatibility being
 * active.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using System.Web.Hosting;
using System.IO;
using System.ServiceModel.Channels;
using System.Web;
using System.Net;

namespace WcfRestService5
{
    [ServiceContract,AspNetCompatibilityRequirements(RequirementsMode=AspNetCompatibilityRequirementsMode.Allowed),ServiceBehavior(InstanceContextMode=InstanceContextMode.PerCall)]
    public class FileService
    {
        [OperationContract, WebGet(UriTemplate = "")]
        public string ShowTest()
        {
            return "只是测试一下";
        }

        [OperationContract, WebGet(UriTemplate = "Show/{image}")]
        public Stream ShowImage(string image)
        {
            string path = HostingEnvironment.MapPath("~/images");
            string filePath = ResolveInside(path, image);
            if (filePath == null)
            {
                throw new WebFaultException(HttpStatusCode.BadRequest);
            }
            // The type is always JPEG, whatever the file's extension.
            WebOperationContext.Current.OutgoingResponse.ContentType = "image/jpeg";
            return File.OpenRead(filePath);
        }

        /// <summary>
        /// Returns the full path of name under basePath, or null when it lands outside the folder
        /// or on the folder itself. Example: a root of C:\site\images\ with a.jpg gives
        /// C:\site\images\a.jpg, which is accepted. With ..\web.config the result is
        /// C:\site\web.config, which fails the prefix test and returns null.
        /// </summary>
        private static string ResolveInside(string basePath, string name)
        {
            string root = Path.GetFullPath(basePath);
            // The trailing separator keeps a sibling folder such as images2 from passing the
            // prefix test.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(Path.Combine(root, name));
            // The prefix test ignores case. An equal length means name resolved to the root
            // itself.
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || full.Length == root.Length)
            {
                return null;
            }
            return full;
        }

        //文件下载方法
        //此处通过HttpContext.Current方法输出响应流、
        [OperationContract, WebGet(UriTemplate = "DownLoad/{filename}")]
        public void GetFile(string filename)
        {
            string basePath = HostingEnvironment.MapPath("~/files");
            string filepath = ResolveInside(basePath, filename);
            // A rejected or missing file writes nothing, and the operation simply returns.
            if (filepath != null && File.Exists(filepath))
            {
                FileInfo fi = new FileInfo(filepath);
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ClearHeaders();
                HttpContext.Current.Response.Buffer = false;
                HttpContext.Current.Response.ContentType = "application/octet-stream";
                // The name is URL-encoded as UTF-8 so that non-ASCII names fit in the header.
                HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(fi.Name, System.Text.Encoding.UTF8));
                HttpContext.Current.Response.AppendHeader("Content-Length", fi.Length.ToString());
                HttpContext.Current.Response.WriteFile(fi.FullName);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }
        }


        //通过上传接收流的方式实现上传
        [OperationContract,WebInvoke(UriTemplate="Add/{file}",Method="POST")]
        //调用时的url是http://localhost/xxx/FileService.svc/Add/Text2.txt
        public bool AddFile(Stream stream,string file)
        {
            if (!string.IsNullOrEmpty(file))
            {
                //获取服务端保存文件的路径
                string basePath = HostingEnvironment.MapPath("~/files");
                if (!Directory.Exists(basePath))
                {
                    Directory.CreateDirectory(basePath);
                }
                //保存上传的文件
                string filepath = ResolveInside(basePath, file);
                if (filepath == null)
                {
                    return false;
                }
                // FileMode.Create overwrites any existing file with the same name.
                using (FileStream fs = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                {
                    long length = WebOperationContext.Current.IncomingRequest.ContentLength;
                    //分块传输时长度未知(-1)、直接复制整个请求流
                    if (length < 0)
                    {
                        stream.CopyTo(fs);
                        return true;
                    }
                    // With a known length, the body is read into one buffer of exactly that size.
                    // If the stream ends early, total stays short and only the bytes actually read
                    // are written. Example: a length of 1000, read as 600 then 400, writes 1000
                    // bytes.
                    Byte[] pic = new Byte[length];
                    //获取完整的请求流
                    int total = 0;
                    while (total < pic.Length)
                    {
                        int read = stream.Read(pic, total, pic.Length - total);
                        if (read <= 0)
                        {
                            break;
                        }
                        total += read;
                    }
                    //写入请求流内容
                    fs.Write(pic, 0, total);
                    fs.Flush();
                    return true;
                }
              
            }
            // This is reached only when file is null or empty.
            return false;
        }
       
    }
}
