using System;
using System.ComponentModel;
using Valralia.ADF.MIS.Core;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 质量检查项定义
    /// </summary>
    [Serializable]
    public class QualityItem
    {
        /// <summary>
        /// 配置错误编号，对应各自的检查规则配置文件
        /// 为了保证多个检查规则配置文件兼容，请各自定义自己的编号。
        /// 如000001这种类型，以0开头
        /// </summary>
        private string _qualityCode = string.Empty;
        /// <summary>
        /// 配置错误描述
        /// </summary>
        private string m_strName = string.Empty;

        /// <summary>
        /// 错误编号，对应各自的检查规则配置文件
        /// 为了保证多个检查规则配置文件兼容，请各自定义自己的编号。
        /// 如000001这种类型，以0开头
        /// </summary>
        public string QualityCode
        {
            // Kept as a string so leading zeros survive, for example "000001" stays six characters
            // where a number would become 1. No format check is made on set.
            get
            {
                return _qualityCode;
            }
            set
            {
                _qualityCode = value;
            }
        }

        /// <summary>
        /// 错误描述
        /// </summary>
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        /// <summary>
        /// 检查项类别
        /// </summary>
        private string m_strCategory = string.Empty;

        /// <summary>
        /// 检查项类别
        /// </summary>
        public string Category
        {
            get { return m_strCategory; }
            set { m_strCategory = value; }
        }

        /// <summary>
        /// Set independently of Scoreable; nothing in this class derives one flag from the other,
        /// so both must be set by whoever loads the item.
        /// </summary>
        private bool isWithScore = false;

        /// <summary>
        /// 是否参与计分
        /// </summary>
        public bool IsWithScore
        {
            get { return isWithScore; }
            set { isWithScore = value; }
        }

        /// <summary>
        /// 是否可以计分
        /// </summary>
        private bool m_bScoreable = false;

        /// <summary>
        /// 是否一刀切
        /// </summary>
        private bool m_bSetAllR0 = false;
        /// <summary>
        /// 一刀切值
        /// </summary>
        private double m_dbAllR0 = 0;
        /// <summary>
        /// 严重错误扣分
        /// </summary>
        private double m_dbVIPR0 = 0;
        /// <summary>
        /// 重要错误扣分
        /// </summary>
        private double m_dbImportantR0 = 0;
        /// <summary>
        /// 一般错误扣分
        /// </summary>
        private double m_dbNormalR0 = 0;
        /// <summary>
        /// 实际错误率容差(%)
        /// </summary>
        private double _errorIn0;

        /// <summary>
        /// 检查项属性的设置信息
        /// </summary>
        private enumQualityType m_enumQualityType = enumQualityType.QualityUnKnown;

        /// <summary>
        /// 是否可以计分，可以说可计分，不能说可扣分
        /// 目前只有3种对象可以被计分：
        /// 1) 错误个数
        /// 2) 面积
        /// 3) 长度
        /// 这样才能构成一个实际错误率
        /// </summary>
        public bool Scoreable
        {
            get { return m_bScoreable; }
            set { m_bScoreable = value; }
        }

        /// <summary>
        /// 一刀切
        /// </summary>
        public bool SetAllR0
        {
            // Only stores the flag. Setting it does not overwrite VIPR0, ImportantR0 or NormalR0,
            // so readers must test it before choosing AllR0 over the per-level deductions.
            get
            {
                return m_bSetAllR0;
            }
            set
            {
                m_bSetAllR0 = value;
            }
        }
        /// <summary>
        /// 一刀切值
        /// </summary>
        public double AllR0
        {
            // Only meaningful when SetAllR0 is true; defaults to 0.
            get
            {
                return m_dbAllR0;
            }
            set
            {
                m_dbAllR0 = value;
            }
        }

        /// <summary>
        /// 严重错误扣分
        /// </summary>
        public double VIPR0
        {
            get
            {
                return m_dbVIPR0;
            }
            set
            {
                m_dbVIPR0 = value;
            }
        }

        /// <summary>
        /// 重要错误扣分
        /// </summary>
        public double ImportantR0
        {
            get
            {
                return m_dbImportantR0;
            }
            set
            {
                m_dbImportantR0 = value;
            }
        }

        /// <summary>
        /// 一般错误扣分
        /// </summary>
        public double NormalR0
        {
            get
            {
                return m_dbNormalR0;
            }
            set
            {
                m_dbNormalR0 = value;
            }
        }

        /// <summary>
        /// 实际错误率容差(%)
        /// </summary>
        public double ErrorIn0
        {
            // Percentage value, so 5 means 5%, not 0.05. No range is enforced, and the field
            // starts at 0.
            get { return _errorIn0; }
            set { _errorIn0 = value; }
        }


        /// <summary>
        /// Defaults to PrecisionHigh until a rule file sets another value.
        /// </summary>
        private enumQulityPrecision _precisionType = enumQulityPrecision.PrecisionHigh;
        /// <summary>
        /// 要素精度类型
        /// </summary>
        public enumQulityPrecision PrecisionType
        {
            get { return _precisionType; }
            set { _precisionType = value; }
        }

        /// <summary>
        /// 检查项属性的设置信息
        /// </summary>
        public enumQualityType QualityType
        {
            // Stays QualityUnKnown until explicitly set.
            get { return m_enumQualityType; }
            set { m_enumQualityType = value; }
        }

        /// <summary>
        /// 重载ToString()方法
        /// </summary>
        /// <returns>返回Item名称</returns>
        public override string ToString()
        {
            // List boxes and property grids show the item by Name. This gives an empty string for
            // an unnamed item, and null only if Name was set to null.
            return m_strName;
        }
    }
}
