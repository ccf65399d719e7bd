/*
 * Records unhandled errors and short event notes. Install attaches handlers to three
 * unhandled-error routes, and each handler calls Write. Write saves a header and the exception
 * text to a fixed temp file and to a timestamped report in LogDir, then deletes older reports.
 * Note appends single lines to a log in the same folder that rolls over to one backup. Both
 * writers share one lock.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace EllaVan
{
    /// <summary>
    /// Vollständiges Absturz-Protokoll.
    ///
    /// Jeder Fehler wird in zwei Kopien gesichert: als Datei im Temp-Ordner und
    /// als Bericht im Protokollordner der Anwendungsdaten, von dem die letzten
    /// zwanzig aufbewahrt werden.
    /// </summary>
    internal static class CrashLog
    {
        private static readonly object Sync = new object();

        public static string LogDir
        {
            get
            {
                // Computed on each access, so Write and Note resolve the same per-user folder.
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "EllaVan", "logs");
            }
        }

        /// <summary>Alle nicht behandelten Fehlerpfade hängen sich hier ein.</summary>
        public static void Install(Application app)
        {
            // For UI-thread errors, the report path is added to the message only when Write
            // returned one. The error is marked handled before the app shuts down with exit code
            // 1.
            app.DispatcherUnhandledException += (s, ev) =>
            {
                string p = Write("Oberflaeche", ev.Exception);
                string msg = ev.Exception.ToString();
                if (!string.IsNullOrEmpty(p)) msg = msg + "\n\n→ " + p;
                try { MessageBox.Show(msg, I18n.T("crash"), MessageBoxButton.OK, MessageBoxImage.Error); }
                catch { }
                ev.Handled = true;
                app.Shutdown(1);
            };
            // ExceptionObject may not be an Exception. In that case Write receives null and
            // reports the error as unknown.
            AppDomain.CurrentDomain.UnhandledException += (s, ev) =>
                Write("Hintergrund", ev.ExceptionObject as Exception);
            TaskScheduler.UnobservedTaskException += (s, ev) =>
            {
                Write("Aufgabe", ev.Exception);
                ev.SetObserved();
            };
        }

        /// <summary>Schreibt einen Absturzbericht und liefert seinen Pfad (oder null).</summary>
        public static string Write(string kind, Exception ex)
        {
            string text = Header("Absturzbericht") + "Art: " + kind + "\r\n\r\n"
                + (ex != null ? ex.ToString() : "(unbekannt)") + "\r\n";
            // The temp copy has a fixed name, so each report overwrites the previous one. A
            // failure here is ignored and does not stop the log-folder copy.
            try { File.WriteAllText(Path.Combine(Path.GetTempPath(), "EllaVan_crash.txt"), text); }
            catch { }
            try
            {
                lock (Sync)
                {
                    Directory.CreateDirectory(LogDir);
                    // Timestamps resolve only to the second, so a later report in the same second
                    // replaces the earlier one.
                    string path = Path.Combine(LogDir, "absturz-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt");
                    File.WriteAllText(path, text, new UTF8Encoding(true));
                    // The year-first, zero-padded names sort newest first in descending order.
                    // Skipping 20 keeps the newest twenty, including the report just written. For
                    // example, with 23 reports the 3 oldest are deleted.
                    var old = new DirectoryInfo(LogDir).GetFiles("absturz-*.txt").OrderByDescending(f => f.Name).Skip(20);
                    foreach (FileInfo f in old) { try { f.Delete(); } catch { } }
                    return path;
                }
            }
            catch { return null; }
        }

        /// <summary>Ein kurzer Hinweis ohne Fehlerobjekt, z. B. eine nicht vorgesehene Datei.</summary>
        public static void Note(string message)
        {
            try
            {
                lock (Sync)
                {
                    Directory.CreateDirectory(LogDir);
                    string path = Path.Combine(LogDir, "ereignisse.log");
                    var fi = new FileInfo(path);
                    // Above 262,144 bytes, the log is moved to a single .1 backup, replacing any
                    // older backup, and the new line starts a fresh file. If the move fails, the
                    // line is appended to the large file.
                    if (fi.Exists && fi.Length > 256 * 1024)
                    {
                        string bak = path + ".1";
                        try { File.Delete(bak); } catch { }
                        try { File.Move(path, bak); } catch { }
                    }
                    File.AppendAllText(path,
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + AppUpdater.CurrentVersion() + "  " + message + "\r\n",
                        new UTF8Encoding(false));
                }
            }
            catch { }
        }

        private static string Header(string title)
        {
            var sb = new StringBuilder();
            sb.Append("EllaVan ").Append(AppUpdater.CurrentVersion()).Append(" – ").Append(title).Append("\r\n");
            sb.Append("Zeit: ").Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Append("\r\n");
            sb.Append("Windows: ").Append(Environment.OSVersion.VersionString)
              .Append(Environment.Is64BitOperatingSystem ? " (64-Bit)" : " (32-Bit)").Append("\r\n");
            sb.Append(".NET: ").Append(Environment.Version).Append("\r\n");
            return sb.ToString();
        }
    }
}
