/*
 * Holds a list of conditions in an untyped ArrayList, edited in a property grid through
 * RangeDomainExpUITypeEditor and RangeDomainExpConverter; the class applies no logic to the list
 * itself.
 */
using System;
using Valralia.ADF.GIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 逻辑表达式类
    /// </summary>

    [Editor(typeof(RangeDomainExpUITypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(RangeDomainExpConverter))]
    [Serializable]
    public class RangeDomainExp
    {
        private ArrayList lstCondition;
        public ArrayList LstCondition
        {
            get { return lstCondition; }
            set { lstCondition = value; }
        }
    }
}
