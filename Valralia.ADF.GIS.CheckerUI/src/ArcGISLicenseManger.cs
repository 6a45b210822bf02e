/*
 * Obtains ArcObjects licenses at startup: one product license first, then optional extension
 * licenses. InitializeArcObjects creates a single AoInitializeClass and tries product levels in a
 * fixed order (Advanced, EngineGeoDB, Standard, Basic) through the wrapper methods, which all call
 * CheckOutLicenseMain. Only after a product succeeds does it try four extensions through
 * CheckOutLicenseExtension, storing each result in a public static flag that other code can read.
 * Both helpers log every outcome, successes included, to the error log, and turn exceptions into a
 * false result.
 */
using System;
using ESRI.ArcGIS.esriSystem;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI
{
    public class ArcGISLicenseManger
    {
        /// <summary>
        /// 是否检查了SpatialAnalyst扩展许可.
        /// </summary>
        public static bool ExtensionSpatialAnalystChecked;

        /// <summary>
        /// 是否检查了3D扩展许可
        /// </summary>
        public static bool Extension3DAnalystChecked;

        /// <summary>
        /// 是否检查了网络扩展许可
        /// </summary>
        public static bool ExtensionNetworkChecked;

        /// <summary>
        /// 是否检查了Interoperability扩展许可(用于访问CAD数据)
        /// </summary>
        public static bool ExtensionDataInteroperabilityChecked;

        /// <summary>
        /// ArcObjects许可初始化.
        /// </summary>
        /// <returns>初始化是否成功.</returns>
        public static bool InitializeArcObjects()
        {
            try
            {
                AoInitializeClass m_AoInitialize = new AoInitializeClass();
                // The || short-circuits, so only the first product that checks out is initialized.
                // For example, if Advanced is unavailable but EngineGeoDB checks out, Standard and
                // Basic are never tried. If all four fail, the method returns false and the
                // extension flags keep their earlier values.
                if (!(InitializeaLicenseArcInfo(ref m_AoInitialize) ||
                    InitializeaLicenseArcEngine(ref m_AoInitialize) || InitializeaLicenseArcEditor(ref m_AoInitialize) ||
                    InitializeaLicenseArcView(ref m_AoInitialize)))
                    return false;

                // Each extension is tried on its own, so one failing does not stop the others. A
                // false flag means the checkout failed or threw.
                ExtensionSpatialAnalystChecked = CheckOutLicenseExtension(ref m_AoInitialize, esriLicenseExtensionCode.esriLicenseExtensionCodeSpatialAnalyst);
                Extension3DAnalystChecked = CheckOutLicenseExtension(ref m_AoInitialize, esriLicenseExtensionCode.esriLicenseExtensionCode3DAnalyst);
                ExtensionNetworkChecked = CheckOutLicenseExtension(ref m_AoInitialize, esriLicenseExtensionCode.esriLicenseExtensionCodeNetwork);
                ExtensionDataInteroperabilityChecked = CheckOutLicenseExtension(ref m_AoInitialize, esriLicenseExtensionCode.esriLicenseExtensionCodeDataInteroperability);

                return true;
            }
            catch (Exception e)
            {
                // Flags assigned before the exception keep their values. The method then falls
                // through to return false even if a product license was already initialized.
                LogHelper.Error.Append(e);
            }
            return false;
        }

        /// <summary>
        /// 检出指定ESRI产品基础许可.
        /// </summary>
        /// <param name="aoInit">ArcObject初始化对象.</param>
        /// <param name="code">ESRI产品代码.</param>
        /// <returns>是否检出成功.</returns>
        private static bool CheckOutLicenseMain(ref AoInitializeClass aoInit, esriLicenseProductCode code)
        {
            try
            {
                // A code that is not reported as available returns false without any log entry.
                // Only an available code reaches Initialize.
                if (aoInit.IsProductCodeAvailable(code) == esriLicenseStatus.esriLicenseAvailable)
                {
                    // Any status other than esriLicenseCheckedOut from Initialize is logged as an
                    // error and leads to false.
                    if (aoInit.Initialize(code) == esriLicenseStatus.esriLicenseCheckedOut)
                    {
                        // Successful checkouts are also written through the Error logger, so that
                        // log holds both outcomes.
                        LogHelper.Error.Append("check out successed : " + aoInit.GetLicenseProductName(code));
                        return true;
                    }
                    else
                    {
                        LogHelper.Error.Append("!!!check out error : " + aoInit.GetLicenseProductName(code));
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return false;
        }

        /// <summary>
        /// 检出指定ESRI产品额外许可.
        /// </summary>
        /// <param name="aoInit">ArcObject初始化对象.</param>
        /// <param name="code">ESRI额外产品代码.</param>
        /// <returns>是否检出成功.</returns>
        private static bool CheckOutLicenseExtension(ref AoInitializeClass aoInit, esriLicenseExtensionCode code)
        {
            try
            {
                // Unlike CheckOutLicenseMain, no availability check comes first. The checkout is
                // attempted directly, and any status other than esriLicenseCheckedOut counts as
                // failure.
                if (aoInit.CheckOutExtension(code) == esriLicenseStatus.esriLicenseCheckedOut)
                {
                    LogHelper.Error.Append("check out successed :" + aoInit.GetLicenseExtensionName(code));
                    return true;
                }
                else
                {
                    LogHelper.Error.Append("!!!check out error :" + aoInit.GetLicenseExtensionName(code));
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return false;
        }

        /// <summary>
        /// 尝试检出ArcEngine产品许可.
        /// </summary>
        /// <param name="aoInit">ArcObject初始化对象.</param>
        /// <returns>是否检出成功.</returns>
        public static bool InitializeaLicenseArcEngine(ref AoInitializeClass aoInit)
        {
            // Checks out the EngineGeoDB product code. In InitializeArcObjects this is tried
            // second, after Advanced.
            return CheckOutLicenseMain(ref aoInit, esriLicenseProductCode.esriLicenseProductCodeEngineGeoDB);
        }

        /// <summary>
        /// 尝试检出ArcInfo产品许可.
        /// </summary>
        /// <param name="aoInit">ArcObject初始化对象.</param>
        /// <returns>是否检出成功.</returns>
        public static bool InitializeaLicenseArcInfo(ref AoInitializeClass aoInit)
        {
            // Checks out the Advanced product code. InitializeArcObjects tries this one first.
            return CheckOutLicenseMain(ref aoInit, esriLicenseProductCode.esriLicenseProductCodeAdvanced);
        }

        /// <summary>
        /// 尝试检出ArcEditor产品许可.
        /// </summary>
        /// <param name="aoInit">ArcObject初始化对象.</param>
        /// <returns>是否检出成功.</returns>
        public static bool InitializeaLicenseArcEditor(ref AoInitializeClass aoInit)
        {
            // Checks out the Standard product code.
            return CheckOutLicenseMain(ref aoInit, esriLicenseProductCode.esriLicenseProductCodeStandard);
        }

        /// <summary>
        /// 尝试检出ArcView产品许可.
        /// </summary>
        /// <param name="aoInit">ArcObject初始化对象.</param>
        /// <returns>是否检出成功.</returns>
        public static bool InitializeaLicenseArcView(ref AoInitializeClass aoInit)
        {
            // Checks out the Basic product code. This is the last fallback in
            // InitializeArcObjects.
            return CheckOutLicenseMain(ref aoInit, esriLicenseProductCode.esriLicenseProductCodeBasic);
        }

        /// <summary>
        /// 尝试检出ArcServer产品许可.
        /// </summary>
        /// <param name="aoInit">ArcObject初始化对象.</param>
        /// <returns>是否检出成功.</returns>
        public static bool InitializeaLicenseArcServer(ref AoInitializeClass aoInit)
        {
            // InitializeArcObjects does not call this. A caller must supply its own
            // AoInitializeClass, and the extension flags are not set by this path.
            return CheckOutLicenseMain(ref aoInit, esriLicenseProductCode.esriLicenseProductCodeArcServer);
        }
    }
}
