/*
 * Data object whose type tag is set to VirtualDataPackage when it is constructed.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 虚拟数据包
    /// </summary>
    [Serializable()]
    public class VirtualDataPackage : GwDataObject
    {
        public VirtualDataPackage()
        {
            // Sets the type tag held by the GwDataObject base.
            _ObjectType = EnumObjectType.VirtualDataPackage;
        }
    }
}
