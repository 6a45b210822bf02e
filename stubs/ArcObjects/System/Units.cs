// Stand-in for ArcObjects (ESRI.ArcGIS.esriSystem): units, the unit converter and the variant array interface.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriUnits
    {
        esriUnknownUnits = 0, esriInches = 1, esriPoints = 2, esriFeet = 3, esriYards = 4, esriMiles = 5, esriNauticalMiles = 6,
        esriMillimeters = 7, esriCentimeters = 8, esriMeters = 9, esriKilometers = 10, esriDecimalDegrees = 11, esriDecimeters = 12
    }

    public interface IUnitConverter
    {
        double ConvertUnits(double dValue, esriUnits inUnits, esriUnits outUnits);
    }

    public class UnitConverterClass : IUnitConverter
    {
        // metres per unit; a decimal degree is taken as an arc on the equator of a sphere of the WGS 1984 semi-major axis
        static double Meters(esriUnits u)
        {
            switch (u)
            {
                case esriUnits.esriInches: return 0.0254;
                case esriUnits.esriPoints: return 0.0254 / 72;
                case esriUnits.esriFeet: return 0.3048;
                case esriUnits.esriYards: return 0.9144;
                case esriUnits.esriMiles: return 1609.344;
                case esriUnits.esriNauticalMiles: return 1852;
                case esriUnits.esriMillimeters: return 0.001;
                case esriUnits.esriCentimeters: return 0.01;
                case esriUnits.esriMeters: return 1;
                case esriUnits.esriKilometers: return 1000;
                case esriUnits.esriDecimalDegrees: return 6378137.0 * Math.PI / 180;
                case esriUnits.esriDecimeters: return 0.1;
            }
            throw new ArgumentException("Cannot convert unknown units.");
        }
        public double ConvertUnits(double dValue, esriUnits inUnits, esriUnits outUnits) =>
            inUnits == outUnits ? dValue : dValue * Meters(inUnits) / Meters(outUnits);
    }

    public interface IVariantArray
    {
    }
}
