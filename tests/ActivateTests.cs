using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LicenseOnline_Lib.Tests
{
    //授权服务器替身：在空闲的回环端口上启动，测试结束后停止
    public class StandInServer : IDisposable
    {
        public string Url = "http://127.0.0.1:" + FreePort() + "/";
        private Process process;

        public StandInServer()
        {
            // Starts LicenseServer.dll from the test output directory and passes Url as its first
            // argument, which becomes its listening prefix.
            process = Process.Start("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "LicenseServer.dll") + "\" " + Url);
            Environment.SetEnvironmentVariable("LICENSE_SERVER", Url);
            // Polls NetHelper.IsConnectedInternet up to 100 times at 100 ms intervals, about 10
            // seconds in all, then goes on whether or not it became true.
            for (int i = 0; i < 100 && !NetHelper.IsConnectedInternet(); i++)
                Thread.Sleep(100);
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the operating system pick a free port, and Stop releases it
            // again for the caller.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Runs when the fixture is disposed after the class's tests, ending the child server
            // process.
            process.Kill();
        }
    }

    //Activate保存静态状态，且LICENSE_SERVER为进程级设置：所有测试在同一个类中依次运行
    public class ActivateTests : IClassFixture<StandInServer>
    {
        private const string activeCode = "AB12-CD34-EF56-GH78";
        /// <summary>
        /// Created once when the statics initialize, which the module initializer triggers by
        /// reading this field.
        /// </summary>
        private static readonly string appData = Directory.CreateTempSubdirectory().FullName;
        private readonly StandInServer server;

        //在首次使用Activate之前，将ApplicationData指向新的临时目录
        [ModuleInitializer]
        internal static void UseTemporaryAppData()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        }

        public ActivateTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Throws if the answer is not JSON or has no "code" field.
        /// </summary>
        private static string Code(string answer)
        {
            return JObject.Parse(answer)["code"].ToString();
        }

        private void UseServer(bool standIn)
        {
            // With false, a port is freed and left unbound, so requests to it find no server and
            // take the offline paths.
            Environment.SetEnvironmentVariable("LICENSE_SERVER", standIn ? server.Url : "http://127.0.0.1:" + StandInServer.FreePort());
        }

        [Fact]
        public void CheckLocalLicense_RefusesEmptyNamesMissingAndUndecryptableFiles()
        {
            // A blank app name gives 6. With no licence file present, the second call gives 4.
            Assert.Equal("6", Code(Activate.CheckLocalLicense(" ", "MyCompany")));
            Assert.Equal("4", Code(Activate.CheckLocalLicense("MyApp", "MyCompany")));

            string folder = Path.Combine(appData, "JalnobexLicense", activeCode);
            Directory.CreateDirectory(folder);
            // Writes a Base64 file that does not decrypt as a licence, so the check gives 5
            // instead of 4.
            File.WriteAllText(Path.Combine(folder, "conf.lic"), "bm90IGEgbGljZW5jZQ==");
            try
            {
                Assert.Equal("5", Code(Activate.CheckLocalLicense("MyApp", "MyCompany")));
            }
            finally
            {
                // Removes the whole licence folder so later tests again see no local licence.
                Directory.Delete(Path.Combine(appData, "JalnobexLicense"), true);
            }
        }

        [Fact]
        public void CheckServerLicense_StandInAnswersNotActivated()
        {
            UseServer(true);
            Assert.Equal("38", Code(Activate.CheckServerLicense("MyApp", "MyCompany")));
        }

        [Fact]
        public void Activing_OnlineStandInAnswersCodeDoesNotExist()
        {
            UseServer(true);
            Assert.Equal("10", Code(Activate.Activing(activeCode, "MyApp", "MyCompany")));
        }

        [Fact]
        public void Offline_CheckAnswers36_ActivingGivesTheAddress_ActivingOfflineRefusesAnotherVoucher()
        {
            UseServer(false);
            Assert.Equal("36", Code(Activate.CheckServerLicense("MyApp", "MyCompany")));

            // Offline, Activing answers code 1 and puts the manual activation address in msg. The
            // address is LICENSE_SERVER plus "/active", and its query holds p and ends in t=1.
            JObject answer = JObject.Parse(Activate.Activing(activeCode, "MyApp", "MyCompany"));
            Assert.Equal("1", answer["code"].ToString());
            Uri address = new Uri(answer["msg"].ToString());
            Assert.Equal(Environment.GetEnvironmentVariable("LICENSE_SERVER") + "/active", address.GetLeftPart(UriPartial.Path));
            Assert.EndsWith("&t=1", address.Query);
            string p = HttpUtility.ParseQueryString(address.Query)["p"];
            // p is the AES-encrypted JSON of the activation code, app name and company name.
            JObject local = JObject.Parse(AESHelper.DecodeAES(p, AESHelper.key, AESHelper.iv));
            Assert.Equal(activeCode, local["activationCode"].ToString());
            Assert.Equal("MyApp", local["softwareCodeName"].ToString());
            Assert.Equal("MyCompany", local["companyCodeName"].ToString());

            // A well-formed voucher that does not belong to this request gives 27.
            Assert.Equal("27", Code(Activate.ActivingOffline("00B1-0000-XXXX-XXXX")));
        }

        [Fact]
        public void MalformedCodes_AreRefusedBeforeAnyRequest()
        {
            // Codes of the wrong length give 3 for Activing and Unbind and 26 for ActivingOffline.
            Assert.Equal("3", Code(Activate.Activing("AB12-CD34", "MyApp", "MyCompany")));
            Assert.Equal("26", Code(Activate.ActivingOffline("00B1-0000")));
            Assert.Equal("3", Code(Activate.Unbind("AB12")));
        }

        [Fact]
        public void Unbind_StandInAnswersCodeDoesNotExist_NoServerAnswers34()
        {
            UseServer(true);
            Assert.Equal("10", Code(Activate.Unbind(activeCode)));
            UseServer(false);
            Assert.Equal("34", Code(Activate.Unbind(activeCode)));
        }
    }
}
