/*
 * Runs the built console client under mono as a child process, gives it a user name and password
 * on standard input, and checks what it prints while the service started by the shared "service"
 * collection fixture is running.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Backend.Tests
{
    [Collection("service")]
    public class ClientTests
    {
        static string RunClient(string userName, string userPassword)
        {
            var start = new ProcessStartInfo("mono", Path.Combine(ServiceFixture.Root, "001_CallWcfRest/bin/Debug/net48/CallWcfRest.exe"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["LANG"] = "C.UTF-8";
            using (var client = Process.Start(start))
            {
                client.StandardInput.WriteLine(userName);
                client.StandardInput.WriteLine(userPassword);
                client.StandardInput.Close();
                // Standard input is closed before reading, so the client sees end of input instead
                // of waiting for more. All output is read before WaitForExit, so a full output
                // pipe cannot block both processes.
                string output = client.StandardOutput.ReadToEnd();
                client.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void ClientLogsInAndPrintsTheSecondItem()
        {
            string output = RunClient("welritia", "123");
            Assert.Contains("登录成功", output);
            Assert.Contains("大学生李四", output);
            Assert.Contains("登录失败", RunClient("welritia", "456"));
        }
    }
}
