/*
 * Keeps a single running copy of the player. The first launch takes a named mutex and listens on a
 * named pipe. A later launch finds the mutex already held, writes its arguments to the pipe one
 * per line followed by an end marker, and exits. The first instance starts fetching the manifest
 * and creating the engine on background tasks before it loads settings, language and theme, so
 * that this work overlaps with window setup. The theme is re-applied whenever the saved setting or
 * the Windows light/dark preference changes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using EllaVan;

namespace EllaVan
{
    public partial class App : Application
    {
        private const string MUTEX_NAME = "Elnelia.MediaPlayer.Singleton";
        private const string PIPE_NAME = "Elnelia.MediaPlayer.Pipe";
        /// <summary>
        /// The sender writes this after the last argument so that the reader ends its read loop for
        /// that connection.
        /// </summary>
        private const string PIPE_END = "<<END>>";

        private static Mutex _instanceMutex;
        private CancellationTokenSource _pipeCts;

        /// <summary>
        /// This starts when the App type is initialized, so elapsed time roughly measures time
        /// since launch and serves as the base for WaitForManifestAsync deadlines.
        /// </summary>
        internal static readonly Stopwatch StartClock = Stopwatch.StartNew();
        internal static Task<AppUpdater.Manifest> ManifestTask;
        internal static Task<EllaVan.MainWindow.VlcEngine> VlcTask;

        [DllImport("shell32.dll", SetLastError = true)]
        static extern int SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string AppID);

        protected override void OnStartup(StartupEventArgs e)
        {
            try { SetCurrentProcessExplicitAppUserModelID("Elnelia.MediaPlayer"); } catch { }

            // isFirstInstance is true only if this call created the mutex. Because initiallyOwned
            // is true, the first instance holds it until OnExit. The same suffix is added to the
            // pipe name, so each mutex pairs with its own pipe.
            _instanceMutex = new Mutex(true, MUTEX_NAME + PerfLog.InstanceSuffix(), out bool isFirstInstance);

            if (!isFirstInstance)
            {
                // Errors are swallowed so that a second launch always exits.
                try { SendArgsToRunningInstance(e.Args); } catch { }
                Shutdown(0);
                return;
            }

            // Stored JIT profiles of earlier starts speed up this one.
            if (!PerfLog.JitProfileDisabled())
            {
                try
                {
                    string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EllaVan");
                    Directory.CreateDirectory(dataDir);
                    System.Runtime.ProfileOptimization.SetProfileRoot(dataDir);
                    System.Runtime.ProfileOptimization.StartProfile("Startup.profile");
                }
                catch { }
            }

            // Both tasks start before settings load, so network and engine work run in parallel
            // with the rest of startup.
            ManifestTask = Task.Run(() => AppUpdater.FetchManifestAsync());
            VlcTask = Task.Run(() => EllaVan.MainWindow.CreateVlcEngine());
            EllaVan.MainWindow.AppSettings.EnsureLoaded();
            I18n.Init(EllaVan.MainWindow.AppSettings.GetString("Lang", ""));
            ApplyTheme();
            SystemEvents.UserPreferenceChanged += (s, ev) =>
            {
                // Only General changes can carry the Windows light/dark flag. The event is raised
                // off the UI thread, so the update is marshalled to the dispatcher.
                if (ev.Category == UserPreferenceCategory.General && ThemeMode == "system")
                    Dispatcher.Invoke(new Action(ApplyTheme));
            };
            CrashLog.Install(this);
            // The update offer is a WinForms TaskDialog, which needs visual styles.
            System.Windows.Forms.Application.EnableVisualStyles();

            _pipeCts = new CancellationTokenSource();
            StartPipeServer(_pipeCts.Token);

            base.OnStartup(e);
        }

        /// <summary>
        /// The deadline counts from launch, not from this call. With msAfterStart 3000, a call at
        /// 1200 ms elapsed waits at most 1800 ms, while a call at 3500 ms gets remaining -500 and
        /// returns at once. It returns null if the fetch never started, is still running, faulted
        /// or was cancelled.
        /// </summary>
        internal static async Task<AppUpdater.Manifest> WaitForManifestAsync(int msAfterStart)
        {
            var t = ManifestTask;
            if (t == null) return null;
            int remaining = msAfterStart - (int)StartClock.ElapsedMilliseconds;
            if (!t.IsCompleted && remaining > 0)
                await Task.WhenAny(t, Task.Delay(remaining));
            return t.Status == TaskStatus.RanToCompletion ? t.Result : null;
        }

        internal static bool IsDarkMode()
        {
            return ThemeMode == "dark" || (ThemeMode == "system" && !WindowsUsesLightTheme());
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try { _pipeCts?.Cancel(); } catch { }
            // ReleaseMutex must run on the thread that acquired the mutex; both OnStartup and
            // OnExit run on the UI thread.
            try { _instanceMutex?.ReleaseMutex(); } catch { }
            try { _instanceMutex?.Dispose(); } catch { }
            base.OnExit(e);
        }

        // ============================================================
        //  TEMA: oscuro / claro / del sistema (preferencia del usuario)
        // ============================================================
        internal static string ThemeMode
        {
            get
            {
                string t = EllaVan.MainWindow.AppSettings.GetString("ThemeMode", "system");
                // Any other stored value, including an empty one, counts as system.
                return (t == "light" || t == "dark") ? t : "system";
            }
        }

        static bool WindowsUsesLightTheme()
        {
            try
            {
                // The default of 1 makes a missing value read as light; a non-int value or an
                // exception also falls back to light.
                object v = Registry.GetValue(
                    @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize",
                    "AppsUseLightTheme", 1);
                if (v is int i) return i != 0;
            }
            catch { }
            return true;
        }

        internal static void ApplyTheme()
        {
            bool light;
            switch (ThemeMode)
            {
                case "light": light = true; break;
                case "dark": light = false; break;
                default: light = WindowsUsesLightTheme(); break;
            }
            var theme = new ResourceDictionary { Source = new Uri(light ? "Theme.Light.xaml" : "Theme.Dark.xaml", UriKind.Relative) };
            var dicts = Application.Current.Resources.MergedDictionaries;
            // The loop walks backward so RemoveAt does not skip entries. It removes every earlier
            // theme dictionary, so repeated calls never stack them, and the new one is added last
            // so its resources win lookups.
            for (int i = dicts.Count - 1; i >= 0; i--)
            {
                string src = dicts[i].Source?.OriginalString ?? "";
                if (src.EndsWith("Theme.Light.xaml") || src.EndsWith("Theme.Dark.xaml"))
                    dicts.RemoveAt(i);
            }
            dicts.Add(theme);
        }

        // --- COMUNICACIÓN CON LA INSTANCIA YA ABIERTA (named pipes) ---
        private static void SendArgsToRunningInstance(string[] args)
        {
            // With no arguments nothing is sent, so the running window is not brought forward.
            if (args == null || args.Length == 0) return;

            try
            {
                using (var client = new NamedPipeClientStream(".", PIPE_NAME + PerfLog.InstanceSuffix(), PipeDirection.Out))
                {
                    // Connect waits up to 2000 ms; a timeout throws and is caught below.
                    client.Connect(2000);
                    using (var writer = new StreamWriter(client, new UTF8Encoding(false)) { AutoFlush = true })
                    {
                        foreach (string a in args)
                        {
                            if (!string.IsNullOrWhiteSpace(a))
                                writer.WriteLine(a);
                        }
                        writer.WriteLine(PIPE_END);
                    }
                }
            }
            catch { }
        }

        private void StartPipeServer(CancellationToken token)
        {
            _ = Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        // maxInstances 1 serves one sender at a time; the outer loop creates a
                        // fresh server after each connection closes.
                        using (var server = new NamedPipeServerStream(PIPE_NAME + PerfLog.InstanceSuffix(), PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                        {
                            await Task.Factory.FromAsync(server.BeginWaitForConnection, server.EndWaitForConnection, null);

                            using (var reader = new StreamReader(server, new UTF8Encoding(false)))
                            {
                                string line;
                                while ((line = await reader.ReadLineAsync()) != null)
                                {
                                    if (line == PIPE_END) break;

                                    string filePath = line;
                                    // Invoke blocks the read loop until the UI has handled the
                                    // path, so files open in the order they were sent, each
                                    // restoring and activating the window.
                                    Dispatcher.Invoke(() =>
                                    {
                                        if (!(Current?.MainWindow is EllaVan.MainWindow win)) return;
                                        try
                                        {
                                            if (win.WindowState == WindowState.Minimized)
                                                win.WindowState = WindowState.Normal;
                                            win.Activate();
                                            win.OpenFileExternally(filePath);
                                        }
                                        catch { }
                                    });
                                }
                            }
                        }
                    }
                    catch
                    {
                        // After a failure the loop pauses 200 ms before retrying instead of
                        // spinning; cancellation during the pause ends the loop.
                        try { await Task.Delay(200, token); } catch { break; }
                    }
                }
            }, token);
        }
    }
}
