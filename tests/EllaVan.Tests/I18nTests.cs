using Xunit;

namespace EllaVan.Tests
{
    // I18n.Init publishes into WPF resources and cannot run here, so these tests read the
    // language the program starts with (German, whatever the machine's language).
    public class I18nTests
    {
        [Fact]
        public void TextsAreLookedUpAndFilledIn()
        {
            Assert.Equal("de", I18n.Lang);
            Assert.Equal("Neue Version 2.5.0 verfügbar", I18n.T("upd_available", "2.5.0"));
            Assert.Equal("{0} Elemente", I18n.T("n_items"));
            Assert.Equal("no_such_key", I18n.T("no_such_key", 3));
        }

        [Theory]
        [InlineData("Unknown artist", "unknown_artist", "Unbekannter Interpret")]
        [InlineData("Video", "type_video", "Video")]              // also Italian for cat_videos: first key wins
        [InlineData("Unknown artist ", null, "Unknown artist ")]   // exact match only
        [InlineData("", null, "")]
        public void LabelsStoredInAnyLanguageAreTranslatedToTheActiveOne(string stored, string key, string shown)
        {
            Assert.Equal(key, I18n.FixKey(stored));
            Assert.Equal(shown, I18n.Fix(stored));
        }
    }
}
