using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace EllaVan.Tests
{
    // CrashLog writes under the per-user local data folder, which .NET on Linux takes from
    // XDG_DATA_HOME, so each test points that variable at a fresh temp folder. The fixed temp
    // copy of the last report is put back as it was.
    public sealed class CrashLogTests : IDisposable
    {
        private readonly string _home;
        private readonly string _oldXdg;
        private readonly string _tempCopy = Path.Combine(Path.GetTempPath(), "EllaVan_crash.txt");
        private readonly byte[] _oldTempCopy;

        public CrashLogTests()
        {
            _home = Path.Combine(Path.GetTempPath(), "EllaVan.Tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_home);
            _oldXdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _home);
            _oldTempCopy = File.Exists(_tempCopy) ? File.ReadAllBytes(_tempCopy) : null;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldXdg);
            if (_oldTempCopy != null) File.WriteAllBytes(_tempCopy, _oldTempCopy);
            else File.Delete(_tempCopy);
            Directory.Delete(_home, true);
        }

        [Fact]
        public void ReportNamesKindAndExceptionAndOnlyTheNewestTwentyAreKept()
        {
            string dir = Path.Combine(_home, "EllaVan", "logs");
            Assert.Equal(dir, CrashLog.LogDir);
            Directory.CreateDirectory(dir);
            for (int i = 0; i < 22; i++)
                File.WriteAllText(Path.Combine(dir, "absturz-20000101-0000" + i.ToString("00") + ".txt"), "old");

            string path;
            try { throw new InvalidOperationException("disc tray jammed"); }
            catch (Exception ex) { path = CrashLog.Write("Aufgabe", ex); }

            Assert.Equal(dir, Path.GetDirectoryName(path));
            string text = File.ReadAllText(path);
            Assert.Contains("Art: Aufgabe", text);
            Assert.Contains("System.InvalidOperationException: disc tray jammed", text);
            Assert.Contains(nameof(ReportNamesKindAndExceptionAndOnlyTheNewestTwentyAreKept), text);
            Assert.Equal(text, File.ReadAllText(_tempCopy));

            var left = Directory.GetFiles(dir, "absturz-*.txt").Select(Path.GetFileName).ToList();
            Assert.Equal(20, left.Count);
            Assert.Contains(Path.GetFileName(path), left);
            Assert.DoesNotContain("absturz-20000101-000000.txt", left);
            Assert.DoesNotContain("absturz-20000101-000002.txt", left);
            Assert.Contains("absturz-20000101-000003.txt", left);
        }

        [Fact]
        public void EventLogRollsOverOncePast256KiB()
        {
            string dir = Path.Combine(_home, "EllaVan", "logs");
            string log = Path.Combine(dir, "ereignisse.log");
            string bak = log + ".1";
            Directory.CreateDirectory(dir);
            File.WriteAllText(bak, "older backup");

            // Exactly 256 KiB is still appended to.
            File.WriteAllText(log, new string('a', 256 * 1024));
            CrashLog.Note("first");
            Assert.Equal("older backup", File.ReadAllText(bak));
            Assert.EndsWith("  first\r\n", File.ReadAllText(log));

            // Now past the limit: the log becomes the one backup and a fresh log starts.
            long full = new FileInfo(log).Length;
            CrashLog.Note("second");
            Assert.Equal(full, new FileInfo(bak).Length);
            string[] lines = File.ReadAllLines(log, Encoding.UTF8);
            Assert.Single(lines);
            Assert.EndsWith("  " + AppUpdater.CurrentVersion() + "  second", lines[0]);
        }
    }
}
