/*
 * Stand-in for Windows' IMAPI2FS file-system image engine (namespace IMAPI2FS). It builds a real
 * ISO 9660 image (with Joliet names when asked) through DiscUtils.Iso9660's CDBuilder; UDF is not
 * available there and is left out. Folders are added from disk; single files and the finished
 * image travel as COM streams (IStream's IID), read and served as ComTypes.IStream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using DiscUtils.Iso9660;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace IMAPI2FS
{
    /// <summary>COM stream interface with IStream's IID; read it by casting to ComTypes.IStream.</summary>
    [ComImport]
    [Guid("0000000C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface FsiStream
    {
    }

    /// <summary>A recorder whose medium an image can be fitted to; IMAPI2.MsftDiscRecorder2 is one.</summary>
    public interface IDiscRecorder2
    {
    }

    [Flags]
    public enum FsiFileSystems
    {
        FsiFileSystemNone = 0,
        FsiFileSystemISO9660 = 1,
        FsiFileSystemJoliet = 2,
        FsiFileSystemUDF = 4
    }

    public interface IFileSystemImageResult
    {
        FsiStream ImageStream { get; }
    }

    /// <summary>Collects folders and files and turns them into an ISO 9660 image.</summary>
    public class MsftFileSystemImage
    {
        private readonly CDBuilder _builder = new CDBuilder();

        public MsftFileSystemImage()
        {
            Root = new FsiDirectoryItem(_builder, "");
        }

        public FsiDirectoryItem Root { get; }
        public FsiFileSystems FileSystemsToCreate { get; set; }
        public string VolumeName { get; set; }

        /// <summary>Largest image in 2048-byte blocks; 0 means no limit.</summary>
        public int FreeMediaBlocks { get; set; }

        /// <summary>Fits the image to the blank space on the recorder's (simulated) medium.</summary>
        public void ChooseImageDefaults(IDiscRecorder2 discRecorder)
        {
            FileSystemsToCreate = FsiFileSystems.FsiFileSystemISO9660 | FsiFileSystems.FsiFileSystemJoliet;
            FreeMediaBlocks = IMAPI2.SimulatedMedium.FreeSectors(2048);
        }

        public IFileSystemImageResult CreateResultImage()
        {
            _builder.VolumeIdentifier = VolumeName ?? "";
            _builder.UseJoliet = (FileSystemsToCreate & FsiFileSystems.FsiFileSystemJoliet) != 0;
            Stream image = _builder.Build();

            long blocks = (image.Length + 2047) / 2048;
            if (FreeMediaBlocks > 0 && blocks > FreeMediaBlocks)
                throw new COMException("The image needs " + blocks + " blocks, but only "
                    + FreeMediaBlocks + " are free on the medium.");
            return new FileSystemImageResult(new ImageStream(image));
        }
    }

    /// <summary>A folder inside the image; paths in CDBuilder use backslashes.</summary>
    public class FsiDirectoryItem
    {
        private readonly CDBuilder _builder;
        private readonly string _path;

        internal FsiDirectoryItem(CDBuilder builder, string path)
        {
            _builder = builder;
            _path = path;
        }

        /// <summary>
        /// Adds the folder's files and subfolders, under a folder of its own name when
        /// includeBaseDirectory is true, else straight into this folder.
        /// </summary>
        public void AddTree(string sourceDirectory, bool includeBaseDirectory)
        {
            string source = Path.GetFullPath(sourceDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string target = _path;
            if (includeBaseDirectory)
            {
                target = Join(target, Path.GetFileName(source));
                _builder.AddDirectory(target);
            }
            foreach (string dir in Directory.EnumerateDirectories(source, "*", SearchOption.AllDirectories))
                _builder.AddDirectory(Join(target, Relative(source, dir)));
            foreach (string file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
                _builder.AddFile(Join(target, Relative(source, file)), file);
        }

        /// <summary>Adds one file into this folder; its bytes are read from the stream when the image is read.</summary>
        public void AddFile(string path, FsiStream fileData)
        {
            _builder.AddFile(Join(_path, path), new IMAPI2.ComStreamReader((ComTypes.IStream)fileData));
        }

        private static string Relative(string root, string path)
        {
            return Path.GetRelativePath(root, path).Replace(Path.DirectorySeparatorChar, '\\');
        }

        private static string Join(string parent, string name)
        {
            return parent.Length == 0 ? name : parent + "\\" + name;
        }
    }

    internal sealed class FileSystemImageResult : IFileSystemImageResult
    {
        public FileSystemImageResult(FsiStream imageStream)
        {
            ImageStream = imageStream;
        }

        public FsiStream ImageStream { get; }
    }

    /// <summary>
    /// The finished image as a COM stream: usable as FsiStream, as IMAPI2.IStream (for burning)
    /// and as ComTypes.IStream, of which only Read is served.
    /// </summary>
    internal sealed class ImageStream : FsiStream, IMAPI2.IStream, ComTypes.IStream
    {
        private readonly Stream _image;

        public ImageStream(Stream image)
        {
            _image = image;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int total = 0;
            int n;
            while (total < cb && (n = _image.Read(pv, total, cb - total)) > 0)
                total += n;
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, total);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new NotSupportedException(); }
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotSupportedException(); }
        public void SetSize(long libNewSize) { throw new NotSupportedException(); }
        public void CopyTo(ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
        public void Commit(int grfCommitFlags) { throw new NotSupportedException(); }
        public void Revert() { throw new NotSupportedException(); }
        public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void Stat(out ComTypes.STATSTG pstatstg, int grfStatFlag) { throw new NotSupportedException(); }
        public void Clone(out ComTypes.IStream ppstm) { throw new NotSupportedException(); }
    }
}
