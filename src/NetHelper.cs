/*
 * Builds the licence-server endpoint URLs from the LICENSE_SERVER environment variable and offers
 * a TCP reachability probe plus blocking GET and JSON POST helpers; the helpers share one
 * HttpClient and return "" or false on any failure.
 */
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;

namespace LicenseOnline_Lib
{
    class NetHelper
    {
        //授权服务器地址，由环境变量LICENSE_SERVER设置，例如 http://localhost:5080
        private static string ServerURL
        {
            // The variable is read on every access, so a change takes effect at once; trailing
            // slashes are removed so that appending "/check" gives a single slash.
            get { return (Environment.GetEnvironmentVariable("LICENSE_SERVER") ?? "").Trim().TrimEnd('/'); }
        }

        public static string GetAESFunURL { get { return ServerURL + "/getAES"; } }
        public static string GetRSAPKFunURL { get { return ServerURL + "/getRSA"; } }
        public static string ActiveFunURL { get { return ServerURL + "/active"; } }
        public static string CheckFunURL { get { return ServerURL + "/check"; } }
        public static string UnbindFunURL { get { return ServerURL + "/unbind"; } }

        /// <summary>
        /// All requests share one client; its 10-second timeout makes a hung call throw, which
        /// returns "".
        /// </summary>
        private static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        //授权服务器能否在几秒内建立连接
        public static bool IsConnectedInternet()
        {
            try
            {
                Uri uri = new Uri(ServerURL);
                using (TcpClient tcp = new TcpClient())
                {
                    // Waits at most 3000 ms for the connection; an unset variable leaves an empty
                    // string, the Uri constructor throws, and the result is false.
                    return tcp.ConnectAsync(uri.Host, uri.Port).Wait(3000) && tcp.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string HttpGet(string url)
        {
            try
            {
                return client.GetStringAsync(url).Result;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string HttpPost(string url, string json)
        {
            try
            {
                HttpResponseMessage response = client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Result;
                // A non-2xx status throws here, so error responses also come back as "".
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
