/*
 * Keeps a line-based text store in ItemExcuted.txt under the application startup folder. Values
 * are appended one line at a time, read back as a list of non-blank lines, or the file is deleted
 * to start over. Every method swallows I/O exceptions, so errors stay silent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 这个类的作用主要有三个
    /// 1：删除已在本机存在的Txt文件
    /// 2：将值写入到本地路径下的Txt文件中
    /// 3：读取本地文件夹中的Txt文件
    /// 读写的个数不限制
    /// </summary>
    public static  class TxtFile
    {
        /// <summary>
        /// 暂存文件的路径
        /// </summary>
       public static string path = Path.Combine(Application.StartupPath.ToString(), "ItemExcuted.txt");

        /// <summary>
        ///删除本地路径下的Txt文件
        /// </summary>
       public static void TxtDelete()
       {
            try
            {
               // Deleting is attempted only when the file exists.
               if (File.Exists(path))
               {
                 File.Delete(path);
               }
            }  
          catch
            {
              //报删除文件异常
            }
      }

        /// <summary>
        ///将值写入到Txt文档中
        /// </summary>
        /// <param name="Value"></param>
        public static void TxtWriteValue(string Value)
        {
            string url = path;
            // An empty string is not written, so blank entries are never added by this method.
            if (Value !="")
            {
                try
                {
                    FileInfo info = new FileInfo(url);
                    // The first write creates the file and later writes append, so each call adds
                    // exactly one line.
                    if (!info.Exists)
                    {
                        using (StreamWriter writer = info.CreateText())
                        {
                            writer.WriteLine(Value);
                            writer.Close();
                        }
                    }
                    else
                    {
                        using (StreamWriter writer = info.AppendText())
                        {
                            writer.WriteLine(Value);
                            writer.Close();
                        }
                    }
                }
           
                catch (Exception)
                {
                    //报写入异常
                }
            }
        }

        /// <summary>
        /// 由于使用索引完成质检之后，记录现将检查项写进本地Txt暂存，把读出来的集合返回进行处理
        /// </summary>
        /// <returns></returns>
        public static List<string> TxtReadValue()
        {
            string url = path;
            List<string> str = new List<string>();
            try
            {
                StreamReader reader = new StreamReader(url);
                string content = "";
                // ReadLine returns null at end of file, which ends the loop. Blank lines are
                // dropped, e.g. lines "a", "", "b" give ["a", "b"].
                while (content != null)
                {
                    content = reader.ReadLine();
                    if (!string.IsNullOrEmpty(content))
                    {
                        str.Add(content);
                    }
                }
                reader.Close();
                return str;
            }
            catch
            {
                //读取文件异常
            }
            // If the file is missing or cannot be read, the empty list is returned.
            return str;
        }
        
    }
}
