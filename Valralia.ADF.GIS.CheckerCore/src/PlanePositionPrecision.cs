/*
 * Serializable record of one plane-position check point: its mark, its reference and map
 * coordinates, the errors in X and Y and a distance error. Nothing is derived here. ErrorX, ErrorY
 * and DistanceError are stored as assigned and not computed from the coordinates, so keeping them
 * consistent with the coordinate pairs is up to whoever fills the record.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class PlanePositionPrecision
    {
        /// <summary>
        /// Backs DistanceError despite the differing name.
        /// </summary>
        private double _dataDistanceError;
        private string _dotMark;
        private double _errorX;
        private double _errorY;
        private double _mapX;
        private double _mapY;
        private double _referenceX;
        private double _referenceY;

        public string DotMark
        {
            get
            {
                return this._dotMark;
            }
            set
            {
                this._dotMark = value;
            }
        }

        public double DistanceError
        {
            get
            {
                return this._dataDistanceError;
            }
            set
            {
                this._dataDistanceError = value;
            }
        }

        public double ErrorX
        {
            get
            {
                return this._errorX;
            }
            set
            {
                this._errorX = value;
            }
        }

        public double ErrorY
        {
            get
            {
                return this._errorY;
            }
            set
            {
                this._errorY = value;
            }
        }

        public double MapX
        {
            get
            {
                return this._mapX;
            }
            set
            {
                this._mapX = value;
            }
        }

        public double MapY
        {
            get
            {
                return this._mapY;
            }
            set
            {
                this._mapY = value;
            }
        }

        public double ReferenceX
        {
            get
            {
                return this._referenceX;
            }
            set
            {
                this._referenceX = value;
            }
        }

        public double ReferenceY
        {
            get
            {
                return this._referenceY;
            }
            set
            {
                this._referenceY = value;
            }
        }
    }
}
