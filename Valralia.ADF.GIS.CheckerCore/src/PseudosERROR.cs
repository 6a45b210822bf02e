/*
 * Holds one checker result for a feature in a named layer: its object ID, its from and to points,
 * and a flag for each end that is in error. One static marker symbol, shared by every instance,
 * draws these errors and is built on first read unless one was assigned first.
 */
using System.Drawing;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class PseudosERROR
    {
        private string layerName;

        public string LayerName
        {
            get { return layerName; }
            set { layerName = value; }
        }

        private int objectID;

        public int ObjectID
        {
            get { return objectID; }
            set { objectID = value; }
        }

        private IPoint fromPoint;

        public IPoint FromPoint
        {
            get { return fromPoint; }
            set { fromPoint = value; }
        }

        private IPoint toPoint;

        public IPoint ToPoint
        {
            get { return toPoint; }
            set { toPoint = value; }
        }

        /// <summary>
        /// Set independently of the to-point flag, so both ends may be flagged at once.
        /// </summary>
        private bool isFormPointERROR;

        public bool IsFormPointERROR
        {
            get { return isFormPointERROR; }
            set { isFormPointERROR = value; }
        }

        private bool isToPointERROR;

        public bool IsToPointERROR
        {
            get { return isToPointERROR; }
            set { isToPointERROR = value; }
        }

        private static ISymbol errorSymbol;

        /// <summary>
        /// The first get with no symbol assigned builds the default, and assigning null makes the
        /// next get build it again.
        /// </summary>
        public static ISymbol ErrorSymbol
        {
            get {
                if (errorSymbol == null)
                {
                    errorSymbol = getDefaultErrorSymbol();
                }
                return errorSymbol; }
            set { errorSymbol = value; }
        }

        /// <summary>
        /// Each call makes a new green diamond marker of size 5, taking the RGB values from
        /// System.Drawing's Green.
        /// </summary>
        public static ISymbol getDefaultErrorSymbol()
        {
            IRgbColor g = GetColor(Color.Green.R, Color.Green.G, Color.Green.B);

            ISimpleMarkerSymbol simpleMarkerSymbol = new SimpleMarkerSymbolClass();
            simpleMarkerSymbol.Color = g;
            simpleMarkerSymbol.Size = 5;
            simpleMarkerSymbol.Style = esriSimpleMarkerStyle.esriSMSDiamond;
            return (ISymbol)simpleMarkerSymbol;
        }

        /// <summary>
        /// Copies the three channel values into a new ArcGIS RGB color object.
        /// </summary>
        private static ESRI.ArcGIS.Display.RgbColor GetColor(int r, int g, int b)
        {
            ESRI.ArcGIS.Display.IRgbColor rgbColor = new ESRI.ArcGIS.Display.RgbColorClass();
            rgbColor.Red = r;
            rgbColor.Green = g;
            rgbColor.Blue = b;
            return (ESRI.ArcGIS.Display.RgbColor)rgbColor;
        }
    }
}
