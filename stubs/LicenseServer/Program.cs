// 授权服务器的替身（stand-in）：真正的授权服务器不属于本项目，无法在此获得。
// 它总是拒绝授权：只应答/getAES、/getRSA，/active、/unbind、/check一律返回拒绝，从不发出授权或密文。
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace LicenseServer
{
    class Program
    {
        private const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://localhost:5080/";
            if (!url.EndsWith("/"))
                url += "/";

            //启动时生成RSA密钥对，/getRSA返回其Base64 X.509公钥
            string publicKey = Convert.ToBase64String(RSA.Create(1024).ExportSubjectPublicKeyInfo());

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Console.WriteLine("Licence server stand-in listening on " + url);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string answer;
                if (context.Request.HttpMethod == "POST" && (path == "/getAES" || path == "/getRSA"))
                {
                    string voucher = "";
                    try
                    {
                        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        voucher = JsonDocument.Parse(body).RootElement.GetProperty("voucher").GetString();
                    }
                    catch (Exception)
                    {
                    }
                    object data = path == "/getAES"
                        ? new { voucher, secretKey = RandomNumberGenerator.GetString(chars, 16), offset = RandomNumberGenerator.GetString(chars, 16) }
                        : new { voucher, publicKey };
                    answer = JsonSerializer.Serialize(new { code = "10000", result = "true", msg = "获取成功", data });
                }
                else if (path == "/active" || path == "/unbind")
                    answer = JsonSerializer.Serialize(new { code = "D3", result = "false", msg = "激活码不存在" });
                else if (path == "/check")
                    answer = JsonSerializer.Serialize(new { code = "D8", result = "false", msg = "当前设备未激活" });
                else
                {
                    context.Response.StatusCode = 404;
                    answer = "";
                }

                byte[] buffer = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                context.Response.Close();
            }
        }
    }
}
