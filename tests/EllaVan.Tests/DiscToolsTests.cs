using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DiscUtils.Iso9660;
using Xunit;

namespace EllaVan.Tests
{
    // Runs DiscTools against the simulated burner, whose disc is a file in the temp folder.
    // A disc file left there before the tests is set aside and put back afterwards.
    public sealed class DiscToolsTests : IDisposable
    {
        private static readonly string DiscFile = Path.Combine(Path.GetTempPath(), "EllaVan-simulated-disc.bin");
        private readonly string _dir;
        private readonly string _savedDisc;
        private readonly string _recorder;

        public DiscToolsTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "EllaVan.Tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            if (File.Exists(DiscFile))
            {
                _savedDisc = Path.Combine(_dir, "disc-before-tests.bin");
                File.Move(DiscFile, _savedDisc);
            }
            _recorder = DiscTools.ListDrives().Single().Id;
        }

        public void Dispose()
        {
            File.Delete(DiscFile);
            if (_savedDisc != null) File.Move(_savedDisc, DiscFile);
            Directory.Delete(_dir, true);
        }

        private string Put(string relative, string text)
        {
            string path = Path.Combine(_dir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private static string ReadText(CDReader iso, string path)
        {
            using (var s = iso.OpenFile(path, FileMode.Open))
            using (var r = new StreamReader(s))
                return r.ReadToEnd();
        }

        [Fact]
        public void FoldersSavedAsIsoAreReadBackWithTheirFilesAndLabel()
        {
            Put(@"Music/Album One/01 Intro.txt", "first track");
            Put(@"Music/notes.txt", "liner notes");
            Put(@"Photos/beach.txt", "sand");
            string iso = Path.Combine(_dir, "out.iso");

            long written = DiscTools.CreateIsoFile(
                new[] { Path.Combine(_dir, "Music"), Path.Combine(_dir, "Photos"), Path.Combine(_dir, "gone") },
                "HOLIDAY_2024", iso);

            Assert.Equal(new FileInfo(iso).Length, written);
            using (var fs = File.OpenRead(iso))
            using (var reader = new CDReader(fs, true))
            {
                Assert.Equal("HOLIDAY_2024", reader.VolumeLabel);
                Assert.Equal("first track", ReadText(reader, @"Music\Album One\01 Intro.txt"));
                Assert.Equal("liner notes", ReadText(reader, @"Music\notes.txt"));
                Assert.Equal("sand", ReadText(reader, @"Photos\beach.txt"));
                Assert.Equal(new[] { @"\Music", @"\Photos" }, reader.GetDirectories("").OrderBy(n => n));
                Assert.Empty(reader.GetFiles(""));
            }
        }

        [Theory]
        [InlineData("   ", null)]                                          // blank: prefix and today's date
        [InlineData("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789WXYZ", "ABCDEFGHIJKLMNOPQRSTUVWXYZ012345")]
        [InlineData("  MIX_TAPE  ", "MIX_TAPE")]
        public void VolumeLabelIsCleanedUp(string label, string expected)
        {
            Put("Data/a.txt", "a");
            string iso = Path.Combine(_dir, "label.iso");
            string before = "ELNELIA_" + DateTime.Now.ToString("yyyyMMdd");
            DiscTools.CreateIsoFile(new[] { Path.Combine(_dir, "Data") }, label, iso);
            string after = "ELNELIA_" + DateTime.Now.ToString("yyyyMMdd");

            using (var fs = File.OpenRead(iso))
            using (var reader = new CDReader(fs, false))
            {
                if (expected != null) Assert.Equal(expected, reader.VolumeLabel);
                else Assert.Contains(reader.VolumeLabel, new[] { before, after });
            }
        }

        [Fact]
        public void DataBurnFillsTheDiscAndASecondBurnWaitsForAnErase()
        {
            DiscTools.Erase(_recorder, false);
            var folder = new List<string> { Path.GetDirectoryName(Put("Backup/report.txt", "quarterly")) };

            DiscTools.BurnData(_recorder, folder, "BACKUP");
            using (var fs = File.OpenRead(DiscFile))
            using (var disc = new CDReader(fs, true))
            {
                Assert.Equal("BACKUP", disc.VolumeLabel);
                Assert.Equal("quarterly", ReadText(disc, @"Backup\report.txt"));
            }

            long burned = new FileInfo(DiscFile).Length;
            var ex = Assert.Throws<InvalidOperationException>(() => DiscTools.BurnData(_recorder, folder, "AGAIN"));
            Assert.Equal(I18n.T("dt_need_blank"), ex.Message);
            Assert.Equal(burned, new FileInfo(DiscFile).Length);

            DiscTools.Erase(_recorder, true);
            DiscTools.BurnData(_recorder, folder, "AGAIN");
            using (var fs = File.OpenRead(DiscFile))
            using (var disc = new CDReader(fs, true))
                Assert.Equal("AGAIN", disc.VolumeLabel);
        }

        [Fact]
        public void IsoLargerThanTheFreeSpaceIsRefusedBeforeWriting()
        {
            DiscTools.Erase(_recorder, false);
            string iso = Path.Combine(_dir, "huge.iso");
            long size = 800L * 1024 * 1024;
            using (var fs = new FileStream(iso, FileMode.CreateNew))
                fs.SetLength(size);                       // sparse: takes no real space

            var ex = Assert.Throws<InvalidOperationException>(() => DiscTools.BurnIso(_recorder, iso));
            string text = I18n.T("dt_too_big");
            Assert.StartsWith(text.Substring(0, text.IndexOf("{0}")) + DiscTools.Mb(size) + ",", ex.Message);
            Assert.False(File.Exists(DiscFile) && new FileInfo(DiscFile).Length > 0);
        }

        [Fact]
        public void TotalSizeCountsFilesAndWholeFoldersAndSkipsMissingPaths()
        {
            string single = Put("single.bin", new string('x', 1000));
            Put("Tree/one.txt", new string('y', 200));
            Put("Tree/Deep/er/two.txt", new string('z', 30));

            long total = DiscTools.TotalSize(new[]
            {
                single,
                Path.Combine(_dir, "Tree"),
                Path.Combine(_dir, "missing.bin"),
                Path.Combine(_dir, "MissingFolder")
            });

            Assert.Equal(1230, total);
        }
    }
}
