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
using MediaColor = System.Windows.Media.Color;
using MediaImage = System.Windows.Controls.Image;
using MediaListView = System.Windows.Controls.ListView;
using MediaListViewItem = System.Windows.Controls.ListViewItem;
using MediaTextBox = System.Windows.Controls.TextBox;
using MediaSlider = System.Windows.Controls.Slider;
using MediaButton = System.Windows.Controls.Button;
using MediaTextBlock = System.Windows.Controls.TextBlock;
using MediaWindow = System.Windows.Window;
using WpfMessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using TextBlock = System.Windows.Controls.TextBlock;
using Window = System.Windows.Window;
using WpfMessageBoxButton = System.Windows.MessageBoxButton;
using WpfMessageBoxImage = System.Windows.MessageBoxImage;
using WpfMessageBoxResult = System.Windows.MessageBoxResult;

namespace EllaVan
{
    public partial class MainWindow : Window
    {
        // LRU-Cache (200 Eintraege) mit eigenem Lock.
        private static readonly LruImageCache _coverMemCache = new LruImageCache(CoverCacheCapacity);
        // Limitiert parallele Disk-Ladevorgaenge fuer Cover.
        private static readonly SemaphoreSlim _coverLoadGate = new SemaphoreSlim(2, 2);
        private const int CoverCacheCapacity = 200;

        private LibVLC _libVlc;
        private LibVLCSharp.Shared.MediaPlayer _mediaPlayer;
        private Media _currentMedia;
        private DispatcherTimer _uiTimer;
        private Equalizer _activeEqualizer;
        private bool _eqEnabled;

        private List<string> _playlist = new List<string>();
        private int _currentIndex = -1;
        private bool _isDraggingSeek;
        private readonly List<MediaItem> _libraryItems = new List<MediaItem>();

        // WICHTIG: Fast wie alter Code, Dateien aus mehreren Bibliotheken zusammenfuehren.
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

        // WICHTIG: Wie alter Code, Mini-Player als kleines Fenster unten rechts
        private double _normalWidth;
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

        private readonly Random _random = new Random();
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
        private MainWindow.LibraryCategoryView _currentLibraryView = MainWindow.LibraryCategoryView.Tracks;

        private const string SearchPlaceholder = "Suchen";

        // Platzhalter-Glyphen aus der Windows-Icon-Schrift (Segoe Fluent Icons)
        private class MediaItem : INotifyPropertyChanged
        {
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
            public bool IsCategoryItem { get; set; }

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

        private class BurnDriveInfo
        {
            public string Id { get; set; }
            public string DisplayName { get; set; }

            public override string ToString()
            {
                return DisplayName;
            }
        }

        // Einfache Schluessel/Wert-Einstellungen (Werte Base64-kodiert) im AppData-Ordner
        internal static class AppSettings
        {
            private static readonly string Dir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EllaVan");
            private static readonly string FilePath = Path.Combine(Dir, "settings.tsv");
            private static readonly Dictionary<string, string> _values =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            private static readonly object _sync = new object();
            private static bool _loaded;

            public static void EnsureLoaded()
            {
                lock (_sync)
                {
                    if (_loaded) return;
                    _loaded = true;
                    try
                    {
                        if (!File.Exists(FilePath)) return;
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            if (string.IsNullOrEmpty(line)) continue;
                            int sep = line.IndexOf('=');
                            if (sep <= 0) continue;
                            var key = line.Substring(0, sep);
                            var encoded = line.Substring(sep + 1);
                            try { _values[key] = Encoding.UTF8.GetString(Convert.FromBase64String(encoded)); }
                            catch { }
                        }
                    }
                    catch { }
                }
            }

            public static void Save()
            {
                lock (_sync)
                {
                    try
                    {
                        Directory.CreateDirectory(Dir);
                        var sb = new StringBuilder();
                        foreach (var kv in _values)
                        {
                            sb.Append(kv.Key).Append('=')
                              .Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Value ?? string.Empty)))
                              .Append('\n');
                        }
                        File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
                    }
                    catch { }
                }
            }

            public static string GetString(string key, string fallback)
            {
                EnsureLoaded();
                string value;
                return _values.TryGetValue(key, out value) ? value : fallback;
            }

            public static int GetInt(string key, int fallback)
            {
                var text = GetString(key, null);
                int value;
                if (text == null || !int.TryParse(text, out value)) return fallback;
                return value;
            }

            public static bool GetBool(string key, bool fallback)
            {
                var text = GetString(key, null);
                if (text == null) return fallback;
                return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            }

            public static List<string> GetStringList(string key)
            {
                var text = GetString(key, null);
                var list = new List<string>();
                if (string.IsNullOrEmpty(text)) return list;
                foreach (var part in text.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!string.IsNullOrWhiteSpace(part))
                        list.Add(part);
                }
                return list;
            }

            public static void Set(string key, string value)
            {
                EnsureLoaded();
                _values[key] = value ?? string.Empty;
            }

            public static void SetInt(string key, int value)
            {
                Set(key, value.ToString(CultureInfo.InvariantCulture));
            }

            public static void SetBool(string key, bool value)
            {
                Set(key, value ? "1" : "0");
            }

            public static void SetStringList(string key, IEnumerable<string> values)
            {
                Set(key, string.Join("|", values ?? new string[0]));
            }
        }

        public MainWindow()
        {
            InitializeComponent();

            // WICHTIG:ANIMATION - Fenster komplett unsichtbar und nicht klickbar
            WindowStartupLocation = WindowStartupLocation.Manual;
            this.Opacity = 0;
            this.IsHitTestVisible = false;

            try
            {
                string baseDir = System.AppContext.BaseDirectory;
                string vlcDir = System.IO.Path.Combine(baseDir, "libvlc", "win-x64");
                if (System.IO.Directory.Exists(vlcDir))
                    LibVLCSharp.Shared.Core.Initialize(vlcDir);
                else
                    LibVLCSharp.Shared.Core.Initialize();

                _libVlc = new LibVLC(
                    "--no-video-title-show",
                    "--no-snapshot-preview",
                    "--no-osd",
                    "--no-stats",
                    "--no-sub-autodetect-file",
                    "--quiet",
                    "--file-caching=300",
                    "--network-caching=500"
                );

                _mediaPlayer = new LibVLCSharp.Shared.MediaPlayer(_libVlc);
                if (VideoView != null) VideoView.MediaPlayer = _mediaPlayer;
                if (PlaybackVideoView != null) PlaybackVideoView.MediaPlayer = _mediaPlayer;

                _mediaPlayer.LengthChanged += MediaPlayer_LengthChanged;
                _mediaPlayer.EndReached += MediaPlayer_EndReached;
            }
            catch (Exception ex)
            {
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
            
            _uiTimer = new DispatcherTimer();
            _uiTimer.Interval = TimeSpan.FromMilliseconds(250);
            _uiTimer.Tick += UiTimer_Tick;
            _uiTimer.Start();

            AppSettings.EnsureLoaded();
            if (VolumeSlider != null) VolumeSlider.Value = AppSettings.GetInt("DefaultVolume", 80);
            ApplyNavVisibilityFromSettings();
            if (_mediaPlayer != null && VolumeSlider != null) _mediaPlayer.Volume = (int)VolumeSlider.Value;

            // Einmalige Reparatur: ein alter EQ von sehr frueher Version konnte das Audio stumm schalten.
            // Bootet einmal mit Equalizer AUS, danach bleibt es deaktiviert — der Benutzer aktiviert ihn manuell.
            if (!AppSettings.GetBool("EqRecoveryDone_v2", false))
            {
                AppSettings.SetBool("EqEnabled", false);
                AppSettings.SetBool("EqRecoveryDone_v2", true);
                AppSettings.Save();
            }

            _eqEnabled = AppSettings.GetBool("EqEnabled", false);
            if (_eqEnabled)
            {
                int presetIndex = AppSettings.GetInt("EqPreset", 0);
                try { _activeEqualizer = new Equalizer((uint)presetIndex); }
                catch { _activeEqualizer = null; _eqEnabled = false; }
            }
            try { _mediaPlayer?.UnsetEqualizer(); } catch { }

            if (BurnStatus != null) BurnStatus.Text = "Player bereit.";
            if (NowPlayingStatus != null) NowPlayingStatus.Text = "0 Elemente";
            ResetNowPlayingUi();
            UpdatePlayPauseIcon(false);
            UpdateModeButtons();
            UpdateMaximizeIcon();
            if (LibraryView != null) LibraryView.Visibility = Visibility.Visible;
            if (PlaybackView != null) PlaybackView.Visibility = Visibility.Collapsed;
            if (MiniPlayerView != null) MiniPlayerView.Visibility = Visibility.Collapsed;
            ShowQueueView();

            this.ContentRendered += MainWindow_ContentRendered;
        }

        private async void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            this.ContentRendered -= MainWindow_ContentRendered;

            TryOpenFromCommandLine();

            if (AppSettings.GetBool("AutoScan", true))
            {
                // Nicht blockierend — die Bibliothek laedt im Hintergrund ohne das Startup zu verzoegern.
                _ = ScanDefaultLibrariesAsync();
            }

            // Verzoegerung vor der Einblend-Animation.
            await Task.Delay(2000);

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
            try
            {
                var manifest = await AppUpdater.CheckForUpdateAsync();
                if (manifest == null) return;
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
            var manifest = await AppUpdater.FetchManifestAsync();
            if (manifest == null || string.IsNullOrWhiteSpace(manifest.Version))
            {
                System.Windows.MessageBox.Show(this,
                    "Konnte den Update-Server nicht erreichen. Bitte Internet-Verbindung prüfen und später erneut versuchen.",
                    "EllaVan – Update-Check", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                return;
            }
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

        private void ResetNowPlayingUi()
        {
            if (NowPlayingTitle != null) NowPlayingTitle.Text = "Kein Titel ausgewählt";
            if (NowPlayingArtist != null) NowPlayingArtist.Text = "Unbekannter Interpret";
            if (BottomDurationText != null) BottomDurationText.Text = "00:00";
            if (TimeText != null) TimeText.Text = "00:00";
            if (SeekSlider != null) SeekSlider.Value = 0;
            if (CoverImageLarge != null) CoverImageLarge.Source = null;
            if (CoverImageSmall != null) CoverImageSmall.Source = null;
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

        // WICHTIG: Fast wie alter Code, Titelbar zum Verschieben und Maximieren
        private void TitleBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_isMiniPlayer) { try { DragMove(); } catch { } return; }
            if (e.ClickCount == 2) { ToggleMaximizeRestore(); return; }
            try { DragMove(); } catch { }
        }

        private void MiniPlayerView_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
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

        // WICHTIG: Wie alter Code, Mini-Player als kleines Fenster unten rechts (Bildschirmposition merken)
        private void EnterMiniPlayer()
        {
            if (_isMiniPlayer) return;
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

            _isMiniPlayer = true;

            // WICHTIG: KOMPLETT das alte volle Fenster ausblenden, nichts zusaetzlich anlegen
            if (TopBarRow != null) TopBarRow.Height = new GridLength(0);
            if (MenuBarRow != null) MenuBarRow.Height = new GridLength(0);
            if (MainContentRow != null) MainContentRow.Height = new GridLength(1, GridUnitType.Star);
            if (BottomBarRow != null) BottomBarRow.Height = new GridLength(0);
            if (MiniPlayerView != null) MiniPlayerView.Visibility = Visibility.Visible;

            Width = 360;
            Height = 640;
            MinWidth = 360;
            MinHeight = 640;
            MaxWidth = 360;
            MaxHeight = 640;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;

            UpdateLayout();
            Dispatcher.BeginInvoke((Action)PositionWindowBottomRight, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        private void ExitMiniPlayer()
        {
            if (!_isMiniPlayer) return;
            _isMiniPlayer = false;

            if (MiniPlayerView != null) MiniPlayerView.Visibility = Visibility.Collapsed;

            // WICHTIG: Layout-Zeilen wiederherstellen (wie im XAML)
            if (TopBarRow != null) TopBarRow.Height = new GridLength(52);
            if (MenuBarRow != null) MenuBarRow.Height = new GridLength(36);
            if (MainContentRow != null) MainContentRow.Height = new GridLength(1, GridUnitType.Star);
            if (BottomBarRow != null) BottomBarRow.Height = new GridLength(170);

            MinWidth = _normalMinWidth;
            MinHeight = _normalMinHeight;
            MaxWidth = _normalMaxWidth;
            MaxHeight = _normalMaxHeight;
            ResizeMode = _normalResizeMode;

            Width = _normalWidth;
            Height = _normalHeight;
            Left = _normalLeft;
            Top = _normalTop;
            WindowState = _normalWindowState;
            Topmost = _normalTopmost;
        }

        private void PositionWindowBottomRight()
        {
            var work = SystemParameters.WorkArea;
            Left = work.Right - ActualWidth - 16;
            Top = work.Bottom - ActualHeight - 16;
        }

        private void ShowBurnView()
        {
            _isBurnView = true;
            if (BurnPanel != null) BurnPanel.Visibility = Visibility.Visible;
            if (QueuePanel != null) QueuePanel.Visibility = Visibility.Collapsed;
            if (BurnStatus != null && string.IsNullOrWhiteSpace(BurnStatus.Text)) BurnStatus.Text = "Bereit.";

            // Brenner automatisch suchen falls noch nicht geschehen
            if (RecorderCombo != null && RecorderCombo.Items.Count == 0)
                ScanDiscRecorders();

            RefreshBurnTrackList();
        }

        private void ShowQueueView()
        {
            _isBurnView = false;
            if (BurnPanel != null) BurnPanel.Visibility = Visibility.Collapsed;
            if (QueuePanel != null) QueuePanel.Visibility = Visibility.Visible;
            UpdateQueueUI();
        }

        // WICHTIG: Fast wie alter Code, Warteschlange nach jedem Wechsel synchron halten
        private void UpdateQueueUI()
        {
            var queueOnly = _libraryItems
                .Where(x => x.MediaType == "Audio" || x.MediaType == "Video")
                .ToList();

            if (QueueList != null)
            {
                QueueList.ItemsSource = null;
                QueueList.ItemsSource = queueOnly;
            }

            if (QueueStatusText != null)
            {
                if (_currentIndex >= 0 && _currentIndex < _libraryItems.Count)
                    QueueStatusText.Text = "Aktuell: " + _libraryItems[_currentIndex].Title;
                else
                    QueueStatusText.Text = queueOnly.Count + " Titel in der Warteschlange.";
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void KofiBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://ko-fi.com/example") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    this,
                    "Konnte den Browser nicht öffnen:\n" + ex.Message,
                    "Spenden",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
            }
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleMaximizeRestore();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ToggleMaximizeRestore()
        {
            if (_isMiniPlayer) return;
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            UpdateMaximizeIcon();
        }

        // WICHTIG: ALLE bekannten Medientypen aus mehreren Bibliotheken zusammenfuehren
        private bool HasExtension(string path, string[] extensions)
        {
            var ext = System.IO.Path.GetExtension(path);
            if (string.IsNullOrWhiteSpace(ext)) return false;
            return extensions.Contains(ext.ToLowerInvariant());
        }

        private bool IsAudioFile(string path) => HasExtension(path, _audioExtensions);
        private bool IsVideoFile(string path) => HasExtension(path, _videoExtensions);
        private bool IsImageFile(string path) => HasExtension(path, _imageExtensions);
        private bool IsOtherMediaFile(string path) => HasExtension(path, _otherMediaExtensions);

        private bool IsKnownLibraryFile(string path)
        {
            return IsAudioFile(path) || IsVideoFile(path) || IsImageFile(path) || IsOtherMediaFile(path);
        }

        private string GetMediaType(string path)
        {
            if (IsAudioFile(path)) return "Audio";
            if (IsVideoFile(path)) return "Video";
            if (IsImageFile(path)) return "Bild";
            if (IsOtherMediaFile(path)) return "Andere Medien";
            return "Medien";
        }

        // WICHTIG: Fast wie alter Code, Dauer aus Tags lesen
        private string GetDurationText(string path)
        {
            if (IsImageFile(path) || IsOtherMediaFile(path)) return "-";

            try
            {
                using (var file = TagLib.File.Create(path))
                {
                    var d = file.Properties.Duration;
                    if (d.TotalSeconds <= 0) return "-";
                    return d.Hours > 0 ? d.ToString(@"h\:mm\:ss") : d.ToString(@"mm\:ss");
                }
            }
            catch
            {
                return "-";
            }
        }

        private BitmapImage LoadBitmapFromFile(string path)
        {
            try
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                // Nur die Breite setzen, damit das Seitenverhaeltnis erhalten bleibt.
                bmp.DecodePixelWidth = 300;
                bmp.UriSource = new Uri(path);
                bmp.EndInit();
                bmp.Freeze();
                return bmp;
            }
            catch { return null; }
        }

        private BitmapImage GetCoverImage(string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return null;

                if (IsImageFile(path))
                    return LoadBitmapFromFile(path);

                using (var file = TagLib.File.Create(path))
                {
                    if (file?.Tag?.Pictures == null || file.Tag.Pictures.Length == 0) return null;
                    var data = file.Tag.Pictures[0]?.Data?.Data;
                    if (data == null || data.Length == 0) return null;

                    using (var ms = new MemoryStream(data))
                    {
                        var image = new BitmapImage();
                        image.BeginInit();
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        image.DecodePixelWidth = 300;
                        image.StreamSource = ms;
                        image.EndInit();
                        image.Freeze();
                        return image;
                    }
                }
            }
            catch { }

            return null;
        }

        // WICHTIG: Fast wie alter Code, Tags auslesen
        private string GetArtistText(string path)
        {
            if (IsImageFile(path)) return "Bild";
            if (IsVideoFile(path)) return "Video";
            if (IsOtherMediaFile(path)) return "Datei";

            try
            {
                using (var file = TagLib.File.Create(path))
                {
                    if (file.Tag.Performers != null && file.Tag.Performers.Length > 0)
                    {
                        var text = string.Join(", ", file.Tag.Performers);
                        if (!string.IsNullOrWhiteSpace(text)) return text;
                    }
                }
            }
            catch { }

            return "Unbekannter Interpret";
        }

        private string GetAlbumText(string path)
        {
            if (IsImageFile(path)) return "Bilder";
            if (IsVideoFile(path)) return "Videos";
            if (IsOtherMediaFile(path)) return "Andere Medien";

            try
            {
                using (var file = TagLib.File.Create(path))
                {
                    if (!string.IsNullOrWhiteSpace(file.Tag.Album)) return file.Tag.Album;
                }
            }
            catch { }

            return "Unbekanntes Album";
        }

        private string GetGenreText(string path)
        {
            if (IsImageFile(path)) return "Bild";
            if (IsVideoFile(path)) return "Video";
            if (IsOtherMediaFile(path)) return "Andere Medien";

            try
            {
                using (var file = TagLib.File.Create(path))
                {
                    if (file.Tag.Genres != null && file.Tag.Genres.Length > 0)
                    {
                        var text = string.Join(", ", file.Tag.Genres);
                        if (!string.IsNullOrWhiteSpace(text)) return text;
                    }
                }
            }
            catch { }

            return "Unbekanntes Genre";
        }

        // Cover erst bei Bedarf laden (nicht waehrend des Bibliotheks-Scans).
        private void EnsureCoverLoaded(MediaItem item)
        {
            if (item == null) return;
            if (item.CoverImage != null) return;
            item.CoverImage = GetCoverImage(item.FilePath);
        }

        // Baut die Bibliothekseintraege parallel aus dem Metadaten-Cache bzw. den Dateien neu auf.
        private void RebuildLibraryItems()
        {
            MetadataCache.EnsureLoaded();

            string currentPath = null;
            if (_currentIndex >= 0 && _currentIndex < _playlist.Count)
                currentPath = _playlist[_currentIndex];

            var paths = _playlist.ToArray();
            var built = new MediaItem[paths.Length];
            int newCount = 0;

            Parallel.For(0, paths.Length, i =>
            {
                bool wasNew;
                built[i] = BuildMediaItemFromCacheOrFile(paths[i], out wasNew);
                if (wasNew) Interlocked.Increment(ref newCount);
            });

            _libraryItems.Clear();
            foreach (var item in built)
            {
                if (item != null) _libraryItems.Add(item);
            }

            // Neu eingelesene Metadaten im Hintergrund sichern
            if (newCount > 0)
                Task.Run(() => MetadataCache.Save());

            if (!string.IsNullOrWhiteSpace(currentPath))
                _currentIndex = _playlist.FindIndex(x => string.Equals(x, currentPath, StringComparison.OrdinalIgnoreCase));
            else
                _currentIndex = -1;
        }

        private MediaItem BuildMediaItemFromCacheOrFile(string path, out bool wasNew)
        {
            wasNew = false;
            try
            {
                var info = new FileInfo(path);
                if (!info.Exists) return null;

                long lastWriteTicks = info.LastWriteTimeUtc.Ticks;
                long fileSize = info.Length;

                string durationText, artist, album, genre, mediaType;
                if (!MetadataCache.TryGet(path, lastWriteTicks, fileSize,
                    out durationText, out artist, out album, out genre, out mediaType))
                {
                    durationText = GetDurationText(path);
                    artist = GetArtistText(path);
                    album = GetAlbumText(path);
                    genre = GetGenreText(path);
                    mediaType = GetMediaType(path);
                    MetadataCache.Set(path, lastWriteTicks, fileSize, durationText, artist, album, genre, mediaType);
                    wasNew = true;
                }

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
                return null;
            }
        }

        // Metadaten-Cache je Datei (Aenderungszeit + Groesse), im AppData-Ordner gespeichert
        internal static class MetadataCache
        {
            private static int _loaded;

            private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Entry> _entries
                = new System.Collections.Concurrent.ConcurrentDictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

            private static readonly string CacheDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EllaVan");
            private static readonly string CachePath = Path.Combine(CacheDir, "metadata_cache.tsv");

            private class Entry
            {
                public long LastWriteTicks;
                public long FileSize;
                public string DurationText;
                public string Artist;
                public string Album;
                public string Genre;
                public string MediaType;
            }

            public static void EnsureLoaded()
            {
                if (Interlocked.CompareExchange(ref _loaded, 1, 0) != 0) return;
                try
                {
                    if (!File.Exists(CachePath)) return;
                    // Format: Pfad | ticks | size | dur | artist | album | genre | mediaType
                    var lines = File.ReadAllLines(CachePath);
                    foreach (var line in lines)
                    {
                        if (string.IsNullOrEmpty(line)) continue;
                        var parts = line.Split('|');
                        if (parts.Length != 8) continue;
                        try
                        {
                            var path = Decode(parts[0]);
                            if (string.IsNullOrEmpty(path)) continue;
                            var entry = new Entry
                            {
                                LastWriteTicks = long.Parse(parts[1]),
                                FileSize = long.Parse(parts[2]),
                                DurationText = Decode(parts[3]),
                                Artist = Decode(parts[4]),
                                Album = Decode(parts[5]),
                                Genre = Decode(parts[6]),
                                MediaType = Decode(parts[7])
                            };
                            _entries[path] = entry;
                        }
                        catch { }
                    }
                }
                catch { }
            }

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
                        var sb = new System.Text.StringBuilder(_entries.Count * 256);
                        foreach (var kv in _entries)
                        {
                            sb.Append(Encode(kv.Key)).Append('|')
                              .Append(kv.Value.LastWriteTicks).Append('|')
                              .Append(kv.Value.FileSize).Append('|')
                              .Append(Encode(kv.Value.DurationText)).Append('|')
                              .Append(Encode(kv.Value.Artist)).Append('|')
                              .Append(Encode(kv.Value.Album)).Append('|')
                              .Append(Encode(kv.Value.Genre)).Append('|')
                              .Append(Encode(kv.Value.MediaType))
                              .Append('\n');
                        }
                        File.WriteAllText(CachePath, sb.ToString(), Encoding.UTF8);
                    }
                    catch { }
                }
            }

            public static bool TryGet(string path, long lastWriteTicks, long fileSize,
                out string durationText, out string artist, out string album, out string genre, out string mediaType)
            {
                Entry e;
                durationText = artist = album = genre = mediaType = null;
                if (_entries.TryGetValue(path, out e) &&
                    e.LastWriteTicks == lastWriteTicks &&
                    e.FileSize == fileSize)
                {
                    durationText = e.DurationText;
                    artist = e.Artist;
                    album = e.Album;
                    genre = e.Genre;
                    mediaType = e.MediaType;
                    return true;
                }
                return false;
            }

            public static void Set(string path, long lastWriteTicks, long fileSize,
                string durationText, string artist, string album, string genre, string mediaType)
            {
                _entries[path] = new Entry
                {
                    LastWriteTicks = lastWriteTicks,
                    FileSize = fileSize,
                    DurationText = durationText ?? "",
                    Artist = artist ?? "",
                    Album = album ?? "",
                    Genre = genre ?? "",
                    MediaType = mediaType ?? ""
                };
            }

            public static void Invalidate(string path)
            {
                Entry e;
                _entries.TryRemove(path, out e);
            }

            public static void Clear()
            {
                _entries.Clear();
                try { if (File.Exists(CachePath)) File.Delete(CachePath); } catch { }
            }

            private static string Encode(string s)
            {
                if (string.IsNullOrEmpty(s)) return "";
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
            }

            private static string Decode(string s)
            {
                if (string.IsNullOrEmpty(s)) return "";
                try { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }
                catch { return ""; }
            }
        }

        // LRU-Bild-Cache: Dictionary + LinkedList unter einem gemeinsamen Lock.
        private sealed class LruImageCache
        {
            private readonly object _lock = new object();
            private readonly int _capacity;
            private readonly Dictionary<string, LinkedListNode<KeyValuePair<string, BitmapImage>>> _map;
            private readonly LinkedList<KeyValuePair<string, BitmapImage>> _order;

            public LruImageCache(int capacity)
            {
                _capacity = capacity;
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
                        _order.Remove(node);
                        _order.AddFirst(node);
                        value = node.Value.Value;
                        return true;
                    }
                }
                value = null;
                return false;
            }

            public BitmapImage this[string key]
            {
                set
                {
                    if (value == null) return;
                    lock (_lock)
                    {
                        LinkedListNode<KeyValuePair<string, BitmapImage>> existing;
                        if (_map.TryGetValue(key, out existing))
                        {
                            _order.Remove(existing);
                            _map.Remove(key);
                        }
                        var node = new LinkedListNode<KeyValuePair<string, BitmapImage>>(
                            new KeyValuePair<string, BitmapImage>(key, value));
                        _order.AddFirst(node);
                        _map[key] = node;

                        while (_map.Count > _capacity)
                        {
                            var last = _order.Last;
                            if (last == null) break;
                            _order.RemoveLast();
                            _map.Remove(last.Value.Key);
                        }
                    }
                }
            }
        }

        private void CoverImage_Loaded(object sender, RoutedEventArgs e)
        {
            TryLazyLoadCover(sender as MediaImage);
        }

        private void CoverImage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TryLazyLoadCover(sender as MediaImage);
        }

        private void TryLazyLoadCover(MediaImage img)
        {
            if (img == null) return;
            var item = img.DataContext as MediaItem;
            if (item == null || item.CoverImage != null) return;
            if (string.IsNullOrWhiteSpace(item.FilePath)) return;

            // Sofortiger Memory-Cache-Hit (kein I/O)
            BitmapImage cached;
            if (_coverMemCache.TryGetValue(item.FilePath, out cached))
            {
                item.CoverImage = cached;
                return;
            }

            string path = item.FilePath;
            Task.Run(async () =>
            {
                await _coverLoadGate.WaitAsync().ConfigureAwait(false);
                try
                {
                    var loaded = GetCoverImage(path);
                    if (loaded != null) _coverMemCache[path] = loaded;
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (item.CoverImage == null) item.CoverImage = loaded;
                    }));
                }
                finally
                {
                    _coverLoadGate.Release();
                }
            });
        }

        private List<MediaItem> BuildArtistItems()
        {
            return _libraryItems
                .Where(x => x.MediaType == "Audio")
                .GroupBy(x => string.IsNullOrWhiteSpace(x.Artist) ? "Unbekannter Interpret" : x.Artist)
                .OrderBy(g => g.Key)
                .Select(g => new MediaItem
                {
                    Title = g.Key,
                    Artist = g.Count() + " Titel",
                    FolderPath = string.Join(", ", g.Select(x => x.Album).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().Take(3)),
                    DurationText = g.Count().ToString(),
                    MediaType = "Interpret",
                    CoverImage = null,
                    IsCategoryItem = true
                })
                .ToList();
        }

        private List<MediaItem> BuildAlbumItems()
        {
            return _libraryItems
                .Where(x => x.MediaType == "Audio")
                .GroupBy(x => string.IsNullOrWhiteSpace(x.Album) ? "Unbekanntes Album" : x.Album)
                .OrderBy(g => g.Key)
                .Select(g => new MediaItem
                {
                    Title = g.Key,
                    Artist = g.Select(x => x.Artist).Where(a => !string.IsNullOrWhiteSpace(a)).FirstOrDefault() ?? "Unbekannter Interpret",
                    FolderPath = g.Select(x => x.Artist).Where(a => !string.IsNullOrWhiteSpace(a)).FirstOrDefault() ?? "Unbekannter Interpret",
                    DurationText = g.Count().ToString(),
                    MediaType = "Album",
                    CoverImage = null,
                    IsCategoryItem = true
                })
                .ToList();
        }

        private List<MediaItem> BuildGenreItems()
        {
            return _libraryItems
                .Where(x => x.MediaType == "Audio")
                .GroupBy(x => string.IsNullOrWhiteSpace(x.Genre) ? "Unbekanntes Genre" : x.Genre)
                .OrderBy(g => g.Key)
                .Select(g => new MediaItem
                {
                    Title = g.Key,
                    Artist = g.Select(x => x.Artist).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().Count() + " Interpreten",
                    FolderPath = g.Select(x => x.Artist).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().Count().ToString(),
                    DurationText = g.Count().ToString(),
                    MediaType = "Genre",
                    CoverImage = null,
                    IsCategoryItem = true
                })
                .ToList();
        }

        private List<MediaItem> BuildVideosItems()
        {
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

        private void RefreshCenterList()
        {
            // Ohne Header-Elemente nichts aktualisieren
            if (HeaderTitleText == null || HeaderPathText == null || HeaderLengthText == null || HeaderTypeText == null) return;

            switch (_currentLibraryView)
            {
                case LibraryCategoryView.Artists:
                    _displayItems = BuildArtistItems();
                    HeaderTitleText.Text = "Interpret";
                    HeaderPathText.Text = "Alben";
                    HeaderLengthText.Text = "Titel";
                    HeaderTypeText.Text = "Typ";
                    break;
                case LibraryCategoryView.Albums:
                    _displayItems = BuildAlbumItems();
                    HeaderTitleText.Text = "Album";
                    HeaderPathText.Text = "Interpret";
                    HeaderLengthText.Text = "Titel";
                    HeaderTypeText.Text = "Typ";
                    break;
                case LibraryCategoryView.Genres:
                    _displayItems = BuildGenreItems();
                    HeaderTitleText.Text = "Genre";
                    HeaderPathText.Text = "Interpreten";
                    HeaderLengthText.Text = "Titel";
                    HeaderTypeText.Text = "Typ";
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
                default:
                    _displayItems = _libraryItems.Where(x => x.MediaType == "Audio").OrderBy(x => x.Title).ToList();
                    HeaderTitleText.Text = "Titel";
                    HeaderPathText.Text = "Pfad";
                    HeaderLengthText.Text = "Länge";
                    HeaderTypeText.Text = "Typ";
                    break;
            }

            // Live-Suche: Eintraege entsprechend Suchfilter herausfiltern
            if (!string.IsNullOrEmpty(_searchFilter))
            {
                var needle = _searchFilter;
                _displayItems = _displayItems.Where(x => MatchesSearch(x, needle)).ToList();
            }

            if (PlaylistList != null)
            {
                PlaylistList.ItemsSource = null;
                PlaylistList.ItemsSource = _displayItems;
            }
        }

        private static bool MatchesSearch(MediaItem item, string needle)
        {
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
            return haystack.IndexOf(needle, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // WICHTIG: Keine Duplikate, Datei nur einmal hinzufuegen
        private void AddFileIfMissing(string file)
        {
            if (!_playlist.Any(p => string.Equals(p, file, StringComparison.OrdinalIgnoreCase)))
                _playlist.Add(file);
        }

        // WICHTIG: Fast wie alter Code, alle bekannten Medien rekursiv scannen
        private void ScanFolderForLibraryFiles(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath)) return;
            if (!Directory.Exists(folderPath)) return;

            try
            {
                var files = Directory.EnumerateFiles(folderPath, "*.*", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    if (IsKnownLibraryFile(file))
                        AddFileIfMissing(file);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Manche Unterordner haben keine Rechte; ignorieren
            }
            catch (PathTooLongException)
            {
                // Zu lange Pfade ignorieren
            }
            catch
            {
            }
        }

        private async Task ScanDefaultLibrariesAsync()
        {
            SetStatus("Bibliotheken werden durchsucht...");

            var folders = AppSettings.GetStringList("LibraryFolders");

            // WICHTIG: Fast wie alter Code, automatisch Bibliotheken von Medien, Videos und Bildern zusammenfuehren
            if (folders.Count == 0)
            {
                folders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
                folders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                folders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            }

            await Task.Run(() =>
            {
                foreach (var folder in folders)
                    ScanFolderForLibraryFiles(folder);

                RebuildLibraryItems();
            });

            RefreshCenterList();
            SyncNowPlayingList();
            UpdateQueueUI();
            SyncCurrentSelection();
            ShowQueueView();
            SetStatus("Bibliotheken geladen: " + _playlist.Count + " Datei(en) gefunden.");
        }

        private void MediaPlayer_LengthChanged(object sender, MediaPlayerLengthChangedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)UpdateTimeUI);
        }

        private void MediaPlayer_TimeChanged(object sender, MediaPlayerTimeChangedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)UpdateTimeUI);
        }

        private void MediaPlayer_EndReached(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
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
            _currentLibraryView = LibraryCategoryView.Tracks;
            RefreshCenterList();
        }

        private void ShowArtists_Click(object sender, RoutedEventArgs e)
        {
            _currentLibraryView = LibraryCategoryView.Artists;
            RefreshCenterList();
        }

        private void ShowAlbums_Click(object sender, RoutedEventArgs e)
        {
            _currentLibraryView = LibraryCategoryView.Albums;
            RefreshCenterList();
        }

        private void ShowGenres_Click(object sender, RoutedEventArgs e)
        {
            _currentLibraryView = LibraryCategoryView.Genres;
            RefreshCenterList();
        }

        private void ShowVideos_Click(object sender, RoutedEventArgs e)
        {
            _currentLibraryView = LibraryCategoryView.Videos;
            RefreshCenterList();
        }

        private void ShowPictures_Click(object sender, RoutedEventArgs e)
        {
            _currentLibraryView = LibraryCategoryView.Pictures;
            RefreshCenterList();
        }

        private void ShowOtherMedia_Click(object sender, RoutedEventArgs e)
        {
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

            if (dlg.ShowDialog() == true)
            {
                int added = 0;
                foreach (var file in dlg.FileNames)
                {
                    // WICHTIG: Playlist-Dateien syntaktisch importieren, nicht als Playlisteintrag hinzufuegen
                    var ext = Path.GetExtension(file);
                    if (string.Equals(ext, ".m3u", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(ext, ".m3u8", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            foreach (var track in LoadM3u(file))
                            {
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

                    int beforeAdd = _playlist.Count;
                    AddFileIfMissing(file);
                    if (_playlist.Count > beforeAdd) added++;
                }

                RefreshPlaylistUI();
                ShowQueueView();
                SetStatus(added + " Datei(en) hinzugefügt.");
            }
        }

        private void RefreshPlaylistUI()
        {
            RebuildLibraryItems();
            RefreshCenterList();
            SyncNowPlayingList();
            UpdateQueueUI();
            SyncCurrentSelection();
        }

        private void SyncNowPlayingList()
        {
            if (NowPlayingList != null)
            {
                NowPlayingList.ItemsSource = null;
                NowPlayingList.ItemsSource = _libraryItems
                    .Where(x => x.MediaType == "Audio" || x.MediaType == "Video")
                    .ToList();

                if (NowPlayingStatus != null)
                    NowPlayingStatus.Text = NowPlayingList.Items.Count + " Elemente";
            }
        }

        private void QueueList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = QueueList?.SelectedItem as MediaItem;
            if (item == null) return;

            int realIndex = _libraryItems.IndexOf(item);
            if (realIndex >= 0) PlayIndex(realIndex);
        }

        private void PlaylistList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = PlaylistList?.SelectedItem as MediaItem;
            if (item == null) return;
            if (item.IsCategoryItem) return;

            if (item.MediaType == "Bild")
            {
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

        private void NowPlayingList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = NowPlayingList?.SelectedItem as MediaItem;
            if (item == null) return;

            int index = _libraryItems.IndexOf(item);
            if (index >= 0) PlayIndex(index);
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            if (_libraryItems.Where(x => x.MediaType == "Audio" || x.MediaType == "Video").ToList().Count == 0)
            {
                SetStatus("Keine abspielbaren Dateien vorhanden.");
                return;
            }

            if (_mediaPlayer == null)
            {
                SetStatus("MediaPlayer ist nicht initialisiert.");
                return;
            }

            if (_mediaPlayer.IsPlaying)
            {
                _mediaPlayer.SetPause(true);
                UpdatePlayPauseIcon(false);
                SetStatus("Wiedergabe pausiert.");
                return;
            }

            if (_mediaPlayer.State == VLCState.Paused)
            {
                _mediaPlayer.SetPause(false);
                UpdatePlayPauseIcon(true);
                SetStatus("Wiedergabe fortgesetzt.");
                return;
            }

            int startIndex = ResolvePreferredPlayableIndex();
            if (startIndex < 0) return;
            PlayIndex(startIndex);
        }

        private int ResolvePreferredPlayableIndex()
        {
            if (_currentIndex >= 0 && _currentIndex < _libraryItems.Count)
            {
                var current = _libraryItems[_currentIndex];
                if (current.MediaType == "Audio" || current.MediaType == "Video")
                    return _currentIndex;
            }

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
            _mediaPlayer.SetPause(true);
            UpdatePlayPauseIcon(false);
            SetStatus("Wiedergabe pausiert.");
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            if (_mediaPlayer == null) return;
            _mediaPlayer.Stop();
            UpdatePlayPauseIcon(false);
            SetStatus("Wiedergabe gestoppt.");
        }

        private void PlayIndex(int index)
        {
            if (_mediaPlayer == null)
            {
                SetStatus("MediaPlayer ist nicht initialisiert.");
                return;
            }

            if (index < 0 || index >= _playlist.Count) return;

            var path = _playlist[index];
            _currentIndex = index;

            MediaItem item = null;
            if (index >= 0 && index < _libraryItems.Count)
                item = _libraryItems[index];

            if (item != null && item.MediaType == "Bild")
            {
                EnsureCoverLoaded(item);
                if (NowPlayingTitle != null) NowPlayingTitle.Text = item.Title;
                if (NowPlayingArtist != null) NowPlayingArtist.Text = "Bild";
                if (CoverImageLarge != null) CoverImageLarge.Source = null;
                if (CoverImageSmall != null) CoverImageSmall.Source = item.CoverImage;
                UpdateCoverPlaceholderGlyph(item.MediaType);
                UpdatePlayPauseIcon(false);
                SyncCurrentSelection();
                UpdateQueueUI();
                return;
            }

            if (item != null && item.MediaType == "Andere Medien")
            {
                SetStatus("Diese Datei ist nicht direkt abspielbar.");
                return;
            }

            SyncCurrentSelection();

            if (item != null)
                EnsureCoverLoaded(item);

            if (NowPlayingTitle != null) NowPlayingTitle.Text = item != null ? item.Title : Path.GetFileNameWithoutExtension(path);
            if (NowPlayingArtist != null) NowPlayingArtist.Text = item != null ? item.Artist : "Unbekannter Interpret";
            if (CoverImageLarge != null) CoverImageLarge.Source = null;
            if (CoverImageSmall != null) CoverImageSmall.Source = item?.CoverImage;
            UpdateCoverPlaceholderGlyph(item?.MediaType);

            if (!File.Exists(path))
            {
                WpfMessageBox.Show("Datei nicht gefunden:\n" + path, "Fehler", WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
                return;
            }

            try
            {
                _mediaPlayer.Stop();

                if (_currentMedia != null)
                {
                    _currentMedia.Dispose();
                    _currentMedia = null;
                }

                _currentMedia = new Media(_libVlc, new Uri(path));
                _mediaPlayer.Media = _currentMedia;
                _mediaPlayer.Play();
                ApplyCurrentEqualizer();

                // VideoView muss an denselben MediaPlayer gebunden bleiben, sonst zeigt LibVLCSharp.WPF
                // das Bild manchmal nicht an, obwohl Audio/Video bereits spielt.
                if (VideoView != null) VideoView.MediaPlayer = _mediaPlayer;
                if (PlaybackVideoView != null) PlaybackVideoView.MediaPlayer = _mediaPlayer;

                UpdatePlayPauseIcon(true);
                UpdateQueueUI();

                if (BurnStatus != null) BurnStatus.Text = "Wiedergabe gestartet: " + Path.GetFileName(path);
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show("Fehler beim Abspielen:\n\n" + ex.Message, "Wiedergabefehler", WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
                UpdatePlayPauseIcon(false);
            }
        }

        private void SyncCurrentSelection()
        {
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
                if (current.MediaType == "Audio" || current.MediaType == "Video")
                {
                    QueueList.SelectedItem = current;
                    QueueList.ScrollIntoView(current);
                }
            }
        }

        private List<int> GetPlayableIndexes()
        {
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
            if (currentIndex < 0 || !indexes.Contains(currentIndex))
            {
                PlayIndex(indexes[0]);
                return;
            }

            int currentIndexInList = indexes.IndexOf(currentIndex);
            int newIndex = currentIndexInList - 1;
            if (newIndex < 0) newIndex = indexes.Count - 1;
            PlayIndex(indexes[newIndex]);
        }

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

            if (_repeatEnabled)
            {
                PlayIndex(currentIndex);
                return;
            }

            if (_shuffleEnabled)
            {
                if (indexes.Count == 1)
                {
                    PlayIndex(indexes[0]);
                    return;
                }

                int randomIndex = currentIndex;
                while (randomIndex == currentIndex)
                {
                    randomIndex = indexes[_random.Next(0, indexes.Count)];
                }

                PlayIndex(randomIndex);
                return;
            }

            int currentInList = indexes.IndexOf(currentIndex);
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
            _shuffleEnabled = !_shuffleEnabled;
            UpdateModeButtons();
        }

        private void Repeat_Click(object sender, RoutedEventArgs e)
        {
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
            _isDraggingSeek = true;
        }

        private void SeekSlider_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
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
            if (length <= 0) return;

            double ratio = SeekSlider.Value / SeekSlider.Maximum;
            long newTime = (long)(length * ratio);
            _mediaPlayer.Time = newTime;
        }

        private void UpdateTimeUI()
        {
            if (_mediaPlayer == null || SeekSlider == null) return;

            long length = _mediaPlayer.Length;
            long time = _mediaPlayer.Time;

            if (length > 0)
            {
                if (!_isDraggingSeek)
                {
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
            if (ms < 0) ms = 0;
            var t = TimeSpan.FromMilliseconds(ms);
            return t.Hours > 0 ? t.ToString(@"h\:mm\:ss") : t.ToString(@"mm\:ss");
        }

        // WICHTIG: Fast wie alter Code, Brenner automatisch erkennen
        private void RescanRecorders_Click(object sender, RoutedEventArgs e)
        {
            ScanDiscRecorders();
        }

        private void ScanDiscRecorders()
        {
            if (RecorderCombo == null) return;
            RecorderCombo.Items.Clear();
            try
            {
                var master = (IMAPI2.MsftDiscMaster2)Activator.CreateInstance(
                    Marshal.GetTypeFromCLSID(new Guid("2735412E-7F64-5B0F-8F00-5D77AFBE261E")));

                if (!master.IsSupportedEnvironment)
                {
                    SetBurnStatus("IMAPI2 wird auf diesem System nicht unterstützt.");
                    return;
                }

                int count = master.Count;
                for (int i = 0; i < count; i++)
                {
                    string id = master[i];
                    var rec = (IMAPI2.MsftDiscRecorder2)Activator.CreateInstance(
                        Marshal.GetTypeFromCLSID(new Guid("2735412D-7F64-5B0F-8F00-5D77AFBE261E")));
                    rec.InitializeDiscRecorder(id);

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
                SetBurnStatus("Brenner-Scan fehlgeschlagen: " + ex.Message);
            }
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

            foreach (var f in dlg.FileNames)
                _burnTracks.Add(f);

            RefreshBurnTrackList();
        }

        private void BurnAddPlaylist_Click(object sender, RoutedEventArgs e)
        {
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
            int idx = BurnTrackList.SelectedIndex;
            _burnTracks.RemoveAt(idx);
            RefreshBurnTrackList();
        }

        private void RefreshBurnTrackList()
        {
            if (BurnTrackList == null) return;
            BurnTrackList.Items.Clear();
            for (int i = 0; i < _burnTracks.Count; i++)
                BurnTrackList.Items.Add((i + 1) + ". " + Path.GetFileNameWithoutExtension(_burnTracks[i]));

            // Grobe Schaetzung: ca. 4 Min. pro Titel bei 80 Min. CD-Kapazitaet
            int minutes = _burnTracks.Count * 4;
            if (BurnCapacityText != null)
                BurnCapacityText.Text = _burnTracks.Count + " Titel — ca. " + minutes + " Min. / 80 Min.";

            if (BurnDropHint != null)
                BurnDropHint.Visibility = _burnTracks.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BurnClear_Click(object sender, RoutedEventArgs e)
        {
            if (_burnTracks.Count == 0) return;
            _burnTracks.Clear();
            RefreshBurnTrackList();
            SetBurnStatus("Brennliste geleert.");
        }

        // WICHTIG: Dateien, Ordner oder Playlist-Eintraege auf die Brennliste ziehen.
        private void BurnTrackList_DragOver(object sender, DragEventArgs e)
        {
            bool ok = e.Data.GetDataPresent(typeof(string[])) || e.Data.GetDataPresent(DataFormats.FileDrop);
            e.Effects = ok ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void BurnTrackList_Drop(object sender, DragEventArgs e)
        {
            string[] paths = null;
            try
            {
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
                try
                {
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
            if (added > 0 || skipped > 0)
                SetBurnStatus(added + " hinzugefuegt" + (skipped > 0 ? ", " + skipped + " uebersprungen" : "") + ".");
            e.Handled = true;
        }

        // Playlist -> Datei ziehen: wir geben den File-Pfad(en) als String[] weiter
        private Point _playlistDragStart;

        private void PlaylistList_PreviewMouseLeftButtonDown_DragSource(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _playlistDragStart = e.GetPosition(null);
        }

        private void PlaylistList_PreviewMouseMove_DragSource(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed) return;
            if (PlaylistList == null) return;

            var pos = e.GetPosition(null);
            var delta = (Vector)(_playlistDragStart - pos);
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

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
                var data = new System.Windows.DataObject(typeof(string[]), selected.ToArray());
                DragDrop.DoDragDrop(PlaylistList, data, DragDropEffects.Copy);
            }
            catch { }
        }

        // Audio-Endungen, die auf die Brennliste uebernommen werden
        private static readonly string[] _burnAudioExt = { ".mp3", ".m4a", ".aac", ".wav", ".flac", ".ogg", ".wma", ".opus", ".aiff", ".aif", ".alac" };

        private async void BurnAudioCD_Click(object sender, RoutedEventArgs e)
        {
            if (_burnTracks.Count == 0)
            {
                SetBurnStatus("Bitte zuerst Titel hinzufügen.");
                return;
            }

            var driveInfo = RecorderCombo?.SelectedItem as BurnDriveInfo;
            if (driveInfo == null)
            {
                SetBurnStatus("Bitte einen Brenner auswählen.");
                return;
            }

            var confirm = WpfMessageBox.Show(
                $"Audio-CD mit {_burnTracks.Count} Titel(n) brennen?\n\nAlle Titel werden in das CD-Audio-Format (44100 Hz, 16 Bit, Stereo) konvertiert.\nBitte sicherstellen, dass ein leerer CD-Rohling eingelegt ist.",
                "Audio-CD brennen",
                WpfMessageBoxButton.OKCancel,
                WpfMessageBoxImage.Question);
            if (confirm != WpfMessageBoxResult.OK) return;

            BurnStartButton.IsEnabled = false;
            SetBurnStatus("Konvertiere Titel...");
            BurnProgress.Value = 0;

            string tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "EllaVan_Burn_" + Guid.NewGuid().ToString("N"));

            try
            {
                System.IO.Directory.CreateDirectory(tempDir);

                // Alle Tracks nach WAV konvertieren (via LibVLC)
                var wavFiles = new List<string>();
                for (int i = 0; i < _burnTracks.Count; i++)
                {
                    var src = _burnTracks[i];
                    var wavPath = System.IO.Path.Combine(tempDir, "track" + i.ToString("D2") + ".wav");

                    SetBurnStatus($"Konvertiere {i + 1}/{_burnTracks.Count}: {System.IO.Path.GetFileName(src)}");
                    BurnProgress.Value = (double)(i * 50) / _burnTracks.Count;

                    bool ok = await Task.Run(() => ConvertToWav(src, wavPath));
                    if (!ok)
                    {
                        SetBurnStatus("Konvertierung fehlgeschlagen: " + System.IO.Path.GetFileName(src));
                        return;
                    }
                    wavFiles.Add(wavPath);
                }

                SetBurnStatus("Brennvorgang wird gestartet...");
                BurnProgress.Value = 50;

                // IMAPI2 Brennen in einem Task
                await Task.Run(() => BurnTracksToDisc(driveInfo.Id, wavFiles));

                BurnProgress.Value = 100;
                SetBurnStatus("Audio-CD erfolgreich gebrannt!");
                WpfMessageBox.Show("Audio-CD wurde erfolgreich gebrannt!", "Fertig", WpfMessageBoxButton.OK, WpfMessageBoxImage.Information);
            }
            catch (COMException ex)
            {
                SetBurnStatus("Brennfehler: " + ex.Message);
                WpfMessageBox.Show("Brennvorgang fehlgeschlagen:\n" + ex.Message, "Fehler", WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                SetBurnStatus("Fehler: " + ex.Message);
                WpfMessageBox.Show("Fehler beim Brennen:\n" + ex.Message, "Fehler", WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
            }
            finally
            {
                BurnStartButton.IsEnabled = true;

                // Temp-Dateien aufräumen
                try
                {
                    if (System.IO.Directory.Exists(tempDir))
                        System.IO.Directory.Delete(tempDir, true);
                }
                catch { }
            }
        }

        // Konvertiert beliebige Audiodatei nach WAV (44100 Hz, 16 Bit, Stereo) via LibVLC-Transcode
        private bool ConvertToWav(string inputPath, string outputPath)
        {
            try
            {
                // Eigene LibVLC-Instanz mit Transcode-Ausgabe, synchron abgewartet
                using (var convertLibVlc = new LibVLCSharp.Shared.LibVLC(
                    "--no-video",
                    "--sout=#transcode{acodec=s16l,channels=2,samplerate=44100}:std{access=file,mux=wav,dst=" + outputPath.Replace("\\", "/") + "}",
                    "--no-sout-video"))
                using (var media = new LibVLCSharp.Shared.Media(convertLibVlc, inputPath, LibVLCSharp.Shared.FromType.FromPath))
                using (var player = new LibVLCSharp.Shared.MediaPlayer(media))
                {
                    var done = new System.Threading.ManualResetEventSlim(false);
                    player.EndReached += (s, ev) => done.Set();
                    player.EncounteredError += (s, ev) => done.Set();

                    player.Play();
                    done.Wait(TimeSpan.FromMinutes(10));

                    // Kurze Pause, damit der Writer die letzten Bytes schreiben kann
                    System.Threading.Thread.Sleep(500);
                }

                return System.IO.File.Exists(outputPath) && new System.IO.FileInfo(outputPath).Length > 44;
            }
            catch
            {
                return false;
            }
        }

        // Brennt WAV-Dateien als Audio-CD-Tracks über IMAPI2 MsftDiscFormat2TrackAtOnce
        private void BurnTracksToDisc(string recorderId, List<string> wavFiles)
        {
            var rec = (IMAPI2.MsftDiscRecorder2)Activator.CreateInstance(
                Marshal.GetTypeFromCLSID(new Guid("2735412D-7F64-5B0F-8F00-5D77AFBE261E")));
            rec.InitializeDiscRecorder(recorderId);
            rec.AcquireExclusiveAccess(false, "EllaVan");

            try
            {
                var track = (IMAPI2.MsftDiscFormat2TrackAtOnce)Activator.CreateInstance(
                    Marshal.GetTypeFromCLSID(new Guid("27354129-7F64-5B0F-8F00-5D77AFBE261E")));

                track.Recorder = rec;
                track.ClientName = "EllaVan";

                // Prüfen, ob das eingelegte Medium Audio-CD-Brennen unterstützt
                if (!track.IsCurrentMediaSupported(rec))
                    throw new InvalidOperationException("Der eingelegte Datenträger unterstützt kein Audio-CD-Brennen. Bitte einen leeren CD-R/CD-RW einlegen.");

                track.PrepareMedia();

                try
                {
                    for (int i = 0; i < wavFiles.Count; i++)
                    {
                        var stream = CreateImapiStream(wavFiles[i]);
                        this.Dispatcher.Invoke(() =>
                        {
                            SetBurnStatus("Brenne Track " + (i + 1) + "/" + wavFiles.Count + "...");
                            BurnProgress.Value = 50 + (double)((i + 1) * 50) / wavFiles.Count;
                        });
                        track.AddAudioTrack(stream);
                    }
                }
                finally
                {
                    track.ReleaseMedia();
                }
            }
            finally
            {
                rec.ReleaseExclusiveAccess();
            }
        }

        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        // Erstellt einen IMAPI2-kompatiblen COM-Stream aus einer WAV-Datei über Shell-API
        private static IMAPI2.IStream CreateImapiStream(string path)
        {
            IMAPI2.IStream stream;
            // STGM_READ
            SHCreateStreamOnFileEx(path, 0x00000000, FILE_ATTRIBUTE_NORMAL, false, IntPtr.Zero, out stream);
            return stream;
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateStreamOnFileEx(string pszFile, uint grfMode, uint dwAttributes,
            bool fCreate, IntPtr pstmTemplate, [MarshalAs(UnmanagedType.Interface)] out IMAPI2.IStream ppstm);

        // WICHTIG: Bibliotheksverwaltung ueber den Optionen-Dialog
        private void ManageLibraries_Click(object sender, RoutedEventArgs e)
        {
            OpenOptionsDialog();
        }

        private void ApplyMediaInfoChanges_Click(object sender, RoutedEventArgs e)
        {
            var item = GetSelectedPlaylistMediaItem() ?? GetCurrentPlayableMediaItem();
            if (item == null || string.IsNullOrWhiteSpace(item.FilePath))
            {
                WpfMessageBox.Show(
                    "Bitte zuerst einen Titel in der Liste auswählen.",
                    "Medieninformationen",
                    WpfMessageBoxButton.OK,
                    WpfMessageBoxImage.Information);
                return;
            }

            OpenMetadataEditor(item.FilePath);
        }

        // Oeffnet den Metadaten-Editor (wie alter Code, Menue "Bearbeiten" beim Dateieintrag)
        private void OpenMetadataEditor(string filePath)
        {
            var dlg = new MetadataEditorDialog(filePath)
            {
                Owner = this
            };
            dlg.ShowDialog();

            // Nach dem Speichern: Bibliothek neu aufbauen und Liste aktualisieren
            if (dlg.Saved)
            {
                RefreshPlaylistUI();
                SetStatus("Metadaten aktualisiert: " + Path.GetFileName(filePath));
            }
        }

        private void OpenOptionsDialog()
        {
            var dlg = new OptionsDialog
            {
                Owner = this
            };
            dlg.ShowDialog();

            if (dlg.SettingsChanged)
            {
                // Einstellungen anwenden (Lautstaerke, Navigation)
                int newVol = AppSettings.GetInt("DefaultVolume", 80);
                if (VolumeSlider != null) VolumeSlider.Value = newVol;
                ApplyNavVisibilityFromSettings();

                SetStatus("Einstellungen gespeichert.");
            }
        }

        private void ApplyNavVisibilityFromSettings()
        {
            SetVis(NavMusicButton, AppSettings.GetBool("NavMusic", true));
            SetVis(NavArtistsButton, AppSettings.GetBool("NavArtists", true));
            SetVis(NavAlbumsButton, AppSettings.GetBool("NavAlbums", true));
            SetVis(NavGenresButton, AppSettings.GetBool("NavGenres", true));
            SetVis(NavVideosButton, AppSettings.GetBool("NavVideos", true));
            SetVis(NavPicturesButton, AppSettings.GetBool("NavPictures", true));
            SetVis(NavOtherButton, AppSettings.GetBool("NavOther", true));
        }

        private static void SetVis(UIElement el, bool visible)
        {
            if (el == null) return;
            el.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ApplyCurrentEqualizer()
        {
            if (_mediaPlayer == null) return;
            try
            {
                if (_eqEnabled && _activeEqualizer != null)
                    _mediaPlayer.SetEqualizer(_activeEqualizer);
                else
                    _mediaPlayer.UnsetEqualizer();
            }
            catch { }
        }

        private void Equalizer_Click(object sender, RoutedEventArgs e)
        {
            if (_mediaPlayer == null)
            {
                WpfMessageBox.Show("Bitte zuerst einen Titel abspielen.", "Equalizer", WpfMessageBoxButton.OK, WpfMessageBoxImage.Information);
                return;
            }

            try
            {
                var dlg = new EqualizerDialog(_mediaPlayer, _activeEqualizer, _eqEnabled)
                {
                    Owner = this
                };
                dlg.ShowDialog();

                _activeEqualizer = dlg.ResultEqualizer;
                _eqEnabled = dlg.ResultEnabled;
                ApplyCurrentEqualizer();
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show("Equalizer konnte nicht geöffnet werden:\n" + ex.Message, "Fehler", WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
            }
        }

        private void PlaylistEditMetadata_Click(object sender, RoutedEventArgs e)
        {
            var item = GetSelectedPlaylistMediaItem();
            if (item == null || string.IsNullOrWhiteSpace(item.FilePath)) return;
            OpenMetadataEditor(item.FilePath);
        }

        private void SortByTitle_Click(object sender, RoutedEventArgs e)
        {
            _playlist = _playlist.OrderBy(p => Path.GetFileNameWithoutExtension(p)).ToList();
            RefreshPlaylistUI();
        }

        private void SortByFileName_Click(object sender, RoutedEventArgs e)
        {
            _playlist = _playlist.OrderBy(p => Path.GetFileName(p)).ToList();
            RefreshPlaylistUI();
        }

        private void SortByPath_Click(object sender, RoutedEventArgs e)
        {
            _playlist = _playlist.OrderBy(p => p).ToList();
            RefreshPlaylistUI();
        }

        private void CustomizeNavigation_Click(object sender, RoutedEventArgs e)
        {
            OpenOptionsDialog();
        }

        private void Options_Click(object sender, RoutedEventArgs e)
        {
            OpenOptionsDialog();
        }

        // WICHTIG: Fast wie alter Code, Startparameter direkt als Datei oeffnen
        private void TryOpenFromCommandLine()
        {
            try
            {
                var args = Environment.GetCommandLineArgs();
                if (args == null || args.Length < 2) return;

                var path = args[1];
                OpenFileExternally(path);
            }
            catch { }
        }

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
            var ext = Path.GetExtension(path)?.ToLowerInvariant() ?? "";
            return _externalImageExt.Contains(ext) || _externalVideoExt.Contains(ext);
        }

        // WICHTIG: Von aussen uebergebene Datei (z.B. Kommandozeile) in der Vorschau oeffnen
        public void OpenFileExternally(string filePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath)) return;
                if (!File.Exists(filePath)) return;

                // WICHTIG: Wie Windows 11 Fotos-App — sortierte Geschwister-Dateien aus demselben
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
                    siblings = new List<string> { filePath };
                    startIndex = 0;
                }

                // WICHTIG: Vorhandenes Preview-Fenster wiederverwenden statt duplizieren.
                MediaPreviewWindow existing = null;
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

        private void SetAsDefault_Click(object sender, RoutedEventArgs e)
        {
            // Programmatisch kann sich eine App seit Windows 10 nicht selbst als Standard festlegen.
            // Wir oeffnen stattdessen die Standard-Apps-Einstellungen, wo der Nutzer pro Dateityp waehlt.
            System.Windows.MessageBox.Show(
                "Windows oeffnet jetzt die Standard-Apps-Einstellungen.\n\n" +
                "Suche dort \"EllaVan\" oder waehle einen Dateityp (z.B. .jpg, .mp4) und stelle EllaVan als Standard ein.\n\n" +
                "Hinweis: Microsoft erlaubt Programmen seit Windows 10 nicht mehr, sich selbst als Standard festzulegen — das musst du manuell bestaetigen.",
                "Als Standard festlegen",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Information);

            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "ms-settings:defaultapps",
                    UseShellExecute = true
                });
            }
            catch
            {
                try { System.Diagnostics.Process.Start("control.exe", "/name Microsoft.DefaultPrograms"); }
                catch
                {
                    System.Windows.MessageBox.Show(
                        "Die Einstellungen konnten nicht geoeffnet werden. Bitte manuell ueber Windows-Einstellungen → Apps → Standard-Apps.",
                        "Fehler",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Warning);
                }
            }
        }

        private void EnableMediaStreaming_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show("Medienstreaming wird später implementiert.", "Streamen");
        }

        // WICHTIG: Fast wie alter Code, Wiedergabelisten anlegen, oeffnen und automatisch erstellen
        private void CreatePlaylist_Click(object sender, RoutedEventArgs e)
        {
            if (_playlist.Count == 0)
            {
                WpfMessageBox.Show(
                    "Die Bibliothek ist leer. Füge zuerst Dateien oder einen Ordner hinzu, bevor du eine Wiedergabeliste speicherst.",
                    "Wiedergabeliste erstellen",
                    WpfMessageBoxButton.OK,
                    WpfMessageBoxImage.Information);
                return;
            }

            var dir = GetPlaylistsDirectory();
            Directory.CreateDirectory(dir);

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Wiedergabeliste speichern",
                Filter = "M3U Wiedergabeliste (*.m3u8)|*.m3u8|M3U Wiedergabeliste (*.m3u)|*.m3u",
                DefaultExt = ".m3u8",
                InitialDirectory = dir,
                FileName = "Neue Wiedergabeliste.m3u8"
            };
            if (dlg.ShowDialog() != true) return;

            try
            {
                SaveM3u(dlg.FileName, _playlist);
                SetStatus("Wiedergabeliste gespeichert: " + Path.GetFileName(dlg.FileName));
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show("Wiedergabeliste konnte nicht gespeichert werden:\n" + ex.Message,
                    "Fehler", WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
            }
        }

        private void OpenPlaylist_Click(object sender, RoutedEventArgs e)
        {
            var dir = GetPlaylistsDirectory();
            Directory.CreateDirectory(dir);

            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Wiedergabeliste öffnen",
                Filter = "M3U Wiedergabeliste (*.m3u;*.m3u8)|*.m3u;*.m3u8|Alle Dateien|*.*",
                InitialDirectory = dir,
                Multiselect = false
            };
            if (dlg.ShowDialog() != true) return;

            try
            {
                var tracks = LoadM3u(dlg.FileName);
                int added = 0;
                foreach (var t in tracks)
                {
                    if (IsKnownLibraryFile(t) && File.Exists(t))
                    {
                        int before = _playlist.Count;
                        AddFileIfMissing(t);
                        if (_playlist.Count > before) added++;
                    }
                }

                RefreshPlaylistUI();
                ShowQueueView();
                SetStatus("Wiedergabeliste geladen: " + added + " neue Datei(en) aus " + Path.GetFileName(dlg.FileName));
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show("Wiedergabeliste konnte nicht geladen werden:\n" + ex.Message,
                    "Fehler", WpfMessageBoxButton.OK, WpfMessageBoxImage.Error);
            }
        }

        private void CreateAutoPlaylist_Click(object sender, RoutedEventArgs e)
        {
            var audio = _libraryItems
                .Where(x => x.MediaType == "Audio" && !string.IsNullOrWhiteSpace(x.FilePath))
                .Select(x => Tuple.Create(x.FilePath, x.Artist ?? string.Empty, x.Album ?? string.Empty, x.Genre ?? string.Empty))
                .ToList();

            if (audio.Count == 0)
            {
                WpfMessageBox.Show(
                    "Die Bibliothek enthält keine Audiotitel. Bitte zuerst Ordner scannen.",
                    "Automatische Wiedergabeliste",
                    WpfMessageBoxButton.OK,
                    WpfMessageBoxImage.Information);
                return;
            }

            new AutoPlaylistDialog(audio) { Owner = this }.ShowDialog();
        }

        private static string GetPlaylistsDirectory()
        {
            return System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "EllaVan",
                "Playlists");
        }

        private static void SaveM3u(string path, IEnumerable<string> files)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("#EXTM3U\n");
            foreach (var f in files)
            {
                if (string.IsNullOrWhiteSpace(f)) continue;
                sb.Append(f).Append('\n');
            }
            System.IO.File.WriteAllText(path, sb.ToString(), new System.Text.UTF8Encoding(false));
        }

        private static List<string> LoadM3u(string path)
        {
            var list = new List<string>();
            var dir = System.IO.Path.GetDirectoryName(path) ?? string.Empty;
            foreach (var raw in System.IO.File.ReadAllLines(path))
            {
                var line = (raw ?? string.Empty).Trim();
                if (string.IsNullOrEmpty(line)) continue;
                if (line.StartsWith("#")) continue;
                var file = line;
                if (!System.IO.Path.IsPathRooted(file))
                {
                    try { file = System.IO.Path.GetFullPath(System.IO.Path.Combine(dir, file)); }
                    catch { }
                }
                list.Add(file);
            }
            return list;
        }

        // Live-Suche im Title-Suchfeld, wie alter Code
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as MediaTextBox;
            if (tb == null) return;

            var text = tb.Text ?? string.Empty;
            if (string.Equals(text, SearchPlaceholder, StringComparison.Ordinal))
            {
                _searchFilter = string.Empty;
            }
            else
            {
                _searchFilter = text.Trim();
            }

            RefreshCenterList();
        }

        private void SearchBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as MediaTextBox;
            if (tb == null) return;
            if (string.Equals(tb.Text, SearchPlaceholder, StringComparison.Ordinal))
            {
                tb.Text = string.Empty;
                tb.Foreground = System.Windows.Media.Brushes.White;
            }
        }

        private void SearchBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as MediaTextBox;
            if (tb == null) return;
            if (string.IsNullOrWhiteSpace(tb.Text))
            {
                tb.Text = SearchPlaceholder;
                tb.Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(0x71, 0x71, 0x7A));
                _searchFilter = string.Empty;
                RefreshCenterList();
            }
        }

        private MediaItem GetSelectedPlaylistMediaItem()
        {
            return PlaylistList?.SelectedItem as MediaItem;
        }

        private MediaItem GetCurrentPlayableMediaItem()
        {
            if (_currentIndex >= 0 && _currentIndex < _libraryItems.Count)
                return _libraryItems[_currentIndex];

            var q = QueueList?.SelectedItem as MediaItem;
            if (q != null) return q;

            var p = PlaylistList?.SelectedItem as MediaItem;
            if (p != null) return p;

            var n = NowPlayingList?.SelectedItem as MediaItem;
            if (n != null) return n;

            return null;
        }

        // WICHTIG: Fast wie alter Code, Vorschau fuer Bilder und Videos in eigenem Fenster
        private void OpenMediaPreview(MediaItem item)
        {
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

            // WICHTIG: Vorschau nutzt die gleiche Mediensammlung wie die Player-Liste, damit
            // im Vorschaufenster vor- und zurueckgeblaettert werden kann.
            var siblings = _libraryItems
                .Where(x => x.MediaType == item.MediaType && !string.IsNullOrWhiteSpace(x.FilePath))
                .Select(x => x.FilePath)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (siblings.Count == 0)
                siblings = new List<string> { item.FilePath };

            int startIndex = siblings.FindIndex(x => string.Equals(x, item.FilePath, StringComparison.OrdinalIgnoreCase));
            if (startIndex < 0) startIndex = 0;

            new MediaPreviewWindow(siblings, startIndex) { Owner = this }.Show();
        }

        // Klick auf das "Now Playing"-Coverbild oeffnet die Vorschau wie im alten Player
        private void CoverImageLarge_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = GetSelectedPlaylistMediaItem();
            if (item == null || item.MediaType != "Bild")
            {
                // Fallback: Bild anhand des aktuell angezeigten Titels suchen
                item = _libraryItems.FirstOrDefault(x => x.MediaType == "Bild"
                    && string.Equals(x.Title, NowPlayingTitle?.Text, StringComparison.OrdinalIgnoreCase));
            }

            OpenMediaPreview(item);
        }

        private void PlaybackVideoView_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = GetCurrentPlayableMediaItem();
            if (item == null || item.MediaType != "Video")
            {
                item = _libraryItems.FirstOrDefault(x => x.MediaType == "Video"
                    && string.Equals(x.Title, NowPlayingTitle?.Text, StringComparison.OrdinalIgnoreCase));
            }

            OpenMediaPreview(item);
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            UpdateMaximizeIcon();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            try
            {
                if (_uiTimer != null) _uiTimer.Stop();

                if (_mediaPlayer != null)
                {
                    _mediaPlayer.Stop();
                    _mediaPlayer.Dispose();
                }

                if (_currentMedia != null)
                {
                    _currentMedia.Dispose();
                    _currentMedia = null;
                }

                if (_libVlc != null)
                    _libVlc.Dispose();
            }
            catch
            {
            }

            Environment.Exit(0);
        }
    }
}
