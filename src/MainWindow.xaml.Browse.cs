/*
 * Builds the browser's center list from _libraryItems. It shows every audio track, one summary row
 * per album, genre or artist, or, once a category row is opened, only the tracks of that group.
 * RefreshCenterList is the single entry point. OpenCategory, DrillBack_Click and the album grid's
 * double-click change the shared _drillKind and _drillValue fields and then call it. It applies
 * the search filter last, rebinds either the list or the album cover grid, and fills the drill bar
 * with the count and summed length of the rows shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace EllaVan
{
    public partial class MainWindow
    {
        /// <summary>
        /// Makes one summary row per album name among audio tracks, sorted by name, and puts blank
        /// albums under the unknown_album row. Grouping uses the album name alone, so same-named
        /// albums by different artists merge into one row. DurationText carries the track count,
        /// such as "12", and Title becomes the drill value when the row is opened.
        /// </summary>
        private List<MediaItem> BuildAlbumItems()
        {
            return _libraryItems
                .Where(x => x.MediaType == "Audio")
                .GroupBy(x => string.IsNullOrWhiteSpace(x.Album) ? I18n.T("unknown_album") : x.Album)
                .OrderBy(g => g.Key)
                .Select(g =>
                {
                    // First non-empty artist in the group; the first track supplies the cover.
                    string artist = g.Select(x => x.Artist).FirstOrDefault(a => !string.IsNullOrWhiteSpace(a)) ?? I18n.T("unknown_artist");
                    var repr = g.First();
                    return new MediaItem
                    {
                        Title = g.Key,
                        Artist = artist,
                        FolderPath = artist,
                        DurationText = g.Count().ToString(),
                        MediaType = "Album",
                        CoverPath = repr.FilePath,
                        CoverKey = repr.CoverKey,
                        CoverImage = null,
                        IsCategoryItem = true
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Makes one row per genre and groups blank genres under unknown_genre. Artist and
        /// FolderPath both hold the number of distinct non-blank artists, and DurationText holds
        /// the track count. A genre with tracks by A, A and B shows 2 artists and 3 tracks.
        /// </summary>
        private List<MediaItem> BuildGenreItems()
        {
            return _libraryItems
                .Where(x => x.MediaType == "Audio")
                .GroupBy(x => string.IsNullOrWhiteSpace(x.Genre) ? I18n.T("unknown_genre") : x.Genre)
                .OrderBy(g => g.Key)
                .Select(g => new MediaItem
                {
                    Title = g.Key,
                    Artist = g.Select(x => x.Artist).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().Count().ToString(),
                    FolderPath = g.Select(x => x.Artist).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().Count().ToString(),
                    DurationText = g.Count().ToString(),
                    MediaType = "Genre",
                    CoverImage = null,
                    IsCategoryItem = true
                })
                .ToList();
        }

        // Rebuilds the center list for the current library view, plus the drill-in level,
        // plus the live search filter.
        private void RefreshCenterList()
        {
            // Does nothing while any header text block is null, so an early call just returns.
            if (HeaderTitleText == null || HeaderPathText == null || HeaderLengthText == null || HeaderTypeText == null)
                return;

            // Drilled into Album/Interpret/Genre -> show just those tracks, sorted by album.
            if (_drillKind != null)
            {
                // Keeps the audio tracks whose group key equals _drillValue. These are the
                // library's own objects, which lets DrillPlay_Click find them again with IndexOf.
                _displayItems = _libraryItems
                    .Where(x => x.MediaType == "Audio" && MatchesDrill(x))
                    .OrderBy(x => x.Album)
                    .ThenBy(x => x.Title)
                    .ToList();

                HeaderTitleText.Text = I18n.T("title");
                HeaderPathText.Text = I18n.T("folder");
                HeaderLengthText.Text = I18n.T("length");
            }
            else
            {
                switch (_currentLibraryView)
                {
                    case LibraryCategoryView.Artists:
                        _displayItems = BuildArtistItems();
                        HeaderTitleText.Text = I18n.T("artist");
                        HeaderPathText.Text = I18n.T("albums");
                        HeaderLengthText.Text = I18n.T("title");
                        HeaderTypeText.Text = I18n.T("type");
                        break;

                    case LibraryCategoryView.Albums:
                        _displayItems = BuildAlbumItems();
                        HeaderTitleText.Text = I18n.T("album");
                        HeaderPathText.Text = I18n.T("artist");
                        HeaderLengthText.Text = I18n.T("title");
                        HeaderTypeText.Text = I18n.T("type");
                        break;

                    case LibraryCategoryView.Genres:
                        _displayItems = BuildGenreItems();
                        HeaderTitleText.Text = I18n.T("genre");
                        HeaderPathText.Text = I18n.T("artists");
                        HeaderLengthText.Text = I18n.T("title");
                        HeaderTypeText.Text = I18n.T("type");
                        break;

                    case LibraryCategoryView.Videos:
                        _displayItems = BuildVideosItems();
                        HeaderTitleText.Text = "Titel";
                        HeaderPathText.Text = "Pfad";
                        HeaderLengthText.Text = "Länge";
                        HeaderTypeText.Text = "Typ";
                        break;
                    case LibraryCategoryView.Pictures:
                        _displayItems = BuildPicturesItems();
                        HeaderTitleText.Text = "Bild";
                        HeaderPathText.Text = "Pfad";
                        HeaderLengthText.Text = "Info";
                        HeaderTypeText.Text = "Typ";
                        break;
                    case LibraryCategoryView.OtherMedia:
                        _displayItems = BuildOtherMediaItems();
                        HeaderTitleText.Text = "Name";
                        HeaderPathText.Text = "Pfad";
                        HeaderLengthText.Text = "Info";
                        HeaderTypeText.Text = "Typ";
                        break;

                    default: // Titel / "Titles"
                        _displayItems = _libraryItems
                            .Where(x => x.MediaType == "Audio")
                            .OrderBy(x => x.Title)
                            .ToList();
                        HeaderTitleText.Text = I18n.T("title");
                        HeaderPathText.Text = I18n.T("folder");
                        HeaderLengthText.Text = I18n.T("length");
                        HeaderTypeText.Text = I18n.T("type");
                        break;
                }
            }

            // Live search filter on top of whatever the role/drill already picked.
            if (!string.IsNullOrEmpty(_searchFilter))
            {
                var needle = _searchFilter;
                // The filter runs after the view has picked its rows, so in category views it
                // tests the summary rows and not the tracks behind them.
                _displayItems = _displayItems.Where(x => MatchesSearch(x, needle)).ToList();
            }

            if (PlaylistList != null)
            {
                // Setting ItemsSource to null before assigning makes the control rebind to the new
                // list.
                PlaylistList.ItemsSource = null;
                PlaylistList.ItemsSource = _displayItems;
            }

            // When not drilled in, the albums role shows a cover-art thumbnail grid instead of
            // the list. Drilling in brings back the plain list view (better for track-by-track).
            bool useCoverGrid = _drillKind == null && _currentLibraryView == LibraryCategoryView.Albums;
            if (AlbumGrid != null)
            {
                AlbumGrid.ItemsSource = useCoverGrid ? (System.Collections.IEnumerable)_displayItems : null;
                AlbumGrid.Visibility = useCoverGrid ? Visibility.Visible : Visibility.Collapsed;
            }
            if (PlaylistList != null)
                PlaylistList.Visibility = useCoverGrid ? Visibility.Collapsed : Visibility.Visible;
            if (ListHeader != null)
                ListHeader.Visibility = useCoverGrid ? Visibility.Collapsed : Visibility.Visible;

            if (DrillBar != null)
            {
                DrillBar.Visibility = _drillKind != null ? Visibility.Visible : Visibility.Collapsed;
                DrillTitle.Text = _drillValue ?? "";
                // Counts and sums the rows that survive the filter, so a search narrows the totals
                // too. Category rows hold a plain count in DurationText with no colon, and
                // ParseDuration reads that as 0.
                DrillCount.Text = I18n.T("n_tracks", _displayItems.Count) + "  ·  " + FormatTotal(_displayItems);
            }
        }

        /// <summary>
        /// Opening a row drills into its group. Its MediaType picks the field that MatchesDrill
        /// compares, and its Title is the value to match.
        /// </summary>
        private void OpenCategory(MediaItem cat)
        {
            _drillKind = cat.MediaType;   // "Interpret" | "Album" | "Genre"
            _drillValue = cat.Title;
            RefreshCenterList();
        }

        /// <summary>
        /// Rebuilds the same key the builders grouped by, including the localized unknown fallback,
        /// so tracks under the unknown_album row match when that row is opened. The comparison is
        /// ordinal, so the keys must be identical, including case. An unrecognized _drillKind lets
        /// every track through.
        /// </summary>
        private bool MatchesDrill(MediaItem x)
        {
            string key;
            switch (_drillKind)
            {
                case "Album":
                    key = string.IsNullOrWhiteSpace(x.Album) ? I18n.T("unknown_album") : x.Album;
                    break;
                case "Interpret":
                    key = string.IsNullOrWhiteSpace(x.Artist) ? I18n.T("unknown_artist") : x.Artist;
                    break;
                case "Genre":
                    key = string.IsNullOrWhiteSpace(x.Genre) ? I18n.T("unknown_genre") : x.Genre;
                    break;
                default:
                    return true;
            }
            return string.Equals(key, _drillValue, StringComparison.Ordinal);
        }

        /// <summary>
        /// Clearing both fields returns to the category view that _currentLibraryView still holds.
        /// </summary>
        private void DrillBack_Click(object sender, RoutedEventArgs e)
        {
            _drillKind = null;
            _drillValue = null;
            RefreshCenterList();
        }

        // Play the first track of whatever is currently drilled in, in list order.
        private void DrillPlay_Click(object sender, RoutedEventArgs e)
        {
            var first = _displayItems?.FirstOrDefault();
            if (first == null) return;
            // PlayIndex takes a position in _libraryItems, so the first shown row is looked up
            // there. A row that is not found gives -1, and nothing plays.
            int globalIndex = _libraryItems.IndexOf(first);
            if (globalIndex >= 0) PlayIndex(globalIndex);
        }

        // Double-clicking an album cover drills into that album.
        private void AlbumGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (AlbumGrid?.SelectedItem is MediaItem cat)
                OpenCategory(cat);
        }

        // ---------- totals used by the drill-in bar ----------
        private static string FormatTotal(IEnumerable<MediaItem> items)
        {
            // Sums seconds, then splits the total into hours and minutes and drops leftover
            // seconds. For 3725 seconds, h is 1 and m is 2, so dur_hm is used. For 125 seconds, h
            // is 0 and m is 2, so only dur_m is used.
            long totalSec = 0;
            foreach (var it in items) totalSec += ParseDuration(it.DurationText);
            long h = totalSec / 3600, m = (totalSec % 3600) / 60;
            return h <= 0 ? I18n.T("dur_m", m) : I18n.T("dur_hm", h, m);
        }

        private static long ParseDuration(string s)
        {
            // Reads m:ss or h:mm:ss by folding each part into base 60, so "3:25" gives 205 and
            // "1:02:05" gives 3725. Blank text, "-", any non-numeric part, or a single part such
            // as "42" all give 0.
            if (string.IsNullOrWhiteSpace(s) || s == "-") return 0;
            var parts = s.Split(':');
            long sec = 0;
            foreach (var p in parts) { if (!int.TryParse(p, out int n)) return 0; sec = sec * 60 + n; }
            return parts.Length >= 2 ? sec : 0;
        }
    }
}
