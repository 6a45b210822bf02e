/*
 * Supplies the marker symbols for drawing error and correct locations on a map, held in two static
 * fields shared by every caller. Each property builds its default symbol on first read and hands
 * back that same object afterwards, while its setter replaces it outright.
 */
using ESRI.ArcGIS.Display;
using System.Drawing;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerUI
{
    class ErrorDisplayUtil
    {
        /// <summary>
        /// Both caches start empty, so no ArcObjects symbol is created until a property is first
        /// read.
        /// </summary>
        private static ISymbol errorSymbol = null;
        private static ISymbol rightSymbol = null;

        public static ISymbol ErrorSymbol
        {
            get
            {
                // The null check drives creation, so assigning null to ErrorSymbol makes the next
                // read rebuild the yellow default.
                if (null == errorSymbol)
                {
                    errorSymbol = getDefaultErrorSymbol();
                }
                return errorSymbol;
            }
            set { errorSymbol = value; }
        }
        public static ISymbol RightSymbol
        {
            get
            {
                if (null == rightSymbol)
                {
                    rightSymbol = getDefaultRightSymbol();
                }
                return rightSymbol;
            }
            set { rightSymbol = value; }
        }

        /// <summary>
        /// get the default symbol for display
        /// </summary>
        /// <returns></returns>
        public static ISymbol getDefaultErrorSymbol()
        {
            // Unlike the ErrorSymbol property, each call builds a new symbol object: a yellow
            // diamond of size 5.
            ISimpleMarkerSymbol sms = new SimpleMarkerSymbol() as ISimpleMarkerSymbol;
            sms.Color = GetColor(Color.Yellow.R, Color.Yellow.G, Color.Yellow.B) as IColor;
            sms.Size = 5;
            sms.Style = esriSimpleMarkerStyle.esriSMSDiamond;

            return sms as ISymbol;
        }
        /// <summary>
        /// get the default symbol for display
        /// </summary>
        /// <returns></returns>
        public static ISymbol getDefaultRightSymbol()
        {
            ISimpleMarkerSymbol sms = new SimpleMarkerSymbol() as ISimpleMarkerSymbol;
            // Same shape and size as the error marker, so only the colour tells the two apart.
            sms.Color = GetColor(Color.Green.R, Color.Green.G, Color.Green.B) as IColor;
            sms.Size = 5;
            sms.Style = esriSimpleMarkerStyle.esriSMSDiamond;

            return sms as ISymbol;
        }

        /// <summary>
        /// Copies the three channel values onto a new RgbColor through its IRgbColor interface;
        /// Color.Green, for example, arrives as 0, 128, 0.
        /// </summary>
        private static RgbColor GetColor(int r, int g, int b)
        {
            RgbColor c = new RgbColor();
            (c as IRgbColor).Red = r;
            (c as IRgbColor).Green = g;
            (c as IRgbColor).Blue = b;
            return c;
        }
    }
}
