// Stand-in for ArcObjects (ESRI.ArcGIS.esriSystem): the licence manager. No ArcGIS licence exists here, so it always refuses.
namespace ESRI.ArcGIS.esriSystem
{
    public enum esriLicenseProductCode
    {
        esriLicenseProductCodeEngine = 10, esriLicenseProductCodeEngineGeoDB = 20, esriLicenseProductCodeArcServer = 30,
        esriLicenseProductCodeBasic = 40, esriLicenseProductCodeStandard = 50, esriLicenseProductCodeAdvanced = 60
    }

    public enum esriLicenseExtensionCode
    {
        esriLicenseExtensionCodeSpatialAnalyst = 1, esriLicenseExtensionCode3DAnalyst = 2, esriLicenseExtensionCodeNetwork = 3,
        esriLicenseExtensionCodeDataInteroperability = 4
    }

    public enum esriLicenseStatus
    {
        esriLicenseAvailable = 10, esriLicenseNotLicensed = 20, esriLicenseUnavailable = 30, esriLicenseFailure = 40,
        esriLicenseAlreadyInitialized = 50, esriLicenseNotInitialized = 60, esriLicenseCheckedOut = 70, esriLicenseCheckedIn = 80
    }

    public class AoInitializeClass
    {
        public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode) => esriLicenseStatus.esriLicenseUnavailable;
        public esriLicenseStatus Initialize(esriLicenseProductCode productCode) => esriLicenseStatus.esriLicenseNotLicensed;
        public esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode) => esriLicenseStatus.esriLicenseUnavailable;
        /// <summary>
        /// The name here is the enum member's name with its prefix cut off, so
        /// esriLicenseProductCodeAdvanced gives "Advanced", whereas ArcObjects asks its licence
        /// manager for the product's name.
        /// </summary>
        public string GetLicenseProductName(esriLicenseProductCode productCode) => productCode.ToString().Replace("esriLicenseProductCode", "");
        public string GetLicenseExtensionName(esriLicenseExtensionCode extensionCode) => extensionCode.ToString().Replace("esriLicenseExtensionCode", "");
    }
}
