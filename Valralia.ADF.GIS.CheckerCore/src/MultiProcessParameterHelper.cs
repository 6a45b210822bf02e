/*
 * Moves a MultiProcessParameter between processes as one line of text. The master process ID, the
 * catalog flag, the current count and the total count come first in that fixed order, followed by
 * one field per task path, all joined with SperatorChar; spaces inside paths become
 * SpaceReplaceChar so the text has no spaces. TranslateString2Parameter reverses this, and the two
 * file methods write and read that single line. The field order in the two translate methods must
 * stay matched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valralia.ADF.MIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 多进程参数与字符串、文件之间的转换
    /// </summary>
    public class MultiProcessParameterHelper
    {
        /// <summary>
        /// 参数之间的分隔符
        /// </summary>
        public static readonly char SperatorChar = '▓';

        /// <summary>
        /// 任务路径中空格的替代符
        /// </summary>
        public static readonly char SpaceReplaceChar = '♂';

        /// <summary>
        /// 将参数对象转换为字符串
        /// </summary>
        public static string TranslateParameterClass2String(MultiProcessParameter parameter)
        {
            if (parameter == null)
                return null;

            // Field order here is the order TranslateString2Parameter parses by index: 0 ID, 1
            // flag, 2 current, 3 total, 4 and later paths.
            string result = parameter.MasterControlProcessID.ToString();
            result = result + SperatorChar.ToString() + parameter.IsCheckCatalog.ToString();
            result = result + SperatorChar.ToString() + parameter.CurrentCount.ToString();
            result = result + SperatorChar.ToString() + parameter.AllCount.ToString();
            if (parameter.TaskPathList != null)
            {
                foreach (string taskPath in parameter.TaskPathList)
                {
                    // A path that already contains SpaceReplaceChar will come back with a space
                    // there, since the reverse step cannot tell the two apart.
                    string path = taskPath.Replace(' ', SpaceReplaceChar);
                    result = result + SperatorChar.ToString() + path;
                }
            }
            return result;
        }

        /// <summary>
        /// 将字符串转换为参数对象
        /// </summary>
        public static MultiProcessParameter TranslateString2Parameter(string str)
        {
            // The replacement is done before splitting, so every SpaceReplaceChar anywhere in the
            // line becomes a space.
            str = str.Replace(SpaceReplaceChar, ' ');
            string[] parts = str.Split(new char[] { SperatorChar });
            MultiProcessParameter parameter = null;
            if (parts != null)
            {
                // With fewer than four fields, or text that does not parse, int.Parse/bool.Parse
                // or the index throws; nothing is caught here.
                int masterControlProcessID = int.Parse(parts[0]);
                bool isCheckCatalog = bool.Parse(parts[1]);
                int currentCount = int.Parse(parts[2]);
                int allCount = int.Parse(parts[3]);
                IList<string> taskPathList = null;
                if (parts.Length > 0)
                {
                    taskPathList = new List<string>();
                    // Example: "12▓True▓3▓10▓C:\a♂b" gives ID 12, flag true, 3 of 10, and one path
                    // "C:\a b". With no path fields the list is empty, not null, so a null
                    // TaskPathList comes back as an empty list.
                    for (int i = 4; i < parts.Length; i++)
                    {
                        taskPathList.Add(parts[i]);
                    }
                }
                parameter = new MultiProcessParameter(masterControlProcessID, taskPathList, isCheckCatalog, currentCount, allCount);
            }
            return parameter;
        }

        /// <summary>
        /// 将参数对象写入文件
        /// </summary>
        public static void PersistParameterClass2File(MultiProcessParameter parameter, string filePath)
        {
            // The old file is deleted first, so the append-mode writer below effectively writes a
            // fresh one-line file.
            if (File.Exists(filePath))
                File.Delete(filePath);

            string folder = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            using (StreamWriter writer = new StreamWriter(filePath, true))
            {
                writer.AutoFlush = true;
                writer.WriteLine(TranslateParameterClass2String(parameter));
            }
        }

        /// <summary>
        /// 从文件读取参数对象
        /// </summary>
        public static MultiProcessParameter TranslateFile2Parameter(string filePath)
        {
            MultiProcessParameter parameter = null;
            using (StreamReader reader = new StreamReader(filePath))
            {
                string content = reader.ReadToEnd();
                // WriteLine ends the line with "\r\n", so trimming '\n' and then '\r' strips it;
                // otherwise the last path would keep the line break.
                string text = content.TrimEnd(new char[] { '\n' });
                text = text.TrimEnd(new char[] { '\r' });
                parameter = TranslateString2Parameter(text);
            }
            return parameter;
        }

        /// <summary>
        /// 写日志
        /// </summary>
        public static void WriteLog(string msg)
        {
            // Only the file is created here, not the log folder, so File.Create throws
            // DirectoryNotFoundException if the folder is missing.
            string logPath = SystemPathUtility.AppRootFolder + "\\log\\log.txt";
            if (!File.Exists(logPath))
                File.Create(logPath).Dispose();

            using (StreamWriter writer = new StreamWriter(logPath, true))
            {
                writer.AutoFlush = true;
                writer.WriteLine(msg.ToCharArray());
            }
        }
    }
}
