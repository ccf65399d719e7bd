/*
 * Wraps IMAPI2 to find burners, burn data discs, write .iso files, burn existing images and erase
 * rewritable media. ListDrives yields Drive objects, and their Id is later passed back to
 * BurnData, BurnIso or Erase. Each of those opens the recorder, takes exclusive access and
 * releases it in a finally block once it has been acquired. BurnData and CreateIsoFile share
 * BuildImage, which turns the paths into a file-system image. BuildImage collects the per-file
 * streams in a keep-alive list that the caller releases only after the image stream has been
 * consumed. TotalSize and Mb feed the size figures shown to the user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace EllaVan
{
    /// <summary>
    /// Enumerates burners, writes CDs and DVDs and erases rewritable discs
    /// through Windows' built-in IMAPI2 engine.
    /// </summary>
    internal static class DiscTools
    {
        /// <summary>
        /// Client name given to IMAPI2 both when taking exclusive access to a recorder and as the
        /// format object's ClientName.
        /// </summary>
        private const string Client = "EllaVan";

        // shlwapi's SHCreateStreamOnFileEx, declared once per target stream
        // interface so each call site gets the interface it hands to IMAPI.
        [DllImport("shlwapi.dll", EntryPoint = "SHCreateStreamOnFileEx", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateStreamFs(string pszFile, uint grfMode, uint dwAttributes, bool fCreate, nint pstmTemplate, [MarshalAs(UnmanagedType.Interface)] out IMAPI2FS.FsiStream ppstm);
        [DllImport("shlwapi.dll", EntryPoint = "SHCreateStreamOnFileEx", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateStreamImapi(string pszFile, uint grfMode, uint dwAttributes, bool fCreate, nint pstmTemplate, [MarshalAs(UnmanagedType.Interface)] out IMAPI2.IStream ppstm);

        /// <summary>
        /// One burner entry for a list control; ToString returns Name, so the control displays it
        /// directly.
        /// </summary>
        public sealed class Drive
        {
            /// <summary>
            /// Passed back unchanged to InitializeDiscRecorder by BurnData, BurnIso and Erase.
            /// </summary>
            public string Id;       // recorder's unique id
            public string Name;
            public override string ToString() { return Name; }
        }

        /// <summary>
        /// Returns one Drive per recorder that IMAPI2 reports, or an empty list when IMAPI2 reports
        /// the environment as unsupported. Name is the drive's volume paths, then two spaces, then
        /// the vendor and product ids. For example, volume "E:\" with vendor "ABC" and product
        /// "DVD-RW" gives "E:\  ABC DVD-RW", and a drive with no volume path gives just "ABC
        /// DVD-RW".
        /// </summary>
        public static List<Drive> ListDrives()
        {
            var list = new List<Drive>();
            var master = new IMAPI2.MsftDiscMaster2();
            if (!master.IsSupportedEnvironment) return list;

            for (int i = 0; i < master.Count; i++)
            {
                string id = master[i];
                var rec = new IMAPI2.MsftDiscRecorder2();
                rec.InitializeDiscRecorder(id);

                // VolumePathNames comes back as an untyped array; a null or non-array value leaves
                // vol empty.
                var volTmp = rec.VolumePathNames as Array;
                string vol = volTmp == null ? "" :
                    string.Join(" ", volTmp.Cast<object>()).Trim();
                string vendor = (rec.VendorId + " " + rec.ProductId).Trim();

                list.Add(new Drive { Id = id, Name = vol.Length > 0 ? vol + "  " + vendor : vendor });
            }
            return list;
        }

        /// <summary>
        /// Sums the bytes of every listed file and of every file under listed folders, recursively.
        /// Paths that no longer exist add nothing, and an entry that cannot be read is skipped
        /// instead of failing the sum, so the result can be below the true size.
        /// </summary>
        public static long TotalSize(IEnumerable<string> paths)
        {
            long total = 0;
            foreach (string p in paths)
            {
                try
                {
                    if (File.Exists(p)) total += new FileInfo(p).Length;
                    else if (Directory.Exists(p))
                        foreach (string f in Directory.EnumerateFiles(p, "*", SearchOption.AllDirectories))
                            try { total += new FileInfo(f).Length; } catch { }
                }
                catch { }
            }
            return total;
        }

        /// <summary>ISO 9660 caps volume labels at 32 characters.</summary>
        private static string CleanLabel(string label)
        {
            // A null or blank label falls back to a fixed prefix plus the current date in yyyyMMdd
            // form; a 40-character label keeps only its first 32 characters.
            label = (label ?? "").Trim();
            if (label.Length == 0) label = "ELNELIA_" + DateTime.Now.ToString("yyyyMMdd");
            return label.Length <= 32 ? label : label.Substring(0, 32);
        }

        /// <summary>
        /// Builds the image as an IMAPI2 stream. <paramref name="recorderOrNull"/>
        /// must be the recorder later burned to - the image then takes that
        /// drive's defaults; null yields an ISO 9660/Joliet/UDF image without
        /// a size limit for the file-save path.
        /// </summary>
        private static IMAPI2FS.IFileSystemImageResult BuildImage(IEnumerable<string> paths, string label,
            IMAPI2.MsftDiscRecorder2 recorderOrNull, List<object> keepAlive)
        {
            var fsi = new IMAPI2FS.MsftFileSystemImage();
            // With a recorder, ChooseImageDefaults picks the file systems and free-block limit to
            // suit the medium in that drive.
            if (recorderOrNull != null)
                fsi.ChooseImageDefaults((IMAPI2FS.IDiscRecorder2)recorderOrNull);
            else
            {
                fsi.FileSystemsToCreate = IMAPI2FS.FsiFileSystems.FsiFileSystemISO9660
                                        | IMAPI2FS.FsiFileSystems.FsiFileSystemJoliet
                                        | IMAPI2FS.FsiFileSystems.FsiFileSystemUDF;
                fsi.FreeMediaBlocks = 0;   // no size limit
            }
            fsi.VolumeName = CleanLabel(label);

            foreach (string p in paths)
            {
                // AddTree with true adds the folder itself, not only its contents, under the image
                // root.
                if (Directory.Exists(p)) fsi.Root.AddTree(p, true);
                else if (File.Exists(p))
                {
                    // A single file goes into the image root under its bare file name and is read
                    // through a shell stream opened read-only.
                    var stm = OpenFsiStream(p);
                    // The stream is released by the caller once the image has been written or
                    // copied, not here.
                    keepAlive.Add(stm);                  // must outlive the image
                    fsi.Root.AddFile(Path.GetFileName(p), stm);
                }
            }
            // The result's ImageStream yields the finished image bytes that BurnData writes and
            // CreateIsoFile copies.
            return fsi.CreateResultImage();
        }

        /// <summary>Writes the image out as a plain .iso file.</summary>
        public static long CreateIsoFile(IList<string> paths, string label, string isoPath)
        {
            // Holds BuildImage's per-file streams so the outer finally can release them after the
            // copy loop has read the whole image.
            var keepAlive = new List<object>();
            try
            {
                // A null recorder gives ISO 9660, Joliet and UDF with no media-size cap, since no
                // disc limits a saved file.
                var result = BuildImage(paths, label, null, keepAlive);
                var stream = (ComTypes.IStream)result.ImageStream;

                long written = 0;
                // Copies in 1 MiB chunks; the unmanaged int receives the byte count that each Read
                // reports.
                byte[] buf = new byte[1 << 20];
                IntPtr readPtr = Marshal.AllocHGlobal(sizeof(int));
                try
                {
                    using (var fs = new FileStream(isoPath, FileMode.Create, FileAccess.Write))
                    {
                        for (; ; )
                        {
                            // IStream.Read writes the number of bytes actually read through
                            // readPtr instead of returning it.
                            stream.Read(buf, buf.Length, readPtr);
                            int n = Marshal.ReadInt32(readPtr);
                            // A count of zero ends the copy. For example, a 3.5 MiB image takes
                            // three full reads, then one read of 524,288 bytes, then a zero read.
                            if (n <= 0) break;
                            fs.Write(buf, 0, n);
                            written += n;
                        }
                    }
                }
                finally { Marshal.FreeHGlobal(readPtr); }
                // On success this equals the length of the written .iso file.
                return written;
            }
            finally
            {
                foreach (object o in keepAlive)
                    try { Marshal.ReleaseComObject(o); } catch { }
            }
        }

        /// <summary>
        /// Burns a data disc: builds the image for the medium in the recorder
        /// and writes it to a blank disc, closing the disc afterwards.
        /// </summary>
        public static void BurnData(string recorderId, IList<string> paths, string label)
        {
            // Exclusive access is taken before anything touches the medium and is released in the
            // finally below, after the keep-alive streams.
            var rec = new IMAPI2.MsftDiscRecorder2();
            rec.InitializeDiscRecorder(recorderId);
            rec.AcquireExclusiveAccess(false, Client);

            var keepAlive = new List<object>();
            try
            {
                var disc = new IMAPI2.MsftDiscFormat2Data();
                disc.Recorder = rec;
                disc.ClientName = Client;
                // Closes the disc after writing, so no further sessions can be appended to it.
                disc.ForceMediaToBeClosed = true;

                // Unsupported media or a disc that is not blank is rejected with a localized
                // message before any image is built.
                if (!disc.IsCurrentMediaSupported(rec) || !disc.MediaHeuristicallyBlank)
                    throw new InvalidOperationException(I18n.T("dt_need_blank"));

                // Passing rec makes the image follow this drive's medium instead of the unlimited
                // file defaults.
                var result = BuildImage(paths, label, rec, keepAlive);
                disc.Write((IMAPI2.IStream)result.ImageStream);
            }
            finally
            {
                foreach (object o in keepAlive)
                    try { Marshal.ReleaseComObject(o); } catch { }
                rec.ReleaseExclusiveAccess();
            }
        }

        /// <summary>Burns an existing .iso image to disc.</summary>
        public static void BurnIso(string recorderId, string isoPath)
        {
            var rec = new IMAPI2.MsftDiscRecorder2();
            rec.InitializeDiscRecorder(recorderId);
            rec.AcquireExclusiveAccess(false, Client);
            IMAPI2.IStream stream = null;
            try
            {
                var disc = new IMAPI2.MsftDiscFormat2Data();
                disc.Recorder = rec;
                disc.ClientName = Client;
                disc.ForceMediaToBeClosed = true;

                if (!disc.IsCurrentMediaSupported(rec) || !disc.MediaHeuristicallyBlank)
                    throw new InvalidOperationException(I18n.T("dt_need_blank"));

                // Free space in bytes from 2048-byte sectors. The cast to long comes before the
                // multiply, so the product cannot overflow int; for example, 2,297,888 sectors
                // give 4,706,074,624 bytes.
                long capacity = (long)disc.FreeSectorsOnMedia * 2048;
                long size = new FileInfo(isoPath).Length;
                // An image larger than the free space is refused before writing, with both sizes
                // in MB in the message.
                if (size > capacity)
                    throw new InvalidOperationException(I18n.T("dt_too_big", Mb(size), Mb(capacity)));

                // The .iso is opened as a read-only shell stream and released in the finally once
                // Write returns or throws.
                stream = OpenImapiStream(isoPath);
                disc.Write(stream);
            }
            finally
            {
                if (stream != null) try { Marshal.ReleaseComObject(stream); } catch { }
                rec.ReleaseExclusiveAccess();
            }
        }

        /// <summary>
        /// Erases the medium in the given recorder, fully when full is true and quickly otherwise.
        /// Media that the erase format does not support raises a localized error before anything is
        /// erased.
        /// </summary>
        public static void Erase(string recorderId, bool full)
        {
            var rec = new IMAPI2.MsftDiscRecorder2();
            rec.InitializeDiscRecorder(recorderId);
            rec.AcquireExclusiveAccess(false, Client);
            try
            {
                var er = new IMAPI2.MsftDiscFormat2Erase();
                er.Recorder = rec;
                er.ClientName = Client;
                er.FullErase = full;
                if (!er.IsCurrentMediaSupported(rec))
                    throw new InvalidOperationException(I18n.T("dt_need_rw"));
                er.EraseMedia();      // synchronous - returns when done
            }
            finally { rec.ReleaseExclusiveAccess(); }
        }

        /// <summary>
        /// Binary megabytes to one decimal in the current culture: 1,572,864 bytes give "1.5 MB",
        /// and 0 gives "0.0 MB".
        /// </summary>
        public static string Mb(long bytes) { return (bytes / 1048576.0).ToString("0.0") + " MB"; }

        /// <summary>
        /// Opens path read-only without creating it. PreserveSig=false turns a failing HRESULT into
        /// an exception, so a missing file throws here.
        /// </summary>
        private static IMAPI2FS.FsiStream OpenFsiStream(string path)
        {
            IMAPI2FS.FsiStream s;
            SHCreateStreamFs(path, 0x20 /*STGM_READ*/, 0x80 /*FILE_ATTRIBUTE_NORMAL*/, false, IntPtr.Zero, out s);
            return s;
        }

        private static IMAPI2.IStream OpenImapiStream(string path)
        {
            IMAPI2.IStream s;
            SHCreateStreamImapi(path, 0x20, 0x80, false, IntPtr.Zero, out s);
            return s;
        }
    }
}
