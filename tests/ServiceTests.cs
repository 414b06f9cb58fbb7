/*
 * Integration tests that start the service script once for the "service" collection, wait until
 * FileService answers, and then call its login, data and file endpoints over HTTP on
 * localhost:8080. ServiceFixture owns the script process and one HttpClient that every test class
 * in the collection shares. That client keeps no cookies, so a test that needs the login cookie
 * copies it into its own request, and no login carries over to other tests. The file tests write
 * and delete their own files under 002_WcfRestService5, and the service must then serve them back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Backend.Tests
{
    // Starts the service the way the README does and stops it after the tests.
    public class ServiceFixture : IDisposable
    {
        public static readonly string Root = FindRoot(AppContext.BaseDirectory);
        /// <summary>
        /// The base address ends in a slash, so relative paths such as "FileService" or
        /// "FileService/Show/x" resolve under the root instead of replacing its last segment.
        /// </summary>
        public readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseCookies = false }) { BaseAddress = new Uri("http://localhost:8080/") };
        readonly Process service;

        public ServiceFixture()
        {
            // The bash process is kept so that Dispose can call Kill(true), which ends it together
            // with its descendants and so stops whatever the script launched.
            service = Process.Start("bash", Path.Combine(Root, "start-service.sh"));
            // Polls about once a second for up to 180 tries. A non-success status just waits for
            // the next try. A refused connection surfaces from .Result as an AggregateException
            // and is treated the same way.
            for (int i = 0; i < 180; i++)
            {
                try
                {
                    if (Http.GetAsync("FileService").Result.IsSuccessStatusCode)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(1000);
            }
            throw new TimeoutException("the service did not answer");
        }

        /// <summary>
        /// Walks up from the test binary folder until a folder holding Backend.slnx is found.
        /// BaseDirectory ends in '/', and GetDirectoryName("a/b/") gives "a/b", so the trim makes
        /// each step go up one level. There is no stop case, so without such a folder the recursion
        /// ends in an exception.
        /// </summary>
        static string FindRoot(string dir)
        {
            return File.Exists(Path.Combine(dir, "Backend.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
        }

        public void Dispose()
        {
            service.Kill(true);
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }

    [Collection("service")]
    public class ServiceTests
    {
        readonly HttpClient http;
        readonly string app = Path.Combine(ServiceFixture.Root, "002_WcfRestService5");

        public ServiceTests(ServiceFixture fixture)
        {
            http = fixture.Http;
        }

        Task<HttpResponseMessage> Login(string password)
        {
            string body = "{\"userName\":\"welritia\",\"userPassword\":\"" + password + "\"}";
            return http.PostAsync("LoginService", new StringContent(body, Encoding.UTF8, "application/json"));
        }

        [Fact]
        public async Task LoginAnswersTrueAndSetsCookieOnlyForTheRightPassword()
        {
            var ok = await Login("123");
            Assert.Equal("true", await ok.Content.ReadAsStringAsync());
            Assert.True(ok.Headers.Contains("Set-Cookie"));
            // An empty password must be refused just like a wrong one, and a refusal must set no
            // cookie.
            foreach (string wrong in new[] { "456", "" })
            {
                var refused = await Login(wrong);
                Assert.Equal("false", await refused.Content.ReadAsStringAsync());
                Assert.False(refused.Headers.Contains("Set-Cookie"));
            }
        }

        [Fact]
        public async Task DataNeedsTheLoginCookie()
        {
            // Keeps only the name=value pair before the first ';' and drops attributes such as
            // path or expiry, which is the form a Cookie request header expects.
            string cookie = (await Login("123")).Headers.GetValues("Set-Cookie").First().Split(';')[0];
            var request = new HttpRequestMessage(HttpMethod.Get, "DataService");
            request.Headers.Add("Cookie", cookie);
            var data = await http.SendAsync(request);
            Assert.Equal("[{\"Id\":1,\"StringValue\":\"研究生张三\"},{\"Id\":2,\"StringValue\":\"大学生李四\"}]", await data.Content.ReadAsStringAsync());
            // The same request without the cookie must be refused with 401.
            Assert.Equal(HttpStatusCode.Unauthorized, (await http.GetAsync("DataService")).StatusCode);
        }

        [Fact]
        public async Task ShowErrorIsUnauthorized()
        {
            // Login itself is a POST, so a plain GET on LoginService is expected to answer 401
            // with a JSON string body.
            var response = await http.GetAsync("LoginService");
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Equal("\"非法用户\"", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task FileServiceAnswersItsTestString()
        {
            Assert.Contains("只是测试一下", await http.GetStringAsync("FileService"));
        }

        [Fact]
        public async Task ShowImageAnswersTheImageBytes()
        {
            string path = Path.Combine(app, "images", "test-show.jpg");
            // CreateDirectory does nothing when the folder already exists. The test writes its own
            // image and the finally block deletes it even when an assertion fails.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 1, 2, 0xFF, 0xD9 });
            try
            {
                var response = await http.GetAsync("FileService/Show/test-show.jpg");
                Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType);
                Assert.Equal(File.ReadAllBytes(path), await response.Content.ReadAsByteArrayAsync());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task DownLoadSendsTheFileAsAnAttachment()
        {
            string path = Path.Combine(app, "files", "test-download.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Encoding.UTF8.GetBytes("下载的内容"));
            try
            {
                var response = await http.GetAsync("FileService/DownLoad/test-download.bin");
                Assert.Equal("attachment", response.Content.Headers.ContentDisposition.DispositionType);
                Assert.Equal(new FileInfo(path).Length, response.Content.Headers.ContentLength);
                Assert.Equal(File.ReadAllBytes(path), await response.Content.ReadAsByteArrayAsync());
                // A missing file must give an empty body with a success status, because
                // GetByteArrayAsync throws on any non-success status.
                Assert.Empty(await http.GetByteArrayAsync("FileService/DownLoad/no-such-file.bin"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task AddedFileCanBeDownloaded()
        {
            // 5000 bytes that cycle through 0 to 255, since the cast keeps only the low byte: 256
            // becomes 0, and 4999 becomes 135.
            byte[] body = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            try
            {
                var added = await http.PostAsync("FileService/Add/test-upload.bin", new ByteArrayContent(body));
                // Add must answer with a body containing "true". The same bytes are then read back
                // through DownLoad, and the finally block removes the file from the files folder
                // where the service stored it.
                Assert.Contains("true", await added.Content.ReadAsStringAsync());
                Assert.Equal(body, await http.GetByteArrayAsync("FileService/DownLoad/test-upload.bin"));
            }
            finally
            {
                File.Delete(Path.Combine(app, "files", "test-upload.bin"));
            }
        }
    }
}
