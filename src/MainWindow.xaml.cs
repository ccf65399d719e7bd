/*
 * Drives the library and playback side of the main window. A scan walks the configured library
 * folders, or the user's Music folder when none are set, on a worker task and builds MediaItem
 * objects in parallel. Back on the UI thread it registers each path once in _itemByPath and the
 * playlist, rebuilds the views and starts a background duration fill. The fill runs on its own STA
 * thread, guarded by _durationFillRunning so only one runs at a time, and sends every change back
 * through the Dispatcher before saving MetadataCache. Player events and click handlers also return
 * to the UI thread and locate items in _libraryItems to choose what to play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LibVLCSharp.Shared;
using Microsoft.Win32;
using Forms = System.Windows.Forms;

namespace EllaVan
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fills in track lengths on a background thread, either for every audio item or only for
        /// those whose length is blank or "-", and returns early when nothing qualifies or a fill
        /// is already running.
        /// </summary>
        private void StartDurationFill()
        {
            // A full check is due until the WavCheck15 setting is true; when the metadata cache
            // loaded no entries, the flag is set at once and only blank lengths are handled.
            bool fullCheck = !AppSettings.GetBool("WavCheck15", false);
            if (fullCheck && MetadataCache.LoadedCount == 0)
            {
                AppSettings.SetBool("WavCheck15", true); AppSettings.Save();
                fullCheck = false;
            }
            // The list is materialized before the thread starts, so the worker iterates this
            // snapshot rather than _libraryItems itself.
            var missing = _libraryItems.Where(x => x.MediaType == "Audio"
                && (fullCheck || string.IsNullOrWhiteSpace(x.DurationText) || x.DurationText == "-")).ToList();
            if (missing.Count == 0) return;
            // Exchange returns the old value, so a caller that sees 1 leaves; the finally block
            // resets the flag to 0.
            if (System.Threading.Interlocked.Exchange(ref _durationFillRunning, 1) == 1) return;
            var th = new System.Threading.Thread(() =>
            {
                int done = 0; bool allOk = false;
                try
                {
                    // The Shell object is created lazily, only when an item needs the fallback; a
                    // null type makes every fallback skip.
                    Type shellT = Type.GetTypeFromProgID("Shell.Application"); dynamic shell = null;
                    foreach (var it in missing)
                    {
                        // A positive WavDurationMs result replaces the shown length whenever the
                        // formatted text differs, which is how a full check corrects stored
                        // values.
                        string txt; long ms = WavDurationMs(it.FilePath);
                        if (ms > 0)
                        {
                            string wtxt = FmtDuration(ms);
                            if (wtxt != it.DurationText)
                            { Dispatcher.Invoke(new Action(() => { SetDurationFor(it, wtxt); })); done++; }
                            continue;
                        }
                        // The Shell fallback only runs for items that still have no real length.
                        if (!string.IsNullOrWhiteSpace(it.DurationText) && it.DurationText != "-") continue;
                        try
                        {
                            if (shell == null && shellT != null) shell = Activator.CreateInstance(shellT);
                            if (shell == null) continue;
                            dynamic folder = shell.NameSpace(Path.GetDirectoryName(it.FilePath));
                            if (folder == null) continue;
                            dynamic fi = folder.ParseName(Path.GetFileName(it.FilePath));
                            if (fi == null) continue;
                            dynamic dt = fi.ExtendedProperty("System.Media.Duration");
                            // The Shell duration value is in 100-nanosecond units, so dividing by
                            // 10,000 gives milliseconds: 1,800,000,000 becomes 180,000 ms, shown
                            // as 03:00.
                            if (dt != null) ms = (long)(Convert.ToUInt64(dt) / 10000);
                        }
                        catch { }
                        if (ms > 0)
                        { txt = FmtDuration(ms); Dispatcher.Invoke(new Action(() => { SetDurationFor(it, txt); })); done++; }
                    }
                    // Reached only when the loop finishes without an escaping exception; per-item
                    // Shell errors are swallowed inside the loop.
                    allOk = true;
                }
                catch { }
                finally
                {
                    // Saving and refreshing the queue happen only when at least one length
                    // changed.
                    if (done > 0)
                    {
                        try { MetadataCache.Save(); }
                        catch { }
                        try { Dispatcher.BeginInvoke(new Action(UpdateQueueUI)); }
                        catch { }
                    }
                    // The full check is marked done only after a complete pass, so an interrupted
                    // pass is repeated on the next fill.
                    if (allOk && fullCheck) try { Dispatcher.BeginInvoke(new Action(() => { AppSettings.SetBool("WavCheck15", true); AppSettings.Save(); })); } catch { }
                    System.Threading.Interlocked.Exchange(ref _durationFillRunning, 0);
                }
            }) { IsBackground = true };
            // The Shell COM calls run on this STA thread, and as a background thread it does not
            // keep the process alive.
            th.SetApartmentState(System.Threading.ApartmentState.STA); th.Start();
        }
        /// <summary>
        /// Hours appear only from one hour up: 3,723,000 ms gives 1:02:03, while 185,000 ms gives
        /// 03:05.
        /// </summary>
        private static string FmtDuration(long ms)
        { var t = TimeSpan.FromMilliseconds(ms); return t.Hours > 0 ? t.ToString(@"h\:mm\:ss") : t.ToString(@"mm\:ss"); }
        /// <summary>
        /// Sets the shown length and writes the cache entry with the file's current write time and
        /// size; if the file cannot be read, only the in-memory text changes.
        /// </summary>
        private void SetDurationFor(MediaItem it, string txt)
        {
            it.DurationText = txt;
            try { var fi = new FileInfo(it.FilePath); MetadataCache.Set(it.FilePath, fi.LastWriteTimeUtc.Ticks, fi.Length, txt, it.Artist, it.Album, it.Genre, it.MediaType, null); }
            catch { }
        }

        // Whole-word-free substring match across the searchable library fields: Title, Artist,
        // Album, Genre, FolderPath. Case-insensitive. An empty (or null) needle matches everything.
        private static bool MatchesSearch(MediaItem item, string needle)
        {
            // A null item also counts as a match.
            if (item == null || string.IsNullOrEmpty(needle)) return true;
            return ContainsCi(item.Title, needle)
                || ContainsCi(item.Artist, needle)
                || ContainsCi(item.Album, needle)
                || ContainsCi(item.Genre, needle)
                || ContainsCi(item.FolderPath, needle);
        }
        private static bool ContainsCi(string haystack, string needle)
        {
            if (string.IsNullOrEmpty(haystack)) return false;
            // OrdinalIgnoreCase compares characters without culture rules.
            return haystack.IndexOf(needle, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// _playlistSet keeps _playlist free of repeats; Add returns false for a path already
        /// present.
        /// </summary>
        private void AddFileIfMissing(string file)
        {
            if (_playlistSet.Add(file))
                _playlist.Add(file);
        }

        /// <summary>
        /// Depth-first walk with an explicit stack. The shared seen set stops overlapping roots
        /// from adding a file twice, and an error in one directory skips only that directory's
        /// files or children.
        /// </summary>
        private void ScanFolder(string root, List<FoundFile> into, HashSet<string> seen)
        {
            if (string.IsNullOrWhiteSpace(root)) return;
            var stack = new Stack<DirectoryInfo>();
            try { var start = new DirectoryInfo(root); if (!start.Exists) return; stack.Push(start); }
            catch { return; }
            while (stack.Count > 0)
            {
                var dir = stack.Pop();
                try { foreach (var fi in dir.EnumerateFiles()) { if (IsKnownLibraryFile(fi.Name)) { var p = fi.FullName; if (seen.Add(p)) into.Add(new FoundFile { Path = p, Ticks = fi.LastWriteTimeUtc.Ticks, Size = fi.Length }); } } } catch { }
                // Reparse points such as junctions are skipped, which prevents cycles, and
                // children are pushed in reverse so they are popped in enumeration order.
                try { var subs = new List<DirectoryInfo>(); foreach (var sub in dir.EnumerateDirectories()) if ((sub.Attributes & FileAttributes.ReparsePoint) == 0) subs.Add(sub); for (int i = subs.Count - 1; i >= 0; i--) stack.Push(subs[i]); } catch { }
            }
        }

        private async void ScanDefaultLibrariesAsync()
        {
            SetStatus(I18n.T("scanning_libs"));
            var folders = AppSettings.GetStringList("LibraryFolders");
            if (folders.Count == 0) folders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
            var found = new List<FoundFile>();
            var built = new Dictionary<string, MediaItem>(StringComparer.OrdinalIgnoreCase);
            // found and built are filled on the worker task and read only after the await, back on
            // the UI thread.
            await Task.Run(() =>
            {
                MetadataCache.EnsureLoaded();
                var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var root in folders) ScanFolder(root, found, seen);
                // Each build writes only its own slot, so the parallel loop needs no lock; failed
                // builds stay null and are dropped below.
                var items = new MediaItem[found.Count]; int newCount = 0;
                System.Threading.Tasks.Parallel.For(0, found.Count, i =>
                {
                    try { bool nw; items[i] = BuildMediaItem(found[i].Path, found[i].Ticks, found[i].Size, out nw); if (nw) System.Threading.Interlocked.Increment(ref newCount); } catch { }
                });
                for (int i = 0; i < items.Length; i++) if (items[i] != null) built[found[i].Path] = items[i];
                // The save is started without waiting, and only when a new cache entry was built.
                if (newCount > 0) Task.Run(() => MetadataCache.Save());
            });
            foreach (var f in found)
            {
                if (built.TryGetValue(f.Path, out var item))
                {
                    // An existing entry for the path is kept.
                    if (!_itemByPath.ContainsKey(f.Path)) _itemByPath[f.Path] = item;
                    AddFileIfMissing(f.Path);
                }
            }
            // _libraryItems is rebuilt first because the later views read it, and the duration
            // fill starts last so it sees the new list.
            RebuildLibraryItems();
            RefreshCenterList();
            SyncNowPlayingList();
            ShowQueueView();
            SyncCurrentSelection();
            SetStatus(I18n.T("libs_loaded", _playlist.Count));
            StartDurationFill();
        }

        /// <summary>
        /// Raised off the UI thread; the length is captured before posting. When the playing item's
        /// stored length is more than 3 s off, it is rewritten: a stored 03:00 (180,000 ms) against
        /// 185,500 ms differs by 5,500 and becomes 03:05.
        /// </summary>
        private void MediaPlayer_LengthChanged(object sender, MediaPlayerLengthChangedEventArgs e)
        {
            long len = e.Length;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateTimeUI();
                var cur = _libraryItems.FirstOrDefault(x => x.IsPlaying);
                if (len > 0 && cur != null && Math.Abs(ParseDuration(cur.DurationText) * 1000 - len) > 3000)
                {
                    SetDurationFor(cur, FmtDuration(len));
                    try { MetadataCache.Save(); } catch { }
                    UpdateQueueUI();
                }
            }));
        }

        private void MediaPlayer_EndReached(object sender, EventArgs e)
        {
            // Posting with BeginInvoke lets the player's event return before PlayNext starts the
            // next track on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdatePlayPauseIcon(false);
                PlayNext();
            }));
        }

        private void UiTimer_Tick(object sender, EventArgs e)
        {
            UpdateTimeUI();
        }

        private void ShowTracks_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the drill-down returns the view to the top level of the chosen category.
            _drillKind = null;
            _currentLibraryView = LibraryCategoryView.Tracks;
            RefreshCenterList();
        }

        private void ShowArtists_Click(object sender, RoutedEventArgs e)
        {
            _drillKind = null;
            _currentLibraryView = LibraryCategoryView.Artists;
            RefreshCenterList();
        }

        private void ShowAlbums_Click(object sender, RoutedEventArgs e)
        {
            _drillKind = null;
            _currentLibraryView = LibraryCategoryView.Albums;
            RefreshCenterList();
        }

        private void ShowGenres_Click(object sender, RoutedEventArgs e)
        {
            _drillKind = null;
            _currentLibraryView = LibraryCategoryView.Genres;
            RefreshCenterList();
        }



        private void RefreshPlaylistUI()
        {
            RebuildLibraryItems();
            RefreshCenterList();
            SyncNowPlayingList();
            UpdateQueueUI();
            SyncCurrentSelection();
        }

        // Re-renders the texts set from code in the current language, after the options dialog.
        private void RefreshTexts()
        {
            RefreshCenterList();
            SyncNowPlayingList();
            UpdateQueueUI();
        }

        private void SyncNowPlayingList()
        {
            if (NowPlayingList != null)
            {
                // Setting ItemsSource to null first clears the old binding before the new filtered
                // list is attached.
                NowPlayingList.ItemsSource = null;
                NowPlayingList.ItemsSource = _libraryItems
                    .Where(x => x.MediaType == "Audio" || x.MediaType == "Video")
                    .ToList();
                if (NowPlayingStatus != null)
                    NowPlayingStatus.Text = I18n.T("n_items", NowPlayingList.Items.Count);
            }
        }

        // ---------------- UI event handlers ----------------

        private void QueueList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!(QueueList?.SelectedItem is MediaItem item)) return;
            // Items not found in _libraryItems give -1 and are ignored.
            int idx = _libraryItems.IndexOf(item);
            if (idx >= 0) PlayIndex(idx);
        }

        private void NowPlayingList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!(NowPlayingList?.SelectedItem is MediaItem item)) return;
            int idx = _libraryItems.IndexOf(item);
            if (idx >= 0) PlayIndex(idx);
        }

        /// <summary>
        /// Acts as a toggle: pauses while playing, resumes when paused, and otherwise starts the
        /// preferred playable item.
        /// </summary>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            if (!_libraryItems.Any(x => x.MediaType == "Audio" || x.MediaType == "Video"))
            {
                SetStatus(I18n.T("no_playable"));
                return;
            }

            if (_mediaPlayer == null)
            {
                SetStatus(I18n.T("not_initialized"));
                return;
            }

            if (_mediaPlayer.IsPlaying)
            {
                _mediaPlayer.SetPause(true);
                UpdatePlayPauseIcon(false);
                SetStatus(I18n.T("paused"));
                return;
            }

            if (_mediaPlayer.State == VLCState.Paused)
            {
                _mediaPlayer.SetPause(false);
                UpdatePlayPauseIcon(true);
                SetStatus(I18n.T("resumed"));
                return;
            }

            int idx = ResolvePreferredPlayableIndex();
            // A negative index means there is nothing to start.
            if (idx < 0) return;

            PlayIndex(idx);
        }
    }
}
