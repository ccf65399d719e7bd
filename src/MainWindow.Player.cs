/*
 * Builds the playback side of the main window. It starts LibVLC, reusing an engine from App when
 * one is ready, and sends every LibVLC play command through a single background queue. A 250 ms
 * timer and player events keep the now-playing labels, seek slider and mode buttons in step.
 * PlayIndex reads one position from both _playlist (for the path) and _libraryItems (for the
 * item), and Next, Previous, shuffle and repeat choose only among Audio and Video positions. File
 * metadata is cached by path, last-write time and size in a Base64 text file, and covers go into a
 * byte-budgeted LRU cache. The window also keeps a burn list with an IMAPI2 recorder scan, drag
 * and drop, and preview windows for pictures and videos.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LibVLCSharp.Shared;
using WpfMessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using TextBlock = System.Windows.Controls.TextBlock;
using Window = System.Windows.Window;
using WpfMessageBoxButton = System.Windows.MessageBoxButton;
using WpfMessageBoxImage = System.Windows.MessageBoxImage;

namespace EllaVan
{
    public partial class MainWindow : Window
    {
        // LRU-Cache mit Byte-Budget (siehe LruImageCache) und eigenem Lock.
        private static readonly LruImageCache _coverMemCache = new LruImageCache(CoverCacheCapacity);
        // Limitiert parallele Disk-Ladevorgaenge fuer Cover.
        private static readonly SemaphoreSlim _coverLoadGate = new SemaphoreSlim(2, 2);
        /// <summary>
        /// A const is fixed at compile time, so the static _coverMemCache above can use it even
        /// though it is declared below.
        /// </summary>
        private const int CoverCacheCapacity = 200;
        // Decode widths of covers: the now-playing picture and album grid, and the list thumbnails.
        private const int CoverLargePx = 300;
        /// <summary>
        /// A square thumbnail decoded 96 px wide takes 96 × 96 × 4 = 36,864 bytes in
        /// LruImageCache.SizeOf, about a tenth of the 360,000 bytes of a 300 px cover.
        /// </summary>
        private const int CoverThumbPx = 96;
        // Cover keys whose load is running, with the items waiting for it, and keys known to have none.
        private readonly Dictionary<string, List<MediaItem>> _pendingCovers = new Dictionary<string, List<MediaItem>>();
        private readonly HashSet<string> _noCover = new HashSet<string>();

        /// <summary>
        /// _libVlc and _mediaPlayer stay null when the engine fails to start in the constructor,
        /// which is why the playback handlers check _mediaPlayer for null first.
        /// </summary>
        private LibVLC _libVlc;
        private LibVLCSharp.Shared.MediaPlayer _mediaPlayer;
        /// <summary>
        /// The Media currently given to the player; only the VLC-thread job in PlayIndex replaces
        /// it, disposing the previous one after Stop.
        /// </summary>
        private Media _currentMedia;
        private DispatcherTimer _uiTimer;
        /// <summary>
        /// Built from the saved preset and bands only when the equalizer is enabled at start; it
        /// stays null if that fails.
        /// </summary>
        private Equalizer _activeEqualizer;
        private bool _eqEnabled;

        private List<string> _playlist = new List<string>();
        /// <summary>
        /// Position in _playlist and _libraryItems of the item last picked by PlayIndex; -1 means
        /// nothing has been picked yet.
        /// </summary>
        private int _currentIndex = -1;
        /// <summary>
        /// True while the mouse is down on SeekSlider, so UpdateTimeUI stops moving the thumb the
        /// user is dragging.
        /// </summary>
        private bool _isDraggingSeek;
        private readonly List<MediaItem> _libraryItems = new List<MediaItem>();
        /// <summary>
        /// Paths compare without regard to case here and in _playlistSet, so C:\Music\a.mp3 and
        /// c:\music\A.MP3 count as one file.
        /// </summary>
        private readonly Dictionary<string, MediaItem> _itemByPath = new Dictionary<string, MediaItem>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _playlistSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The item whose IsPlaying flag is set; PlayIndex clears the flag on the old item before
        /// setting it on the new one.
        /// </summary>
        private MediaItem _playingItem;
        private int _durationFillRunning;
        private int _queueCount;
        /// <summary>
        /// A random order of playable _libraryItems positions drawn by Shuffle_Click; null while
        /// shuffle is off.
        /// </summary>
        private List<int> _shuffleOrder;
        private DispatcherTimer _searchDebounce;
        // Drill-in of the category views: the row's MediaType ("Interpret", "Album", "Genre") and Title.
        private string _drillKind;
        private string _drillValue;
        internal bool _burning;
        // LibVLC calls run in order on _vlcThread; _playRequest numbers the play requests.
        private readonly System.Collections.Concurrent.BlockingCollection<Action> _vlcQueue = new System.Collections.Concurrent.BlockingCollection<Action>();
        private Thread _vlcThread;
        /// <summary>
        /// Incremented once per PlayIndex call; each queued play job compares its own number with
        /// the latest one and skips itself when a newer request exists.
        /// </summary>
        private int _playRequest;

        // Dateien aus mehreren Bibliotheken zusammenfuehren.
        private readonly string[] _audioExtensions = { ".mp3", ".flac", ".wav", ".m4a", ".aac" };
        private readonly string[] _videoExtensions = { ".mp4", ".mkv", ".avi", ".mov", ".wmv" };
        private readonly string[] _imageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp", ".tif", ".tiff" };
        private readonly string[] _otherMediaExtensions = { ".m3u", ".m3u8", ".pls", ".cue", ".wpl" };

        private List<MediaItem> _displayItems = new List<MediaItem>();
        private string _searchFilter = string.Empty;

        private bool _shuffleEnabled;
        private bool _repeatEnabled;
        private bool _isMiniPlayer;
        private Image CoverImageLarge; // nicht in XAML; bleibt null, Zugriffe mit Null-Pruefung
        private bool _isBurnView;
        private readonly List<string> _burnTracks = new List<string>();

        // Mini-Player als kleines Fenster unten rechts
        private double _normalWidth;
        /// <summary>
        /// The _normal fields hold the window's size, position, limits, resize mode, state and
        /// Topmost as they were when EnterMiniPlayer ran, before it forces the 360 × 640 size.
        /// </summary>
        private double _normalHeight;
        private double _normalLeft;
        private double _normalTop;
        private double _normalMinWidth;
        private double _normalMinHeight;
        private double _normalMaxWidth;
        private double _normalMaxHeight;
        private ResizeMode _normalResizeMode = ResizeMode.CanResize;
        private WindowState _normalWindowState;
        private bool _normalTopmost;

        /// <summary>
        /// One shared Random serves every shuffle draw.
        /// </summary>
        private readonly Random _random = new Random();
        /// <summary>
        /// Chooses which list the center pane shows; each Show*_Click handler sets it and clears
        /// any drill-in before calling RefreshCenterList.
        /// </summary>
        private enum LibraryCategoryView
        {
            Tracks,
            Artists,
            Albums,
            Genres,
            Videos,
            Pictures,
            OtherMedia
        }
        private LibraryCategoryView _currentLibraryView = LibraryCategoryView.Tracks;

        private const string SearchPlaceholder = "Suchen";

        // Platzhalter-Glyphen aus der Windows-Icon-Schrift (Segoe Fluent Icons)
        private class MediaItem : INotifyPropertyChanged
        {
            /// <summary>
            /// One row of the library lists: either a file, or, with IsCategoryItem set, a category
            /// row. Only CoverImage raises PropertyChanged, so a cover assigned after the row is
            /// shown reaches bound views, while changes to the other properties send no
            /// notification.
            /// </summary>
            private BitmapImage _coverImage;

            public string FilePath { get; set; }
            public string Title { get; set; }
            public string FolderPath { get; set; }
            public string DurationText { get; set; }
            public string MediaType { get; set; }
            public BitmapImage CoverImage
            {
                get => _coverImage;
                set
                {
                    // Assigning the same bitmap object again raises no event.
                    if (!ReferenceEquals(_coverImage, value))
                    {
                        _coverImage = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CoverImage)));
                    }
                }
            }
            public string Artist { get; set; }
            public string Album { get; set; }
            public string Genre { get; set; }
            /// <summary>
            /// A double click on a row with this flag calls OpenCategory instead of playing the
            /// row.
            /// </summary>
            public bool IsCategoryItem { get; set; }
            /// <summary>
            /// PlayIndex sets this on the item it plays and clears it on the one before.
            /// </summary>
            public bool IsPlaying { get; set; }
            // Tracks of one album share one CoverKey and so one cover load; CoverPath is the file
            // whose picture a category row shows.
            public string CoverKey { get; set; }
            public string CoverPath { get; set; }
            /// <summary>
            /// Falls back to FilePath when CoverPath is null, empty or blank, so an ordinary track
            /// row reads the cover from its own file.
            /// </summary>
            public string CoverSource => string.IsNullOrWhiteSpace(CoverPath) ? FilePath : CoverPath;

            public static string MakeCoverKey(string path, string album, string artist)
            {
                // A track with no album, or with the localized unknown-album text, gets its own
                // path as key, so it never shares a cover with other tracks.
                if (string.IsNullOrWhiteSpace(album) || album == I18n.T("unknown_album")) return path;
                // Artist and album are joined by U+0001 so that different splits can't collide:
                // artist AB with album C gives AB, U+0001, C, while artist A with album BC gives
                // A, U+0001, BC. A null artist counts as empty.
                return (artist ?? "") + "\u0001" + album;
            }

            /// <summary>
            /// Uses the same glyph choice as UpdateCoverPlaceholderGlyph, keyed on MediaType; any
            /// other type, including null, gets the audio glyph.
            /// </summary>
            public string PlaceholderGlyph
            {
                get
                {
                    switch (MediaType)
                    {
                        case "Video":
                            return "\uE714"; // Video
                        case "Bild":
                            return "\uEB9F"; // Photo
                        default:
                            return "\uE8D6"; // Audio / Note
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// The window starts at opacity 0 and ignores the mouse; MainWindow_ContentRendered turns
        /// both back on after its delay. Before that, the constructor wires up LibVLC, the VLC
        /// worker thread, the UI timer, settings and the first views.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Fenster komplett unsichtbar und nicht klickbar
            WindowStartupLocation = WindowStartupLocation.Manual;
            this.Opacity = 0;
            this.IsHitTestVisible = false;

            // RestoreWindowPlacement runs while the window is still fully transparent.
            RestoreWindowPlacement();

            try
            {
                // App started the engine on a background task at launch; it is built here only
                // when that task is missing or failed.
                VlcEngine engine = null;
                // Result blocks until the start-up task ends. A failed task throws an
                // AggregateException here, which is dropped, and the engine is then built below on
                // this thread.
                try { engine = App.VlcTask?.Result; } catch { }
                if (engine == null) engine = CreateVlcEngine();
                _libVlc = engine.Lib;
                _mediaPlayer = engine.Player;
                // Both video views get the same player instance.
                if (VideoView != null) VideoView.MediaPlayer = _mediaPlayer;
                if (PlaybackVideoView != null) PlaybackVideoView.MediaPlayer = _mediaPlayer;

                // LibVLC raises these events on its own threads, not on the UI thread.
                _mediaPlayer.LengthChanged += MediaPlayer_LengthChanged;
                _mediaPlayer.EndReached += MediaPlayer_EndReached;
            }
            catch (Exception ex)
            {
                // A failed start leaves _libVlc and _mediaPlayer null; the window still opens, and
                // the playback handlers that check for null report or skip the missing player.
                WpfMessageBox.Show(
                    "Die Multimedia-Engine konnte nicht geladen werden.\n\n" +
                    "Bitte installiere EllaVan ueber das Setup neu (" +
                    "www.mediaplayer.example/programme/). Falls das Problem weiterhin besteht, " +
                    "kontaktiere bestellung@mediaplayer.example mit folgender Information:\n\n" +
                    ex.Message,
                    "EllaVan — Startproblem",
                    WpfMessageBoxButton.OK,
                    WpfMessageBoxImage.Warning);
            }

            // Runs the queued LibVLC calls in order, off the UI thread.
            _vlcThread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks while the queue is empty and hands out jobs one at
                // a time in the order they were added, so the Stop of one job can't overlap the
                // Play of the next.
                foreach (var job in _vlcQueue.GetConsumingEnumerable())
                {
                    // A job that throws is dropped so the thread keeps serving later jobs; the
                    // play job in PlayIndex reports its own errors before reaching this catch.
                    try { job(); } catch { }
                }
            }) { IsBackground = true, Name = "VLC" };
            // As a background thread it doesn't keep the process alive after the window closes.
            _vlcThread.Start();
            
            // Polls every 250 ms on the UI thread through UiTimer_Tick.
            _uiTimer = new DispatcherTimer();
            _uiTimer.Interval = TimeSpan.FromMilliseconds(250);
            _uiTimer.Tick += UiTimer_Tick;
            _uiTimer.Start();

            // Settings must be loaded before the default volume, navigation flags and equalizer
            // values below are read.
            AppSettings.EnsureLoaded();
            // 80 is used when no DefaultVolume is stored.
            if (VolumeSlider != null) VolumeSlider.Value = AppSettings.GetInt("DefaultVolume", 80);
            ApplyNavVisibilityFromSettings();
            // The slider's double value is truncated to an int for the player.
            if (_mediaPlayer != null && VolumeSlider != null) _mediaPlayer.Volume = (int)VolumeSlider.Value;

            // Einmalige Reparatur: ein alter EQ von sehr frueher Version konnte das Audio stumm schalten.
            // Bootet einmal mit Equalizer AUS, danach bleibt es deaktiviert — der Benutzer aktiviert ihn manuell.
            if (!AppSettings.GetBool("EqRecoveryDone_v2", false))
            {
                // Turns the equalizer off and marks the recovery as done in one save, so this
                // branch runs only on a start where the marker is missing.
                AppSettings.SetBool("EqEnabled", false);
                AppSettings.SetBool("EqRecoveryDone_v2", true);
                AppSettings.Save();
            }

            _eqEnabled = AppSettings.GetBool("EqEnabled", false);
            if (_eqEnabled)
            {
                int presetIndex = AppSettings.GetInt("EqPreset", 0);
                // If the saved preset or band string can't be turned into an equalizer, the
                // equalizer is switched off for this session.
                try { _activeEqualizer = EqTools.FromSettings(presetIndex, AppSettings.GetString("EqBands", "")); }
                catch { _activeEqualizer = null; _eqEnabled = false; }
            }
            // The player starts with no equalizer. _activeEqualizer is only kept here, and
            // PlayIndex calls ApplyCurrentEqualizer when it starts a file.
            try { _mediaPlayer?.UnsetEqualizer(); } catch { }

            if (BurnStatus != null) BurnStatus.Text = "Player bereit.";
            if (NowPlayingStatus != null) NowPlayingStatus.Text = "0 Elemente";
            // Start-up layout: the library is shown, playback and mini player are hidden, and the
            // queue view is selected.
            ResetNowPlayingUi();
            UpdatePlayPauseIcon(false);
            UpdateModeButtons();
            UpdateMaximizeIcon();
            if (LibraryView != null) LibraryView.Visibility = Visibility.Visible;
            if (PlaybackView != null) PlaybackView.Visibility = Visibility.Collapsed;
            if (MiniPlayerView != null) MiniPlayerView.Visibility = Visibility.Collapsed;
            ShowQueueView();

            // Handles the first render; the handler removes itself when it runs.
            this.ContentRendered += MainWindow_ContentRendered;
        }

        /// <summary>
        /// Static, so it needs no window instance; it returns the LibVLC instance and a player
        /// created on it.
        /// </summary>
        internal static VlcEngine CreateVlcEngine()
        {
            string baseDir = System.AppContext.BaseDirectory;
            // A libvlc\win-x64 folder beside the program is used when it exists; otherwise
            // Core.Initialize searches its default locations.
            string vlcDir = System.IO.Path.Combine(baseDir, "libvlc", "win-x64");
            if (System.IO.Directory.Exists(vlcDir))
                LibVLCSharp.Shared.Core.Initialize(vlcDir);
            else
                LibVLCSharp.Shared.Core.Initialize();

            // These options turn off the video title overlay, snapshot preview, on-screen display,
            // statistics, automatic subtitle files and log output, and set file caching to 300 ms
            // and network caching to 500 ms.
            var libVlc = new LibVLC(
                "--no-video-title-show",
                "--no-snapshot-preview",
                "--no-osd",
                "--no-stats",
                "--no-sub-autodetect-file",
                "--quiet",
                "--file-caching=300",
                "--network-caching=500"
            );

            return new VlcEngine { Lib = libVlc, Player = new LibVLCSharp.Shared.MediaPlayer(libVlc) };
        }

        private async void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // Detaching first makes the body run once, on the first render only.
            this.ContentRendered -= MainWindow_ContentRendered;

            // A file passed on the command line is opened before the library scan starts.
            TryOpenFromCommandLine();

            // AutoScan defaults to on. The scan task below is not awaited, so the delay and
            // fade-in start at once.
            if (AppSettings.GetBool("AutoScan", true))
            {
                // Nicht blockierend — die Bibliothek laedt im Hintergrund ohne das Startup zu verzoegern.
                ScanDefaultLibrariesAsync();
            }

            // Verzoegerung vor der Einblend-Animation.
            await Task.Delay(2000);

            // After the 2 s delay the window accepts input again and fades from 0 to 1 over 300
            // ms; the update check starts after the fade begins and is not awaited.
            this.IsHitTestVisible = true;
            var fade = new System.Windows.Media.Animation.DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300));
            this.BeginAnimation(Window.OpacityProperty, fade);

            // Kurz nach dem Start nach einem neuen Release schauen.
            _ = CheckForAppUpdateAsync();
        }

        /// <summary>
        /// Stille Hintergrund-Pruefung auf eine neue Version. Ist eine vorhanden,
        /// uebernimmt AppUpdater die Rueckfrage und das weitere Vorgehen.
        /// </summary>
        private async Task CheckForAppUpdateAsync()
        {
            // Every failure is swallowed, so the silent check never shows an error; a null
            // manifest means there is nothing to offer.
            try
            {
                var manifest = await AppUpdater.CheckForUpdateAsync();
                if (manifest == null) return;
                // The prompt opens a window owned by this one, so it is run through the dispatcher
                // on the UI thread.
                await Dispatcher.InvokeAsync(async () =>
                {
                    await AppUpdater.PromptAndUpdateAsync(manifest, this);
                });
            }
            catch { }
        }

        /// <summary>
        /// Manueller Update-Check (Hilfe-Menue). Im Gegensatz zum stillen Check beim Start
        /// kommt immer eine Rueckmeldung.
        /// </summary>
        private async void CheckForUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the silent check, this fetches the manifest and compares versions itself, so
            // it can tell the user which case applies.
            var manifest = await AppUpdater.FetchManifestAsync();
            // A missing manifest and a manifest without a version both count as an unreachable
            // server.
            if (manifest == null || string.IsNullOrWhiteSpace(manifest.Version))
            {
                System.Windows.MessageBox.Show(this,
                    "Konnte den Update-Server nicht erreichen. Bitte Internet-Verbindung prüfen und später erneut versuchen.",
                    "EllaVan – Update-Check", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                return;
            }
            // When IsNewer returns false, the user is told the running version; only a positive
            // result leads to the prompt.
            if (!AppUpdater.IsNewer(manifest.Version, AppUpdater.CurrentVersion()))
            {
                System.Windows.MessageBox.Show(this,
                    "Sie verwenden bereits die aktuellste Version (EllaVan " + AppUpdater.CurrentVersion() + ").",
                    "EllaVan – Update-Check", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information);
                return;
            }
            await AppUpdater.PromptAndUpdateAsync(manifest, this);
        }

        private void ShowAbout_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show(this,
                "EllaVan " + AppUpdater.CurrentVersion() +
                "\n(c) Muster Software, Musterstadt" +
                "\n\nVLC-basierter Media-Player für Windows." +
                "\nhttps://www.mediaplayer.example",
                "Über EllaVan",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Information);
        }

        /// <summary>
        /// Returns the now-playing area to its empty state; it is also called at start-up.
        /// </summary>
        private void ResetNowPlayingUi()
        {
            if (NowPlayingTitle != null) NowPlayingTitle.Text = "Kein Titel ausgewählt";
            if (NowPlayingArtist != null) NowPlayingArtist.Text = "Unbekannter Interpret";
            if (BottomDurationText != null) BottomDurationText.Text = "00:00";
            if (TimeText != null) TimeText.Text = "00:00";
            if (SeekSlider != null) SeekSlider.Value = 0;
            if (CoverImageLarge != null) CoverImageLarge.Source = null;
            if (CoverImageSmall != null) CoverImageSmall.Source = null;
            // null selects the audio glyph.
            UpdateCoverPlaceholderGlyph(null);
        }

        private void UpdateCoverPlaceholderGlyph(string mediaType)
        {
            string glyph;
            switch (mediaType)
            {
                case "Video":
                    glyph = "\uE714"; // Video
                    break;
                case "Bild":
                    glyph = "\uEB9F"; // Photo
                    break;
                default:
                    glyph = "\uE8D6"; // Audio / Note
                    break;
            }
            if (CoverPlaceholderGlyph != null) CoverPlaceholderGlyph.Text = glyph;
            if (BottomCoverPlaceholder != null) BottomCoverPlaceholder.Text = glyph;
        }

        /// <summary>
        /// Status text goes to the burn view's line while that view is shown, and to the queue's
        /// line otherwise.
        /// </summary>
        private void SetStatus(string text)
        {
            if (_isBurnView)
            {
                if (BurnStatus != null) BurnStatus.Text = text;
            }
            else if (QueueStatusText != null)
                QueueStatusText.Text = text;
        }

        private void UpdatePlayPauseIcon(bool isPlaying)
        {
            if (PlayPauseIcon != null)
                PlayPauseIcon.Text = isPlaying ? "\uE769" : "\uE768"; // Pause : Play
        }

        private void UpdateModeButtons()
        {
            // New brushes are built on each call; the mini player's shuffle and repeat buttons
            // mirror the main ones.
            var activeBrush = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(0xF9, 0x73, 0x16));
            var inactiveBrush = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(0xA1, 0xA1, 0xAA));

            if (ShuffleButton != null)
                ShuffleButton.Foreground = _shuffleEnabled ? activeBrush : inactiveBrush;
            if (RepeatButton != null)
                RepeatButton.Foreground = _repeatEnabled ? activeBrush : inactiveBrush;
            if (MiniShuffleButton != null)
                MiniShuffleButton.Foreground = _shuffleEnabled ? activeBrush : inactiveBrush;
            if (MiniRepeatButton != null)
                MiniRepeatButton.Foreground = _repeatEnabled ? activeBrush : inactiveBrush;
        }

        private void UpdateMaximizeIcon()
        {
            if (MaximizeIcon == null) return;
            MaximizeIcon.Text = WindowState == WindowState.Maximized ? "\uE923" : "\uE922";
        }

        // Titelbar zum Verschieben und Maximieren
        private void TitleBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // In the mini player a double click doesn't maximize, and the title bar only drags.
            // DragMove throws when the left button is no longer down, and that is ignored.
            if (_isMiniPlayer) { try { DragMove(); } catch { } return; }
            // A double click toggles maximize and skips DragMove.
            if (e.ClickCount == 2) { ToggleMaximizeRestore(); return; }
            try { DragMove(); } catch { }
        }

        private void MiniPlayerView_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dragging from the mini player's body works only while the mini layout is active.
            if (!_isMiniPlayer) return;
            try { DragMove(); } catch { }
        }

        private void MiniPlayerButton_Click(object sender, RoutedEventArgs e) { ToggleMiniPlayer(); }

        private void BurnTabButton_Click(object sender, RoutedEventArgs e) { ShowBurnView(); }

        private void ShowQueueMenu_Click(object sender, RoutedEventArgs e) { ShowQueueView(); }

        private void ToggleMiniPlayer()
        {
            if (_isMiniPlayer) { ExitMiniPlayer(); return; }
            EnterMiniPlayer();
        }

        // Mini-Player als kleines Fenster unten rechts (Bildschirmposition merken)
        private void EnterMiniPlayer()
        {
            // A second call while already mini does nothing, so the saved geometry is never
            // overwritten with the mini size.
            if (_isMiniPlayer) return;
            // The state is saved before leaving Maximized so it can be reapplied; Width, Height,
            // Left and Top below are then read after the switch to Normal.
            _normalWindowState = WindowState;
            if (WindowState == WindowState.Maximized) WindowState = WindowState.Normal;

            _normalWidth = Width;
            _normalHeight = Height;
            _normalLeft = Left;
            _normalTop = Top;
            _normalResizeMode = ResizeMode;
            _normalTopmost = Topmost;
            _normalMinWidth = MinWidth;
            _normalMinHeight = MinHeight;
            _normalMaxWidth = MaxWidth;
            _normalMaxHeight = MaxHeight;

            // The flag is set before the layout changes, so handlers such as
            // TitleBar_MouseLeftButtonDown already treat the window as mini.
            _isMiniPlayer = true;

            // Das volle Fenster komplett ausblenden, nichts zusaetzlich anlegen
            if (TopBarRow != null) TopBarRow.Height = new GridLength(0);
            // The top, menu and bottom rows collapse to zero height, and the content row takes all
            // the rest.
            if (MenuBarRow != null) MenuBarRow.Height = new GridLength(0);
            if (MainContentRow != null) MainContentRow.Height = new GridLength(1, GridUnitType.Star);
            if (BottomBarRow != null) BottomBarRow.Height = new GridLength(0);
            if (MiniPlayerView != null) MiniPlayerView.Visibility = Visibility.Visible;

            Width = 360;
            Height = 640;
            // Equal minimum and maximum sizes pin the window at 360 × 640.
            MinWidth = 360;
            MinHeight = 640;
            MaxWidth = 360;
            MaxHeight = 640;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;

            // UpdateLayout applies the new size now; the move to the bottom right waits until the
            // dispatcher is idle, after the size change has settled.
            UpdateLayout();
            Dispatcher.BeginInvoke((Action)PositionWindowBottomRight, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }


        private bool IsKnownLibraryFile(string path)
        {
            // A file counts when it matches any one of the four extension groups.
            return IsAudioFile(path) || IsVideoFile(path) || IsImageFile(path) || IsOtherMediaFile(path);
        }

        // Cover erst bei Bedarf laden (nicht waehrend des Bibliotheks-Scans).
        private void EnsureCoverLoaded(MediaItem item)
        {
            // Loads the cover synchronously on the calling thread, once per item; an item that
            // already has a cover is left as it is.
            if (item == null) return;
            if (item.CoverImage != null) return;
            item.CoverImage = GetCoverImage(item.FilePath);
        }

        /// <summary>
        /// Makes a MediaItem for an existing file, using cached metadata when both the cached
        /// last-write time and the cached size match. wasNew tells the caller that the tags were
        /// read from the file. It returns null for a missing file or any failure.
        /// </summary>
        private MediaItem BuildMediaItemFromCacheOrFile(string path, out bool wasNew)
        {
            // Set before the try so it has a value on every return path, including the exception
            // path.
            wasNew = false;
            try
            {
                var info = new FileInfo(path);
                if (!info.Exists) return null;

                // Ticks and length are the cache's validity check: touching or resizing the file
                // makes TryGet miss.
                long lastWriteTicks = info.LastWriteTimeUtc.Ticks;
                long fileSize = info.Length;

                string durationText, artist, album, genre, mediaType, title;
                if (!MetadataCache.TryGet(path, lastWriteTicks, fileSize,
                    out durationText, out artist, out album, out genre, out mediaType, out title))
                {
                    durationText = GetDurationText(path);
                    artist = GetArtistText(path);
                    album = GetAlbumText(path);
                    genre = GetGenreText(path);
                    mediaType = GetMediaType(path);
                    // A null title is passed so that Set keeps any title already cached for this
                    // path.
                    MetadataCache.Set(path, lastWriteTicks, fileSize, durationText, artist, album, genre, mediaType, null);
                    // wasNew becomes true only on a cache miss, after the fresh entry has been
                    // stored.
                    wasNew = true;
                }

                // Title is the file name without extension; CoverImage starts null and is loaded
                // later, on demand.
                return new MediaItem
                {
                    FilePath = path,
                    Title = Path.GetFileNameWithoutExtension(path),
                    FolderPath = Path.GetDirectoryName(path) ?? string.Empty,
                    DurationText = durationText,
                    MediaType = mediaType,
                    CoverImage = null,
                    Artist = artist,
                    Album = album,
                    Genre = genre
                };
            }
            catch
            {
                // An unreadable file yields no item instead of an exception.
                return null;
            }
        }

        // Metadaten-Cache je Datei (Aenderungszeit + Groesse), im AppData-Ordner gespeichert
        internal static class MetadataCache
        {
            /// <summary>
            /// Keeps per-path metadata in memory, keyed without regard to case, and reads or writes
            /// it as one text file. _loaded flips from 0 to 1 on the first EnsureLoaded and stays 1
            /// even when reading fails, so the file is read at most once per process.
            /// </summary>
            private static int _loaded;

            /// <summary>
            /// A ConcurrentDictionary lets other threads call TryGet and Set while Save enumerates
            /// the entries.
            /// </summary>
            private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Entry> _entries
                = new System.Collections.Concurrent.ConcurrentDictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// Lives in the per-user roaming application data folder.
            /// </summary>
            private static readonly string CacheDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EllaVan");
            private static readonly string CachePath = Path.Combine(CacheDir, "metadata_cache.tsv");

            /// <summary>
            /// One cached record; Title is empty for records read from eight-field lines.
            /// </summary>
            private class Entry
            {
                public long LastWriteTicks;
                public long FileSize;
                public string DurationText;
                public string Artist;
                public string Album;
                public string Genre;
                public string MediaType;
                public string Title;
            }

            // Entries read from the cache file by EnsureLoaded.
            public static int LoadedCount { get; private set; }

            public static void EnsureLoaded()
            {
                // CompareExchange lets only the first caller through, even when several threads
                // call at once. Later calls return at once, possibly while the first call is still
                // reading.
                if (Interlocked.CompareExchange(ref _loaded, 1, 0) != 0) return;
                try
                {
                    // A missing file is not an error; LoadedCount then stays 0.
                    if (!File.Exists(CachePath)) return;
                    // Format: Pfad | ticks | size | dur | artist | album | genre | mediaType | title
                    // (files written before the title field have eight fields)
                    var lines = File.ReadAllLines(CachePath);
                    foreach (var line in lines)
                    {
                        if (string.IsNullOrEmpty(line)) continue;
                        // Every text field is Base64, whose alphabet has no '|', so splitting on
                        // '|' can't cut a field; ticks and size are plain decimal numbers.
                        var parts = line.Split('|');
                        // Lines with any other field count are skipped.
                        if (parts.Length != 8 && parts.Length != 9) continue;
                        try
                        {
                            var path = Decode(parts[0]);
                            // A blank path and an undecodable path are both skipped, because
                            // Decode turns both into an empty string.
                            if (string.IsNullOrEmpty(path)) continue;
                            // A bad number makes long.Parse throw, which drops only this line.
                            var entry = new Entry
                            {
                                LastWriteTicks = long.Parse(parts[1]),
                                FileSize = long.Parse(parts[2]),
                                DurationText = Decode(parts[3]),
                                Artist = Decode(parts[4]),
                                Album = Decode(parts[5]),
                                Genre = Decode(parts[6]),
                                MediaType = Decode(parts[7]),
                                Title = parts.Length > 8 ? Decode(parts[8]) : ""
                            };
                            // A later line for the same path replaces an earlier one.
                            _entries[path] = entry;
                        }
                        catch { }
                    }
                    // Counted after the whole file is read, so it counts distinct paths, not
                    // lines.
                    LoadedCount = _entries.Count;
                }
                catch { }
            }

            /// <summary>
            /// Only Save takes this lock, so two saves can't write the file at the same time; Set
            /// and TryGet run without it.
            /// </summary>
            private static readonly object _saveSync = new object();

            /// <summary>
            /// Schreibt den gesamten Cache auf die Platte.
            /// </summary>
            public static void Save()
            {
                lock (_saveSync)
                {
                    try
                    {
                        Directory.CreateDirectory(CacheDir);
                        // Presized at roughly 256 characters per entry.
                        var sb = new System.Text.StringBuilder(_entries.Count * 256);
                        foreach (var kv in _entries)
                        {
                            // Always writes the nine-field form, so a file with eight-field lines
                            // is upgraded on the first save. Null and empty values are written as
                            // empty fields.
                            sb.Append(Encode(kv.Key)).Append('|')
                              .Append(kv.Value.LastWriteTicks).Append('|')
                              .Append(kv.Value.FileSize).Append('|')
                              .Append(Encode(kv.Value.DurationText)).Append('|')
                              .Append(Encode(kv.Value.Artist)).Append('|')
                              .Append(Encode(kv.Value.Album)).Append('|')
                              .Append(Encode(kv.Value.Genre)).Append('|')
                              .Append(Encode(kv.Value.MediaType)).Append('|')
                              .Append(Encode(kv.Value.Title))
                              .Append('\n');
                        }
                        // Errors while writing are ignored.
                        File.WriteAllText(CachePath, sb.ToString(), Encoding.UTF8);
                    }
                    catch { }
                }
            }

            public static bool TryGet(string path, long lastWriteTicks, long fileSize,
                out string durationText, out string artist, out string album, out string genre, out string mediaType,
                out string title)
            {
                Entry e;
                // On a miss, every out value is null.
                durationText = artist = album = genre = mediaType = title = null;
                // A hit needs the path in any case, the exact last-write ticks and the exact size.
                if (_entries.TryGetValue(path, out e) &&
                    e.LastWriteTicks == lastWriteTicks &&
                    e.FileSize == fileSize)
                {
                    durationText = e.DurationText;
                    artist = e.Artist;
                    album = e.Album;
                    genre = e.Genre;
                    mediaType = e.MediaType;
                    title = e.Title;
                    return true;
                }
                return false;
            }

            public static void Set(string path, long lastWriteTicks, long fileSize,
                string durationText, string artist, string album, string genre, string mediaType, string title)
            {
                // A null title keeps the title already cached for this path.
                Entry old;
                // Example: Set with a null title after an entry titled Intro keeps Intro; with no
                // earlier entry, the title becomes an empty string.
                if (title == null && _entries.TryGetValue(path, out old)) title = old.Title;
                // Null strings are stored as empty strings, so a hit from TryGet never returns
                // null fields.
                _entries[path] = new Entry
                {
                    LastWriteTicks = lastWriteTicks,
                    FileSize = fileSize,
                    DurationText = durationText ?? "",
                    Artist = artist ?? "",
                    Album = album ?? "",
                    Genre = genre ?? "",
                    MediaType = mediaType ?? "",
                    Title = title ?? ""
                };
            }

            public static void Invalidate(string path)
            {
                Entry e;
                // Removing a path that isn't cached does nothing.
                _entries.TryRemove(path, out e);
            }

            public static void Clear()
            {
                // Clears memory and deletes the file; a failed delete is ignored.
                _entries.Clear();
                try { if (File.Exists(CachePath)) File.Delete(CachePath); } catch { }
            }

            private static string Encode(string s)
            {
                // null and an empty string both become an empty field, so both read back as an
                // empty string.
                if (string.IsNullOrEmpty(s)) return "";
                // The text is turned into UTF-8 bytes and then into Base64; for example, Ab
                // becomes QWI=.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
            }

            private static string Decode(string s)
            {
                if (string.IsNullOrEmpty(s)) return "";
                // Text that isn't valid Base64 reads as empty instead of failing the line.
                try { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }
                catch { return ""; }
            }
        }

        // LRU-Bild-Cache: Dictionary + LinkedList unter einem gemeinsamen Lock.
        private sealed partial class LruImageCache
        {
            /// <summary>
            /// The map finds a key's list node directly, and the list runs from most to least
            /// recently used. Both are touched only under _lock.
            /// </summary>
            private readonly object _lock = new object();
            private readonly int _capacity;
            private readonly Dictionary<string, LinkedListNode<KeyValuePair<string, BitmapImage>>> _map;
            private readonly LinkedList<KeyValuePair<string, BitmapImage>> _order;

            public LruImageCache(int capacity)
            {
                _capacity = capacity;
                // Keys compare without regard to case; capacity only presizes the map here.
                _map = new Dictionary<string, LinkedListNode<KeyValuePair<string, BitmapImage>>>(capacity, StringComparer.OrdinalIgnoreCase);
                _order = new LinkedList<KeyValuePair<string, BitmapImage>>();
            }

            public bool TryGetValue(string key, out BitmapImage value)
            {
                lock (_lock)
                {
                    LinkedListNode<KeyValuePair<string, BitmapImage>> node;
                    if (_map.TryGetValue(key, out node))
                    {
                        // A hit moves the node to the front, marking it as the most recently used.
                        _order.Remove(node);
                        _order.AddFirst(node);
                        value = node.Value.Value;
                        return true;
                    }
                }
                // On a miss, value is set to null outside the lock.
                value = null;
                return false;
            }

            // Decoded covers are BGRA, four bytes a pixel; the budget of 64 MiB holds about
            // 180 large covers or 1,800 thumbnails.
            private readonly long _maxBytes = 64L * 1024 * 1024;
            private long _bytes;

            private static long SizeOf(BitmapImage image)
            {
                // Counts four bytes per pixel: a 300 × 300 cover is 360,000 bytes and a 96 × 96
                // thumbnail is 36,864 bytes, against a budget of 67,108,864 bytes.
                return (long)image.PixelWidth * image.PixelHeight * 4;
            }
        }

        private List<MediaItem> BuildVideosItems()
        {
            // The three type views filter on the MediaType string and sort by Title with the
            // default culture-aware comparer.
            return _libraryItems.Where(x => x.MediaType == "Video").OrderBy(x => x.Title).ToList();
        }

        private List<MediaItem> BuildPicturesItems()
        {
            return _libraryItems.Where(x => x.MediaType == "Bild").OrderBy(x => x.Title).ToList();
        }

        private List<MediaItem> BuildOtherMediaItems()
        {
            return _libraryItems.Where(x => x.MediaType == "Andere Medien").OrderBy(x => x.Title).ToList();
        }

        // Alle bekannten Medien rekursiv scannen
        private void ScanFolderForLibraryFiles(string folderPath)
        {
            // Blank and missing folders are ignored quietly.
            if (string.IsNullOrWhiteSpace(folderPath)) return;
            if (!Directory.Exists(folderPath)) return;

            try
            {
                // AttributesToSkip = 0 also returns hidden and system files, which the default
                // options skip; IgnoreInaccessible passes over subfolders that can't be read.
                var files = Directory.EnumerateFiles(folderPath, "*.*",
                    new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 });
                // The enumeration is lazy, so an exception can arrive in the middle of the loop;
                // files added before it stay in the library.
                foreach (var file in files)
                {
                    if (IsKnownLibraryFile(file))
                        AddFileIfMissing(file);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Ordner ohne Rechte; ignorieren (Unterordner überspringt IgnoreInaccessible)
            }
            catch (PathTooLongException)
            {
                // Zu lange Pfade ignorieren
            }
            catch
            {
            }
        }

        private void MediaPlayer_TimeChanged(object sender, MediaPlayerTimeChangedEventArgs e)
        {
            // LibVLC raises this off the UI thread, so the UI update is queued to the dispatcher.
            Dispatcher.BeginInvoke((Action)UpdateTimeUI);
        }

        private void ShowVideos_Click(object sender, RoutedEventArgs e)
        {
            // Each category button leaves any drill-in before switching the view.
            _drillKind = null;
            _currentLibraryView = LibraryCategoryView.Videos;
            RefreshCenterList();
        }

        private void ShowPictures_Click(object sender, RoutedEventArgs e)
        {
            _drillKind = null;
            _currentLibraryView = LibraryCategoryView.Pictures;
            RefreshCenterList();
        }

        private void ShowOtherMedia_Click(object sender, RoutedEventArgs e)
        {
            _drillKind = null;
            _currentLibraryView = LibraryCategoryView.OtherMedia;
            RefreshCenterList();
        }

        private void AddFiles_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = true,
                Filter =
                    "Media Files|*.mp3;*.flac;*.wav;*.m4a;*.aac;*.mp4;*.mkv;*.avi;*.mov;*.wmv;*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.webp;*.tif;*.tiff;*.m3u;*.m3u8;*.pls;*.cue;*.wpl|All Files|*.*"
            };

            // added counts only files that actually made _playlist grow, so files that
            // AddFileIfMissing leaves out are not counted.
            if (dlg.ShowDialog() == true)
            {
                int added = 0;
                foreach (var file in dlg.FileNames)
                {
                    // Playlist-Dateien syntaktisch importieren, nicht als Playlisteintrag hinzufuegen
                    var ext = Path.GetExtension(file);
                    // M3U and M3U8 files are expanded into their entries; other playlist types,
                    // such as .pls, are added as files themselves.
                    if (string.Equals(ext, ".m3u", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(ext, ".m3u8", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            foreach (var track in LoadM3u(file))
                            {
                                // Only entries with a known extension that exist on disk are
                                // added; an error while reading the list skips the rest of that
                                // list.
                                if (IsKnownLibraryFile(track) && File.Exists(track))
                                {
                                    int before = _playlist.Count;
                                    AddFileIfMissing(track);
                                    if (_playlist.Count > before) added++;
                                }
                            }
                        }
                        catch { }
                        continue;
                    }

                    // Example: of three picked files, if one leaves _playlist.Count unchanged, the
                    // status reads 2 Datei(en) hinzugefügt.
                    int beforeAdd = _playlist.Count;
                    AddFileIfMissing(file);
                    if (_playlist.Count > beforeAdd) added++;
                }

                // The refresh and the queue view come after all files, so the list is rebuilt
                // once.
                RefreshPlaylistUI();
                ShowQueueView();
                SetStatus(added + " Datei(en) hinzugefügt.");
            }
        }

        private void PlaylistList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Category rows open their drill-in. Pictures go to the preview without touching the
            // player, videos play and also open a preview, Andere Medien only get a status, and
            // everything else plays.
            var item = PlaylistList?.SelectedItem as MediaItem;
            if (item == null) return;
            if (item.IsCategoryItem) { OpenCategory(item); return; }

            if (item.MediaType == "Bild")
            {
                // The cover is loaded synchronously, so the small cover shows the picture at once.
                EnsureCoverLoaded(item);
                if (NowPlayingTitle != null) NowPlayingTitle.Text = item.Title;
                if (NowPlayingArtist != null) NowPlayingArtist.Text = "Bild";
                if (CoverImageLarge != null) CoverImageLarge.Source = null;
                if (CoverImageSmall != null) CoverImageSmall.Source = item.CoverImage;
                UpdateCoverPlaceholderGlyph(item.MediaType);
                UpdatePlayPauseIcon(false);
                OpenMediaPreview(item);
                return;
            }

            if (item.MediaType == "Video")
            {
                // The item's position in _libraryItems is passed as the play position, which
                // PlayIndex also uses to read the path from _playlist.
                int realIndex = _libraryItems.IndexOf(item);
                if (realIndex >= 0)
                    PlayIndex(realIndex);

                OpenMediaPreview(item);
                return;
            }

            if (item.MediaType == "Andere Medien")
            {
                SetStatus("Diese Datei ist nicht direkt abspielbar.");
                return;
            }

            int index = _libraryItems.IndexOf(item);
            if (index >= 0) PlayIndex(index);
        }

        /// <summary>
        /// Picks where Play should start, in this order: the current item if it is Audio or Video,
        /// then the queue's selection, then a playable playlist selection, then the first playable
        /// item. It returns -1 when the library has none.
        /// </summary>
        private int ResolvePreferredPlayableIndex()
        {
            if (_currentIndex >= 0 && _currentIndex < _libraryItems.Count)
            {
                var current = _libraryItems[_currentIndex];
                if (current.MediaType == "Audio" || current.MediaType == "Video")
                    return _currentIndex;
            }

            // The queue selection is not checked for its type.
            var selectedQueue = QueueList?.SelectedItem as MediaItem;
            if (selectedQueue != null)
            {
                int index = _libraryItems.IndexOf(selectedQueue);
                if (index >= 0) return index;
            }

            var selectedPlaylist = PlaylistList?.SelectedItem as MediaItem;
            if (selectedPlaylist != null && (selectedPlaylist.MediaType == "Audio" || selectedPlaylist.MediaType == "Video"))
            {
                int index = _libraryItems.IndexOf(selectedPlaylist);
                if (index >= 0) return index;
            }

            return _libraryItems.FindIndex(x => x.MediaType == "Audio" || x.MediaType == "Video");
        }

        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            if (_mediaPlayer == null) return;
            // Pauses only: SetPause(true) on a paused player leaves it paused.
            _mediaPlayer.SetPause(true);
            UpdatePlayPauseIcon(false);
            SetStatus("Wiedergabe pausiert.");
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            if (_mediaPlayer == null) return;
            // Stop keeps _currentIndex, so Next and Previous continue from the stopped item.
            _mediaPlayer.Stop();
            UpdatePlayPauseIcon(false);
            SetStatus("Wiedergabe gestoppt.");
        }

        /// <summary>
        /// Shows and plays the item at index, read as a position in both _playlist (for the path)
        /// and _libraryItems (for the metadata). Pictures only update the now-playing area, and
        /// Andere Medien only set a status; every other file is handed to the VLC thread.
        /// </summary>
        private void PlayIndex(int index)
        {
            if (_mediaPlayer == null)
            {
                SetStatus("MediaPlayer ist nicht initialisiert.");
                return;
            }

            // Out-of-range positions return before _currentIndex changes.
            if (index < 0 || index >= _playlist.Count) return;

            var path = _playlist[index];
            _currentIndex = index;

            MediaItem item = null;
            // item stays null when _libraryItems is shorter than _playlist; the labels then fall
            // back to the file name and Unbekannter Interpret.
            if (index >= 0 && index < _libraryItems.Count)
                item = _libraryItems[index];

            // Pictures never reach the player, so whatever is playing keeps playing.
            if (item != null && item.MediaType == "Bild")
            {
                if (NowPlayingTitle != null) NowPlayingTitle.Text = item.Title;
                if (NowPlayingArtist != null) NowPlayingArtist.Text = "Bild";
                if (CoverImageLarge != null) CoverImageLarge.Source = null;
                LoadNowPlayingCoverAsync(item);
                UpdateCoverPlaceholderGlyph(item.MediaType);
                UpdatePlayPauseIcon(false);
                SyncCurrentSelection();
                UpdateQueueUI();
                return;
            }

            // Andere Medien stop here with a status, and the player is left alone.
            if (item != null && item.MediaType == "Andere Medien")
            {
                SetStatus("Diese Datei ist nicht direkt abspielbar.");
                return;
            }

            SyncCurrentSelection();

            if (NowPlayingTitle != null) NowPlayingTitle.Text = item != null ? item.Title : Path.GetFileNameWithoutExtension(path);
            if (NowPlayingArtist != null) NowPlayingArtist.Text = item != null ? item.Artist : "Unbekannter Interpret";
            if (CoverImageLarge != null) CoverImageLarge.Source = null;
            LoadNowPlayingCoverAsync(item);
            UpdateCoverPlaceholderGlyph(item?.MediaType);

            // The check comes after the labels and cover are updated, so they show the missing
            // file while the message box is open.
            if (!File.Exists(path))
            {
                WpfMessageBox.Show("Datei nicht gefunden:\n" + path, "Fehler", WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
                return;
            }

            // The played track carries the marker that MediaPlayer_LengthChanged looks for.
            if (_playingItem != null) _playingItem.IsPlaying = false;
            // This runs only for files that exist, so a missing file leaves the previous IsPlaying
            // marker in place.
            _playingItem = item;
            if (item != null) item.IsPlaying = true;

            try
            {
                // Stop, new media and play run on the VLC thread; a newer request makes this one
                // a no-op.
                int request = Interlocked.Increment(ref _playRequest);
                _vlcQueue.Add(() =>
                {
                    // Example: two quick clicks queue jobs 1 and 2. When job 1 runs, _playRequest
                    // is already 2, so it returns, and only job 2 stops the player, swaps the
                    // media and plays.
                    if (request != Volatile.Read(ref _playRequest)) return;
                    try
                    {
                        // Stop comes before Dispose, so the player no longer uses the old Media
                        // when it is freed.
                        _mediaPlayer.Stop();

                        if (_currentMedia != null)
                        {
                            _currentMedia.Dispose();
                            _currentMedia = null;
                        }

                        _currentMedia = new Media(_libVlc, new Uri(path));
                        _mediaPlayer.Media = _currentMedia;
                        _mediaPlayer.Play();
                    }
                    catch (Exception ex)
                    {
                        // The job runs on the VLC thread, so the error box is sent to the UI
                        // thread.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            WpfMessageBox.Show(I18n.T("play_error", ex.Message), I18n.T("play_error_title"), WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
                            UpdatePlayPauseIcon(false);
                        }));
                    }
                });
                // Runs on the UI thread right after the job is queued, so it can run before the
                // new media starts.
                ApplyCurrentEqualizer();

                // VideoView muss an denselben MediaPlayer gebunden bleiben, sonst zeigt LibVLCSharp.WPF
                // das Bild manchmal nicht an, obwohl Audio/Video bereits spielt.
                if (VideoView != null) VideoView.MediaPlayer = _mediaPlayer;
                if (PlaybackVideoView != null) PlaybackVideoView.MediaPlayer = _mediaPlayer;

                // The icon switches at once, before the queued job has started playback.
                UpdatePlayPauseIcon(true);
                UpdateQueueUI();

                if (BurnStatus != null) BurnStatus.Text = "Wiedergabe gestartet: " + Path.GetFileName(path);
            }
            catch (Exception ex)
            {
                // Catches failures on the UI side of this method, such as queueing; errors inside
                // the job are reported by the job's own catch.
                WpfMessageBox.Show("Fehler beim Abspielen:\n\n" + ex.Message, "Wiedergabefehler", WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
                UpdatePlayPauseIcon(false);
            }
        }

        private void SyncCurrentSelection()
        {
            // Nothing is selected when there is no valid current position.
            if (_currentIndex < 0 || _currentIndex >= _libraryItems.Count) return;

            var current = _libraryItems[_currentIndex];
            if (PlaylistList != null)
            {
                PlaylistList.SelectedItem = current;
                PlaylistList.ScrollIntoView(current);
            }
            if (NowPlayingList != null)
            {
                NowPlayingList.SelectedItem = current;
                NowPlayingList.ScrollIntoView(current);
            }
            if (QueueList != null)
            {
                // QueueList is given only Audio and Video items to select.
                if (current.MediaType == "Audio" || current.MediaType == "Video")
                {
                    QueueList.SelectedItem = current;
                    QueueList.ScrollIntoView(current);
                }
            }
        }

        /// <summary>
        /// Returns the positions in _libraryItems of Audio and Video items, in ascending order;
        /// Next, Previous and shuffle all work on this list.
        /// </summary>
        private List<int> GetPlayableIndexes()
        {
            // Example: the types Audio, Bild, Video, Audio give the positions 0, 2, 3.
            return _libraryItems
                .Select((item, index) => new { item, index })
                .Where(x => x.item.MediaType == "Audio" || x.item.MediaType == "Video")
                .Select(x => x.index)
                .ToList();
        }

        private void PlayPrevious()
        {
            var indexes = GetPlayableIndexes();
            if (indexes.Count == 0) return;

            int currentIndex = _currentIndex;
            // When nothing is current, or the current item isn't playable, Previous starts at the
            // first playable item.
            if (currentIndex < 0 || !indexes.Contains(currentIndex))
            {
                PlayIndex(indexes[0]);
                return;
            }

            int currentIndexInList = indexes.IndexOf(currentIndex);
            int newIndex = currentIndexInList - 1;
            // Wraps around: from the first playable item, Previous goes to the last one.
            if (newIndex < 0) newIndex = indexes.Count - 1;
            PlayIndex(indexes[newIndex]);
        }

        /// <summary>
        /// Chooses the next position among playable items: the first one when nothing playable is
        /// current, the same one with repeat, the next in _shuffleOrder with shuffle, and otherwise
        /// the next in library order, wrapping at the end.
        /// </summary>
        private void PlayNext()
        {
            var indexes = GetPlayableIndexes();
            if (indexes.Count == 0) return;

            int currentIndex = _currentIndex;
            if (currentIndex < 0 || !indexes.Contains(currentIndex))
            {
                PlayIndex(indexes[0]);
                return;
            }

            // Repeat takes precedence over shuffle: Next replays the current item.
            if (_repeatEnabled)
            {
                PlayIndex(currentIndex);
                return;
            }

            if (_shuffleEnabled)
            {
                // Shuffle follows _shuffleOrder, the order that the queue shows.
                var order = (_shuffleOrder ?? indexes).Where(indexes.Contains).ToList();
                // Positions that are no longer playable are dropped from the shuffle order.
                // Example: with order 4, 0, 2 and current 0 the next is 2, and current 2 wraps to
                // 4. If current isn't in the order, IndexOf returns -1 and the first entry of the
                // order plays.
                int nextIndex = order.Count > 0 ? order[(order.IndexOf(currentIndex) + 1) % order.Count] : indexes[0];

                PlayIndex(nextIndex);
                return;
            }

            int currentInList = indexes.IndexOf(currentIndex);
            // Example: with playable positions 0, 2, 5 and current 5, Next wraps to 0.
            int nextInList = (currentInList + 1) % indexes.Count;
            PlayIndex(indexes[nextInList]);
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            PlayPrevious();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            PlayNext();
        }

        private void Shuffle_Click(object sender, RoutedEventArgs e)
        {
            // Each time shuffle is switched on, a fresh order is drawn by sorting the playable
            // positions on one random key each.
            _shuffleEnabled = !_shuffleEnabled;
            // Turning shuffle on draws one random order of the playable tracks; off clears it.
            _shuffleOrder = _shuffleEnabled ? GetPlayableIndexes().OrderBy(i => _random.Next()).ToList() : null;
            UpdateModeButtons();
            UpdateQueueUI();
        }

        private void Repeat_Click(object sender, RoutedEventArgs e)
        {
            // Repeat needs no other state; PlayNext reads the flag.
            _repeatEnabled = !_repeatEnabled;
            UpdateModeButtons();
        }

        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_mediaPlayer != null && VolumeSlider != null)
                _mediaPlayer.Volume = (int)VolumeSlider.Value;
        }

        private void SeekSlider_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Set on mouse down, so timer updates stop moving the thumb while the user drags it.
            _isDraggingSeek = true;
        }

        private void SeekSlider_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The seek is applied once, on release, not on every value change.
            _isDraggingSeek = false;
            ApplySeek();
        }

        private void SeekSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void ApplySeek()
        {
            if (_mediaPlayer == null || SeekSlider == null) return;
            long length = _mediaPlayer.Length;
            // Nothing is sought while the length is unknown (0 or less).
            if (length <= 0) return;

            // Example: with a length of 200,000 ms and the slider at 25 of a maximum of 100, the
            // player seeks to 50,000 ms.
            double ratio = SeekSlider.Value / SeekSlider.Maximum;
            long newTime = (long)(length * ratio);
            _mediaPlayer.Time = newTime;
        }

        /// <summary>
        /// Reads Length and Time from the player on each call and updates the slider and the time
        /// labels.
        /// </summary>
        private void UpdateTimeUI()
        {
            if (_mediaPlayer == null || SeekSlider == null) return;

            long length = _mediaPlayer.Length;
            long time = _mediaPlayer.Time;

            if (length > 0)
            {
                if (!_isDraggingSeek)
                {
                    // Clamping keeps the thumb in range when Time briefly passes Length. Example:
                    // 30,000 of 120,000 ms on a slider with maximum 100 puts the thumb at 25.
                    double ratio = Clamp((double)time / length, 0, 1);
                    SeekSlider.Value = ratio * SeekSlider.Maximum;
                }

                if (TimeText != null) TimeText.Text = FmtTime(time);
                if (BottomDurationText != null) BottomDurationText.Text = FmtTime(length);
            }
            else
            {
                if (TimeText != null) TimeText.Text = "00:00";
                if (BottomDurationText != null) BottomDurationText.Text = "00:00";
                // Without a length, the labels show 00:00 and the thumb resets, unless it is being
                // dragged.
                if (!_isDraggingSeek) SeekSlider.Value = 0;
            }
        }

        private static double Clamp(double value, double min, double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        private static string FmtTime(long ms)
        {
            // Negative times show as 00:00.
            if (ms < 0) ms = 0;
            var t = TimeSpan.FromMilliseconds(ms);
            // Hours appear only from one hour on: 75,000 ms shows as 01:15, and 3,725,000 ms shows
            // as 1:02:05.
            return t.Hours > 0 ? t.ToString(@"h\:mm\:ss") : t.ToString(@"mm\:ss");
        }

        // Brenner automatisch erkennen
        private void RescanRecorders_Click(object sender, RoutedEventArgs e)
        {
            ScanDiscRecorders();
        }

        /// <summary>
        /// Fills RecorderCombo with the optical drives that IMAPI2 reports and selects the first;
        /// the list is cleared first, so a rescan doesn't duplicate entries.
        /// </summary>
        private void ScanDiscRecorders()
        {
            if (RecorderCombo == null) return;
            RecorderCombo.Items.Clear();
            try
            {
                var master = new IMAPI2.MsftDiscMaster2();

                // IMAPI2 reports here whether the system supports it at all.
                if (!master.IsSupportedEnvironment)
                {
                    SetBurnStatus("IMAPI2 wird auf diesem System nicht unterstützt.");
                    return;
                }

                int count = master.Count;
                for (int i = 0; i < count; i++)
                {
                    string id = master[i];
                    var rec = new IMAPI2.MsftDiscRecorder2();
                    // Each recorder is opened by the unique ID that the disc master lists.
                    rec.InitializeDiscRecorder(id);

                    // The label joins the drive's mount paths with spaces; when there are none,
                    // ProductId is used, and after that Laufwerk plus the drive's number.
                    string label = string.Join(" ", (rec.VolumePathNames as System.Collections.Generic.IEnumerable<object>) ?? new object[0]);
                    if (string.IsNullOrWhiteSpace(label)) label = rec.ProductId ?? ("Laufwerk " + i);

                    RecorderCombo.Items.Add(new BurnDriveInfo { Id = id, DisplayName = label.Trim() });
                }

                if (RecorderCombo.Items.Count > 0)
                {
                    RecorderCombo.SelectedIndex = 0;
                    SetBurnStatus(RecorderCombo.Items.Count + " Brenner gefunden.");
                }
                else
                {
                    SetBurnStatus("Kein CD/DVD-Brenner gefunden.");
                }
            }
            catch (COMException ex)
            {
                // Only COM errors are turned into a status message.
                SetBurnStatus("Brenner-Scan fehlgeschlagen: " + ex.Message);
            }
        }

        private void OpenDiscTools_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks the main window until the disc tools close.
            new DiscToolsWindow { Owner = this }.ShowDialog();
        }

        private void SetBurnStatus(string text)
        {
            if (BurnStatus != null) BurnStatus.Text = text;
        }

        private void BurnAddTracks_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = true,
                Title = "Audio-Titel für CD auswählen",
                Filter = "Audio-Dateien|*.mp3;*.flac;*.wav;*.m4a;*.aac;*.wma;*.ogg|Alle Dateien|*.*"
            };
            if (dlg.ShowDialog() != true) return;

            // Files are appended in the order the dialog returns them, with no duplicate check.
            foreach (var f in dlg.FileNames)
                _burnTracks.Add(f);

            RefreshBurnTrackList();
        }

        private void BurnAddPlaylist_Click(object sender, RoutedEventArgs e)
        {
            // Only _playlist paths ending in one of _audioExtensions are taken, and paths already
            // on the burn list are skipped regardless of case.
            var audio = _playlist.Where(p => _audioExtensions.Any(ext => p.EndsWith(ext, StringComparison.OrdinalIgnoreCase))).ToList();
            if (audio.Count == 0)
            {
                SetBurnStatus("Keine Audiotitel in der aktuellen Playlist.");
                return;
            }

            foreach (var f in audio)
            {
                if (!_burnTracks.Contains(f, StringComparer.OrdinalIgnoreCase))
                    _burnTracks.Add(f);
            }

            RefreshBurnTrackList();
        }

        private void BurnRemoveTrack_Click(object sender, RoutedEventArgs e)
        {
            if (BurnTrackList == null || BurnTrackList.SelectedIndex < 0) return;
            // The list rows are built from _burnTracks in order, so the selected row index is also
            // the track's index.
            int idx = BurnTrackList.SelectedIndex;
            _burnTracks.RemoveAt(idx);
            RefreshBurnTrackList();
        }

        /// <summary>
        /// Rebuilds the list text with 1-based numbers and file names without extension.
        /// </summary>
        private void RefreshBurnTrackList()
        {
            if (BurnTrackList == null) return;
            BurnTrackList.Items.Clear();
            for (int i = 0; i < _burnTracks.Count; i++)
                BurnTrackList.Items.Add((i + 1) + ". " + Path.GetFileNameWithoutExtension(_burnTracks[i]));

            // Grobe Schaetzung: ca. 4 Min. pro Titel bei 80 Min. CD-Kapazitaet
            int minutes = _burnTracks.Count * 4;
            // The capacity is estimated, not measured, at four minutes per track: 5 tracks show
            // ca. 20 Min. / 80 Min., and 20 tracks fill the disc.
            if (BurnCapacityText != null)
                BurnCapacityText.Text = _burnTracks.Count + " Titel — ca. " + minutes + " Min. / 80 Min.";

            // The drop hint shows only while the list is empty.
            if (BurnDropHint != null)
                BurnDropHint.Visibility = _burnTracks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BurnClear_Click(object sender, RoutedEventArgs e)
        {
            // An empty list is left alone, and no status is shown.
            if (_burnTracks.Count == 0) return;
            _burnTracks.Clear();
            RefreshBurnTrackList();
            SetBurnStatus("Brennliste geleert.");
        }

        // Dateien, Ordner oder Playlist-Eintraege auf die Brennliste ziehen.
        private void BurnTrackList_DragOver(object sender, DragEventArgs e)
        {
            // string[] is what the playlist drag source puts on the data; FileDrop comes from the
            // shell and from other programs.
            bool ok = e.Data.GetDataPresent(typeof(string[])) || e.Data.GetDataPresent(DataFormats.FileDrop);
            e.Effects = ok ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Adds dropped audio files, and the audio files found in dropped folders, to the burn
        /// list, then reports how many were added and how many skipped.
        /// </summary>
        private void BurnTrackList_Drop(object sender, DragEventArgs e)
        {
            string[] paths = null;
            try
            {
                // The playlist's own format is tried before FileDrop.
                if (e.Data.GetDataPresent(typeof(string[])))
                    paths = e.Data.GetData(typeof(string[])) as string[];
                else if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            }
            catch { }

            if (paths == null || paths.Length == 0) return;

            int added = 0;
            int skipped = 0;
            foreach (var raw in paths)
            {
                if (string.IsNullOrWhiteSpace(raw)) continue;
                var path = raw;
                // An error on one path, such as an unreadable folder, stops only that path; files
                // already added from it stay on the list.
                try
                {
                    // A dropped file needs a lower-case match in _burnAudioExt and must not be
                    // listed yet; otherwise it counts as skipped.
                    if (File.Exists(path))
                    {
                        var ext = Path.GetExtension(path).ToLowerInvariant();
                        if (Array.IndexOf(_burnAudioExt, ext) < 0) { skipped++; continue; }
                        if (_burnTracks.Contains(path, StringComparer.OrdinalIgnoreCase)) { skipped++; continue; }
                        _burnTracks.Add(path);
                        added++;
                    }
                    else if (Directory.Exists(path))
                    {
                        // Folders are searched recursively; non-audio files inside them are passed
                        // over without being counted, and duplicates count as skipped.
                        foreach (var f in Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories))
                        {
                            var ext = Path.GetExtension(f).ToLowerInvariant();
                            if (Array.IndexOf(_burnAudioExt, ext) < 0) continue;
                            if (_burnTracks.Contains(f, StringComparer.OrdinalIgnoreCase)) { skipped++; continue; }
                            _burnTracks.Add(f);
                            added++;
                        }
                    }
                }
                catch { }
            }

            RefreshBurnTrackList();
            // Example: a folder with 3 new tracks and 1 already listed reports 3 hinzugefuegt, 1
            // uebersprungen.
            if (added > 0 || skipped > 0)
                SetBurnStatus(added + " hinzugefuegt" + (skipped > 0 ? ", " + skipped + " uebersprungen" : "") + ".");
            e.Handled = true;
        }

        // Playlist -> Datei ziehen: wir geben den File-Pfad(en) als String[] weiter
        private Point _playlistDragStart;

        private void PlaylistList_PreviewMouseLeftButtonDown_DragSource(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The position is taken relative to the window, the same reference the move handler
            // uses.
            _playlistDragStart = e.GetPosition(null);
        }

        private void PlaylistList_PreviewMouseMove_DragSource(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed) return;
            if (PlaylistList == null) return;

            var pos = e.GetPosition(null);
            var delta = _playlistDragStart - pos;
            // No drag starts until the pointer moves beyond the system drag distance on either
            // axis, so plain clicks still select.
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            // All selected rows that have a file path are dragged together.
            var selected = new List<string>();
            foreach (var obj in PlaylistList.SelectedItems)
            {
                var m = obj as MediaItem;
                if (m != null && !string.IsNullOrWhiteSpace(m.FilePath))
                    selected.Add(m.FilePath);
            }
            if (selected.Count == 0) return;

            try
            {
                // Packed under typeof(string[]), so BurnTrackList_Drop finds the paths.
                var data = new System.Windows.DataObject(typeof(string[]), selected.ToArray());
                // DoDragDrop returns only when the drag ends.
                DragDrop.DoDragDrop(PlaylistList, data, DragDropEffects.Copy);
            }
            catch { }
        }

        // Audio-Endungen, die auf die Brennliste uebernommen werden
        private static readonly string[] _burnAudioExt = { ".mp3", ".m4a", ".aac", ".wav", ".flac", ".ogg", ".wma", ".opus", ".aiff", ".aif", ".alac" };

        /// <summary>
        /// The normal file attribute value, for the attributes argument of SHCreateStreamOnFileEx.
        /// </summary>
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        /// <summary>
        /// PreserveSig = false makes a failing HRESULT throw instead of being returned; the stream
        /// comes back as the IMAPI2 IStream interface.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateStreamOnFileEx(string pszFile, uint grfMode, uint dwAttributes,
            bool fCreate, IntPtr pstmTemplate, [MarshalAs(UnmanagedType.Interface)] out IMAPI2.IStream ppstm);

        private void ApplyNavVisibilityFromSettings()
        {
            // Every navigation button defaults to visible when its setting is missing.
            SetVis(NavMusicButton, AppSettings.GetBool("NavMusic", true));
            SetVis(NavArtistsButton, AppSettings.GetBool("NavArtists", true));
            SetVis(NavAlbumsButton, AppSettings.GetBool("NavAlbums", true));
            SetVis(NavGenresButton, AppSettings.GetBool("NavGenres", true));
            SetVis(NavVideosButton, AppSettings.GetBool("NavVideos", true));
            SetVis(NavPicturesButton, AppSettings.GetBool("NavPictures", true));
            SetVis(NavOtherButton, AppSettings.GetBool("NavOther", true));
        }

        /// <summary>
        /// Wider than the library's image list: .heic and .heif are also accepted for files opened
        /// from outside.
        /// </summary>
        private static readonly string[] _externalImageExt =
        {
            ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".tiff", ".tif", ".heic", ".heif"
        };

        private static readonly string[] _externalVideoExt =
        {
            ".mp4", ".mkv", ".avi", ".mov", ".wmv", ".webm", ".m4v"
        };

        private static bool IsExternalImageOrVideo(string path)
        {
            // The extension is lower-cased first, so .JPG matches too.
            var ext = Path.GetExtension(path)?.ToLowerInvariant() ?? "";
            return _externalImageExt.Contains(ext) || _externalVideoExt.Contains(ext);
        }

        // Von aussen uebergebene Bild- oder Videodatei in der Vorschau oeffnen
        private void OpenExternalPreview(string filePath)
        {
            // Opens the file together with the other pictures and videos in its folder, sorted by
            // name, starting at this file; a blank or missing path does nothing.
            try
            {
                if (string.IsNullOrWhiteSpace(filePath)) return;
                if (!File.Exists(filePath)) return;

                // Wie Windows 11 Fotos-App — sortierte Geschwister-Dateien aus demselben
                // Ordner mitgeben, damit der Preview-Viewer zum vorigen / naechsten navigieren kann.
                List<string> siblings;
                int startIndex = 0;
                try
                {
                    var folder = Path.GetDirectoryName(filePath) ?? "";
                    if (Directory.Exists(folder))
                    {
                        siblings = Directory.GetFiles(folder)
                            .Where(IsExternalImageOrVideo)
                            .OrderBy(x => x, StringComparer.OrdinalIgnoreCase)
                            .ToList();
                        // If the file itself isn't in the list, for example because its extension
                        // isn't a preview type, it is shown alone.
                        startIndex = siblings.FindIndex(x => string.Equals(x, filePath, StringComparison.OrdinalIgnoreCase));
                        if (startIndex < 0) { siblings = new List<string> { filePath }; startIndex = 0; }
                    }
                    else
                    {
                        siblings = new List<string> { filePath };
                    }
                }
                catch
                {
                    // An error while listing the folder also falls back to showing the file alone.
                    siblings = new List<string> { filePath };
                    startIndex = 0;
                }

                // Vorhandenes Preview-Fenster wiederverwenden statt duplizieren.
                MediaPreviewWindow existing = null;
                // An open preview owned by this window is reused with the new list; a new one is
                // created only when there is none.
                foreach (Window win in OwnedWindows)
                {
                    var mw = win as MediaPreviewWindow;
                    if (mw != null) { existing = mw; break; }
                }
                if (existing != null)
                    existing.LoadList(siblings, startIndex);
                else
                    new MediaPreviewWindow(siblings, startIndex) { Owner = this }.Show();
            }
            catch { }
        }

        private void EnableMediaStreaming_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show("Medienstreaming wird später implementiert.", "Streamen");
        }

        // Vorschau fuer Bilder und Videos in eigenem Fenster
        private void OpenMediaPreview(MediaItem item)
        {
            // A missing item, a missing file, or a type other than Video and Bild each get a
            // message box instead of a preview.
            if (item == null || string.IsNullOrWhiteSpace(item.FilePath))
            {
                System.Windows.MessageBox.Show(
                    "Keine Mediendatei ausgewählt.",
                    "Hinweis",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information);
                return;
            }

            if (!File.Exists(item.FilePath))
            {
                System.Windows.MessageBox.Show(
                    "Datei nicht gefunden:\n" + item.FilePath,
                    "Fehler",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
                return;
            }

            bool isVideo = item.MediaType == "Video";
            bool isImage = item.MediaType == "Bild";
            if (!isVideo && !isImage)
            {
                System.Windows.MessageBox.Show(
                    "Vorschau ist nur für Bilder und Videos verfügbar.",
                    "Hinweis",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information);
                return;
            }

            // Vorschau nutzt die gleiche Mediensammlung wie die Player-Liste, damit
            // im Vorschaufenster vor- und zurueckgeblaettert werden kann.
            var siblings = _libraryItems
                .Where(x => x.MediaType == item.MediaType && !string.IsNullOrWhiteSpace(x.FilePath))
                .Select(x => x.FilePath)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            // The sibling list holds every library file of the same MediaType, in library order,
            // each path once; when it comes out empty, the item alone is shown.
            if (siblings.Count == 0)
                siblings = new List<string> { item.FilePath };

            // An item not found in the list starts the preview at the first entry.
            int startIndex = siblings.FindIndex(x => string.Equals(x, item.FilePath, StringComparison.OrdinalIgnoreCase));
            if (startIndex < 0) startIndex = 0;

            // Unlike OpenExternalPreview, each call opens a new preview window.
            new MediaPreviewWindow(siblings, startIndex) { Owner = this }.Show();
        }

        // Klick auf das "Now Playing"-Coverbild oeffnet die Vorschau
        private void CoverImageLarge_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The selected playlist row is used when it is a picture; otherwise the picture whose
            // title matches the now-playing title, ignoring case, is used.
            var item = GetSelectedPlaylistMediaItem();
            if (item == null || item.MediaType != "Bild")
            {
                // Fallback: Bild anhand des aktuell angezeigten Titels suchen
                item = _libraryItems.FirstOrDefault(x => x.MediaType == "Bild"
                    && string.Equals(x.Title, NowPlayingTitle?.Text, StringComparison.OrdinalIgnoreCase));
            }

            // A null item here makes OpenMediaPreview show its no-file message.
            OpenMediaPreview(item);
        }

        private void PlaybackVideoView_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The same lookup for video: the current playable item first, then a video whose title
            // matches the now-playing title.
            var item = GetCurrentPlayableMediaItem();
            if (item == null || item.MediaType != "Video")
            {
                item = _libraryItems.FirstOrDefault(x => x.MediaType == "Video"
                    && string.Equals(x.Title, NowPlayingTitle?.Text, StringComparison.OrdinalIgnoreCase));
            }

            OpenMediaPreview(item);
        }

    }
}
