/*
 * Saves ArcObjects objects (map elements, element collections, envelopes, spatial references and
 * symbols) to files and loads them back, and also loads them from byte arrays, all through
 * IPersistStream. Each reader creates an empty instance of a concrete class and loads it from a
 * read-only FileStream or from a memory blob stream. Each writer opens a FileStream for writing
 * and calls Save. The spatial reference readers try projected, then geographic, then unknown
 * coordinate system classes in that order. Every public method catches exceptions, logs them
 * through LogHelper.Error and returns null or false. The static FileDir path is the only shared
 * state.
 */
using System;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.MIS.Utility;
using System.IO;
using ESRI.ArcGIS.DataSourcesGDB;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// PersistHelper:对象文件存储的工具类。
    /// </summary>
    public class PersistHelper
    {
        /// <summary>
        /// 内置对象主存储目录.
        /// </summary>
        public static readonly string FileDir = Valralia.ADF.MIS.Utility.SystemPathUtility.AppRootFolder + "\\Temp";

        /// <summary>
        /// 从文件(.pel)中读取图元对象。
        /// </summary>
        /// <param name="fileName">文件名(含路径)</param>
        /// <param name="eleType">图元类型</param>
        /// <returns>图元对象</returns>
        public static IElement ReadFileToElement(string fileName, enumElementType eleType)
        {
            try
            {

                IElement pElement = null;
                // The element type picks which concrete class receives the persisted data, so the
                // caller must pass the same type that was saved; six enum values are handled.
                switch (eleType)
                {
                    case enumElementType.MarkerElement:
                        pElement = new MarkerElementClass();
                        break;
                    case enumElementType.TextElement:
                        pElement = new TextElementClass();
                        break;
                    case enumElementType.BmpPictureElement:
                        pElement = new BmpPictureElementClass();
                        break;
                    case enumElementType.CircleElement:
                        pElement = new CircleElementClass();
                        break;
                    case enumElementType.LineElement:
                        pElement = new LineElementClass();
                        break;
                    case enumElementType.PolygonElement:
                        pElement = new PolygonElementClass();
                        break;
                }
                // Any other enum value returns null before the file is opened.
                if (pElement == null)
                {
                    return null;
                }
                IPersistStream pPersistStream = pElement as IPersistStream;
                IFile pFile = new FileStreamClass() as IFile;
                // A missing or unreadable file makes Open throw, and the catch below turns that
                // into a logged null result.
                pFile.Open(fileName, esriFilePermission.esriFilePermissionRead);
                IStream pStream = pFile as IStream;
                // Load fills the new element from the start of the stream; data written for a
                // different element class makes Load fail, and null is returned.
                pPersistStream.Load(pStream);
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
                ComReleaser.ReleaseCOMObject(pStream);
                pStream = null;
                return pElement;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 从文件(.pel)中读取图元对象
        /// </summary>
        /// <param name="pByte">序列化后二进制格式的对象</param>
        /// <param name="eleType">图元类型</param>
        /// <returns>图元对象</returns>
        public static IElement ReadFileToElement(byte[] pByte, enumElementType eleType)
        {
            try
            {

                IElement pElement = null;
                // The same six element types as the file overload are mapped here; any other value
                // returns null.
                switch (eleType)
                {
                    case enumElementType.MarkerElement:
                        pElement = new MarkerElementClass();
                        break;
                    case enumElementType.TextElement:
                        pElement = new TextElementClass();
                        break;
                    case enumElementType.BmpPictureElement:
                        pElement = new BmpPictureElementClass();
                        break;
                    case enumElementType.CircleElement:
                        pElement = new CircleElementClass();
                        break;
                    case enumElementType.LineElement:
                        pElement = new LineElementClass();
                        break;
                    case enumElementType.PolygonElement:
                        pElement = new PolygonElementClass();
                        break;
                }
                if (pElement == null)
                {
                    return null;
                }

                // An instance without IPersistStream is returned as a new, unloaded element rather
                // than null.
                if (pElement is IPersistStream)
                {
                    IPersistStream pPersistStream = pElement as IPersistStream;
                    IMemoryBlobStream2 pMemoryBlobStream = new MemoryBlobStreamClass();
                    // ImportFromMemory is passed a reference to the first byte and the byte count.
                    // An empty array throws IndexOutOfRangeException at pByte[0], and a null array
                    // throws NullReferenceException; both end in a logged null.
                    pMemoryBlobStream.ImportFromMemory(ref pByte[0], (uint)pByte.Length);
                    IObjectStream pObjStream = new ObjectStreamClass();
                    // Unlike the file overload, which loads straight from the file stream, this
                    // load goes through an ObjectStream layered over the memory blob.
                    pObjStream.Stream = pMemoryBlobStream as IStream;
                    pPersistStream.Load(pObjStream as IStream);
                }
                return pElement;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 从文件(.pem)中读取图元对象集合
        /// </summary>
        /// <param name="pByte">序列化后二进制格式的对象</param>
        /// <returns>图元对象</returns>
        public static IElementCollection ReadFileToElementCollection(byte[] pByte)
        {
            try
            {

                // The collection starts empty, and the bytes are loaded into it the same way the
                // byte overload of ReadFileToElement loads an element.
                IElementCollection pElements = new ElementCollectionClass();

                if (pElements is IPersistStream)
                {
                    IPersistStream pPersistStream = pElements as IPersistStream;
                    IMemoryBlobStream2 pMemoryBlobStream = new MemoryBlobStreamClass();
                    // An empty or null byte array throws here, so null is returned instead of an
                    // empty collection.
                    pMemoryBlobStream.ImportFromMemory(ref pByte[0], (uint)pByte.Length);
                    IObjectStream pObjStream = new ObjectStreamClass();
                    pObjStream.Stream = pMemoryBlobStream as IStream;
                    pPersistStream.Load(pObjStream as IStream);
                }
                return pElements;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 从文件(.pem)中读取图元对象集合。
        /// </summary>
        /// <param name="fileName">文件名(含路径)</param>
        /// <returns>图元对象</returns>
        public static IElementCollection ReadFileToElementCollection(string fileName)
        {
            try
            {

                IElementCollection pElements = new ElementCollectionClass();
                // A new ElementCollection is filled from the file, so the file must hold data
                // saved from an element collection, such as output of SaveElementCollectionToFile.
                IPersistStream pPersistStream = pElements as IPersistStream;
                IFile pFile = new FileStreamClass() as IFile;
                pFile.Open(fileName, esriFilePermission.esriFilePermissionRead);
                IStream pStream = pFile as IStream;
                pPersistStream.Load(pStream);
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
                ComReleaser.ReleaseCOMObject(pStream);
                pStream = null;
                return pElements;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 把图元集合存放到文件(.pem)中
        /// </summary>
        /// <param name="pEleContainer">图元集合</param>
        /// <param name="fileName">文件名(含路径)</param>
        /// <returns>逻辑值</returns>
        public static bool SaveElementCollectionToFile(IElementCollection pEleContainer, string fileName)
        {
            try
            {
                // There is no explicit null check: a null collection, or one without
                // IPersistStream, leaves pPersistStream null, Save throws, and false is returned.
                IPersistStream pPersistStream = pEleContainer as IPersistStream;
                IFile pFile = new FileStreamClass() as IFile;
                pFile.Open(fileName, esriFilePermission.esriFilePermissionWrite);
                // The second argument is fClearDirty; passing 0 leaves the object's dirty flag as
                // it was.
                pPersistStream.Save(pFile as IStream, 0);
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 把图元集保存到文件(.pel)中
        /// </summary>
        /// <param name="pEle">图元</param>
        /// <param name="fileName">文件名(含路径)</param>
        /// <returns>逻辑值</returns>
        public static bool SaveElementToFile(IElement pEle, string fileName)
        {
            try
            {
                // A null element returns false before any file is created or opened.
                if (pEle == null)
                {
                    return false;
                }
                IPersistStream pPersistStream = pEle as IPersistStream;
                IFile pFile = new FileStreamClass() as IFile;
                // Write permission is requested, so the target directory must already exist;
                // otherwise Open throws and false is returned.
                pFile.Open(fileName, esriFilePermission.esriFilePermissionWrite);
                pPersistStream.Save(pFile as IStream, 0);
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 从文件(.psf)中读取Envelope
        /// </summary>
        /// <param name="fileName">文件名(含路径)</param>
        /// <returns>Envelope对象</returns>
        public static IEnvelope ReadFileToEnvelope(string fileName)
        {
            try
            {
                // The file must hold a persisted envelope, for example one written by
                // SaveEnvelopeToFile.
                IEnvelope pEnv = new EnvelopeClass();
                IPersistStream pPersistStream = pEnv as IPersistStream;
                IFile pFile = new FileStreamClass() as IFile;
                pFile.Open(fileName, esriFilePermission.esriFilePermissionRead);
                IStream pStream = pFile as IStream;
                pPersistStream.Load(pStream);
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
                ComReleaser.ReleaseCOMObject(pStream);
                pStream = null;
                return pEnv;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 把Envelope集保存到文件(.pes)中
        /// </summary>
        /// <param name="pEnv">Envelope</param>
        /// <param name="fileName">文件名(含路径)</param>
        /// <returns>逻辑值</returns>
        public static bool SaveEnvelopeToFile(IEnvelope pEnv, string fileName)
        {
            try
            {
                // A null envelope returns false without touching the file system.
                if (pEnv == null)
                {
                    return false;
                }
                IPersistStream pPersistStream = pEnv as IPersistStream;
                IFile pFile = new FileStreamClass() as IFile;
                pFile.Open(fileName, esriFilePermission.esriFilePermissionWrite);
                pPersistStream.Save(pFile as IStream, 0);
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 从文件中读取SpatialReference:
        /// 投影、地理，未知坐标系都可以。
        /// </summary>
        /// <param name="fileName">文件名(含路径)</param>
        /// <returns>SpatialReference</returns>
        public static ISpatialReference ReadFileToSpatialReference(string fileName)
        {
            // pFile is declared outside the try so the finally block can release it on every path,
            // including after a failed load.
            IFile pFile = null;
            try
            {
                // The first attempt treats the stream as a projected coordinate system.
                ISpatialReference pSpRef = new ProjectedCoordinateSystemClass() as ISpatialReference;
                IPersistStream pPersist = pSpRef as IPersistStream;
                pFile = new FileStreamClass() as IFile;
                pFile.Open(fileName, esriFilePermission.esriFilePermissionRead);
                IStream pStream = pFile as IStream;
                try
                {
                    // If the data is not a projected coordinate system, Load throws and the
                    // fallbacks below run.
                    pPersist.Load(pStream);
                }
                catch
                {
                    _ULARGE_INTEGER newPos;
                    // The zero offset with origin 0 (seek from the beginning) rewinds the stream,
                    // so the next Load starts at byte 0 and not where the failed attempt stopped.
                    pStream.RemoteSeek(new _LARGE_INTEGER(), 0, out newPos);
                    // Second attempt: geographic coordinate system.
                    pSpRef = new GeographicCoordinateSystemClass();
                    pPersist = pSpRef as IPersistStream;
                    try
                    {
                        pPersist.Load(pStream);
                    }
                    catch
                    {
                        // The stream is rewound again before the last attempt.
                        pStream.RemoteSeek(new _LARGE_INTEGER(), 0, out newPos);
                        pSpRef = new UnknownCoordinateSystemClass();
                        pPersist = pSpRef as IPersistStream;
                        // If the unknown coordinate system also fails to load, the exception
                        // reaches the outer catch and the method returns null.
                        pPersist.Load(pStream);
                    }

                }
                // Example: for a file holding a geographic system, the projected Load throws, the
                // stream is rewound, the geographic Load succeeds, and a
                // GeographicCoordinateSystemClass instance is returned.
                return pSpRef;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            finally
            {
                // Runs on success and on failure. If Open threw, pFile still holds the created
                // FileStream, so it is released here as well.
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
            }
        }
        /// <summary>
        /// 从文件中读取SpatialReference:
        /// 投影、地理，未知坐标系都可以。
        /// </summary>
        /// <param name="pByte">SpatialReference文件的二进制流</param>
        /// <returns>SpatialReference</returns>
        public static ISpatialReference ReadFileToSpatialReference(byte[] pByte)
        {
            try
            {
                // Same order as the file overload: projected, then geographic, then unknown.
                ISpatialReference pSpRef = new ProjectedCoordinateSystemClass() as ISpatialReference;

                try
                {
                    // Each attempt is given the whole byte array, so no rewind is needed between
                    // attempts.
                    Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.ReadArcObjectFromBytes(pByte, pSpRef);

                }
                catch
                {
                    pSpRef = new GeographicCoordinateSystemClass();

                    try
                    {
                        Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.ReadArcObjectFromBytes(pByte, pSpRef);

                    }
                    catch
                    {
                        // This is the last attempt; if it throws, the outer catch logs the error
                        // and returns null.
                        pSpRef = new UnknownCoordinateSystemClass();
                        Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.ReadArcObjectFromBytes(pByte, pSpRef);
                    }

                }
                return pSpRef;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }

        }

        /// <summary>
        /// 把SpatialReference保存到文件(.prs)中
        /// </summary>
        /// <param name="pSrf">SpatialReference</param>
        /// <param name="fileName">文件名(含路径)</param>
        /// <returns>逻辑值</returns>
        public static bool SaveSpatialReferenceToFile(ISpatialReference pSrf, string fileName)
        {
            try
            {
                // A null spatial reference returns false before a file is opened.
                if (pSrf == null)
                {
                    return false;
                }
                IPersistStream  pPersistStream = pSrf as IPersistStream;
                IFile pFile = new FileStreamClass() as IFile;
                pFile.Open(fileName, esriFilePermission.esriFilePermissionWrite);
                // The reference is written with its dirty flag left unchanged, and the file can be
                // read back with ReadFileToSpatialReference.
                pPersistStream.Save(pFile as IStream, 0);
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 读符号从文件
        /// </summary>
        /// <param name="fileName">输入文件</param>
        /// <returns>Symbol</returns>
        public static ISymbol ReadFileToSymbol(string fileName)
        {
            try
            {
                // The stream is always loaded into a TextSymbol, so the file is read as
                // text-symbol data; if Load throws, null is returned.
                ISymbol pSymbol = new TextSymbolClass();
                IPersistStream pPersistStream = pSymbol as IPersistStream;
                IFile pFile = new FileStreamClass() as IFile;
                pFile.Open(fileName, esriFilePermission.esriFilePermissionRead);
                IStream pStream = pFile as IStream;
                pPersistStream.Load(pStream);
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
                ComReleaser.ReleaseCOMObject(pStream);
                pStream = null;
                return pSymbol;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 写符号到文件
        /// </summary>
        /// <param name="pSymbol">Symbol</param>
        /// <param name="fileName">输出文件名</param>
        /// <returns>逻辑值</returns>
        public static bool SaveSymbolToFile(ISymbol pSymbol, string fileName)
        {
            try
            {
                // A null symbol returns false with no file created.
                if (pSymbol == null)
                {
                    return false;
                }
                IPersistStream pPersist = pSymbol as IPersistStream;
                IFile pFile = new FileStreamClass() as IFile;
                pFile.Open(fileName, esriFilePermission.esriFilePermissionWrite);
                // Written through IPersistStream.Save, the same mechanism ReadFileToSymbol uses to
                // load symbols.
                pPersist.Save(pFile as IStream, 0);
                ComReleaser.ReleaseCOMObject(pFile);
                pFile = null;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

    }
}
