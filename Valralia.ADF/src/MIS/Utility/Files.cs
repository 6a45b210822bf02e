/*
 * Folder and file helpers: program folders under the startup folder, created when missing; an
 * invariant number format with a chosen count of decimals; fixed map-tool cursors; and a recursive
 * folder copy and delete, both of which first map their paths through AccessSql.LocalPath.
 * Exceptions in these file operations are written to LogHelper.Error rather than thrown, so a
 * failure shows only in the log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.MIS.Utility.Core
{
    /// <summary>Folders of the program.</summary>
    public static class PathManagerUtil
    {
        /// <summary>
        /// If creating the folder fails, the error is logged and the path is still returned, so the
        /// caller may get a folder that does not exist.
        /// </summary>
        static string Ensure(string sub)
        {
            string p = Path.Combine(Application.StartupPath, sub);
            try { if (!Directory.Exists(p)) Directory.CreateDirectory(p); } catch (Exception ex) { LogHelper.Error.Append(ex); }
            return p;
        }

        public static string GetPath_Template() { return Ensure("Template"); }
        public static string GetPath_TempDoc() { return Ensure("TempDoc"); }
        public static string GetPath_CoordinateSystem() { return Ensure(Path.Combine("Template", "CoordinateSystem")); }
    }

    public static class ConvertUtil
    {
        /// <summary>Number format with the given count of decimals.</summary>
        public static NumberFormatInfo GetNumFormatInfo(int decimals)
        {
            // Cloned because the invariant culture's NumberFormatInfo is read-only and setting
            // NumberDecimalDigits on it throws; with 2 decimals, 1.5.ToString("N", nfi) gives
            // 1.50.
            var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberDecimalDigits = decimals;
            return nfi;
        }
    }

    /// <summary>Cursors of the map tools.</summary>
    public static class ResourceBagUtil
    {
        public static Cursor CursorPolySel { get { return Cursors.Cross; } }
        public static Cursor CursorIdentify { get { return Cursors.Help; } }
        public static Cursor CursorVertexEdit { get { return Cursors.Cross; } }
        public static Cursor CursorMove { get { return Cursors.SizeAll; } }
    }

    /// <summary>Copies a folder with all its files and subfolders into another folder.</summary>
    public class CopyDirectory
    {
        readonly string source, target;
        public CopyDirectory(string sourceDir, string targetDir) { source = sourceDir; target = targetDir; }

        public void StarCopy()
        {
            // An exception partway through is logged and ends the copy, leaving the files already
            // copied in place.
            try { Copy(Local(source), Local(target)); }
            catch (Exception ex) { LogHelper.Error.Append(ex); }
        }

        static string Local(string p) { return Valralia.ADF.MIS.DB.AccessSql.LocalPath(p); }

        static void Copy(string src, string dst)
        {
            // A missing source copies nothing and creates no target folder.
            if (!Directory.Exists(src)) return;
            Directory.CreateDirectory(dst);
            // Files already in the target are overwritten, and files found only in the target
            // stay; each subfolder is copied by recursion to a folder of the same name under dst.
            foreach (string f in Directory.GetFiles(src)) File.Copy(f, Path.Combine(dst, Path.GetFileName(f)), true);
            foreach (string d in Directory.GetDirectories(src)) Copy(d, Path.Combine(dst, Path.GetFileName(d)));
        }
    }
}

namespace Valralia.ADF.MIS.Utility.IO
{
    public static class FileSystem
    {
        /// <summary>Deletes a folder with everything in it (read-only files too).</summary>
        public static void RemoveFilesAndDirs(string path)
        {
            try
            {
                string p = Valralia.ADF.MIS.DB.AccessSql.LocalPath(path);
                if (string.IsNullOrEmpty(p) || !Directory.Exists(p)) return;
                // Directory.Delete throws on read-only files, so every file in every subfolder is
                // set to Normal first.
                foreach (string f in Directory.GetFiles(p, "*", SearchOption.AllDirectories)) File.SetAttributes(f, FileAttributes.Normal);
                Directory.Delete(p, true);
            }
            catch (Exception ex) { LogHelper.Error.Append(ex); }
        }
    }
}

namespace Valralia.ADF.MIS.Utility.UI
{
    /// <summary>Menu entries a metadata module registers.</summary>
    public class MenuRegistryHelper
    {
    }
}

namespace Valralia.ADF.MIS.Utility.Core
{
    /// <summary>A value with the text shown for it.</summary>
    public class ItemInfo
    {
        public object Objectvalue { get; set; }
        public object Rendervalue { get; set; }
    }

    /// <summary>Geometry kind of a layer.</summary>
    public enum EnumLayerType
    {
        enumLayerTypeAny = 0,
        enumLayerTypePoint = 1,
        enumLayerTypeLine = 2,
        enumLayerTypePolygon = 3,
        enumLayerTypeAnnotation = 4
    }
}
