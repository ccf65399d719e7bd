/*
 * Manages the main window's shell behaviour and its media library. It restores, saves and
 * re-centres the window geometry and undoes the compact mini view. It switches between the queue
 * and burning pages and renders the queue, honouring the shuffle order. It reads duration, artist,
 * album, genre and title from files, keeping a persistent metadata cache so unchanged files are
 * not parsed again. It loads cover art on background tasks, then hands the frozen bitmaps back to
 * the UI thread through an in-memory cache, a list of known misses and a map of requests still in
 * flight.
 */
using LibVLCSharp.Shared;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TagLib;
using TagLib.Id3v2;
using File = System.IO.File;

namespace EllaVan
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Undoes the mini view using the geometry stored in the _normal* fields, so those fields
        /// must have been filled when the mini view was entered; calling it while not in the mini
        /// view does nothing.
        /// </summary>
        private void ExitMiniPlayer()
        {
            if (!_isMiniPlayer) return;

            _isMiniPlayer = false;

            // Mini-Player-Container ausblenden
            if (MiniPlayerView != null)
                MiniPlayerView.Visibility = Visibility.Collapsed;

            // generische UI wieder einbinden
            if (TopBarRow != null)
                TopBarRow.Height = new GridLength(52);
            // Row heights go back to 52 for the top bar, 36 for the menu bar, the remaining space
            // for the content and 170 for the bottom bar.
            if (MenuBarRow != null)
                MenuBarRow.Height = new GridLength(36);
            if (MainContentRow != null)
                MainContentRow.Height = new GridLength(1, GridUnitType.Star);
            if (BottomBarRow != null)
                BottomBarRow.Height = new GridLength(170);

            // Fenstergröße wiederherstellen
            this.MinWidth = _normalMinWidth;
            // The size limits and resize mode are restored before the size, so the stored normal
            // size is applied under the normal limits and not the mini-view limits.
            this.MinHeight = _normalMinHeight;
            this.MaxWidth = _normalMaxWidth;
            this.MaxHeight = _normalMaxHeight;
            this.ResizeMode = _normalResizeMode;

            this.Width = _normalWidth;
            this.Height = _normalHeight;
            this.Left = _normalLeft;
            this.Top = _normalTop;
            // Window state and topmost come last, after the normal bounds, so a window that was
            // maximized goes back to maximized over its saved restore bounds.
            this.WindowState = _normalWindowState;
            this.Topmost = _normalTopmost;
        }

        /// <summary>
        /// Applies the saved geometry only if all four numbers parse and the window would still be
        /// reachable; otherwise it centres a default-sized window on the primary work area. The
        /// maximized flag is applied in either case.
        /// </summary>
        private void RestoreWindowPlacement()
        {
            // Invariant culture matches the format SaveWindowPlacement writes, so a decimal
            // separator never breaks the round trip.
            var ci = CultureInfo.InvariantCulture;
            // The single & runs all four TryParse calls every time; hasSaved is true only when
            // every value parsed.
            bool hasSaved =
                double.TryParse(AppSettings.GetString("WinLeft", ""), NumberStyles.Float, ci, out double wl) &
                double.TryParse(AppSettings.GetString("WinTop", ""), NumberStyles.Float, ci, out double wt) &
                double.TryParse(AppSettings.GetString("WinWidth", ""), NumberStyles.Float, ci, out double ww) &
                double.TryParse(AppSettings.GetString("WinHeight", ""), NumberStyles.Float, ci, out double wh);

            var wa = SystemParameters.WorkArea;

            // Mindestgröße auf den Arbeitsbereich des Monitors deckeln
            MinWidth = Math.Min(MinWidth, wa.Width);
            // Without this cap, a minimum size larger than a small screen would reject every saved
            // size and make the fallback size overflow the work area.
            MinHeight = Math.Min(MinHeight, wa.Height);

            var virt = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                                SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);

            // A saved position counts only if it is at least the minimum size and a 40-pixel strip
            // along the top edge, inset 40 pixels from each side, overlaps the virtual desktop.
            // The top edge must also lie between 5 pixels above the desktop and 60 pixels above
            // its bottom, so the title area can still be grabbed after a monitor is removed.
            bool valid = hasSaved && ww >= MinWidth && wh >= MinHeight &&
                         new Rect(wl + 40, wt, Math.Max(1, ww - 80), 40).IntersectsWith(virt) &&
                         wt >= virt.Top - 5 && wt < virt.Bottom - 60;

            if (valid)
            {
                Left = wl;
                Top = wt;
                Width = ww;
                Height = wh;
            }
            else
            {
                // Fallback size is 85% of the work area, capped at 1400 by 900 and never below the
                // minimum: on a 1920 by 1040 work area this gives 1400 by 884 (1632 capped, 884
                // kept), placed at left 260 and top 78.
                Width = Math.Max(MinWidth, Math.Min(1400, Math.Floor(wa.Width * 0.85)));
                Height = Math.Max(MinHeight, Math.Min(900, Math.Floor(wa.Height * 0.85)));
                Left = wa.Left + (wa.Width - Width) / 2;
                Top = wa.Top + (wa.Height - Height) / 2;
            }

            if (AppSettings.GetBool("WinMaximized", false))
                WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Writes the geometry that should come back on the next start, never the current mini-view
        /// or maximized bounds. Any failure is swallowed so closing the window cannot be blocked by
        /// the settings store.
        /// </summary>
        private void SaveWindowPlacement()
        {
            try
            {
                var ci = CultureInfo.InvariantCulture;
                Rect bounds;
                bool maximized;
                // In the mini view the real window is small, so the normal geometry stored when
                // the mini view was entered is saved instead.
                if (_isMiniPlayer)
                {
                    bounds = new Rect(_normalLeft, _normalTop, _normalWidth, _normalHeight);
                    maximized = _normalWindowState == WindowState.Maximized;
                }
                else
                {
                    // RestoreBounds gives the normal-state rectangle when the window is maximized
                    // or minimized, so restoring later yields a usable size.
                    bounds = WindowState == WindowState.Normal
                        ? new Rect(Left, Top, Width, Height)
                        : RestoreBounds; // liefert im Maximized-Zustand die Normalposition
                    maximized = WindowState == WindowState.Maximized;
                }
                // nie Degeneriertes speichern
                if (bounds.Width <= 0 || bounds.Height <= 0 || double.IsNaN(bounds.Left) || double.IsInfinity(bounds.Left))
                    return;
                // The "0" format rounds to whole pixels, e.g. 260.4 is saved as "260", and the
                // invariant culture keeps the text parseable by RestoreWindowPlacement.
                AppSettings.Set("WinLeft", bounds.Left.ToString("0", ci));
                AppSettings.Set("WinTop", bounds.Top.ToString("0", ci));
                AppSettings.Set("WinWidth", bounds.Width.ToString("0", ci));
                AppSettings.Set("WinHeight", bounds.Height.ToString("0", ci));
                AppSettings.SetBool("WinMaximized", maximized);
                AppSettings.Save();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Places the window 16 pixels from the right and bottom edges of the primary work area. It
        /// uses ActualWidth and ActualHeight, so it gives correct results only after layout has
        /// measured the window.
        /// </summary>
        private void PositionWindowBottomRight()
        {
            var wa = SystemParameters.WorkArea;
            Left = wa.Right - ActualWidth - 16;
            Top = wa.Bottom - ActualHeight - 16;
        }
    }

    public partial class MainWindow : Window
    {
        // ────────────────────────────────────────────
        // Brenner-Ansicht (Seite über der Playlist)
        // ────────────────────────────────────────────

        private void ShowBurnView()
        {
            // _isBurnView records which page is showing so other code can tell the two pages
            // apart.
            _isBurnView = true;
            if (BurnPanel != null) BurnPanel.Visibility = Visibility.Visible;
            if (QueuePanel != null) QueuePanel.Visibility = Visibility.Collapsed;
            // The ready text is set only if the status is blank, so a message from an earlier burn
            // stays visible when the page is reopened.
            if (BurnStatus != null && string.IsNullOrWhiteSpace(BurnStatus.Text))
                BurnStatus.Text = I18n.T("ready");
            // Brenner entdecken, bevor die Liste aufgebaut wird
            if (RecorderCombo != null && RecorderCombo.Items.Count == 0)
                ScanDiscRecorders();
            // The track list is rebuilt after the recorder scan so it reflects the recorders just
            // found.
            RefreshBurnTrackList();
        }

        /// <summary>
        /// Leaving the burning page always re-renders the queue, because the library may have
        /// changed while the other page was showing.
        /// </summary>
        private void ShowQueueView()
        {
            _isBurnView = false;
            if (BurnPanel != null) BurnPanel.Visibility = Visibility.Collapsed;
            if (QueuePanel != null) QueuePanel.Visibility = Visibility.Visible;
            UpdateQueueUI();
        }

        /// <summary>
        /// Renders the queue either in shuffle order or in library order. It also stores the count
        /// that UpdateQueueHeader shows, so this method must run before the header is expected to
        /// show a fresh count.
        /// </summary>
        private void UpdateQueueUI()
        {
            List<MediaItem> items;
            if (_shuffleEnabled
                && _shuffleOrder != null && _shuffleOrder.Count > 0)
            {
                // _shuffleOrder holds indices into _libraryItems; indices that fell out of range
                // after the library shrank are dropped instead of throwing. This branch does not
                // filter by media type.
                items = _shuffleOrder
                        .Where(i => i >= 0 && i < _libraryItems.Count)
                        .Select(i => _libraryItems[i])
                        .ToList();
            }
            else
            {
                // Without shuffle, only entries whose MediaType is "Audio" or "Video" are queued,
                // so images and other files never appear.
                items = _libraryItems
                        .Where(x => x.MediaType == "Audio" || x.MediaType == "Video")
                        .ToList();
            }

            if (QueueList != null)
            {
                // Setting null first and then the new list makes the control drop its old items
                // and bind to the fresh list.
                QueueList.ItemsSource = null;
                QueueList.ItemsSource = items;
            }

            // The total duration is appended after a dot separator only when there are items; an
            // empty queue shows no total.
            if (QueueTotalText != null)
                QueueTotalText.Text = items.Count > 0 ? "  ·  " + FormatTotal(items) : "";

            _queueCount = items.Count;
            UpdateQueueHeader();
        }

        /// <summary>
        /// Shows the current track's title when _currentIndex is valid; otherwise shows the queue
        /// size last stored in _queueCount.
        /// </summary>
        private void UpdateQueueHeader()
        {
            if (QueueStatusText != null)
            {
                if (_currentIndex >= 0 && _currentIndex < _libraryItems.Count)
                {
                    var label = I18n.T("current", _libraryItems[_currentIndex].Title);
                    QueueStatusText.Text = label;
                }
                else
                {
                    var label = I18n.T("queue_count", _queueCount);
                    QueueStatusText.Text = label;
                }
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;
        /// <summary>
        /// Opens the link through the shell, so the default browser handles it; if that fails, the
        /// exception message is shown in a warning box instead of propagating.
        /// </summary>
        private void KofiBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("https://ko-fi.com/examplecreator") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, I18n.T("browser_failed", ex.Message), "Ko-fi", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void MaximizeButton_Click(object sender, RoutedEventArgs e) => ToggleMaximizeRestore();
        private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();

        /// <summary>
        /// Ignored in the mini view so the compact window cannot be maximized. The icon is updated
        /// after the state change so it matches the new state.
        /// </summary>
        private void ToggleMaximizeRestore()
        {
            if (_isMiniPlayer) return;
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            UpdateMaximizeIcon();
        }

        /// <summary>
        /// Path.GetExtension returns the extension with its dot, lowercased here, so the extension
        /// arrays must hold entries such as ".mp3" in lower case. A path with no extension never
        /// matches.
        /// </summary>
        private bool HasExtension(string path, string[] extensions)
        {
            var ext = Path.GetExtension(path);
            if (string.IsNullOrWhiteSpace(ext)) return false;
            return extensions.Contains(ext.ToLowerInvariant());
        }

        private bool IsAudioFile(string path) => HasExtension(path, _audioExtensions);
        private bool IsVideoFile(string path) => HasExtension(path, _videoExtensions);
        private bool IsImageFile(string path) => HasExtension(path, _imageExtensions);
        private bool IsOtherMediaFile(string path) => HasExtension(path, _otherMediaExtensions);

        /// <summary>
        /// Checks run in a fixed order, so an extension listed in more than one array gets the
        /// first matching type. The "Audio" and "Video" strings are compared literally by the queue
        /// and artist views.
        /// </summary>
        private string GetMediaType(string path)
        {
            if (IsAudioFile(path)) return "Audio";
            if (IsVideoFile(path)) return "Video";
            if (IsImageFile(path)) return "Bild";
            if (IsOtherMediaFile(path)) return "Andere Medien";
            return "Medien";
        }

        /// <summary>
        /// Images and other media get "-". WAV files get their length from the header; every other
        /// file is timed by TagLib, and a zero length or a read error also gives "-".
        /// </summary>
        private string GetDurationText(string path)
        {
            if (IsImageFile(path) || IsOtherMediaFile(path)) return "-";
            // WAV: exakt aus dem Header
            long wavMs = WavDurationMs(path);
            if (wavMs > 0) return FmtDuration(wavMs);
            // sonstige Container: Dauer über TagLib
            try
            {
                using (var file = TagLib.File.Create(PerfOpen(path)))
                {
                    var dur = file.Properties.Duration;
                    if (dur.TotalSeconds <= 0) return "-";
                    // Hours appear only when present: 245 seconds becomes "04:05", while 3725
                    // seconds becomes "1:02:05".
                    return dur.Hours > 0 ? dur.ToString(@"h\:mm\:ss") : dur.ToString(@"mm\:ss");
                }
            }
            catch { return "-"; }
        }

        /// <summary>
        /// WAV-Dauer exakt aus dem RIFF/fmt/data-Header; ein vorangestellter ID3-Block wird übersprungen.
        /// Liefert 0, wenn die Datei kein gültiges WAV ist.
        /// </summary>
        private static long WavDurationMs(string path)
        {
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return WavDurationMs(fs);
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Walks the RIFF chunk list of an open stream and returns milliseconds, or 0 for anything
        /// it cannot read as WAV. The stream is left open but its position is moved.
        /// </summary>
        private static long WavDurationMs(Stream fs)
        {
            try
            {
                fs.Position = 0;
                // The final true leaves the stream open when the reader is disposed, because
                // ReadFileMeta rewinds and reuses the same stream for TagLib.
                using (var br = new BinaryReader(fs, System.Text.Encoding.ASCII, true))
                {
                    // 44 bytes is the size of the smallest standard WAV header; shorter files are
                    // rejected before any reads.
                    if (fs.Length < 44) return 0;
                    var head = br.ReadBytes(10);
                    if (head[0] == 'I' && head[1] == 'D' && head[2] == '3')
                    {
                        // The ID3v2 tag size is stored as four 7-bit bytes: for size bytes 00 00
                        // 02 01 this gives (2 << 7) | 1 = 257. The RIFF header is then expected at
                        // 10 + 257 = 267, or 10 bytes later if flag bit 0x10 announces a footer.
                        long size = ((head[6] & 0x7F) << 21) | ((head[7] & 0x7F) << 14)
                                  | ((head[8] & 0x7F) << 7) | (head[9] & 0x7F);
                        fs.Position = 10 + size + ((head[5] & 0x10) != 0 ? 10 : 0);
                    }
                    else fs.Position = 0;
                    if (fs.Position + 12 > fs.Length) return 0;
                    if (System.Text.Encoding.ASCII.GetString(br.ReadBytes(4)) != "RIFF") return 0;
                    // The RIFF size field is skipped; chunk walking relies on the real stream
                    // length instead.
                    br.ReadUInt32();
                    if (System.Text.Encoding.ASCII.GetString(br.ReadBytes(4)) != "WAVE") return 0;
                    uint byteRate = 0;
                    // Each chunk is a 4-byte tag followed by a 4-byte size; anything other than
                    // "fmt " and "data" is skipped. Odd sizes are followed by one pad byte, so a
                    // size of 7 advances by 8.
                    while (fs.Position + 8 <= fs.Length)
                    {
                        string tag = System.Text.Encoding.ASCII.GetString(br.ReadBytes(4));
                        uint size = br.ReadUInt32();
                        if (tag == "fmt ")
                        {
                            long next = fs.Position + size;
                            // Skips the audio format, channel count and sample rate to reach the
                            // byte rate, then jumps to the chunk end; extra fmt fields are never
                            // read.
                            br.ReadUInt16(); br.ReadUInt16(); br.ReadUInt32();
                            byteRate = br.ReadUInt32();
                            fs.Position = next + (size & 1);
                        }
                        else if (tag == "data")
                        {
                            if (byteRate == 0) return 0; // ohne fmt-Chunk keine Dauer
                            // The data size is capped at the bytes actually present, so a
                            // truncated file gives its real length: 1,764,000 bytes at 176,400
                            // bytes per second gives 10,000 ms.
                            return Math.Min((long)size, fs.Length - fs.Position) * 1000L / byteRate;
                        }
                        else
                            fs.Position += size + (size & 1);
                    }
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Returns null instead of throwing for any path that cannot be decoded.
        /// </summary>
        private BitmapImage LoadBitmapFromFile(string path, int px = CoverLargePx)
        {
            try
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                // OnLoad reads the whole image during EndInit, so the file is not held open later.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                // skaliert direkt beim Dekodieren auf px herunter (statt in voller Größe zu laden).
                bmp.DecodePixelWidth = px;
                bmp.UriSource = new Uri(path);
                bmp.EndInit();
                // Freezing makes the bitmap usable from other threads, which is needed because
                // covers are decoded on background tasks and shown on the UI thread.
                bmp.Freeze();
                return bmp;
            }
            catch { return null; }
        }

        /// <summary>
        /// Image files are decoded directly; for other files only the first embedded picture is
        /// used. Null covers every miss: empty path, no picture, empty picture data or any read
        /// error.
        /// </summary>
        private BitmapImage GetCoverImage(string path, int px = CoverLargePx)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path)) return null;

                if (IsImageFile(path))
                    return LoadBitmapFromFile(path, px);

                // ReadStyle.None opens only the tags, skipping the audio properties that are not
                // needed for a picture.
                using (var file = TagLib.File.Create(path, ReadStyle.None))
                {
                    if (file?.Tag?.Pictures == null || file.Tag.Pictures.Length == 0)
                        return null;

                    var picData = file.Tag.Pictures[0]?.Data?.Data;
                    if (picData == null || picData.Length == 0) return null;

                    // Disposing the MemoryStream is harmless because OnLoad has already copied the
                    // pixels during EndInit.
                    using (var ms = new MemoryStream(picData))
                    {
                        var bmp = new BitmapImage();
                        bmp.BeginInit();
                        bmp.CacheOption = BitmapCacheOption.OnLoad;
                        bmp.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        bmp.DecodePixelWidth = px;
                        bmp.StreamSource = ms;
                        bmp.EndInit();
                        bmp.Freeze();
                        return bmp;
                    }
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns the trimmed tag title, or an empty string when the title is missing or the file
        /// cannot be read; callers then fall back to the file name.
        /// </summary>
        private static string GetTagTitle(string path)
        {
            try
            {
                using (var file = TagLib.File.Create(PerfOpen(path)))
                {
                    var t = file.Tag?.Title;
                    return string.IsNullOrWhiteSpace(t) ? string.Empty : t.Trim();
                }
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Non-audio files get a fixed type label instead of an artist; several performers are
        /// joined with commas. The unknown-artist text is used when there are no tags or the read
        /// fails.
        /// </summary>
        private string GetArtistText(string path)
        {
            if (IsImageFile(path)) return "Bild";
            if (IsVideoFile(path)) return "Video";
            if (IsOtherMediaFile(path)) return "Datei";

            try
            {
                using (var file = TagLib.File.Create(PerfOpen(path)))
                {
                    if (file.Tag.Performers != null && file.Tag.Performers.Length > 0)
                    {
                        var artist = string.Join(", ", file.Tag.Performers);
                        if (!string.IsNullOrWhiteSpace(artist)) return artist;
                    }
                }
            }
            catch { }

            return I18n.T("unknown_artist");
        }

        /// <summary>
        /// Same pattern as the artist lookup: a fixed label for images, videos and other media,
        /// otherwise the tag album or the unknown-album text.
        /// </summary>
        private string GetAlbumText(string path)
        {
            if (IsImageFile(path)) return "Bilder";
            if (IsVideoFile(path)) return "Videos";
            if (IsOtherMediaFile(path)) return "Andere Medien";

            try
            {
                using (var file = TagLib.File.Create(PerfOpen(path)))
                {
                    if (!string.IsNullOrWhiteSpace(file.Tag.Album))
                        return file.Tag.Album;
                }
            }
            catch { }

            return I18n.T("unknown_album");
        }

        /// <summary>
        /// Same pattern for genres: a fixed label for non-audio files, several genres joined with
        /// commas, otherwise the unknown-genre text.
        /// </summary>
        private string GetGenreText(string path)
        {
            if (IsImageFile(path)) return "Bild";
            if (IsVideoFile(path)) return "Video";
            if (IsOtherMediaFile(path)) return "Andere Medien";

            try
            {
                using (var file = TagLib.File.Create(PerfOpen(path)))
                {
                    if (file.Tag.Genres != null && file.Tag.Genres.Length > 0)
                    {
                        var genre = string.Join(", ", file.Tag.Genres);
                        if (!string.IsNullOrWhiteSpace(genre)) return genre;
                    }
                }
            }
            catch { }

            return I18n.T("unknown_genre");
        }

        /// <summary>
        /// Sets the small now-playing cover from the shared cache, or loads it on a background
        /// task. A null item clears the image, while an item without a path leaves the current
        /// image in place.
        /// </summary>
        private void LoadNowPlayingCoverAsync(MediaItem item)
        {
            if (item == null)
            {
                if (CoverImageSmall != null)
                    CoverImageSmall.Source = null;
                return;
            }

            var path = item.FilePath;
            if (string.IsNullOrWhiteSpace(path)) return;

            // The key joins the pixel size and the cover key with a control-character separator,
            // so the same cover at thumbnail and large sizes is cached separately and shared with
            // RequestCover.
            var key = CoverLargePx.ToString(CultureInfo.InvariantCulture) + "\u0002" + item.CoverKey;

            if (_coverMemCache.TryGetValue(key, out var cached))
            {
                if (CoverImageSmall != null) CoverImageSmall.Source = cached;
                return;
            }

            Task.Run(() =>
            {
                BitmapImage loaded = GetCoverImage(path, CoverLargePx);
                if (loaded != null) _coverMemCache[key] = loaded;

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The result is applied only if this item is still the current one; a slow
                    // load for a track that was skipped past therefore cannot overwrite the newer
                    // cover. A null result clears the image.
                    if (_currentIndex >= 0 && _currentIndex < _libraryItems.Count
                        && ReferenceEquals(_libraryItems[_currentIndex], item)
                        && CoverImageSmall != null)
                    {
                        CoverImageSmall.Source = loaded;
                    }
                }));
            });
        }

        /// <summary>
        /// Syncs _libraryItems with _playlist: it builds items only for paths not yet in
        /// _itemByPath, drops paths whose files are gone, and then finds the playing entry again by
        /// path because indices shift.
        /// </summary>
        private void RebuildLibraryItems()
        {
            // persistenten Metadaten-Cache laden, falls noch nicht geschehen
            MetadataCache.EnsureLoaded();

            // aktuelles Element merken, danach Index neu zuordnen
            string currentPath = null;
            // The current entry is saved by path, since its index may be different after the
            // rebuild; _libraryItems still holds the old order, while a sort has already replaced
            // _playlist.
            if (_currentIndex >= 0 && _currentIndex < _libraryItems.Count)
                currentPath = _libraryItems[_currentIndex].FilePath;

            // nur neue Pfade bauen
            var missing = new List<string>();
            foreach (var p in _playlist)
                if (!_itemByPath.ContainsKey(p)) missing.Add(p);

            if (missing.Count > 0)
            {
                // Each parallel worker writes only its own array slot, so no locking is needed;
                // the dictionary is updated afterwards on this thread.
                var built = new MediaItem[missing.Count];
                int newCount = 0;
                // I/O + Tag-Parsing parallel
                Parallel.For(0, missing.Count, i =>
                {
                    try
                    {
                        var fi = new FileInfo(missing[i]);
                        // Missing files and files that fail to load leave their slot null, and the
                        // removal step below then drops them from the playlist.
                        if (!fi.Exists) return;
                        built[i] = BuildMediaItem(missing[i], fi.LastWriteTimeUtc.Ticks, fi.Length, out bool wasNew);
                        if (wasNew) Interlocked.Increment(ref newCount);
                    }
                    catch { }
                });
                for (int i = 0; i < built.Length; i++)
                    if (built[i] != null) _itemByPath[missing[i]] = built[i];
                // The cache is saved in the background only when at least one file was read from
                // disk, not when everything came from the cache.
                if (newCount > 0)
                    Task.Run(() => MetadataCache.Save());
            }

            // nicht mehr vorhandene Dateien aus der _playlist entfernen
            if (_playlist.Any(p => !_itemByPath.ContainsKey(p)))
            {
                _playlist = _playlist.Where(p => _itemByPath.ContainsKey(p)).ToList();
                // _playlistSet is rebuilt to match, so both collections keep the same set of
                // paths.
                _playlistSet.Clear();
                foreach (var p in _playlist) _playlistSet.Add(p);
                // _libraryItems wird danach neu aufgebaut
            }

            _libraryItems.Clear();
            foreach (var p in _playlist) _libraryItems.Add(_itemByPath[p]);

            // aktuelles Element markieren, Indizes neu bestimmen
            _playingItem = null;
            foreach (var it in _libraryItems)
            {
                bool match = !string.IsNullOrWhiteSpace(currentPath) && string.Equals(it.FilePath, currentPath, StringComparison.OrdinalIgnoreCase);
                it.IsPlaying = match;
                if (match) _playingItem = it;
            }
            // FindIndex returns -1 when the playing file was removed, so the current index becomes
            // invalid instead of pointing at a different track.
            if (!string.IsNullOrWhiteSpace(currentPath))
                _currentIndex = _playlist.FindIndex(x => string.Equals(x, currentPath, StringComparison.OrdinalIgnoreCase));
            else
                _currentIndex = -1;
            // While shuffle is on, a new order is drawn for the changed list, so it covers exactly
            // its playable tracks.
            if (_shuffleEnabled) _shuffleOrder = GetPlayableIndexes().OrderBy(i => _random.Next()).ToList();
        }

        /// <summary>
        /// Forces the next RebuildLibraryItems call to build this path again from the file, both in
        /// memory and in the persistent cache.
        /// </summary>
        private void InvalidateLibraryItem(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return;
            _itemByPath.Remove(path);
            // sonst lädt RebuildLibraryItems die alten Metadaten aus dem Cache statt neu zu lesen
            MetadataCache.Invalidate(path);
        }

        /// <summary>
        /// wasNew is true only when the metadata had to be read from the file; RebuildLibraryItems
        /// uses it to decide whether the cache must be saved.
        /// </summary>
        private MediaItem BuildMediaItem(string path, long ticks, long size, out bool wasNew)
        {
            wasNew = false;

            // Metadaten aus dem persistenten Cache; sonst aus der Datei lesen + im Cache ablegen
            if (!MetadataCache.TryGet(path, ticks, size, out var dur, out var artist, out var album, out var genre, out var type, out var title))
            {
                // The cache entry is matched on last-write ticks and size as well as path, so a
                // file that was edited misses the cache and is read again.
                ReadFileMeta(path, out dur, out artist, out album, out genre, out title);
                type = GetMediaType(path);
                MetadataCache.Set(path, ticks, size, dur, artist, album, genre, type, title);
                wasNew = true;
            }
            // Titel aus den Dateimetadaten; Dateiname nur wenn leer
            string itemTitle = string.IsNullOrWhiteSpace(title) ? Path.GetFileNameWithoutExtension(path) : title;

            var item = new MediaItem
            {
                FilePath = path,
                Title = itemTitle,
                FolderPath = Path.GetDirectoryName(path) ?? string.Empty,
                DurationText = dur,
                MediaType = type,
                Artist = artist,
                Album = album,
                Genre = genre,
                // Only audio shares a cover per album; pictures, videos and other files key it by
                // their own path, since their album and artist are fixed labels.
                CoverKey = IsAudioFile(path) ? MediaItem.MakeCoverKey(path, album, artist) : path,
            };
            return item;
        }

        // Audio: ein einziger Stream für WAV-Header und TagLib; die WAV-Dauer kommt exakt aus dem Header,
        // sonst aus TagLib. Andere Dateitypen: über die einzelnen Getter.
        private void ReadFileMeta(string path, out string dur, out string artist, out string album, out string genre, out string title)
        {
            // Non-audio files go through the separate getters, each of which opens the file on its
            // own.
            if (!IsAudioFile(path))
            {
                dur = GetDurationText(path);
                artist = GetArtistText(path);
                album = GetAlbumText(path);
                genre = GetGenreText(path);
                title = GetTagTitle(path);
                return;
            }

            // Defaults stay in place for any field the file cannot supply, including when opening
            // or parsing fails.
            dur = "-";
            artist = I18n.T("unknown_artist");
            album = I18n.T("unknown_album");
            genre = I18n.T("unknown_genre");
            title = string.Empty;

            try
            {
                // One shared stream serves both the WAV header check and TagLib, so each audio
                // file is opened only once.
                using (var fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read,
                          System.IO.FileShare.ReadWrite, 16 * 1024, System.IO.FileOptions.RandomAccess))
                {
                    long wavMs = WavDurationMs(fs);
                    if (wavMs > 0) dur = FmtDuration(wavMs);

                    // The WAV check moved the stream, so it is rewound before TagLib reads from
                    // the start.
                    fs.Position = 0;
                    // Dauer über TagLib nur, wenn der WAV-Header keine lieferte
                    try
                    {
                        using (var file = TagLib.File.Create(new StreamFileAbstraction(path, fs)))
                        {
                            if (wavMs <= 0 && file.Properties != null)
                            {
                                var d = file.Properties.Duration;
                                if (d.TotalSeconds > 0)
                                    dur = d.Hours > 0 ? d.ToString(@"h\:mm\:ss") : d.ToString(@"mm\:ss");
                            }
                            var tag = file.Tag;
                            if (tag != null)
                            {
                                if (tag.Performers != null && tag.Performers.Length > 0)
                                {
                                    var a = string.Join(", ", tag.Performers);
                                    if (!string.IsNullOrWhiteSpace(a)) artist = a;
                                }
                                if (!string.IsNullOrWhiteSpace(tag.Album)) album = tag.Album;
                                if (tag.Genres != null && tag.Genres.Length > 0)
                                {
                                    var g = string.Join(", ", tag.Genres);
                                    if (!string.IsNullOrWhiteSpace(g)) genre = g;
                                }
                                if (!string.IsNullOrWhiteSpace(tag.Title)) title = tag.Title.Trim();
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the path unchanged.
        /// </summary>
        private static string PerfOpen(string p) => p;

        private void CoverImage_Loaded(object sender, RoutedEventArgs e)
        {
            TryLazyLoadCover(sender as Image);
        }

        private void CoverImage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TryLazyLoadCover(sender as Image);
        }

        /// <summary>
        /// Starts a cover load once a list image has an item with a cover source but no image yet.
        /// The element's Tag chooses the size: "gross" gets CoverLargePx and anything else gets
        /// CoverThumbPx.
        /// </summary>
        private void TryLazyLoadCover(Image img)
        {
            if (img == null) return;
            var data = img.DataContext as MediaItem;
            if (data == null || data.CoverImage != null || string.IsNullOrWhiteSpace(data.CoverSource)) return;

            int px = (img.Tag as string == "gross") ? CoverLargePx : CoverThumbPx;
            RequestCover(data, px);
        }

        /// <summary>
        /// Resolves a cover in four steps: the memory cache, known misses, joining a load already
        /// in progress, and finally a new background load. Each key is therefore read from disk at
        /// most once.
        /// </summary>
        private void RequestCover(MediaItem item, int px)
        {
            var key = px.ToString(CultureInfo.InvariantCulture) + "\u0002" + item.CoverKey;

            if (_coverMemCache.TryGetValue(key, out var cached))
            {
                item.CoverImage = cached;
                return;
            }
            // Once a key is in _noCover it is never retried from here, even if the file gains a
            // cover later.
            if (_noCover.Contains(key)) return; // bekanntermaßen kein Cover, kein erneuter I/O

            if (_pendingCovers.TryGetValue(key, out var waiters))
            {
                // Later requests for the same key join the first request's waiter list instead of
                // starting another read.
                if (!waiters.Contains(item)) waiters.Add(item); // an laufenden Ladevorgang anhängen
                return;
            }
            _pendingCovers[key] = new List<MediaItem> { item };

            var path = item.CoverSource;
            Task.Run(async () =>
            {
                // The semaphore limits how many cover reads run at once; it is released in finally
                // so a failed load cannot block later ones.
                await _coverLoadGate.WaitAsync().ConfigureAwait(false); // Anzahl gleichzeitiger Ladevorgänge begrenzen
                BitmapImage loaded = null;
                try
                {
                    loaded = GetCoverImage(path, px);
                    if (loaded != null) _coverMemCache[key] = loaded;
                }
                finally { _coverLoadGate.Release(); }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The waiter list is taken and removed on the dispatcher, so requests that
                    // arrive afterwards start a new load or hit the cache. Items that got an image
                    // in the meantime keep it.
                    if (!_pendingCovers.TryGetValue(key, out var pending)) return;
                    _pendingCovers.Remove(key);
                    if (loaded == null) { _noCover.Add(key); return; }
                    foreach (var mi in pending)
                        if (mi.CoverImage == null) mi.CoverImage = loaded;
                }));
            });
        }

        /// <summary>
        /// Builds one category entry per artist from audio items, reusing MediaItem fields for
        /// other data. Title holds the artist, Artist the track-count text, FolderPath up to three
        /// distinct albums, DurationText the count, and the cover comes from the group's first
        /// track.
        /// </summary>
        private List<MediaItem> BuildArtistItems()
        {
            return _libraryItems
                .Where(x => x.MediaType == "Audio")
                .GroupBy(x => string.IsNullOrWhiteSpace(x.Artist) ? I18n.T("unknown_artist") : x.Artist)
                .OrderBy(g => g.Key)
                .Select(g => new MediaItem
                {
                    Title = g.Key,
                    Artist = I18n.T("n_tracks", g.Count()),
                    FolderPath = string.Join(", ", g.Select(x => x.Album).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().Take(3)),
                    DurationText = g.Count().ToString(),
                    MediaType = "Interpret",
                    CoverPath = g.First().FilePath,
                    CoverKey = g.First().CoverKey,
                    CoverImage = null,
                    IsCategoryItem = true
                })
                .ToList();
        }

    }
}
