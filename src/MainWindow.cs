/*
 * Holds helper types nested in MainWindow, along with the application's update flow. AppUpdater
 * fetches a JSON manifest and accepts it only if its installer link is an HTTPS address on one of
 * two fixed hosts. It then compares versions, downloads the installer to the temp folder and
 * starts it. PromptAndUpdateAsync picks between an optional task dialog and MandatoryUpdateWindow,
 * using MandatoryUpdate's per-version try counter kept in AppSettings. It shuts the application
 * down after an installer starts or the mandatory window closes, and does nothing while the owner
 * window reports a burn in progress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LibVLCSharp.Shared;
using Microsoft.Win32;
using Forms = System.Windows.Forms;

using Border = System.Windows.Controls.Border;
using TextBox = System.Windows.Controls.TextBox;
using Brushes = System.Windows.Media.Brushes;

namespace EllaVan
{
    public partial class MainWindow
    {
        private struct FoundFile
        {
            public string Path;
            public long Ticks;
            public long Size;
        }

        // Keeps the most recently set bitmaps, evicting the oldest once the byte budget is exceeded.
        private sealed partial class LruImageCache
        {
            public BitmapImage this[string key]
            {
                set
                {
                    // A null bitmap is ignored, so assigning null neither stores nor removes an
                    // entry.
                    if (value == null) return;
                    lock (_lock)
                    {
                        LinkedListNode<KeyValuePair<string, BitmapImage>> old;
                        // Replacing a key first unlinks its node and subtracts its size, so _bytes
                        // counts each key once.
                        if (_map.TryGetValue(key, out old))
                        {
                            _order.Remove(old);
                            _map.Remove(key);
                            _bytes -= SizeOf(old.Value.Value);
                        }
                        var node = new LinkedListNode<KeyValuePair<string, BitmapImage>>(new KeyValuePair<string, BitmapImage>(key, value));
                        _order.AddFirst(node);
                        _map[key] = node;
                        _bytes += SizeOf(value);

                        // Evicts from the tail, oldest first, until within budget, but always
                        // keeps one entry, so a single bitmap over _maxBytes stays cached alone.
                        // Example with a 10 MB budget: 4 MB and 4 MB held, adding 5 MB gives 13 MB
                        // and evicts the older 4 MB, leaving 9 MB.
                        while (_bytes > _maxBytes && _map.Count > 1)
                        {
                            var last = _order.Last;
                            if (last == null) break;
                            _order.RemoveLast();
                            _map.Remove(last.Value.Key);
                            _bytes -= SizeOf(last.Value.Value);
                        }
                    }
                }
            }
        }

        // VLC pipeline.
        internal sealed class VlcEngine
        {
            public LibVLC Lib;
            public LibVLCSharp.Shared.MediaPlayer Player;
        }

        // TagLib reads tags from an abstract file; this one serves them from an already open stream.
        private sealed class StreamFileAbstraction : TagLib.File.IFileAbstraction
        {
            private readonly Stream _stream;

            public StreamFileAbstraction(string name, Stream stream)
            {
                Name = name;
                _stream = stream;
            }

            public string Name { get; private set; }
            /// <summary>
            /// Reads and writes share the one stream, and CloseStream does nothing, so the stream
            /// stays open after TagLib finishes and whoever passed it in must dispose it.
            /// </summary>
            public Stream ReadStream { get { return _stream; } }
            public Stream WriteStream { get { return _stream; } }
            public void CloseStream(Stream stream) { }
        }

        // A burn drive; ToString returns its display name.
        private class BurnDriveInfo
        {
            public string Id { get; set; }
            public string DisplayName { get; set; }
            public override string ToString() { return DisplayName; }
        }
    }

    // Mandatory-update gate: required while the installer for this version has been started
    // fewer than three times.
    internal static class MandatoryUpdate
    {
        private const int MaxTries = 3;

        /// <summary>
        /// False without a manifest or when its version is not newer than the running one. A stored
        /// version different from the manifest's makes it required whatever the count; otherwise it
        /// stays required while the count is under MaxTries. Example: stored 2.1.0 with 2 tries and
        /// manifest 2.1.0 gives 2 &lt; 3, so it is required. After a third start the count is 3 and
        /// the optional dialog is used instead. A missing or non-numeric count reads as 0.
        /// </summary>
        public static bool IsRequired(AppUpdater.Manifest m, Func<string, string> get)
        {
            if (m == null || !AppUpdater.IsNewer(m.Version, AppUpdater.CurrentVersion())) return false;
            int n; int.TryParse(get("ForcedUpdateTries") ?? "0", out n);
            if (get("ForcedUpdateVersion") != m.Version) return true; // new version pushed = fresh note
            return n < MaxTries;
        }

        // Non-dismissible dialog. The try counter is bumped when the installer is started.
        public static void ShowWindow(string appName, AppUpdater.Manifest m, bool dark,
                                      Func<string, string> get, Action<string, string> set)
        {
            // The callback resets the count to 0 when the stored version differs, then stores the
            // manifest version and count + 1. For example, stored 2.0.0 with 3 tries and manifest
            // 2.1.0 writes 2.1.0 and 1. ShowDialog blocks until the window closes.
            var w = new MandatoryUpdateWindow(appName, m, dark,
                () =>
                {
                    int tries; int.TryParse(get("ForcedUpdateTries") ?? "0", out tries);
                    int n = (get("ForcedUpdateVersion") == m.Version) ? tries : 0;
                    set("ForcedUpdateVersion", m.Version);
                    set("ForcedUpdateTries", (n + 1).ToString());
                });
            w.ShowDialog();
        }
    }

    /// <summary>
    /// Modal window built entirely in code. It writes no settings itself; it only calls countTry
    /// once an installer is about to start.
    /// </summary>
    internal sealed class MandatoryUpdateWindow : Window
    {
        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int value, int size);

        private readonly AppUpdater.Manifest _m;
        private readonly Action _countTry;
        private readonly TextBlock _status;
        private readonly Button _now;
        private bool _busy;

        public MandatoryUpdateWindow(string appName, AppUpdater.Manifest m, bool dark, Action countTry)
        {
            _m = m; _countTry = countTry;
            var bg     = new SolidColorBrush(dark ? Color.FromRgb(0x17, 0x18, 0x1F) : Color.FromRgb(0xF7, 0xF7, 0xFB));
            var fg     = new SolidColorBrush(dark ? Color.FromRgb(0xEE, 0xF0, 0xF6) : Color.FromRgb(0x1F, 0x23, 0x30));
            var fgDim  = new SolidColorBrush(dark ? Color.FromRgb(0xA1, 0xA1, 0xAA) : Color.FromRgb(0x66, 0x63, 0x7A));
            var border = new SolidColorBrush(dark ? Color.FromRgb(0x3A, 0x3C, 0x4A) : Color.FromRgb(0xD0, 0xD2, 0xDC));
            var accent = new SolidColorBrush(Color.FromRgb(0x5B, 0x6B, 0xF5));

            Title = appName + " – " + I18n.T("upd_required");
            Width = 560; SizeToContent = SizeToContent.Height; ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = bg; Foreground = fg; FontFamily = new FontFamily("Segoe UI");
            Topmost = true;                       // one-off force above a maximized app window
            // After activation Topmost is cleared again, so the window is not pinned above other
            // windows afterwards.
            Loaded += (s, e) => { Activate(); Topmost = false; };
            SourceInitialized += (s, e) =>
            {
                int chrome = dark ? 1 : 0;
                // Passes 1 when dark and 0 when light for the native handle, which exists only
                // from SourceInitialized on; any failure leaves the default frame.
                try { DwmSetWindowAttribute(new WindowInteropHelper(this).Handle, 20, ref chrome, sizeof(int)); } catch { }
            };

            var root = new StackPanel { Margin = new Thickness(26, 22, 26, 20) };
            // Appends a wrapping TextBlock to root and returns it, so a block such as _status can
            // be updated later.
            Func<string, double, FontWeight, Brush, double, TextBlock> add = (text, size, weight, brush, top) =>
            {
                var tb = new TextBlock { Text = text, FontSize = size, FontWeight = weight, Foreground = brush,
                                         TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, top, 0, 0) };
                root.Children.Add(tb);
                return tb;
            };
            add(I18n.T("upd_required"), 21, FontWeights.Bold, accent, 0);
            add(I18n.T("upd_available", m.Version) + "  (" + I18n.T("upd_installed", AppUpdater.CurrentVersion()) + ")",
                14, FontWeights.SemiBold, fg, 8);
            add(I18n.T("upd_required_text"), 14, FontWeights.Normal, fg, 8);
            // Notes are flattened to one line, and text longer than 260 characters is cut to 257
            // plus " …", so 300 characters become 259; empty notes add no block.
            string notes = (m.NotesFor(I18n.Lang) ?? "").Replace("\n", " ").Trim();
            if (notes.Length > 260) notes = notes.Substring(0, 257) + " …";
            if (notes.Length > 0) add(notes, 12.5, FontWeights.Normal, fgDim, 10);
            _status = add("", 12.5, FontWeights.Normal, fgDim, 10);

            var btns = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right,
                                        Margin = new Thickness(0, 18, 0, 0) };
            // IsDefault lets Enter trigger the update, while the quit button below only closes;
            // the caller shuts the app down once ShowDialog returns.
            _now = new Button { Content = I18n.T("upd_now"), Padding = new Thickness(22, 9, 22, 9), FontSize = 14,
                                FontWeight = FontWeights.SemiBold, Foreground = Brushes.White, Background = accent,
                                BorderBrush = accent, IsDefault = true, Cursor = Cursors.Hand };
            var quit = new Button { Content = I18n.T("upd_quit"), Padding = new Thickness(22, 9, 22, 9), FontSize = 14,
                                    Margin = new Thickness(10, 0, 0, 0), Foreground = fg, Background = bg,
                                    BorderBrush = border, Cursor = Cursors.Hand };
            _now.Click += async (s, e) => await StartAsync();
            quit.Click += (s, e) => Close();
            btns.Children.Add(_now); btns.Children.Add(quit);
            root.Children.Add(btns);

            Content = root;
        }

        private async Task StartAsync()
        {
            // The flag and the disabled button allow one download at a time; both are reset only
            // on failure.
            if (_busy) return;
            _busy = true; _now.IsEnabled = false;
            _status.Text = I18n.T("upd_downloading", 0);
            try
            {
                // Progress<int> is created on the UI thread, so its callbacks run there and may
                // set _status.Text.
                var p = new Progress<int>(pct => _status.Text = I18n.T("upd_downloading", pct));
                // A failed download throws before _countTry, so failures do not use up a try.
                string exe = await AppUpdater.DownloadAsync(_m, p, CancellationToken.None);
                _status.Text = I18n.T("upd_starting");
                _countTry();                           // this try is now an install, not a skip
                AppUpdater.RunInstaller(exe);
                await Task.Delay(300);
                // Closing returns ShowDialog in MandatoryUpdate.ShowWindow, after which
                // PromptAndUpdateAsync shuts the app down.
                Close();
            }
            catch (Exception ex)
            {
                // The window stays open with the error shown, and the button can start another
                // attempt.
                _busy = false; _now.IsEnabled = true;
                _status.Text = I18n.T("upd_failed", ex.Message);
            }
        }
    }

    // Update check: fetches the manifest, downloads the installer and runs it silently.
    internal static class AppUpdater
    {
        private const string ManifestUrl = "https://www.elnelia.example/updates/ellavan.json";

        /// <summary>
        /// Manifest requests time out after 10 seconds; installer downloads use a separate client
        /// with 10 minutes.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly HttpClient DownloadHttp = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        /// <summary>
        /// Parse fills every field from GetString, which yields empty text rather than null for
        /// missing keys.
        /// </summary>
        public sealed class Manifest
        {
            public string Version = "";
            public string Url = "";
            public string Released = "";
            public string Notes = "";
            public string NotesI18nJson = "";
            public string NotesFor(string lang)
            {
                // For "de", or without translations, the root notes are used directly. Otherwise
                // the requested language is tried, then English, then the root notes, so "fr" with
                // only an "en" entry returns the English text. Blank translations count as
                // missing.
                if (lang != "de" && !string.IsNullOrEmpty(NotesI18nJson))
                {
                    string v = GetString(NotesI18nJson, lang);
                    if (!string.IsNullOrWhiteSpace(v)) return v;
                    if (lang != "en")
                    {
                        v = GetString(NotesI18nJson, "en");
                        if (!string.IsNullOrWhiteSpace(v)) return v;
                    }
                }
                return Notes ?? "";
            }
        }

        public static string CurrentVersion()
        {
            Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            if (v == null) return "0.0.0";
            return v.Major + "." + v.Minor + "." + Math.Max(0, v.Build);
        }

        /// <summary>
        /// Accepts only absolute HTTPS URLs whose lower-cased host is one of two fixed names. It
        /// checks the manifest's url, the url again before download, and the address reached after
        /// redirects.
        /// </summary>
        private static bool IsAllowed(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return false;
            if (uri.Scheme != Uri.UriSchemeHttps) return false;
            string host = uri.Host.ToLowerInvariant();
            return host == "elnelia.example" || host == "www.elnelia.example";
        }

        /// <summary>
        /// Every failure gives null: a non-success status, a missing version or url, a url outside
        /// IsAllowed, a timeout or any other exception.
        /// </summary>
        public static async Task<Manifest> FetchManifestAsync()
        {
            try
            {
                // The current UTC ticks go into the query, so every request has a distinct URL and
                // no HTTP cache can answer it with an older manifest.
                using (var req = new HttpRequestMessage(HttpMethod.Get, PerfLog.ManifestUrl(ManifestUrl) + "?t=" + DateTime.UtcNow.Ticks))
                {
                    req.Headers.UserAgent.ParseAdd("EllaVan/" + CurrentVersion() + PerfLog.UserAgentSuffix());
                    using (HttpResponseMessage resp = await Http.SendAsync(req).ConfigureAwait(false))
                    {
                        if (!resp.IsSuccessStatusCode) return null;
                        string json = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                        Manifest m = Parse(json);
                        return (m != null && IsAllowed(m.Url)) ? m : null;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the first "key": "..." pair anywhere in the text, at any nesting depth, accepts
        /// backslash escapes inside the string and decodes them with Regex.Unescape. A missing key
        /// or a non-string value such as a number yields empty text.
        /// </summary>
        private static string GetString(string json, string key)
        {
            Match m = Regex.Match(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"", RegexOptions.Singleline);
            return m.Success ? Regex.Unescape(m.Groups[1].Value) : "";
        }

        // All known keys at the JSON root.
        private static Manifest Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            // notes_i18n is cut out first so that GetString, a first-match regex, only sees the root keys.
            string i18nJson = "";
            // Only a flat object matches: braces may appear inside quoted strings, but a nested
            // object makes the match fail, leaving NotesI18nJson empty and the block in body.
            Match i18n = Regex.Match(json, "\"notes_i18n\"\\s*:\\s*\\{(?<o>(?:[^{}\"]|\"(?:[^\"\\\\]|\\\\.)*\")*)\\}", RegexOptions.Singleline);
            string body = json;
            if (i18n.Success)
            {
                i18nJson = "{" + i18n.Groups["o"].Value + "}";
                body = json.Remove(i18n.Index, i18n.Length);
            }
            string version = GetString(body, "version");
            string url = GetString(body, "url");
            // version and url are required and trimmed; released and notes are optional and kept
            // as found.
            if (string.IsNullOrWhiteSpace(version) || string.IsNullOrWhiteSpace(url)) return null;
            return new Manifest
            {
                Version = version.Trim(),
                Url = url.Trim(),
                Released = GetString(body, "released"),
                Notes = GetString(body, "notes"),
                NotesI18nJson = i18nJson
            };
        }

        /// <summary>
        /// Any parse failure yields false, so a malformed remote version never counts as an update.
        /// Example: "2.1" against "2.0.9" compares 2.1.0 with 2.0.9 and returns true.
        /// </summary>
        public static bool IsNewer(string remote, string local)
        {
            try { return Normalize(remote) > Normalize(local); }
            catch { return false; }
        }

        /// <summary>
        /// Drops everything from the first '-', reads up to three dot-separated integers and fills
        /// missing ones with 0. So "2.1.0-beta" and "2.1" both give 2.1.0, and a fourth part is
        /// ignored. An empty, non-numeric or negative part throws, which IsNewer turns into false.
        /// </summary>
        private static Version Normalize(string s)
        {
            string core = s.Trim().Split('-')[0];
            string[] p = core.Split('.');
            int a = p.Length > 0 ? int.Parse(p[0]) : 0;
            int b = p.Length > 1 ? int.Parse(p[1]) : 0;
            int c = p.Length > 2 ? int.Parse(p[2]) : 0;
            return new Version(a, b, c);
        }

        // Streams the installer to %TEMP%, validating host + final URL and the MZ signature.
        public static async Task<string> DownloadAsync(Manifest m, IProgress<int> progress, CancellationToken ct)
        {
            if (!IsAllowed(m.Url)) throw new InvalidOperationException("URL");
            // Keeps only digits and dots, so "2.1.0-beta" names the file with "2.1.0" and the
            // version text cannot put path separators into the temp file name.
            string safeVer = Regex.Replace(m.Version, "[^0-9.]", "");
            string tmp = Path.Combine(Path.GetTempPath(), "elnelia-update-" + safeVer + "-EllaVan-Setup.exe");

            using (var req = new HttpRequestMessage(HttpMethod.Get, m.Url))
            {
                req.Headers.UserAgent.ParseAdd("EllaVan/" + CurrentVersion() + PerfLog.UserAgentSuffix());
                // ResponseHeadersRead returns once headers arrive, so the body is streamed to disk
                // rather than buffered in memory.
                using (HttpResponseMessage resp = await DownloadHttp.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct))
                {
                    resp.EnsureSuccessStatusCode();
                    // RequestUri is the address the response finally came from after redirects, so
                    // a redirect to another host or to plain HTTP is rejected before the file is
                    // created.
                    if (resp.RequestMessage != null && resp.RequestMessage.RequestUri != null
                        && !IsAllowed(resp.RequestMessage.RequestUri.ToString()))
                        throw new InvalidOperationException("Redirect");
                    long total = resp.Content.Headers.ContentLength.GetValueOrDefault(-1L);
                    using (Stream input = await resp.Content.ReadAsStreamAsync())
                    using (var output = File.Create(tmp))
                    {
                        var buf = new byte[81920];
                        long done = 0; int last = -1; int read;
                        while ((read = await input.ReadAsync(buf, 0, buf.Length, ct)) > 0)
                        {
                            await output.WriteAsync(buf, 0, read, ct);
                            done += read;
                            if (total > 0 && progress != null)
                            {
                                // Computed in long to avoid overflow, and reported only when the
                                // whole percent changes; 25,000,000 of 50,000,000 bytes gives 50.
                                // Without a Content-Length, total is -1 and nothing is reported.
                                int pct = (int)(done * 100 / total);
                                if (pct != last) { last = pct; progress.Report(pct); }
                            }
                        }
                    }
                }
            }

            using (var fs = File.OpenRead(tmp))
            {
                // The file must be at least 102,400 bytes and start with 'M' 'Z', the Windows
                // executable header; otherwise the download is rejected.
                if (fs.Length < 100 * 1024 || fs.ReadByte() != 'M' || fs.ReadByte() != 'Z')
                    throw new InvalidOperationException("Setup");
            }
            return tmp;
        }

        // The manifest fetched at launch, when it names a newer version than this one.
        public static async Task<Manifest> CheckForUpdateAsync()
        {
            // Passes 15000 as the limit to App.WaitForManifestAsync; the result is null when no
            // manifest arrives or its version is not newer.
            Manifest m = await App.WaitForManifestAsync(15000);
            return (m != null && IsNewer(m.Version, CurrentVersion())) ? m : null;
        }

        // Mandatory updates show their window; others ask first. The app shuts down once an
        // installer was started or the mandatory window was quit. No update starts during a burn.
        public static async Task PromptAndUpdateAsync(Manifest m, Window owner)
        {
            // Reports true, after telling the user, only when the owner is a MainWindow with
            // _burning set, so any other owner never blocks. It is checked before any dialog and
            // again after the download, since a burn may have begun meanwhile.
            Func<bool> busy = () =>
            {
                if (!((owner as MainWindow)?._burning ?? false)) return false;
                MessageBox.Show(owner, I18n.T("upd_busy"), "EllaVan", MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            };
            if (busy()) return;
            Func<string, string> get = key => MainWindow.AppSettings.GetString(key, null);
            if (MandatoryUpdate.IsRequired(m, get))
            {
                // The setter saves at once, so the counted try is on disk before the shutdown
                // below, which follows whether the installer started or the window was quit.
                MandatoryUpdate.ShowWindow("EllaVan", m, App.IsDarkMode(), get,
                    (key, value) => { MainWindow.AppSettings.Set(key, value); MainWindow.AppSettings.Save(); });
                Application.Current.Shutdown();
                return;
            }

            var now = new Forms.TaskDialogButton(I18n.T("upd_now"));
            var page = new Forms.TaskDialogPage
            {
                Caption = "EllaVan",
                Heading = I18n.T("upd_available", m.Version),
                Text = m.NotesFor(I18n.Lang),
                Buttons = { now, new Forms.TaskDialogButton(I18n.T("upd_later")) }
            };
            // Any result other than the update button, including closing the dialog, returns
            // without downloading.
            if (Forms.TaskDialog.ShowDialog(new WindowInteropHelper(owner).Handle, page) != now) return;
            try
            {
                // No progress reporter here; errors from download or installer start are caught
                // below and the app keeps running.
                string exe = await DownloadAsync(m, null, CancellationToken.None);
                if (busy()) return;
                RunInstaller(exe);
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                MessageBox.Show(owner, I18n.T("upd_failed", ex.Message), "EllaVan", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        public static void RunInstaller(string path)
        {
            // Starts the file through the shell and returns without waiting for the installer, and
            // both callers then end the app.
            Process.Start(new ProcessStartInfo
            {
                FileName = path,
                Arguments = "/SILENT /SUPPRESSMSGBOXES /NORESTART /CLOSEAPPLICATIONS",
                UseShellExecute = true
            });
        }
    }
}
