/*
 * Reads control points from a text file that holds one record per line, with tokens separated by
 * spaces or tabs. A caller sets the path through the constructor or FileFullName, calls Open, then
 * calls NextPoint repeatedly until it returns null, and finally calls Close. The StreamReader
 * opened by Open is the state shared by all three methods. NextPoint skips lines it cannot turn
 * into a point and moves on to the next line.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore.UIEditor.TypeConverter;

namespace Valralia.ADF.GIS.CheckerCore
{    
    /// <summary>
    /// 控制点配置文件
    /// </summary>
    [TypeConverter(typeof(ControlPointConfigFileConverter))]
    [Editor(typeof(Valralia.ADF.GIS.CheckerCore.UIEditor.TypeEditor.ControlPointConfigFileUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Serializable]
    public class ControlPointConfigFile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ControlPointConfigFile()
        { 
        }

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="fileFullName"></param>
        public ControlPointConfigFile(string fileFullName)
        {
            _fileFullName = fileFullName;
        }

        /// <summary>
        /// 检查文件内容是否有效
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        public static bool ValidateFileContent(string fileFullName)
        {
            // Only checks that a file exists at the path; the file's content is not read.
            return File.Exists(fileFullName);
        }

        /// <summary>
        /// Runs of spaces or tabs make Split return empty entries, which NextPoint drops before
        /// counting tokens.
        /// </summary>
        private readonly char[] _SplitChar = new char[] { ' ', '\t' };
        /// <summary>
        /// 文件全名
        /// </summary>
        private string _fileFullName = string.Empty;
        /// <summary>
        /// 文件全名
        /// </summary>
        public string FileFullName
        {
            get { return _fileFullName; }
            set { _fileFullName = value; }
        }

        /// <summary>
        /// 文字输入流
        /// </summary>
        private StreamReader _reader = null;
        /// <summary>
        /// 打开控制点配置文件
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // Releases any reader left from an earlier Open, so opening twice does not keep the
            // first stream open.
            this.Close();

            if (File.Exists(_fileFullName))
            {
                _reader = new StreamReader(_fileFullName);

                return true;
            }

            // No reader is created when the file is missing.
            return false;
        }

        /// <summary>
        /// 关闭控制点配置文件
        /// </summary>
        public void Close()
        {
            if (_reader != null)
            {
                _reader.Close();
                _reader.Dispose();
            }
        }

        /// <summary>
        /// 获取下一个控制点
        /// </summary>
        /// <returns></returns>
        public ControlPointProperty NextPoint()
        {
            // Returns null when no reader was ever opened or every line has been read, which ends
            // the caller's loop.
            if (_reader == null || _reader.EndOfStream)
            {
                return null;
            }

            string line = _reader.ReadLine();
            // For example, "A01  B 100.5\t200.25" splits into "A01", "", "B", "100.5" and
            // "200.25"; the empty entry is dropped, leaving four tokens.
            string[] lineContent = line.Split(_SplitChar);

            List<string> filterContent = new List<string>();
            foreach (var content in lineContent)
            {
                if (string.IsNullOrEmpty(content))
                {
                    continue;
                }

                filterContent.Add(content);
            }

            // Tokens are read in the order GB code, field value, X, Y and an optional Z. Tokens
            // past the fifth are ignored, and Z stays 0.0 when a line has only four.
            if (filterContent.Count >= 4)
            {
                try
                {
                    ControlPointProperty controlPoint = new ControlPointProperty();
                    controlPoint.GBCode = filterContent[0];
                    controlPoint.FieldValue = filterContent[1];
                    // double.Parse uses the current thread culture, so the expected decimal
                    // separator follows that culture.
                    controlPoint.X = double.Parse(filterContent[2]);
                    controlPoint.Y = double.Parse(filterContent[3]);
                    
                    if (filterContent.Count >= 5)
                    {
                        controlPoint.Z = double.Parse(filterContent[4]);
                    }

                    return controlPoint;
                }
                catch (Exception ex)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);

                    // A parse failure is logged, and the method returns the result of reading the
                    // following line; each skipped line adds one nested call.
                    return this.NextPoint();
                }
            }
            else
            {
                // Lines with fewer than four tokens, including blank lines, are skipped the same
                // way.
                return this.NextPoint();
            }
        }
    }
}
