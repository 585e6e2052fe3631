/*
 * Command-line front end that dispatches on the first argument to one Activate call and prints the
 * string it returns; for activate it also parses that string as JSON and, when its code field is
 * "1", reads a licence code from the console and passes it to ActivingOffline.
 */
using System;
using LicenseOnline_Lib;
using Newtonsoft.Json.Linq;

namespace Example
{
    //调用方示例：调用Activate的各个方法并打印其返回结果
    class Program
    {
        static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            // Each command needs an exact argument count, so a known command with the wrong count
            // falls through to the usage text.
            if (command == "check-local" && args.Length == 3)
                Console.WriteLine(Activate.CheckLocalLicense(args[1], args[2]));
            else if (command == "check-server" && args.Length == 3)
                Console.WriteLine(Activate.CheckServerLicense(args[1], args[2]));
            else if (command == "activate" && args.Length == 4)
            {
                string answer = Activate.Activing(args[1], args[2], args[3]);
                Console.WriteLine(answer);
                //离线时：在离线激活地址取得授权码后输入
                if (JObject.Parse(answer)["code"].ToString() == "1")
                {
                    Console.Write("licence code: ");
                    Console.WriteLine(Activate.ActivingOffline(Console.ReadLine() ?? ""));
                }
            }
            else if (command == "unbind" && (args.Length == 2 || args.Length == 3))
                Console.WriteLine(args.Length == 3 ? Activate.Unbind(args[1], args[2]) : Activate.Unbind(args[1]));
            else
            {
                Console.WriteLine("usage: check-local SOFT COMPANY | check-server SOFT COMPANY | activate CODE SOFT COMPANY | unbind CODE [SOFTINFO]");
                // Exit status 2 marks bad usage; every recognised command returns 0 whatever the
                // library reported.
                return 2;
            }
            return 0;
        }
    }
}
