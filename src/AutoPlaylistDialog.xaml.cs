/*
 * Code behind the automatic playlist dialog. It holds the library's audio tracks as given by the
 * main window. Save_Click picks the tracks whose artist, album and genre contain the typed texts,
 * cuts them to the maximum, asks for a file name in the playlists folder and writes an M3U8 there
 * with the main window's own writer. The status line then tells how many tracks were saved, or
 * that the rule matched none; the dialog stays open, so the rule can be changed and saved again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace EllaVan
{
    /// <summary>
    /// Builds a playlist from the library by a rule: artist, album and genre contain given texts
    /// (case-insensitive, a blank text matches all), up to a maximum number of tracks.
    /// </summary>
    public partial class AutoPlaylistDialog : Window
    {
        // (path, artist, album, genre) of each audio track, in library order.
        private readonly List<Tuple<string, string, string, string>> _items;

        public AutoPlaylistDialog(List<Tuple<string, string, string, string>> items)
        {
            InitializeComponent();
            _items = items ?? new List<Tuple<string, string, string, string>>();
            Loaded += (s, e) => ArtistBox.Focus();
        }

        private List<string> Matches()
        {
            string artist = ArtistBox.Text.Trim();
            string album = AlbumBox.Text.Trim();
            string genre = GenreBox.Text.Trim();

            var paths = _items
                .Where(t => Contains(t.Item2, artist) && Contains(t.Item3, album) && Contains(t.Item4, genre))
                .Select(t => t.Item1);

            // Blank, 0, negative or not a number: no limit.
            int max;
            if (int.TryParse(MaxBox.Text.Trim(), out max) && max > 0) paths = paths.Take(max);
            return paths.ToList();
        }

        // Same comparison as the library search: ordinal, ignoring case.
        private static bool Contains(string value, string part)
        {
            return part.Length == 0 || (value ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var files = Matches();
            if (files.Count == 0) { StatusText.Text = I18n.T("no_matches"); return; }
            StatusText.Text = "";

            try
            {
                string dir = MainWindow.GetPlaylistsDirectory();
                Directory.CreateDirectory(dir);

                var dlg = new SaveFileDialog
                {
                    Title = I18n.T("auto_save_title"),
                    Filter = I18n.T("auto_filter"),
                    DefaultExt = ".m3u8",
                    InitialDirectory = dir,
                    FileName = I18n.T("auto_name")
                };
                if (dlg.ShowDialog(this) != true) return;

                MainWindow.SaveM3u(dlg.FileName, files);
                StatusText.Text = I18n.T("n_saved", files.Count);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, I18n.T("save_failed", ex.Message), I18n.T("auto_title"),
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
