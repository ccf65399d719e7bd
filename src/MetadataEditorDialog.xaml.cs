/*
 * Code behind the metadata editor. Once the window has loaded, Load reads title, artist, album,
 * genre, year and track number of one file with TagLib into the text boxes; when the file cannot
 * be read there is nothing to edit, so the error is shown and the window closes. Save_Click opens
 * the file again, writes every field back and saves it; only a save that went through sets Saved
 * and closes the window, a failed one is reported and leaves the fields as typed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace EllaVan
{
    /// <summary>
    /// Edits the tags of one media file. Several artists or genres are shown separated by "; "
    /// and split at ';' again on save, so none of them is lost.
    /// </summary>
    public partial class MetadataEditorDialog : Window
    {
        private readonly string _path;

        /// <summary>True only after the tags were written to the file.</summary>
        public bool Saved { get; private set; }

        public MetadataEditorDialog(string filePath)
        {
            InitializeComponent();
            _path = filePath;
            Title = Path.GetFileName(filePath);
            FileText.Text = filePath;
            // Read after loading, so a failure can be shown over this window and then close it.
            Loaded += (s, e) => Load();
        }

        private void Load()
        {
            try
            {
                using (var file = TagLib.File.Create(_path))
                {
                    var tag = file.Tag;
                    TitleBox.Text = tag.Title ?? "";
                    ArtistBox.Text = string.Join("; ", tag.Performers ?? new string[0]);
                    AlbumBox.Text = tag.Album ?? "";
                    GenreBox.Text = string.Join("; ", tag.Genres ?? new string[0]);
                    // 0 means the tag is not set and leaves the box empty.
                    YearBox.Text = tag.Year > 0 ? tag.Year.ToString() : "";
                    TrackBox.Text = tag.Track > 0 ? tag.Track.ToString() : "";
                }
                TitleBox.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, I18n.T("meta_read_failed", ex.Message), Title,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // An empty box, or one that holds no whole number, gives 0, which clears the tag.
            uint year, track;
            uint.TryParse(YearBox.Text.Trim(), out year);
            uint.TryParse(TrackBox.Text.Trim(), out track);

            try
            {
                using (var file = TagLib.File.Create(_path))
                {
                    var tag = file.Tag;
                    tag.Title = TextOrNull(TitleBox.Text);
                    tag.Performers = SplitList(ArtistBox.Text);
                    tag.Album = TextOrNull(AlbumBox.Text);
                    tag.Genres = SplitList(GenreBox.Text);
                    tag.Year = year;
                    tag.Track = track;
                    file.Save();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, I18n.T("save_failed", ex.Message), Title,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            Saved = true;
            Close();
        }

        // Blank text clears the field.
        private static string TextOrNull(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? null : text.Trim();
        }

        // "A; B" gives two entries; blank text gives none, which clears the field.
        private static string[] SplitList(string text)
        {
            return (text ?? "").Split(';')
                .Select(s => s.Trim())
                .Where(s => s.Length > 0)
                .ToArray();
        }
    }
}
