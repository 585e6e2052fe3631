/*
 * Reads and rewrites small text files, turning every exception into an empty string or false. Read
 * returns the whole file with spaces, tabs and line breaks stripped, while Write empties an
 * existing file through ClearTxt (deleting it if that fails) and then appends the message and a
 * newline, so the file ends up holding just that message.
 */
using System;
using System.Text;
using System.IO;

namespace LicenseOnline_Lib
{
    class TxtHelper
    {
        public static string Read(string path)
        {
            try
            {
                if (File.Exists(path))//判断此文件是否存在
                {
                    string result = File.ReadAllText(path);//读取txt文本中的所有内容
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(result);//用新的utf-8格式进行编码
                    result = System.Text.Encoding.UTF8.GetString(data);//并用utf-8的格式依照编码顺序读取
                    // For example "ab c\r\n" becomes "abc", so spaces inside the content are lost
                    // too.
                    result = result.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "");
                    return result;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }

        }
        public static bool Write(string path, string msg)
        {
            try
            {
                if (File.Exists(path))//判断此文件是否存在
                {
                    if (!ClearTxt(path))//清空txt文本
                    {
                        File.Delete(path);//直接删除此文件
                    }
                }
                // Append mode adds nothing old here because the file was just emptied or deleted,
                // and a missing file is created.
                StreamWriter sw = new StreamWriter(path, true);
                sw.WriteLine(msg);//写入新的txt内容
                sw.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static bool ClearTxt(string txtPath)
        {
            try
            {
                // OpenOrCreate makes a missing path become an empty file, and the call still
                // returns true.
                FileStream fs = File.Open(txtPath, FileMode.OpenOrCreate, FileAccess.Write);
                fs.Seek(0, SeekOrigin.Begin);
                fs.SetLength(0);//将txt内容清空
                fs.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
