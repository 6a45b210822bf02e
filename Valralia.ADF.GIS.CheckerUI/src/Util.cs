/*
 * Supplies the scale and data-type lookup data used by the checker UI, plus a few standalone
 * helpers. The static constructor fills two shared lists of Scale and DataType descriptors once.
 * GetScaleByID and GetDataTypeByID build fresh descriptors from an enum value. The helpers map
 * check object types to display names, round numeric text, guess a folder's input format from its
 * files, and load the last used check scheme. Scale and DataType return their alias from ToString,
 * so they show that alias when bound directly to list or combo controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// All working members are static and hold no state besides the two lists, so callers use the
    /// class without creating an instance.
    /// </summary>
    public class Util
    {
        //保存比例尺信息
        public static List<Scale> Scales = new List<Scale>();

        //保存数据类型信息
        public static List<DataType> DataTypes = new List<DataType>();

        /// <summary>
        /// The runtime runs this once, before the first use of any static member of Util, so both
        /// lists are already full when any caller reads them.
        /// </summary>
        static Util()
        {
            // The one variable is reassigned to a new Scale before each Add, so every list entry
            // is a separate object.
            Scale _Scale = new Scale();
            _Scale.ID = enumMapScale.H005;
            _Scale.Name = "H005";
            _Scale.AliasName = "1:500";
            Scales.Add(_Scale);
            _Scale = new Scale();
            _Scale.ID = enumMapScale.K001;
            _Scale.Name = "H010";
            _Scale.AliasName = "1:1000";
            Scales.Add(_Scale);
            _Scale = new Scale();
            _Scale.ID = enumMapScale.K002;
            _Scale.Name = "H020";
            _Scale.AliasName = "1:2000";
            Scales.Add(_Scale);
            _Scale = new Scale();
            _Scale.ID = enumMapScale.H050;
            _Scale.Name = "H050";
            _Scale.AliasName = "1:5000";
            Scales.Add(_Scale);
            _Scale = new Scale();
            _Scale.ID = enumMapScale.K010;
            _Scale.Name = "K010";
            _Scale.AliasName = "1:1 0000";
            Scales.Add(_Scale);
            _Scale = new Scale();
            _Scale.ID = enumMapScale.K050;
            _Scale.Name = "K050";
            _Scale.AliasName = "1:5 0000";
            Scales.Add(_Scale);
            _Scale = new Scale();
            _Scale.ID = enumMapScale.W025;
            _Scale.Name = "W025";
            _Scale.AliasName = "1:25 0000";
            Scales.Add(_Scale);

            // The data types follow the same pattern as the scales: each block creates a new
            // DataType, sets its ID, Name and AliasName, then adds it.
            DataType _DataType = new DataType();
            _DataType.ID = enumMetadataType.enumMetadataTypeDLG;
            _DataType.Name = "DLG";
            _DataType.AliasName = "数字线划图";
            DataTypes.Add(_DataType);
            _DataType = new DataType();
            _DataType.ID = enumMetadataType.enumMetadataTypeDEM;
            _DataType.Name = "DEM";
            _DataType.AliasName = "数字高程模型";
            DataTypes.Add(_DataType);
            _DataType = new DataType();
            _DataType.ID = enumMetadataType.enumMetadataTypeDOM;
            _DataType.Name = "DOM";
            _DataType.AliasName = "数字正射影像";
            DataTypes.Add(_DataType);
            _DataType = new DataType();
            _DataType.ID = enumMetadataType.enumMetadataTypeDRG;
            _DataType.Name = "DRG";
            _DataType.AliasName = "数字栅格图";
            DataTypes.Add(_DataType);
        }

        /// <summary>
        /// 获取OM名称
        /// </summary>
        /// <param name="iOMType"></param>
        /// <returns></returns>
        public static string GetCheckOMName(enumCheckOMType iOMType)
        {
            // Any enum value without a case below falls through the switch, so the method returns
            // this empty string.
            string strOMName = string.Empty;
            switch (iOMType)
            {
                case enumCheckOMType.DataModel:
                    strOMName = "数据模型";
                    break;
                case enumCheckOMType.CheckItems:
                    strOMName = "质检项";
                    break;
                case enumCheckOMType.CheckScheme:
                    strOMName = "质检方案";
                    break;
                case enumCheckOMType.CheckTask:
                    strOMName = "质检任务";
                    break;
            }
            return strOMName;
        }

        /// <summary>
        /// 限制小论位数
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        public static string GetRangeDecimal(string txt, int decimals)
        {
            try
            {
                if (txt.Contains("-"))
                {
                    // Scientific-notation path, for example "1.5E-3" with decimals 2 gives 1.5 times
                    // 0.001, which is 0.0015, then 0.00 and "0.00". Text holding a minus sign but
                    // no "E", such as a plain "-3.14", makes Substring throw, so the catch returns
                    // the text unchanged.
                    double _A = float.Parse(txt.Substring(0, txt.IndexOf("E")));
                    double _B = float.Parse(txt.Substring(txt.IndexOf("E") + 1));
                    double _C = Math.Pow(10.0, _B);

                    double _Val = _A * _C;

                    txt = Math.Round(_Val, decimals).ToString("F" + decimals);
                    return txt;
                }
                // If TryParse fails, for example on "abc", _Vl stays 0, so the method returns "0"
                // and not the input.
                Decimal _Vl = 0;
                Decimal.TryParse(txt, out _Vl);

                // Decimal rounding here sends midpoints to the even digit, so "2.345" with decimals 2
                // gives 2.34.
                _Vl = Math.Round(_Vl, decimals);
                // A non-zero result is printed with the custom format below. A zero result goes to
                // the plain ToString instead.
                if (_Vl != 0)
                {
                    // "0.######" drops trailing zeros and keeps at most six places, so "3.10" with
                    // decimals 2 returns "3.1".
                    return _Vl.ToString("0.######");
                }
                // This is reached only when the rounded value is zero, including unparsable text.
                return _Vl.ToString();
            }
            catch (Exception)
            {
                // This also covers null input, because txt.Contains throws at once and the same
                // null is returned.
                return txt;
            }
        }

        /// <summary>
        /// 打开方案
        /// </summary>
        /// <param name="inputType"></param>
        /// <returns></returns>
        public static CheckScheme LoadScheme(enumInputType inputType)
        {
            CheckScheme _Scheme = null;
            try
            {
                #region 读取方案
                // The path is relative, so which file is read depends on how IniFile resolves it
                // against the process's working directory.
                string _IniFilePath = "LastScheme.ini";
                string _KeywordScheme = "LastScheme";
                string _strExt = string.Empty;
                // Any input type not listed, such as a future enum value, leaves the extension
                // empty, and the stored value is then used unchanged as the path.
                switch (inputType)
                {
                    case enumInputType.enumShapeFile:
                        _strExt = "shp";
                        break;
                    case enumInputType.enumMdbFile:
                        _strExt = "mdb";
                        break;
                    case enumInputType.enumVCTFile:
                        _strExt = "vct";
                        break;
                    default:
                        break;
                }
                // The extension is added with no dot. With a stored value of "D:\\s\\scheme." and
                // mdb input, the path becomes "D:\\s\\scheme.mdb".
                string _Path = IniFile.IniReadValue("方案", _KeywordScheme, _IniFilePath) + _strExt;

                object _Check;
                // ReadCheckOM reports success through its return value and hands the loaded object
                // back through _Check.
                bool _Flag = CheckOMUtility.ReadCheckOM(_Path, enumCheckOMType.CheckScheme, out _Check);

                if (_Flag)
                {
                    // If the loaded object is not a CheckScheme, the as cast gives null. The
                    // InitObject call then throws, and the catch below returns null.
                    _Scheme = _Check as CheckScheme;
                    // InitObject is called before returning, so callers receive a scheme that is
                    // already initialised.
                    _Scheme.InitObject();
                }
                else
                {
                    _Scheme = null;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Every failure is logged here and turned into a null result, so callers must
                // check for null and not expect an exception.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
            return _Scheme;
        }
        /// <summary>
        /// 检查矢量目录下自动检查输入数据格式
        /// </summary>
        /// <param name="vactorPath"></param>
        /// <returns></returns>
        public static CheckerCore.enumInputType GetInputTypeFromPath(string vactorPath)
        {
            // A missing or invalid directory does not throw; it falls back to the shapefile type.
            if (!System.IO.Directory.Exists(vactorPath))
            {
                return CheckerCore.enumInputType.enumShapeFile;
            }

            // Only the top level of the folder is searched. Shapefiles are tested first, so a
            // folder holding both .shp and .mdb files is reported as shapefile input.
            string[] _Dirs = System.IO.Directory.GetFiles(vactorPath, "*.shp");
            if (_Dirs.Length > 0)
            {
                return CheckerCore.enumInputType.enumShapeFile;
            }

            _Dirs = System.IO.Directory.GetFiles(vactorPath, "*.mdb");
            if (_Dirs.Length > 0)
            {
                return CheckerCore.enumInputType.enumMdbFile;
            }

            // A folder with neither kind of file also counts as shapefile input, so this method
            // never returns the VCT type.
            return CheckerCore.enumInputType.enumShapeFile;
        }

        /// <summary>
        /// 通过比例尺ID获得比例尺信息
        /// </summary>
        /// <param name="scaleID"></param>
        /// <returns></returns>
        public static Scale GetScaleByID(enumMapScale scaleID)
        {
            // A new object is created on each call, so a caller can change the result without
            // touching the entries in Scales.
            Scale _Scale = new Scale();
            switch (scaleID)
            {
                case enumMapScale.H005:
                    _Scale.ID = enumMapScale.H005;
                    _Scale.Name = "H005";
                    _Scale.AliasName = "1:500";
                    break;
                case enumMapScale.K001:
                    _Scale.ID = enumMapScale.K001;
                    _Scale.Name = "K001";
                    _Scale.AliasName = "1:1000";
                    break;
                case enumMapScale.K002:
                    _Scale.ID = enumMapScale.K002;
                    _Scale.Name = "K002";
                    _Scale.AliasName = "1:2000";
                    break;
                case enumMapScale.H050:
                    _Scale.ID = enumMapScale.H050;
                    _Scale.Name = "H050";
                    _Scale.AliasName = "1:5000";
                    break;
                case enumMapScale.K010:
                    _Scale.ID = enumMapScale.K010;
                    _Scale.Name = "K010";
                    _Scale.AliasName = "1:1 0000";
                    break;
                case enumMapScale.K050:
                    _Scale.ID = enumMapScale.K050;
                    _Scale.Name = "K050";
                    _Scale.AliasName = "1:5 0000";
                    break;
                case enumMapScale.W025:
                    _Scale.ID = enumMapScale.W025;
                    _Scale.Name = "W025";
                    _Scale.AliasName = "1:25 0000";
                    break;
                default:
                    // For an enum value not listed above, the prepared object is dropped and null
                    // is returned, so callers must check the result.
                    _Scale = null;
                    break;
            }
            return _Scale;
        }

        /// <summary>
        /// 通过数据类型ID获得数据类型
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public static DataType GetDataTypeByID(enumMetadataType typeID)
        {
            // As with GetScaleByID, each call returns a new DataType instance that is separate
            // from the shared DataTypes list.
            DataType _DataType = new DataType();
            switch (typeID)
            {
                case enumMetadataType.enumMetadataTypeDEM:
                    _DataType.ID = enumMetadataType.enumMetadataTypeDEM;
                    _DataType.Name = "DEM";
                    _DataType.AliasName = "数字高程模型";
                    break;
                case enumMetadataType.enumMetadataTypeDLG:
                    _DataType.ID = enumMetadataType.enumMetadataTypeDLG;
                    _DataType.Name = "DLG";
                    _DataType.AliasName = "数字线划图";
                    break;
                case enumMetadataType.enumMetadataTypeDOM:
                    _DataType.ID = enumMetadataType.enumMetadataTypeDOM;
                    _DataType.Name = "DOM";
                    _DataType.AliasName = "数字正射影像";
                    break;
                case enumMetadataType.enumMetadataTypeDRG:
                    _DataType.ID = enumMetadataType.enumMetadataTypeDRG;
                    _DataType.Name = "DRG";
                    _DataType.AliasName = "数字栅格图";
                    break;
                default:
                    // Unknown metadata types give null instead of a partly filled object.
                    _DataType = null;
                    break;
            }
            return _DataType;
        }

        public string GetScaleAliasName(enumMapScale iScale)
        {
            return string.Empty;
        }

    }
    #region Define struct

    /// <summary>
    /// 该类存储比例尺名称与比例尺英文标识符
    /// </summary>
    [Serializable]
    public class Scale
    {
        /// <summary>
        /// 标识符
        /// </summary>
        private enumMapScale id;
        /// <summary>
        /// 比例尺名称
        /// </summary>
        private string name;
        /// <summary>
        /// ADF中比例尺的名称
        /// </summary>
        private string aliasName;

        /// <summary>
        /// 标识符
        /// </summary>
        public enumMapScale ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 比例尺名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// ADF中比例尺的名称
        /// </summary>
        public string AliasName
        {
            get { return aliasName; }
            set { aliasName = value; }
        }
        /// <summary>
        /// 重载To String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the alias and not the Name, so a Scale in a list shows as "1:500" and not
            // "H005". The result is null if AliasName was never set.
            return aliasName;
        }
    }

    /// <summary>
    /// 数据类型的结构体
    /// </summary>
    [Serializable]
    public class DataType
    {
        /// <summary>
        /// 数据类型的标识符
        /// </summary>
        private enumMetadataType id;
        /// <summary>
        /// 数据类型名称
        /// </summary>
        private string name;
        /// <summary>
        /// 数据类型名称
        /// </summary>
        private string aliasName;


        /// <summary>
        /// 数据类型的标识符
        /// </summary>
        public enumMetadataType ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 数据类型名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// 数据类型名称
        /// </summary>
        public string AliasName
        {
            get { return aliasName; }
            set { aliasName = value; }
        }
        /// <summary>
        /// 重载To String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows the alias label when a DataType is displayed. It returns null for an instance
            // whose AliasName was never assigned.
            return aliasName;
        }
    };
    #endregion
}
