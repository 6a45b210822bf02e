namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Kinds of check objects. The member name is what TBCHECK_SCHEME.F_Type holds
    /// (Enum.GetName in CheckOMUtility).
    /// </summary>
    public enum enumCheckOMType
    {
        DataModel = 0,
        CheckItems = 1,
        CheckScheme = 2,
        QualityModel = 3,
        CatalogModel = 4,
        MetaDataModel = 5,
        CheckTask = 6,
        CheckTaskContainer = 7
    }
}
