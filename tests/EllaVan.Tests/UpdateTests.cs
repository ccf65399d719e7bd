using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace EllaVan.Tests
{
    public class UpdateTests
    {
        [Theory]
        [InlineData("1.2.3", "1.2.3", false)]
        [InlineData("1.10.0", "1.9.9", true)]            // numbers, not text
        [InlineData("2.0.0-beta", "1.9.9", true)]       // the suffix is ignored ...
        [InlineData("1.2.3-rc1", "1.2.3", false)]       // ... so a pre-release of the same version is not newer
        [InlineData("1.3", "1.2.9", true)]              // missing parts count as 0
        [InlineData("1.2", "1.2.0", false)]
        [InlineData("latest", "1.0.0", false)]          // junk never offers an update
        [InlineData("9.9.9", "garbage", false)]
        public void IsNewerComparesVersionNumbers(string remote, string local, bool newer)
        {
            Assert.Equal(newer, AppUpdater.IsNewer(remote, local));
        }

        [Fact]
        public void ReleaseNotesAreChosenForTheLanguage()
        {
            var m = new AppUpdater.Manifest
            {
                Notes = "Fehler behoben",
                NotesI18nJson = "{\"en\": \"Bugs fixed\", \"fr\": \"Bogues \\\"corrigés\\\"\", \"tr\": \"  \"}"
            };
            Assert.Equal("Fehler behoben", m.NotesFor("de"));
            Assert.Equal("Bogues \"corrigés\"", m.NotesFor("fr"));
            Assert.Equal("Bugs fixed", m.NotesFor("it"));
            Assert.Equal("Bugs fixed", m.NotesFor("tr"));   // blank translation falls back too

            var germanOnly = new AppUpdater.Manifest { Notes = "Fehler behoben", NotesI18nJson = "{\"fr\": \"Bogues\"}" };
            Assert.Equal("Fehler behoben", germanOnly.NotesFor("es"));
        }

        [Theory]
        [InlineData("https://example.invalid/x.exe")]
        [InlineData("http://www.elnelia.example/x.exe")]              // no TLS
        [InlineData("elnelia.example/x.exe")]                         // not absolute
        public async Task DownloadRefusesAUrlOffTheUpdateHostBeforeAnyRequest(string url)
        {
            var m = new AppUpdater.Manifest { Version = "99.0.0", Url = url };
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(
                () => AppUpdater.DownloadAsync(m, null, CancellationToken.None));
            Assert.Equal("URL", ex.Message);
        }

        [Fact]
        public void MandatoryUpdateIsRequiredForThreeTriesPerNewVersion()
        {
            var current = new Version(AppUpdater.CurrentVersion());
            string newer = (current.Major + 1) + ".0.0";
            var settings = new Dictionary<string, string>();
            Func<string, string> get = k => settings.TryGetValue(k, out var v) ? v : null;

            Assert.False(MandatoryUpdate.IsRequired(null, get));
            Assert.False(MandatoryUpdate.IsRequired(new AppUpdater.Manifest { Version = AppUpdater.CurrentVersion() }, get));

            var m = new AppUpdater.Manifest { Version = newer };
            Assert.True(MandatoryUpdate.IsRequired(m, get));

            settings["ForcedUpdateVersion"] = newer;
            settings["ForcedUpdateTries"] = "2";
            Assert.True(MandatoryUpdate.IsRequired(m, get));
            settings["ForcedUpdateTries"] = "3";
            Assert.False(MandatoryUpdate.IsRequired(m, get));

            // Tries used up on an older push do not count against a new version.
            settings["ForcedUpdateVersion"] = current.Major + ".99.0";
            Assert.True(MandatoryUpdate.IsRequired(m, get));
        }
    }
}
