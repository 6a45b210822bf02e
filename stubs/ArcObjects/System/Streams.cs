// Stand-in for ArcObjects (ESRI.ArcGIS.esriSystem): streams and persistence (file, memory blob and object streams over .NET streams).
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriFilePermission { esriReadOnly = 1, esriReadWrite = 2, esriFilePermissionRead = 1, esriFilePermissionWrite = 2 }

    public struct _LARGE_INTEGER { public long QuadPart; }
    public struct _ULARGE_INTEGER { public ulong QuadPart; }

    public interface IStream
    {
        Stream BaseStream { get; }
        void RemoteSeek(_LARGE_INTEGER dlibMove, uint dwOrigin, out _ULARGE_INTEGER plibNewPosition);
    }

    public interface IPersistStream
    {
        void Load(IStream pstm);
        void Save(IStream pstm, int fClearDirty);
    }

    public interface IFile { void Open(string fileName, esriFilePermission permission); }

    public class FileStreamClass : IFile, IStream, IDisposable
    {
        private FileStream fs;
        public void Open(string fileName, esriFilePermission permission)
        {
            fs?.Dispose();
            fs = permission == esriFilePermission.esriFilePermissionWrite
                ? new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite)
                : new FileStream(fileName, FileMode.Open, FileAccess.Read);
        }
        public Stream BaseStream => fs ?? throw new InvalidOperationException("The file is not open.");
        public void RemoteSeek(_LARGE_INTEGER dlibMove, uint dwOrigin, out _ULARGE_INTEGER plibNewPosition) =>
            plibNewPosition = new _ULARGE_INTEGER { QuadPart = (ulong)BaseStream.Seek(dlibMove.QuadPart, (SeekOrigin)dwOrigin) };
        public void Dispose() { fs?.Dispose(); fs = null; }
    }

    public interface IMemoryBlobStream : IStream
    {
        uint Size { get; }
        void ImportFromMemory(ref byte data, uint size);
    }
    public interface IMemoryBlobStream2 : IMemoryBlobStream { }
    public interface IMemoryBlobStreamVariant
    {
        void ExportToVariant(out object variant);
    }

    public class MemoryBlobStreamClass : IMemoryBlobStream2, IMemoryBlobStreamVariant
    {
        private MemoryStream ms = new MemoryStream();
        public Stream BaseStream => ms;
        public void RemoteSeek(_LARGE_INTEGER dlibMove, uint dwOrigin, out _ULARGE_INTEGER plibNewPosition) =>
            plibNewPosition = new _ULARGE_INTEGER { QuadPart = (ulong)BaseStream.Seek(dlibMove.QuadPart, (SeekOrigin)dwOrigin) };
        public uint Size => (uint)ms.Length;
        public void ImportFromMemory(ref byte data, uint size)
        {
            var b = new byte[size];
            for (int i = 0; i < size; i++) b[i] = Unsafe.Add(ref data, i);
            ms = new MemoryStream(); ms.Write(b, 0, b.Length); ms.Position = 0;
        }
        public void ExportToVariant(out object variant) { variant = ms.ToArray(); }
    }

    public interface IObjectStream : IStream { IStream Stream { get; set; } }

    public class ObjectStreamClass : IObjectStream
    {
        public IStream Stream { get; set; }
        public Stream BaseStream => Stream?.BaseStream ?? throw new InvalidOperationException("The object stream has no stream.");
        public void RemoteSeek(_LARGE_INTEGER dlibMove, uint dwOrigin, out _ULARGE_INTEGER plibNewPosition) =>
            plibNewPosition = new _ULARGE_INTEGER { QuadPart = (ulong)BaseStream.Seek(dlibMove.QuadPart, (SeekOrigin)dwOrigin) };
    }
}
