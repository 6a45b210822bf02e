/*
 * Declares a struct laid out like the Win32 COPYDATASTRUCT, and callbacks to view, add, edit or
 * delete GwDataObject items of several kinds.
 */
using System;
using System.Runtime.InteropServices;

namespace Valralia.ADF.GIS.CheckerCore
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CopyDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        /// <summary>
        /// Marshaled as a pointer to an ANSI string; cbData is set separately and is not derived
        /// from it.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }
    public interface IModelCallBack
    {
        void View(GwDataObject curObject);
        void AddFolder(GwDataObject curObject);
        void AddFile(GwDataObject curObject);
        void AddPackage(GwDataObject curObject);
        void Edit(GwDataObject curObject);
        void Delete(GwDataObject curObject);
        void AddVectorObject(GwDataObject curObject);
        void AddRasterObject(GwDataObject curObject);
        void AddMATObject(GwDataObject curObject);
    }
}
