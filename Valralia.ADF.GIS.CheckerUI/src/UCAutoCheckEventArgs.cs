/*
 * Event data holding one IsClosed flag that both the handler and the code raising the event can
 * read and write.
 */
using System;


namespace Valralia.ADF.GIS.CheckerUI
{
    public class UCAutoCheckEventArgs : EventArgs
    {
        private bool _isClosed;

        public bool IsClosed
        {
            set
            {
                _isClosed = value;
            }
            get
            {
                return _isClosed;
            }
        }
    }
}
