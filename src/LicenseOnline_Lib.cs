/*
 * Checks, activates and releases software licences bound to this machine's motherboard, CPU and
 * MAC identifiers, and reports every outcome as a small JSON-like string with a numeric code and
 * message. Online paths fetch a session AES key and an RSA public key from the server first, send
 * AES-encrypted machine data and save the RSA-encrypted reply as a licence file. The local check
 * walks the licence folder, decrypts each activation-code subfolder's files and matches names,
 * hardware and expiry. The offline path needs Activing to run first in the same process, because
 * ActivingOffline verifies the returned code against the JSON that Activing kept in a static
 * field. FileComparer gives natural-order sorting for the directory and file lists.
 */
using System;
using System.Collections;
using System.IO;

using System.Collections.Generic;


using System.Data;


using System.Linq;

using System.Text;


using System.Security;

using System.Runtime.InteropServices;


using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

using System.Web;

using System.Security.Cryptography.X509Certificates;



namespace LicenseOnline_Lib

{
    /// <summary>
    /// Static entry points share the static fields below, so calls from several threads at once can
    /// overwrite each other's keys, directory list and pending offline request.
    /// </summary>
    public class Activate

    {

        /// <summary>
        /// Root folder under the roaming application data directory; GenerateFolderByAC creates one
        /// subfolder per activation code beneath it, and CheckLocalLicense scans every subfolder.
        /// </summary>
        private static string licenseFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"//JalnobexLicense//";

        //公钥文件和授权文件分开保存

        private static string publicKeyFileName = "conf.key";

        /// <summary>
        /// Pri_Check and Pri_Activing write the server ciphertext under this name and the RSA key
        /// under publicKeyFileName, so a folder holding both files is read through the RSA branch.
        /// </summary>
        private static string licenseFileName = "conf.lic";

        /// <summary>
        /// Request JSON saved by Activing and read back by ActivingOffline; it stays empty until
        /// Activing reaches its JSON-building step, and ActivingOffline then returns code 25.
        /// </summary>
        private static string strLocalJson = "";

        /// <summary>
        /// Starts at 1, so Activing probes the network on its first call; once CheckServerLicense
        /// or Activing has set it to 0, later Activing calls skip the probe.
        /// </summary>
        private static int nIsOnline = 1;  //0在线，1离线

        /// <summary>

        /// 检测授权

        /// </summary>

        /// <param name="softName">调用softFileName(命令启动时T-{MyAppName})的方法必须区分大小写且不可缺失，传入验证的软件名称不可缺失;否则返回错误码：6</param>

        /// <param name="companyName">调用companyFileName(命令启动时D-{MyCompanyName})的方法必须区分大小写且不可缺失，传入验证的公司名称不可缺失;否则返回错误码：6</param>

        /// <returns></returns>

        public static string CheckLocalLicense(string softName, string companyName)

        {

            //兼容旧数据

            Adapt_Old_Data();



            // A null softName or companyName throws here because Trim is called before any null
            // check; an empty or all-space name returns code 6.
            softName = softName.Trim();

            companyName = companyName.Trim();

            if (softName.Length <= 0 || companyName.Length <= 0)

                return ReturnInfo(6, "软件或公司名称为空");



            // Read once per call and compared against each stored licence below; the stored values
            // come from the JSON that Activing or Unbind built from the same three helpers.
            string strMotherBoardInfo = GetSystemInfoHelper.GetMotherBoardID().Trim();

            string strCpuInfo = GetSystemInfoHelper.GetCpuID().Trim();

            string strMacAddress = GetSystemInfoHelper.GetMacAddress().Trim();





            //检测本地授权文件是否存在

            licFileDirectoryList.Clear();

            // Fills licFileDirectoryList depth-first with every subfolder, at any depth, in
            // natural name order; the Clear just above is needed because the list is static and
            // would otherwise keep folders from earlier calls.
            GetDirectories(licenseFolder);



            // Code 4 covers both a missing root folder, which GetDirectories skips, and a root
            // folder with no subfolders.
            if (licFileDirectoryList.Count <= 0)

                return ReturnInfo(4, "本地授权文件丢失");



            bool bAuthStatus = false;

            string strActivationCode = "";

            // Folders are tried in list order; the loop ends early only when it finds a matching,
            // unexpired licence or a folder whose files decrypt to empty text.
            for (int j = 0; j < licFileDirectoryList.Count; j++)

            {

                string strJson = "";

                string strCiphertext = "";



                // Empty folders are skipped; for example, GenerateFolderByAC may leave one behind
                // when a save fails.
                List<String> licFileFullNameList = GetFilesByDirectory(licFileDirectoryList[j]);

                if (licFileFullNameList.Count <= 0)

                    continue;

                // A single file is taken as an AES ciphertext under the built-in key, which is
                // what ActivingOffline writes.
                if (licFileFullNameList.Count <= 1)

                {

                    strCiphertext = TxtHelper.Read(licFileFullNameList[0]);

                    strJson = AESHelper.DecodeAES(strCiphertext, AESHelper.key, AESHelper.iv);

                }

                else

                {

                    // With two or more files, only the first two sorted entries are used:
                    // whichever holds ".key" in its path goes to PubKeyDecrypt, and the other is
                    // read as the ciphertext.
                    if (licFileFullNameList[0].Contains(".key"))

                    {

                        strCiphertext = TxtHelper.Read(licFileFullNameList[1]);

                        strJson = RSAHelper.PubKeyDecrypt(licFileFullNameList[0], strCiphertext);

                    }

                    else

                    {

                        strCiphertext = TxtHelper.Read(licFileFullNameList[0]);

                        strJson = RSAHelper.PubKeyDecrypt(licFileFullNameList[1], strCiphertext);

                    }

                }



                // An empty decryption result ends the whole check with code 5 at once, even if a
                // later folder holds a valid licence.
                if (strJson.Trim().Length <= 0)

                {

                    return ReturnInfo(5, "本地授权文件检测失败");

                }



                // Stored JSON may be wrapped as a one-element array, and stripping every bracket
                // turns it into a plain object; this also removes any bracket inside a value.
                strJson = strJson.Replace("[", "");

                strJson = strJson.Replace("]", "");

                strJson = strJson.Trim();



                string activationCode = "";

                string cpuInfo = "";

                string macInfo = "";

                string motherBoardInfo = "";

                string softwareInfo = "";

                string softwareCodeName = "";

                string companyCodeName = "";

                string limitEndDate = "";



                // Each field that is absent stays an empty string, so the comparisons below work
                // on empty values instead of null.
                JObject jsonResult = JsonConvert.DeserializeObject<JObject>(strJson);

                if (jsonResult.Property("activationCode") != null)

                    activationCode = jsonResult["activationCode"].ToString();

                if (jsonResult.Property("cpuInfo") != null)

                    cpuInfo = jsonResult["cpuInfo"].ToString();

                if (jsonResult.Property("macInfo") != null)

                    macInfo = jsonResult["macInfo"].ToString();

                if (jsonResult.Property("motherBoardInfo") != null)

                    motherBoardInfo = jsonResult["motherBoardInfo"].ToString();

                if (jsonResult.Property("softwareInfo") != null)

                    softwareInfo = jsonResult["softwareInfo"].ToString();

                if (jsonResult.Property("softwareCodeName") != null)

                    softwareCodeName = jsonResult["softwareCodeName"].ToString();

                if (jsonResult.Property("companyCodeName") != null)

                    companyCodeName = jsonResult["companyCodeName"].ToString();

                if (jsonResult.Property("limitEndDate") != null)

                    limitEndDate = jsonResult["limitEndDate"].ToString();



                //判断授权信息明文中的软件信息，是否为单软件授权

                bool bFlag = false;

                // A softwareInfo string that contains both the software and the company name,
                // compared case-sensitively, accepts the licence without the code-name test.
                if (softwareInfo.Length > 0)

                {//单软件授权

                    if (!(softwareInfo.Contains(softName) && softwareInfo.Contains(companyName)))

                        bFlag = false;

                    else

                        bFlag = true;

                }

                //判断软件信息，传入的软件或公司名称是否包含在授权码的软件名和公司名称中



                if (bFlag == false && !(softwareCodeName.ToLower().Contains(softName.ToLower()) && companyCodeName.ToLower().Contains(companyName.ToLower())))

                {

                    // Otherwise both names must appear, ignoring case, inside the stored code
                    // names; because softwareCodeName may hold several names joined by ';', for
                    // example "A;B", a request for "B" matches.
                    continue;

                }



                //主板机器码、CPU机器码、MAC地址，有一个相同则说明本机已激活

                bool bMBFlag = (strMotherBoardInfo.ToLower().Contains(motherBoardInfo.ToLower()) || motherBoardInfo.ToLower().Contains(strMotherBoardInfo.ToLower()));

                // Each of the three identifier tests passes when either string contains the other,
                // ignoring case, and one passing identifier is enough, so a changed network card
                // alone does not stop the licence from matching.
                bool bCPUFlag = (strCpuInfo.ToLower().Contains(cpuInfo.ToLower()) || cpuInfo.ToLower().Contains(strCpuInfo.ToLower()));

                bool bMACFlag = (strMacAddress.ToLower().Contains(macInfo.ToLower()) || macInfo.ToLower().Contains(strMacAddress.ToLower()));

                if (!(bMBFlag || bCPUFlag || bMACFlag))

                {

                    continue;

                }

                //检测本地授权文件是否过期，当有一个本地授权文件没有过期时，均验证通过

                bool bDateFlag =CheckData(DateTime.Now.ToString("yyyy-MM-dd"), limitEndDate) > 1;

                // CheckData returns today minus limitEndDate in whole days, so a licence counts as
                // expired only from two days after its end date onward. An expired match sets the
                // status flag but records no activation code and moves on to the next folder.
                if (bDateFlag)

                {

                    bAuthStatus = true;

                    continue;

                }

                else

                {

                    // The first unexpired match supplies the activation code returned with code 0
                    // and stops the search.
                    strActivationCode = activationCode;

                    bAuthStatus = true;

                    break;

                }



            }



            // Code 5 here means no folder matched this software and machine; if only expired
            // matches were found, the result is code 0 with an empty message.
            if (!bAuthStatus)

                return ReturnInfo(5, "本地授权文件检测失败");

            return ReturnInfo(0, strActivationCode);

        }



        /// <summary>

        /// 检测接口授权

        /// </summary>

        /// <param name="softName">调用softFileName(命令启动时T-{MyAppName})的方法必须区分大小写且不可缺失，传入验证的软件名称不可缺失;否则返回错误码：6</param>

        /// <param name="companyName">调用companyFileName(命令启动时D-{MyCompanyName})的方法必须区分大小写且不可缺失，传入验证的公司名称不可缺失;否则返回错误码：6</param>

        /// <returns></returns>

        public static string CheckServerLicense(string softName, string companyName)

        {

            // Same name rules as the local check; this path asks the server and rewrites the local
            // licence files from its answer.
            softName = softName.Trim();

            companyName = companyName.Trim();

            if (softName.Length <= 0 || companyName.Length <= 0)

                return ReturnInfo(6, "软件或公司名称为空");



            // Updates the shared flag that Activing reads later; no further request is sent when
            // the machine is offline.
            nIsOnline = NetHelper.IsConnectedInternet() ? 0 : 1;

            if (nIsOnline == 1)

                return ReturnInfo(36, "无法连接互联网");



            // These identifiers go to the server, which answers with its stored record for them;
            // Pri_Check does not compare that record with them.
            string strMotherBoardInfo = GetSystemInfoHelper.GetMotherBoardID().Trim();

            string strCpuInfo = GetSystemInfoHelper.GetCpuID().Trim();

            string strMacAddress = GetSystemInfoHelper.GetMacAddress().Trim();



            // 填充AES信息

            string strVoucher = GenerateRandom();

            // The voucher is a fresh random "XXXX-XXXX" value for each request, so two requests
            // with the same data still differ.
            string strChildJson = "{";

            strChildJson += "\"motherBoardInfo\":\"" + strMotherBoardInfo + "\",";

            strChildJson += "\"cpuInfo\":\"" + strCpuInfo + "\",";

            strChildJson += "\"macInfo\":\"" + strMacAddress + "\",";

            strChildJson += "\"softwareCodeName\":\"" + softName + "\",";

            strChildJson += "\"companyCodeName\":\"" + companyName + "\",";

            strChildJson += "\"voucher\":\"" + strVoucher + "\"";

            strChildJson += "}";



            // Pri_Check fetches the session keys, posts this JSON and, on success, returns code 0
            // with the activation code from the server.
            return Pri_Check(strChildJson);

        }



        /// <summary>

        /// 激活授权

        /// </summary>

        /// <param name="activeCode">传入的激活码，不可缺失，否则返回错误码：3</param>

        /// <param name="softName">调用softFileName(命令启动时T-{MyAppName})的方法必须区分大小写且不可缺失，传入验证的软件名称不可缺失;否则返回错误码：6</param>

        /// <param name="companyName">调用companyFileName(命令启动时D-{MyCompanyName})的方法必须区分大小写且不可缺失，传入验证的公司名称不可缺失;否则返回错误码：6</param>

        /// <returns></returns>

        public static string Activing(string activeCode, string softName, string companyName)

        {

            // A null argument throws at Trim, before the format or name checks.
            activeCode = activeCode.Trim();

            softName = softName.Trim();

            companyName = companyName.Trim();

            // An activation code must split into at least four dash-separated parts; extra parts
            // are allowed.
            string[] acArr = activeCode.Split('-');

            if (acArr.Length < 4)

                return ReturnInfo(3, "激活码格式错误");

            if (softName.Length <= 0 || companyName.Length <= 0)

                return ReturnInfo(6, "软件或公司名称为空");



            // An earlier probe that found the network sets the flag to 0, and it is not checked
            // again here.
            if (nIsOnline == 1)

                nIsOnline = NetHelper.IsConnectedInternet() ? 0 : 1;



            string strMacAddress = GetSystemInfoHelper.GetMacAddress().Trim();

            string strCpuInfo = GetSystemInfoHelper.GetCpuID().Trim();

            string strMotherBoardInfo = GetSystemInfoHelper.GetMotherBoardID().Trim();



            // 填充AES信息

            string strVoucher = GenerateRandom();

            // Kept in the static field so that ActivingOffline can later compare the voucher, take
            // the activation code and build the licence from it; each Activing call replaces it,
            // which cancels any earlier pending offline activation.
            strLocalJson = "{";

            strLocalJson += "\"motherBoardInfo\":\"" + strMotherBoardInfo + "\",";

            strLocalJson += "\"cpuInfo\":\"" + strCpuInfo + "\",";

            strLocalJson += "\"macInfo\":\"" + strMacAddress + "\",";

            strLocalJson += "\"activationCode\":\"" + activeCode + "\",";

            strLocalJson += "\"softwareCodeName\":\"" + softName + "\",";

            strLocalJson += "\"companyCodeName\":\"" + companyName + "\",";

            strLocalJson += "\"voucher\":\"" + strVoucher + "\"";

            strLocalJson += "}";





            //离线时返回离线激活地址，在线时调用在线激活

            if (nIsOnline == 1)

            {

                // Offline case: the request is encrypted with the built-in key, not a server
                // session key, because no server round trip is possible.
                var ciphertext = AESHelper.EncodeAES(strLocalJson, AESHelper.key, AESHelper.iv);

                // Plus signs in the Base64 text are escaped, as a raw '+' in a query string is
                // read as a space; other Base64 characters such as '/' and '=' are left as they
                // are.
                ciphertext = ciphertext.Replace("+", "%2B");



                // The full activation URL with t=1 is returned with code 1, and the caller must
                // present it for activation on another device; the licence code obtained there is
                // then passed to ActivingOffline.
                var httpGetResult = NetHelper.ActiveFunURL + "?p=" + ciphertext + "&t=" + nIsOnline;

                return ReturnInfo(1, httpGetResult);

            }



            // Online case: Pri_Activing repeats the format check, fetches session keys and writes
            // the server's licence files on success.
            return Pri_Activing(activeCode, strLocalJson);

        }



        /// <summary>
        /// Completes an offline activation started by Activing, using a dash-separated licence code
        /// of at least four parts: part 0 carries a status at characters 2-3, part 1 an encoded end
        /// date, and parts 2 and 3 the voucher.
        /// </summary>
        public static string ActivingOffline(string licCode)

        {



            licCode = licCode.Trim();



            // A null licCode throws at Trim above; too few parts gives code 26.
            string[] acArr = licCode.Split('-');

            if (acArr.Length < 4)

                return ReturnInfo(26, "授权码格式错误");



            // Code 25 means Activing has not built its request JSON in this process, so there is
            // no voucher to check against.
            if (strLocalJson.Length <= 0)

                return ReturnInfo(25, "本地信息为空");



            JObject localJsonResult = JsonConvert.DeserializeObject<JObject>(strLocalJson);

            JObject decOldData = new JObject();



            // Every failure from here on, including a short part 0 or an unreadable existing
            // licence, is caught and reported as code 33 with the exception message.
            try

            {

                //凭证验证

                string voucherInfo = acArr[2] + "-" + acArr[3];

                string localVoucher = "";

                if (localJsonResult.Property("voucher") != null)

                    localVoucher = localJsonResult["voucher"].ToString().Trim();

                // The licence code must carry the same voucher that Activing generated, so a code
                // produced for an older request or another machine's request is rejected with code
                // 27.
                if (!voucherInfo.Trim().Equals(localVoucher))

                    return ReturnInfo(27, "授权码的凭证与本地不一致");





                //授权码验证

                // B1 C2 D3 E4

                string authCode = acArr[0];

                // Characters 2 and 3 of part 0 hold the status, so a part 0 shorter than four
                // characters throws and reaches the catch; a status that is none of the four
                // listed values is not rejected and processing continues.
                authCode = authCode.Substring(2, 2);

                if (authCode.Equals("B1"))

                {//验证通过

                }

                else if (authCode.Equals("C2"))

                    return ReturnInfo(28, "授权码超出激活数量");

                else if (authCode.Equals("D3"))

                    return ReturnInfo(29, "服务器错误");

                else if (authCode.Equals("E4"))

                    return ReturnInfo(30, "未知错误");



                //授权日期验证

                string newLimitDate = "";

                // A leading '0' in part 1 means no end date, and the date is set to a far-future
                // value; any other first character is decoded by GetDateString, and the code is
                // rejected once CheckData gives more than one day past that date.
                if (!acArr[1].Trim().Substring(0, 1).Equals("0"))

                {

                    // A V 数字替换验证

                    newLimitDate = GetDateString(acArr[1]);

                    var currDate = DateTime.Now.ToString("yyyy-MM-dd");

                    int validDays = CheckData(currDate, newLimitDate);

                    if (validDays > 1)

                        return ReturnInfo(31, "授权码超出有效期");

                }

                else {

                    //0代表永久

                    newLimitDate = "9999-12-31";



                }



                //保存授权码加密数据至授权文件

                string activationCode = "";

                // The activation code comes from the JSON stored by Activing, not from the licence
                // code, so the licence is filed under the code the user typed.
                if (localJsonResult.Property("activationCode") != null)

                    activationCode = localJsonResult["activationCode"].ToString().Trim();

                // GenerateFolderByAC creates the folder if needed, so the file listing below does
                // not throw for a first activation.
                string fileFolder = GenerateFolderByAC(activationCode);

                List<String> licFileFullNameList = GetFilesByDirectory(fileFolder);



                string strCiphertext = "";

                string strJson = "";

                // An existing licence for this activation code is decrypted the same way as in
                // CheckLocalLicense, by file count and ".key" position.
                if (licFileFullNameList.Count > 0)

                {

                    if (licFileFullNameList.Count <= 1)

                    {

                        strCiphertext = TxtHelper.Read(licFileFullNameList[0]);

                        strJson = AESHelper.DecodeAES(strCiphertext, AESHelper.key, AESHelper.iv);

                    }

                    else

                    {

                        if (licFileFullNameList[0].Contains(".key"))

                        {

                            strCiphertext = TxtHelper.Read(licFileFullNameList[1]);

                            strJson = RSAHelper.PubKeyDecrypt(licFileFullNameList[0], strCiphertext);

                        }

                        else

                        {

                            strCiphertext = TxtHelper.Read(licFileFullNameList[0]);

                            strJson = RSAHelper.PubKeyDecrypt(licFileFullNameList[1], strCiphertext);

                        }

                    }



                    // decOldData becomes the existing licence record, which is then updated and
                    // saved again.
                    decOldData = JsonConvert.DeserializeObject<JObject>(strJson);



                    string oldActivationCode = "";

                    if (decOldData.Property("activationCode") != null)

                        oldActivationCode = decOldData["activationCode"].ToString();

                    // The existing record is updated only when its activation code equals the
                    // current one, ignoring case and surrounding spaces; otherwise it is saved
                    // back unchanged.
                    if (activationCode.Trim().ToLower().Equals(oldActivationCode.Trim().ToLower()))

                    {

                        string curSoftCodeName = "";

                        if (localJsonResult.Property("softwareCodeName") != null)

                            curSoftCodeName = localJsonResult["softwareCodeName"].ToString().Trim();

                        //将见的授权码重新合并到授权文件中

                        string oldSoftCodeName = "";

                        if (decOldData.Property("softwareCodeName") != null)

                            oldSoftCodeName = decOldData["softwareCodeName"].ToString();

                        // softwareCodeName holds a ';'-separated list, and IndexOf needs an exact,
                        // case-sensitive match, so for example "App" is added to "Tool" as
                        // "Tool;App", while an existing "App" is left alone.
                        var oldNames = oldSoftCodeName.Split(';');

                        int curIndex = Array.IndexOf(oldNames, curSoftCodeName);

                        if (curIndex < 0)

                        {

                            // Remove and Add rebuild the property so the saved JSON holds the
                            // extended list.
                            oldSoftCodeName = oldSoftCodeName + ";" + curSoftCodeName;

                            //重建Json

                            decOldData.Remove("softwareCodeName");

                            decOldData.Add("softwareCodeName", new JValue(oldSoftCodeName));

                        }

                    }



                }

                else {//如果电脑上不存在授权码，直接记录

                    // With no prior licence, the pending request JSON itself, with the decoded end
                    // date added, becomes the licence record.
                    decOldData = localJsonResult;

                    decOldData.Add("limitEndDate", new JValue(newLimitDate));

                }



                //本次授权码离线验证通过，记录加密后的原始授权数据

                string cipherJson = AESHelper.EncodeAES(decOldData.ToString(), AESHelper.key, AESHelper.iv);

                // The record is saved AES-encrypted under the built-in key as conf.lic, replacing
                // any earlier file of that name in the folder.
                bool bSave = TxtHelper.Write(fileFolder + "\\" + licenseFileName, cipherJson);

                if (!bSave)

                    return ReturnInfo(32, "授权码密文记录到本地错误");

                // Status B1 and the fall-through after any status other than the four listed both
                // end in code 0.
                if (authCode.Equals("B1"))

                    return ReturnInfo(0, "激活成功");



            }

            catch (Exception e)

            {

                // The exception message is appended to the returned text, and that text is not
                // escaped.
                return ReturnInfo(33, "授权码激活内部错误:" + e.Message);

            }



            // Reached when the status was not B1 but the save worked.
            return ReturnInfo(0, "激活成功");

        }



        /// <summary>

        /// 解除绑定,用于释放使用激活码，并清除本地授权文件

        /// </summary>

        /// <param name="activeCode">传入的激活码，不可缺失，否则返回错误码：3</param>

        /// <returns></returns>

        public static string Unbind(string activeCode, string softInfo = "default")

        {

            // Unlike Activing, this does not trim the code, and softInfo defaults to "default"
            // when the caller gives none.
            string[] acArr = activeCode.Split('-');

            if (acArr.Length < 4)

                return ReturnInfo(3, "激活码格式错误");

            // Identifiers are sent so the server can find the binding of this code to this device.
            string strLocalMacAddress = GetSystemInfoHelper.GetMacAddress().Trim();

            string strLocalCpuInfo = GetSystemInfoHelper.GetCpuID().Trim();

            string strLocalMotherBoardInfo = GetSystemInfoHelper.GetMotherBoardID().Trim();



            // 填充AES信息

            string strChildJson = "{";

            strChildJson += "\"motherBoardInfo\":\"" + strLocalMotherBoardInfo + "\",";

            strChildJson += "\"cpuInfo\":\"" + strLocalCpuInfo + "\",";

            strChildJson += "\"macInfo\":\"" + strLocalMacAddress + "\",";

            strChildJson += "\"activationCode\":\"" + activeCode + "\",";

            strChildJson += "\"softwareInfo\":\"" + softInfo + "\"";

            strChildJson += "}";



            // The built-in AES key is used here, with no session-key round trip, and the whole
            // ciphertext is URL-encoded instead of only '+' being escaped.
            var encJson = AESHelper.EncodeAES(strChildJson, AESHelper.key, AESHelper.iv);

            encJson = HttpUtility.UrlEncode(encJson, System.Text.Encoding.UTF8);



            // 发送解绑请求

            string httpGetUrl = NetHelper.UnbindFunURL + "?p=" + encJson;

            // An empty reply gives code 34; Unbind has no try block, so unreadable JSON or a
            // missing field throws to the caller.
            string sendData = NetHelper.HttpGet(httpGetUrl);

            if (sendData.Length <= 0)

            {

                return ReturnInfo(34, "取消绑定接口返回数据为空");

            }



            JObject jsonResult = JsonConvert.DeserializeObject<JObject>(sendData);

            string code = jsonResult["code"].ToString();

            string msg = jsonResult["msg"].ToString();

            string result = jsonResult["result"].ToString();



            // A false result with code D1, D3 or D7 maps to a fixed local code; any other failure
            // code goes on to the numeric checks below.
            if (!Convert.ToBoolean(result))

            {

                if (code.Trim().Equals("D1"))

                    return ReturnInfo(8, "AES解密失败");

                else if (code.Trim().Equals("D3"))

                    return ReturnInfo(10, "激活码不存在");

                else if (code.Trim().Equals("D7"))

                    return ReturnInfo(14, "激活码未绑定该设备");

            }



            // Convert.ToInt32 throws FormatException for any non-numeric code not handled above,
            // for example a letter code with no mapping.
            if (Convert.ToInt32(code) == 10000)

            {//取消绑定成功

                //清空授权文件缓存

                ClearCache(activeCode);

                return ReturnInfo(35, "解除绑定成功");

            }



            // Other numeric codes are passed through with the server's own message.
            return ReturnInfo(Convert.ToInt32(code), msg);

        }





        /// <summary>
        /// Moves a conf.lic and conf.key found directly in the application data folder into the
        /// folder for their activation code, the layout CheckLocalLicense expects; any exception
        /// ends it silently so the check continues.
        /// </summary>
        private static void Adapt_Old_Data()

        {

            try {

                string licFileName = "";

                string priFileName = "";



                // GetFilesByDirectory lists only the top level of the folder, not subfolders.
                List<String> licFileFullNameList = GetFilesByDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

                foreach (String licFileNameStr in licFileFullNameList)

                {

                    string currFileName = Path.GetFileName(licFileNameStr);

                    if (currFileName.Equals("conf.lic"))

                        licFileName = licFileNameStr;

                    if (currFileName.Equals("conf.key"))

                        priFileName = licFileNameStr;



                    // The scan ends as soon as both files have been found.
                    if (File.Exists(licFileName) && File.Exists(priFileName)) {

                        break;

                    }

                }



                string strCiphertext = TxtHelper.Read(licFileName);

                if (strCiphertext.Trim().Length <= 0)

                    return;

                string strJson = "";



                // Without a key file, the licence is taken as AES-encrypted under the built-in
                // key; with one, as RSA.
                if (!File.Exists(priFileName))

                    strJson = AESHelper.DecodeAES(strCiphertext, AESHelper.key, AESHelper.iv);

                else

                    strJson = RSAHelper.PubKeyDecrypt(priFileName, strCiphertext);



                JObject jsonResult = JsonConvert.DeserializeObject<JObject>(strJson);

                string activationCode = "";

                if (jsonResult.Property("activationCode") != null)

                    activationCode = jsonResult["activationCode"].ToString();



                // The files are moved, not copied, so later calls no longer find them in the old
                // place; if the target already holds a file of that name, File.Move throws and the
                // exception is swallowed.
                string svFolder = GenerateFolderByAC(activationCode);

                File.Move(licFileName, svFolder + "\\" + Path.GetFileName(licFileName));

                File.Move(priFileName, svFolder + "\\" + Path.GetFileName(priFileName));





            } catch (Exception) {



            }



        }

        /// <summary>

        /// 检测软件授权

        /// </summary>

        /// <returns></returns>

        private static string Pri_Check(string json)

        {

            //以下为公共私有逻辑

            //1、检测AES接口

            aes_secretKey_web = "";

            // Both session-key fields are cleared before the fetch, so a failed fetch cannot leave
            // a key from an earlier call in use.
            aes_offset_web = "";

            // Pri_GetAES returns a ReturnInfo string; its single-quoted JSON form parses with
            // JsonConvert, which accepts single quotes.
            string httpGetAES = Pri_GetAES();

            // Code 0 means the key and offset fields are now set; any other result string is
            // returned to the caller unchanged, and no request is sent.
            JObject jsonResultAES = JsonConvert.DeserializeObject<JObject>(httpGetAES);

            int aesCode = -1;

            if (jsonResultAES.Property("code") != null)

                aesCode = Convert.ToInt32(jsonResultAES["code"].ToString());

            if (aesCode != 0)

            {

                // The AES step must come first, because the request below is encrypted with the
                // key it stores.
                return httpGetAES;

            }

            //2、检测RSA接口

            rsa_publicKey = "";

            // The RSA public key must be stored before the reply ciphertext can be decrypted at
            // the next step.
            string httpGetRSA = Pri_GetRSA();

            JObject jsonResultRSA = JsonConvert.DeserializeObject<JObject>(httpGetRSA);

            int rsaCode = -1;

            if (jsonResultRSA.Property("code") != null)

                rsaCode = Convert.ToInt32(jsonResultRSA["code"].ToString());

            if (rsaCode != 0)

            {

                return httpGetRSA;

            }



            //3、检测授权接口

            var ciphertext = AESHelper.EncodeAES(json, aes_secretKey_web, aes_offset_web);

            // Only '+' is escaped, as in Activing, so that the Base64 text survives in the query
            // string.
            ciphertext = ciphertext.Replace("+", "%2B");



            // The request carries only the p parameter, not the t online flag that the activation
            // URL adds.
            var httpGetResult = NetHelper.HttpGet(NetHelper.CheckFunURL + "?p=" + ciphertext);



            if (httpGetResult.Length <= 0)

            {

                return ReturnInfo(37, "服务端检测授权接口返回数据为空");

            }

            string activationCode = "";

            try

            {

                JObject jsonResultActive = JsonConvert.DeserializeObject<JObject>(httpGetResult);

                string code = "";

                if (jsonResultActive.Property("code") != null)

                    code = jsonResultActive["code"].ToString();



                //C2 超出激活数量

                //D1 AES解密失败

                //D2 激活码不合法

                //D3 激活码不存在

                //D4 激活码绑定失败

                //D5 RSA加密失败

                //D6 激活码超过有效期

                //D7 激活码未绑定该设备

                if (code.Trim().Equals("D1"))

                    return ReturnInfo(8, "AES解密失败");

                else if (code.Trim().Equals("D5"))

                    return ReturnInfo(12, "RSA加密失败");

                // Only D1, D5 and D8 are mapped; any other code falls through to the ciphertext
                // read, and a reply without ciphertext throws and is reported as code 39.
                if (code.Trim().Equals("D8"))

                    return ReturnInfo(38, "当前设备未激活");



                // The reply's ciphertext is kept as received so it can be written to disk
                // unchanged below.
                string respCiphertext = jsonResultActive["ciphertext"].ToString();

                // The session RSA public key decrypts the server's record; any failure here lands
                // in the catch.
                string strJson = RSAHelper.PubKeyDecrypt(rsa_publicKey, respCiphertext);

                JObject jsonResult = JsonConvert.DeserializeObject<JObject>(strJson);



                if (jsonResult.Property("activationCode") != null)

                    activationCode = jsonResult["activationCode"].ToString();



                string cpuInfo = "";

                if (jsonResult.Property("cpuInfo") != null)

                    cpuInfo = jsonResult["cpuInfo"].ToString();

                string macInfo = "";

                if (jsonResult.Property("macInfo") != null)

                    macInfo = jsonResult["macInfo"].ToString();

                string motherBoardInfo = "";

                if (jsonResult.Property("motherBoardInfo") != null)

                    motherBoardInfo = jsonResult["motherBoardInfo"].ToString();



                //软件明文信息

                string softwareCodeName = "";

                if (jsonResult.Property("softwareCodeName") != null)

                    softwareCodeName = jsonResult["softwareCodeName"].ToString();

                //公司明文信息

                string companyCodeName = "";

                if (jsonResult.Property("companyCodeName") != null)

                    companyCodeName = jsonResult["companyCodeName"].ToString();



                //授权到期日期

                string limitEndDate = "";

                if (jsonResult.Property("limitEndDate") != null)

                    limitEndDate = jsonResult["limitEndDate"].ToString();



                //检测授权是否过期

                bool bFlag = CheckData(DateTime.Now.ToString("yyyy-MM-dd"), limitEndDate) > 1;

                // Uses the same rule as the local check: expired once today is more than one day
                // past limitEndDate. An empty date makes Convert.ToDateTime throw, giving code 39.
                if (bFlag)

                {

                    return ReturnInfo(2, "激活码超出有效期");

                }



                //重写写授权文件

                string fileFolder = GenerateFolderByAC(activationCode);

                // Writes the RSA pair into the activation-code folder, so the next
                // CheckLocalLicense reads the same record offline; the Write results are not
                // checked.
                TxtHelper.Write(fileFolder + "\\" + licenseFileName, respCiphertext);

                TxtHelper.Write(fileFolder + "\\" + publicKeyFileName, rsa_publicKey);



            }

            catch (Exception e)

            {

                // Parse and decrypt errors are reported with the exception message attached.
                return ReturnInfo(39, "解析服务端检测授权接口数据错误：" + e.Message);

            }



            // Success returns the activation code that the server sent back.
            return ReturnInfo(0, activationCode);

        }



        /// <summary>
        /// Session key and offset set by Pri_GetAES and used once by the following encode step in
        /// Pri_Check or Pri_Activing.
        /// </summary>
        private static string aes_secretKey_web = "";

        private static string aes_offset_web = "";

        /// <summary>
        /// Posts a voucher, requires code "10000" and reads the nested JSON in "data"; the server
        /// must echo the same voucher for the key to be accepted.
        /// </summary>
        private static string Pri_GetAES() {

            string voucher = "";

            // The voucher sent is the empty string, so only an empty returned voucher passes the
            // check below.
            var aesGetResult = NetHelper.HttpPost(NetHelper.GetAESFunURL, "{\"voucher\":\"" + voucher + "\"}").Trim();



            if (aesGetResult.Length <= 0)

                return ReturnInfo(15, "AES接口返回数据为空");



            //code:10000 获取成功

            //code:1 获取失败

            //返回{'code':'1','msg':'未知错误'}

            try

            {

                JObject jsonResult = JsonConvert.DeserializeObject<JObject>(aesGetResult);



                string code = jsonResult["code"].ToString();

                string result = jsonResult["result"].ToString();

                string msg = jsonResult["msg"].ToString();

                string data = jsonResult["data"].ToString();

                if (!code.Trim().Equals("10000"))

                    return ReturnInfo(16, "获取AES接口返回错误码为" + code);



                // "data" is itself JSON text inside the outer reply, so it is parsed a second
                // time.
                JObject jsonDataResult = JsonConvert.DeserializeObject<JObject>(data);

                string retVoucher = jsonDataResult["voucher"].ToString();

                aes_secretKey_web = jsonDataResult["secretKey"].ToString();

                aes_offset_web = jsonDataResult["offset"].ToString();

                // The key and offset are already stored before this check, so a voucher mismatch
                // returns code 17 with the fields still set.
                if (!retVoucher.Equals(voucher))

                    return ReturnInfo(17, "AES凭证错误");



            }

            catch (Exception ex)

            {

                return ReturnInfo(18, "解析AES发生错误：" + ex.Message);

            }





            return ReturnInfo(0, "获取AES成功");

        }



        private static string rsa_publicKey = "";



        /// <summary>
        /// Same protocol as Pri_GetAES, but without an empty-reply check: an empty reply parses to
        /// null, the indexer then throws, and the catch returns code 21.
        /// </summary>
        private static string Pri_GetRSA() {

            string voucher = "";

            var rsaGetResult = NetHelper.HttpPost(NetHelper.GetRSAPKFunURL, "{\"voucher\":\"" + voucher + "\"}").Trim();



            string retPublicKey = "";

            //code:10000 获取成功

            //code:1 获取失败

            //返回{'code':'1','msg':'未知错误'}

            try

            {

                JObject jsonResult = JsonConvert.DeserializeObject<JObject>(rsaGetResult);



                string code = jsonResult["code"].ToString();

                if (!code.Trim().Equals("10000"))

                {

                    return ReturnInfo(19, "获取RSA接口返回错误码为" + code);

                }

                string result = jsonResult["result"].ToString();

                string msg = jsonResult["msg"].ToString();

                string data = jsonResult["data"].ToString();

                JObject jsonDataResult = JsonConvert.DeserializeObject<JObject>(data);

                string retVoucher = jsonDataResult["voucher"].ToString();

                retPublicKey = jsonDataResult["publicKey"].ToString();

                if (!retVoucher.Equals(voucher))

                {

                    return ReturnInfo(20, "RSA凭证错误");

                }



                // The server key is converted by RSAHelper.JavaPubKey2Net and stored only after
                // the code and voucher checks pass, so every failure leaves rsa_publicKey empty,
                // as cleared by the caller.
                string dotnetPubKey = RSAHelper.JavaPubKey2Net(retPublicKey);

                rsa_publicKey = dotnetPubKey;





            }

            catch (Exception ex)

            {

                return ReturnInfo(21, "解析RSA发生错误：" + ex.Message);

            }

            return ReturnInfo(0, "获取RSA成功");

        }



        /// <summary>

        /// 激活授权

        /// </summary>

        /// <returns></returns>

        private static string Pri_Activing(string activeCode, string json)

        {

            // Repeats the format check from Activing because the same split rule applies to direct
            // calls.
            activeCode = activeCode.Trim();

            string[] acArr = activeCode.Split('-');

            if (acArr.Length < 4)

                return ReturnInfo(3, "激活码格式错误");



            //1、检测AES接口

            aes_secretKey_web = "";

            aes_offset_web = "";

            string httpGetAES = Pri_GetAES();

            JObject jsonResultAES = JsonConvert.DeserializeObject<JObject>(httpGetAES);

            int aesCode = -1;

            if (jsonResultAES.Property("code") != null)

                aesCode = Convert.ToInt32(jsonResultAES["code"].ToString());

            if (aesCode != 0)

            {

                return httpGetAES;

            }

            //2、检测RSA接口

            rsa_publicKey = "";

            string httpGetRSA = Pri_GetRSA();

            JObject jsonResultRSA = JsonConvert.DeserializeObject<JObject>(httpGetRSA);

            // Reads "code" without a Property check; every ReturnInfo string includes it.
            int rsaCode = Convert.ToInt32(jsonResultRSA["code"].ToString());

            if (rsaCode != 0)

            {

                return httpGetRSA;

            }



            //3、激活接口

            var ciphertext = AESHelper.EncodeAES(json, aes_secretKey_web, aes_offset_web);

            ciphertext = ciphertext.Replace("+", "%2B");



            // The t parameter passes the shared online flag, 0 on this path because Activing calls
            // here only when online.
            var httpGetResult = NetHelper.HttpGet(NetHelper.ActiveFunURL + "?p=" + ciphertext + "&t=" + nIsOnline);

            if (httpGetResult.Length <= 0)

            {

                return ReturnInfo(22, "激活接口返回数据为空");

            }

            try

            {

                JObject jsonResultActive = JsonConvert.DeserializeObject<JObject>(httpGetResult);

                string code = jsonResultActive["code"].ToString();



                //C2 超出激活数量

                //D1 AES解密失败

                //D2 激活码不合法

                //D3 激活码不存在

                //D4 激活码绑定失败

                //D5 RSA加密失败

                //D6 激活码超过有效期

                //D7 激活码未绑定该设备

                if (code.Trim().Equals("C2"))

                    return ReturnInfo(7, "超出激活数量");

                else if (code.Trim().Equals("D1"))

                    return ReturnInfo(8, "AES解密失败");

                else if (code.Trim().Equals("D2"))

                    return ReturnInfo(9, "激活码不合法");

                else if (code.Trim().Equals("D3"))

                    return ReturnInfo(10, "激活码不存在");

                else if (code.Trim().Equals("D4"))

                    return ReturnInfo(11, "激活码绑定失败");

                else if (code.Trim().Equals("D5"))

                    return ReturnInfo(12, "RSA加密失败");

                else if (code.Trim().Equals("D6"))

                    return ReturnInfo(13, "激活码超过有效期");

                else if (code.Trim().Equals("D7"))

                    return ReturnInfo(14, "激活码未绑定该设备");

                else if (code.Trim().Equals("D8"))

                    return ReturnInfo(13, "当前设备未激活");

                else if (code.Trim().Equals("D9"))

                    return ReturnInfo(14, "激活码未绑定该设备");



                // Reached only when the code is not one of the listed failure codes; a missing
                // ciphertext throws and becomes code 24.
                string respCiphertext = jsonResultActive["ciphertext"].ToString();

                string strJson = RSAHelper.PubKeyDecrypt(rsa_publicKey, respCiphertext);

                JObject jsonResult = JsonConvert.DeserializeObject<JObject>(strJson);



                //激活码验证

                string curActivationcode = "";

                if (jsonResult.Property("activationCode") != null)

                    curActivationcode = jsonResult["activationCode"].ToString();



                //主板机器码、CPU机器码、MAC地址

                string cpuInfo = "";

                if (jsonResult.Property("cpuInfo") != null)

                    cpuInfo = jsonResult["cpuInfo"].ToString();

                string macInfo = "";

                if (jsonResult.Property("macInfo") != null)

                    macInfo = jsonResult["macInfo"].ToString();

                string motherBoardInfo = "";

                if (jsonResult.Property("motherBoardInfo") != null)

                    motherBoardInfo = jsonResult["motherBoardInfo"].ToString();



                //软件明文信息

                string softwareCodeName = "";

                if (jsonResult.Property("softwareCodeName") != null)

                    softwareCodeName = jsonResult["softwareCodeName"].ToString();

                //公司明文信息

                string companyCodeName = "";

                if (jsonResult.Property("companyCodeName") != null)

                    companyCodeName = jsonResult["companyCodeName"].ToString();



                //授权到期日期

                string limitEndDate = "";

                if (jsonResult.Property("limitEndDate") != null)

                    limitEndDate = jsonResult["limitEndDate"].ToString();



                // Exact, case-sensitive comparison with the trimmed code the caller gave, so a
                // server record for a different code is not saved.
                if (!curActivationcode.Equals(activeCode))

                {

                    return ReturnInfo(23, "服务器返回激活码与本地不匹配");

                }



                //写授权文件

                string fileFolder = GenerateFolderByAC(activeCode);

                // The same file layout as Pri_Check, so CheckLocalLicense decrypts it through the
                // RSA branch.
                TxtHelper.Write(fileFolder + "\\" + licenseFileName, respCiphertext);

                TxtHelper.Write(fileFolder + "\\" + publicKeyFileName, rsa_publicKey);



            }

            catch (Exception e)

            {

                return ReturnInfo(24, "解析激活接口数据错误：" + e.Message);

            }



            return ReturnInfo(0, "激活成功");

        }



        /// <summary>
        /// Deletes the activation code's folder and everything in it; any error, such as a file in
        /// use, is swallowed, so Unbind still reports success.
        /// </summary>
        private static void ClearCache(string activeCode) {

            try

            {

                string fileFolder = GenerateFolderByAC(activeCode);

                // GenerateFolderByAC creates the folder first if it is missing, so the delete
                // always has a target.
                DirectoryInfo direct = new DirectoryInfo(fileFolder);

                direct.Delete(true);

            }

            catch (Exception) {



            }



        }

        //按激活码生成存储目录

        private static string GenerateFolderByAC(string activeCode) {

            // Creates the root folder and the per-code subfolder on demand, so callers may list or
            // write files there straight away.
            if (!Directory.Exists(licenseFolder))

            {

                Directory.CreateDirectory(licenseFolder);

            }



            // The activation code is used directly as the folder name, so an empty code gives the
            // root folder itself.
            string strPath = licenseFolder + @"\" + activeCode;

            //判断是否存在

            if (!Directory.Exists(strPath))

            {

                Directory.CreateDirectory(strPath);

            }



            return strPath;

        }



        /// <summary>

        /// 计算日期

        /// </summary>

        /// <param name="newDate">例如:2022-01-25</param>

        /// <param name="oldDate">例如:2022-01-25</param>

        /// <returns></returns>
        // 计算输入日期与授权到期日期之间的天数差异
        private static int CheckData(string newDate, string oldDate)
        {
            //计算日期

            DateTime dt1 = Convert.ToDateTime(newDate); //起始时间

            // Both strings are parsed with the current culture, and an empty or unreadable string
            // throws FormatException. TimeSpan.Days truncates toward zero, so two days after
            // oldDate returns 2, the day itself returns 0, and dates before it return negatives.
            DateTime dt2 = Convert.ToDateTime(oldDate);//截止时间

            TimeSpan ts = dt1 - dt2; //时间差的计算十分简单，两者直接相减即可，得到一个timespan对象

            var days = ts.Days; //要获取整天数，直接调timespan的“天”属性即可。

            return days;

        }



        private static string ReturnInfo(int code, string msg)

        {

            // The message is inserted without escaping, so a quote in msg yields text that JSON
            // parsers reject; the single-quoted form parses with Newtonsoft.Json.
            var sRetMessage = "{'code':'" + code + "','msg':'" + msg + "'}";

            return sRetMessage;

        }



        private static string GenerateRandom() {

            // Character codes stored as ints and cast back to char when appended; the result has
            // the form "XXXX-XXXX", for example "7KQ2-AX0P".
            int[] numArr = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };



            StringBuilder sb = new StringBuilder(numArr.Length - 1);

            System.Security.Cryptography.RNGCryptoServiceProvider Rnd = new System.Security.Cryptography.RNGCryptoServiceProvider();



            // NextRandom is given numArr.Length - 1 as its bound, so indices run from 0 to Length
            // - 2.
            for (int i = 0; i < 4; i++)  // 指定需要取出的随机个数

            {

                sb.Append((char)numArr[NextRandom(Rnd, numArr.Length - 1)]);

            }



            sb.Append('-');

            for (int i = 0; i < 4; i++)  // 指定需要取出的随机个数

            {

                sb.Append((char)numArr[NextRandom(Rnd, numArr.Length - 1)]);

            }

            return sb.ToString();



        }



        private static int NextRandom(System.Security.Cryptography.RNGCryptoServiceProvider rng, int max)

        {

            byte[] buffer = new byte[4];

            rng.GetBytes(buffer);

            // Four random bytes read as an unsigned int, reduced modulo max, give a value from 0
            // to max - 1; a max of 0 throws DivideByZeroException.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);

        }



        private static string GetDateString(string str)

        {



            // Position in each table plus one gives the day or month number: day characters run
            // '1'-'9' and then letters without 'I' and 'O', so 'A' is 10; month 'A', 'B', 'C' are
            // 10, 11, 12.
            int[] day = { '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X' };

            int[] month = { '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C' };



            // Characters 0, 1 and 2-3 hold day, month and a two-digit year, and "20" is prefixed;
            // an input shorter than four characters throws, which ActivingOffline catches.
            string year = str.Substring(2, 2);

            string strMonth = str.Substring(1, 1);

            string strDay = str.Substring(0, 1);



            year =  "20" + year;



            // A character with no table entry is left as it is, so the returned string then fails
            // to parse in CheckData; numbers are not zero-padded, which Convert.ToDateTime
            // accepts.
            for (int i = 0; i < month.Length; i++)

            {

                if (strMonth.Equals(((char)month[i]).ToString()))

                {

                    strMonth = (i + 1).ToString();

                    break;

                }

            }



            for (int i = 0; i < day.Length; i++)

            {

                if (strDay.ToString().Trim().Equals(((char)day[i]).ToString().Trim()))

                {

                    strDay = (i + 1).ToString();

                    break;

                }

            }



            return year + "-" + strMonth + "-" + strDay;

        }



        /// <summary>
        /// Shared by GetDirectories and CheckLocalLicense; it has to be cleared before each scan
        /// because entries build up across calls.
        /// </summary>
        static List<String> licFileDirectoryList = new List<string>();

        //列表目录

        private static void GetDirectories(string path)

        {

            DirectoryInfo dirInfo = new DirectoryInfo(path);



            // A missing folder adds nothing and does not throw.
            if (!dirInfo.Exists)

                return;



            DirectoryInfo[] dirs = dirInfo.GetDirectories();

            try

            {

                // Sorts subfolders by natural name order; a failure is ignored and the scan goes
                // on.
                IComparer comparer = new FileComparer();

                Array.Sort(dirs, comparer);

            }

            catch

            {



            }



            // Each folder is added before its children, giving a depth-first, parent-first order.
            foreach (DirectoryInfo dir in dirs)

            {

                licFileDirectoryList.Add(dir.FullName);

                GetDirectories(dir.FullName);

            }





        }



        //读取文件

        private static List<String> GetFilesByDirectory(string path)

        {

            // The folder must exist, because GetFiles throws on a missing folder; callers pass
            // folders from GenerateFolderByAC or the directory scan.
            List<String> licFileNames = new List<string>();



            DirectoryInfo dirInfo = new DirectoryInfo(path);

            // Only files directly in this folder are listed, not those in subfolders.
            FileInfo[] files = dirInfo.GetFiles();

            try {



                IComparer comparer = new FileComparer();

                Array.Sort(files, comparer);



            } catch {



            }



            foreach (FileInfo file in files) {

                licFileNames.Add(file.FullName);

            }



            return licFileNames;

        }



    }



    // 调用 Window 内部函数 StrCmpLogicalW 进行字符串按照 Num 排序

    // 此段代码只在 Windows 系统上可用

    public class FileComparer : IComparer

    {

        /// <summary>
        /// Shlwapi's StrCmpLogicalW compares digit runs by value, so "file2" sorts before "file10".
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]

        private static extern int StrCmpLogicalW(string param1, string param2);



        /// <summary>
        /// Nulls sort first and two nulls count as equal; otherwise the ToString() text of the
        /// DirectoryInfo or FileInfo objects is compared.
        /// </summary>
        public int Compare(object name1, object name2)

        {

            if (name1 == null && null == name2) // 如果两个都是NULL

            {

                return 0;

            }

            else if (null == name1)

            {

                return -1;

            }

            else if (null == name2)

            {

                return 1;

            }

            else

                return StrCmpLogicalW(name1.ToString(), name2.ToString());



        }



    }



}
