/*
 * Holds one serializable error-level record: a numeric ID, a name, a description, whether errors
 * of this level pass by default, and a score deduction.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore.QualityNew
{
    /// <summary>
    /// 错误等级标准定义，不同的产品规范对应了不同的质检规则名称和相应得分；行业内错误等级不能代替质检项名称，
    /// 质检项名称是静态的反应质检报告的表头信息，错误等级是动态可以导入导出的
    /// </summary>
    [Serializable]
    public class ErrorLevelInfo
    {
        /// <summary>
        /// Backing field for LevelID; stays 0 until set.
        /// </summary>
        private int _levelID;
        private string _name;
        private string _desc;
        private bool _isDefaultQualified;/*是否默认检查通过；对应的错误不用检查，直接通过的，默认是不通过的*/
        private double _subScore;//错误降级

        /// <summary>
        /// Leaves every field at its default: LevelID 0, Name and Desc null, IsDefaultQualified
        /// false and SubScore 0.
        /// </summary>
        public ErrorLevelInfo()
        {
        }

        /// <summary>
        /// 获取或设置 增补的资料级别字段
        /// </summary>
        public int LevelID
        {
            get
            {
                return _levelID;
            }
            set
            {
                _levelID = value;
            }
        }

        /// <summary>
        /// 资料级别名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Free-text description; stored as given, with no length or null check.
        /// </summary>
        public string Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
            }
        }

        /// <summary>
        /// Because the field is never initialised, a new record is not qualified by default unless
        /// this is set to true.
        /// </summary>
        public bool IsDefaultQualified
        {
            get
            {
                return _isDefaultQualified;
            }
            set
            {
                _isDefaultQualified = value;
            }
        }

        /// <summary>
        /// The deduction is stored without any range check, so zero, negative or very large values
        /// are kept as given.
        /// </summary>
        public double SubScore
        {
            get
            {
                return _subScore;
            }
            set
            {
                _subScore = value;
            }
        }
    }
}
