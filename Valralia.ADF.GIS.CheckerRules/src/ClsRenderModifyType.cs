/*
 * Builds unique-value renderers for polygon, line and point layers that symbolize each feature by
 * its BGXW text value. Each public method registers the five values 0 to 4 with a legend label and
 * gets the symbol from a matching private helper. Each helper picks one of two colors: one is
 * shared by 0, 2 and 3, the other by 1 and 4. The map therefore shows only two colors while the
 * legend lists five entries.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace Valralia.ADF.GIS.CheckerRules
{
    public class ClsRenderModifyType
    {
        /// <summary>
        /// Polygon variant: each value gets a filled symbol with a black outline, and values
        /// outside 0 to 4 have no symbol registered here.
        /// </summary>
        public static IFeatureRenderer GetModifyTypeRender_Polygon()
        {
            IUniqueValueRenderer pRender = new UniqueValueRendererClass();
            // A single key field, so each AddValue key is compared against the BGXW value alone.
            pRender.FieldCount = 1;
            pRender.set_Field(0, "BGXW");

            pRender.AddValue("0", "", GetFillSymbol("0"));
            // The legend shows the label, and the key given to set_Label must equal the one passed
            // to AddValue just above.
            pRender.set_Label("0", "灭失");

            pRender.AddValue("1", "", GetFillSymbol("1"));
            pRender.set_Label("1", "属性变更");

            pRender.AddValue("2", "", GetFillSymbol("2"));
            pRender.set_Label("2", "图形变更");

            pRender.AddValue("3", "", GetFillSymbol("3"));
            pRender.set_Label("3", "新增");

            pRender.AddValue("4", "", GetFillSymbol("4"));
            pRender.set_Label("4", "无变化");

            // Returned through IFeatureRenderer so it can be assigned as a feature layer's
            // renderer.
            return pRender as IFeatureRenderer;
        }

        public static IFeatureRenderer GetModifyTypeRender_PolyLine()
        {
            IUniqueValueRenderer pRender = new UniqueValueRendererClass();
            pRender.FieldCount = 1;
            pRender.set_Field(0, "BGXW");

            pRender.AddValue("0", "", GetLineSymbol("0"));
            pRender.set_Label("0", "灭失");

            pRender.AddValue("1", "", GetLineSymbol("1"));
            pRender.set_Label("1", "属性变更");

            pRender.AddValue("2", "", GetLineSymbol("2"));
            pRender.set_Label("2", "图形变更");

            pRender.AddValue("3", "", GetLineSymbol("3"));
            pRender.set_Label("3", "新增");

            pRender.AddValue("4", "", GetLineSymbol("4"));
            pRender.set_Label("4", "无变化");

            return pRender as IFeatureRenderer;
        }

        /// <summary>
        /// Point variant of the same five-value scheme, drawn with size-4 markers.
        /// </summary>
        public static IFeatureRenderer GetModifyTypeRender_Point()
        {
            IUniqueValueRenderer pRender = new UniqueValueRendererClass();
            pRender.FieldCount = 1;
            pRender.set_Field(0, "BGXW");

            pRender.AddValue("0", "", GetPointSymbol("0"));
            pRender.set_Label("0", "灭失");

            pRender.AddValue("1", "", GetPointSymbol("1"));
            pRender.set_Label("1", "属性变更");

            pRender.AddValue("2", "", GetPointSymbol("2"));
            pRender.set_Label("2", "图形变更");

            pRender.AddValue("3", "", GetPointSymbol("3"));
            pRender.set_Label("3", "新增");

            pRender.AddValue("4", "", GetPointSymbol("4"));
            pRender.set_Label("4", "无变化");

            return pRender as IFeatureRenderer;
        }

        /// <summary>
        /// Returns a (128,128,0) fill for 0, 2 and 3 and a (255,255,0) fill for 1 and 4, both with
        /// a black outline 1 wide. The default branch sets no color channels, and the three public
        /// methods pass only 0 to 4, so they never reach it.
        /// </summary>
        private static ISymbol GetFillSymbol(string strModifyType)
        {
            ISimpleFillSymbol fillSym = new SimpleFillSymbolClass();

            IRgbColor pFillColor = new RgbColorClass();

            switch (strModifyType)
            { 
                case "0":
                case "2":
                case "3":
                    pFillColor.Red = 128;
                    pFillColor.Green = 128;
                    pFillColor.Blue = 0;
                    break;
                case "1":
                case "4":
                    pFillColor.Red = 255;
                    pFillColor.Green = 255;
                    pFillColor.Blue = 0;
                    break;

                default:
                    break;
                    }

            fillSym.Color = pFillColor;

            // A new outline symbol is made on each call, so each renderer value owns its own
            // outline.
            ISimpleLineSymbol lineSym = new SimpleLineSymbolClass();

            IRgbColor pLineColor = new RgbColorClass();
            pLineColor.Red = 0;
            pLineColor.Green = 0;
            pLineColor.Blue = 0;

            lineSym.Color = pLineColor;
            lineSym.Width = 1;

            fillSym.Outline = lineSym;

            return fillSym as ISymbol;
        }

        /// <summary>
        /// Colors lines (128,0,255) for 0, 2 and 3 and (0,0,255) for 1 and 4, with width 1.5 for
        /// every value.
        /// </summary>
        private static ISymbol GetLineSymbol(string strModifyType)
        {
            ISimpleLineSymbol pLineSym = new SimpleLineSymbolClass();

            IRgbColor pFillColor = new RgbColorClass();
            
            switch (strModifyType)
            {
                case "0":
                case "2":
                case "3":
                    pFillColor.Red = 128;
                    pFillColor.Green = 0;
                    pFillColor.Blue = 255;
                    break;
                case "1":
                case "4":
                    pFillColor.Red = 0;
                    pFillColor.Green = 0;
                    pFillColor.Blue = 255;
                    break;

                default:
                    break;
            }
            pLineSym.Color = pFillColor;
            pLineSym.Width = 1.5;

            return pLineSym as ISymbol;
        }

        /// <summary>
        /// Colors markers (255,0,0) for 0, 2 and 3 and (128,0,128) for 1 and 4, at size 4 for every
        /// value.
        /// </summary>
        private static ISymbol GetPointSymbol(string strModifyType)
        {
            ISimpleMarkerSymbol pMarkSymbol = new SimpleMarkerSymbolClass();

            IRgbColor pFillColor = new RgbColorClass();
            switch (strModifyType)
            {
                case "0":
                case "2":
                case "3":
                    pFillColor.Red = 255;
                    pFillColor.Green = 0;
                    pFillColor.Blue = 0;
                    break;
                case "1":
                case "4":
                    pFillColor.Red = 128;
                    pFillColor.Green = 0;
                    pFillColor.Blue = 128;
                    break;

                default:
                    break;
            }
            pMarkSymbol.Color = pFillColor;
            pMarkSymbol.Size = 4;

            return pMarkSymbol as ISymbol;
        }
    }
}
