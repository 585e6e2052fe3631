/*
 * Reads hardware identifiers (an adapter MAC, a CPU identifier and a board serial) through WMI on
 * Windows and from procfs/sysfs files elsewhere. Each public method catches all exceptions and
 * returns "" instead, so callers always get a string that may be empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;

namespace LicenseOnline_Lib
{
    class GetSystemInfoHelper
    {
        //第一个已启用、非回环网卡的物理地址
        public static string GetMacAddress()
        {
            try
            {
                // Takes the first adapter in enumeration order that is Up and not loopback; no
                // other adapter types are excluded, so the result follows the adapter order.
                NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                    n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                return nic == null ? "" : nic.GetPhysicalAddress().ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GetCpuID()
        {
            try
            {
                if (OperatingSystem.IsWindows())
                    return GetWmiValue("Win32_Processor", "ProcessorId");

                //Linux：/proc/cpuinfo中第一个处理器的标识字段（x86或Arm）
                string[] fields = { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU variant", "CPU part", "CPU revision" };
                List<string> values = new List<string>();
                foreach (string line in File.ReadLines("/proc/cpuinfo"))
                {
                    // A blank line ends the first processor's block in /proc/cpuinfo, so only that
                    // processor's fields are collected.
                    if (line.Trim().Length <= 0)
                        break;
                    int index = line.IndexOf(':');
                    // The text before the first colon is trimmed and matched exactly, so "model :
                    // 142" adds "142" but a "model name" line is skipped; values are joined with
                    // "-" in file order.
                    if (index > 0 && fields.Contains(line.Substring(0, index).Trim()))
                        values.Add(line.Substring(index + 1).Trim());
                }
                return string.Join("-", values);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GetMotherBoardID()
        {
            try
            {
                if (OperatingSystem.IsWindows())
                    return GetWmiValue("Win32_BaseBoard", "SerialNumber");

                //Linux：主板序列号，无法读取时使用machine-id
                string serial = TxtHelper.Read("/sys/class/dmi/id/board_serial");
                // If the board serial comes back empty, machine-id is used instead.
                return serial.Length > 0 ? serial : TxtHelper.Read("/etc/machine-id");
            }
            catch (Exception)
            {
                return "";
            }
        }

        [SupportedOSPlatform("windows")]
        private static string GetWmiValue(string wmiClass, string property)
        {
            // The query is built from the caller's class and property names; it returns the
            // trimmed value of the first instance whose property is non-null, or "" if there is
            // none.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select " + property + " from " + wmiClass))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    if (obj[property] != null)
                        return obj[property].ToString().Trim();
                }
            }
            return "";
        }
    }
}
