/*
 * Stand-in for Windows' IMAPI2 disc engine (namespace IMAPI2): the disc master and the recorder.
 * It simulates one CD-RW burner whose medium is a file in the temp folder (SimulatedMedium):
 * an empty or missing file is a blank disc, and whatever was burned is the file's content.
 * IStream is the COM stream interface (IStream's IID) that burn data arrives in; the stand-in
 * reads it as System.Runtime.InteropServices.ComTypes.IStream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace IMAPI2
{
    /// <summary>
    /// COM stream interface with IStream's IID, so the stream shlwapi's SHCreateStreamOnFileEx
    /// returns can be received as this type. Read it by casting to ComTypes.IStream.
    /// </summary>
    [ComImport]
    [Guid("0000000C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStream
    {
    }

    /// <summary>Lists the recorders: always exactly the one simulated burner.</summary>
    public class MsftDiscMaster2
    {
        public bool IsSupportedEnvironment
        {
            get { return true; }
        }

        public int Count
        {
            get { return 1; }
        }

        public string this[int index]
        {
            get
            {
                if (index != 0) throw new ArgumentOutOfRangeException(nameof(index));
                return SimulatedMedium.RecorderId;
            }
        }
    }

    /// <summary>
    /// The simulated burner. It has no volume path; exclusive access is one process-wide owner,
    /// so a second non-forced request while another recorder object holds it fails.
    /// </summary>
    public class MsftDiscRecorder2 : IMAPI2FS.IDiscRecorder2
    {
        private static readonly object Gate = new object();
        private static MsftDiscRecorder2 _owner;
        private static string _ownerClient;

        public void InitializeDiscRecorder(string recorderUniqueId)
        {
            if (recorderUniqueId != SimulatedMedium.RecorderId)
                throw new ArgumentException("Unknown recorder: " + recorderUniqueId, nameof(recorderUniqueId));
        }

        public object VolumePathNames
        {
            get { return new object[0]; }
        }

        public string VendorId
        {
            get { return "EllaVan"; }
        }

        public string ProductId
        {
            get { return "Simulated CD-RW"; }
        }

        public void AcquireExclusiveAccess(bool force, string clientName)
        {
            lock (Gate)
            {
                if (_owner != null && _owner != this && !force)
                    throw new COMException("The recorder is in use by " + _ownerClient + ".");
                _owner = this;
                _ownerClient = clientName;
            }
        }

        public void ReleaseExclusiveAccess()
        {
            lock (Gate)
            {
                if (_owner == this) _owner = null;
            }
        }
    }

    /// <summary>
    /// The simulated disc: a CD of 359,847 sectors kept in a file in the temp folder. Burning
    /// appends the bytes read from a stream, erasing deletes the file.
    /// </summary>
    internal static class SimulatedMedium
    {
        public const string RecorderId = "EllaVan-simulated-recorder-0";
        public const int CapacitySectors = 359847;

        public static readonly string FilePath = Path.Combine(Path.GetTempPath(), "EllaVan-simulated-disc.bin");

        public static long UsedBytes
        {
            get { return File.Exists(FilePath) ? new FileInfo(FilePath).Length : 0; }
        }

        public static bool IsBlank
        {
            get { return UsedBytes == 0; }
        }

        /// <summary>Free sectors when the medium is counted in sectors of the given size.</summary>
        public static int FreeSectors(int sectorBytes)
        {
            long used = (UsedBytes + sectorBytes - 1) / sectorBytes;
            return (int)Math.Max(0, CapacitySectors - used);
        }

        /// <summary>Reads the COM stream to its end and appends everything to the medium.</summary>
        public static void Append(object comStream)
        {
            using (var src = new ComStreamReader((ComTypes.IStream)comStream))
            using (var dst = new FileStream(FilePath, FileMode.Append, FileAccess.Write))
            {
                byte[] buf = new byte[1 << 20];
                int n;
                while ((n = src.Read(buf, 0, buf.Length)) > 0)
                    dst.Write(buf, 0, n);
            }
        }

        public static void Erase()
        {
            File.Delete(FilePath);
        }
    }
}
