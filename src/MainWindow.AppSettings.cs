/*
 * Keeps settings as case-insensitive string keys in one process-wide dictionary, backed by a text
 * file with one key=Base64(UTF-8 value) line per entry. Every getter and setter calls EnsureLoaded
 * first, which reads the file on first use. Typed helpers store ints in invariant culture, bools
 * as "1"/"0" and lists joined with '|'. Set changes memory only, and values reach disk when Save
 * rewrites the whole file. Both EnsureLoaded and Save take the same lock, and a failed read leaves
 * the store unloaded so that a later call retries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace EllaVan
{
    public partial class MainWindow
    {
        internal static class AppSettings
        {
            private static readonly string Dir = PerfLog.DataDir(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EllaVan"));
            private static readonly string FilePath = Path.Combine(Dir, "settings.tsv");
            /// <summary>
            /// The ignore-case comparer makes "Volume" and "volume" one entry; if the file holds
            /// both, TryAdd keeps whichever line came first.
            /// </summary>
            private static readonly Dictionary<string, string> _values =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            private static readonly object _sync = new object();
            private static bool _loaded;

            public static void EnsureLoaded()
            {
                lock (_sync)
                {
                    if (_loaded) return;
                    // Marked before reading so the early return for a missing file still counts as
                    // loaded; only the outer catch clears the flag again for a retry.
                    _loaded = true;
                    try
                    {
                        if (!File.Exists(FilePath)) return;
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            if (string.IsNullOrEmpty(line)) continue;
                            int sep = line.IndexOf('=');
                            // sep <= 0 skips lines with no '=' or with an empty key. Only the
                            // first '=' splits, so Base64 padding '=' at the end stays in the
                            // value.
                            if (sep <= 0) continue;
                            string key = line.Substring(0, sep);
                            // Base64 so values can never contain a delimiter that cannot be typed.
                            string raw = line.Substring(sep + 1);
                            try
                            {
                                // A value set before a late read stays, as it is the newer one.
                                _values.TryAdd(key, Encoding.UTF8.GetString(Convert.FromBase64String(raw)));
                            }
                            catch
                            {
                                // Skip malformed rows; defaults apply.
                            }
                        }
                    }
                    catch
                    {
                        // Unreadable store (e.g. locked); defaults apply until a later call reads it.
                        _loaded = false;
                    }
                }
            }

            public static void Save()
            {
                // C# locks are reentrant, so the EnsureLoaded call inside, which locks _sync
                // again, does not block.
                lock (_sync)
                {
                    // A store that could not be read is not overwritten with only the newer values.
                    EnsureLoaded();
                    if (!_loaded) return;
                    try
                    {
                        Directory.CreateDirectory(Dir);
                        var sb = new StringBuilder();
                        foreach (var kv in _values)
                        {
                            // Writes the format EnsureLoaded splits on the first '=', one entry
                            // per line ending in \n; a null value is written as empty text.
                            sb.Append(kv.Key).Append('=')
                              .Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Value ?? string.Empty)))
                              .Append('\n');
                        }
                        // UTF8Encoding(false) writes no byte order mark, so the first key read
                        // back carries no stray leading character.
                        File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
                    }
                    catch
                    {
                        // Persistence is best-effort.
                    }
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
                string value = GetString(key, null);
                int parsed;
                // Parses with the current culture's integer rules; a missing key or text such as
                // "abc" gives fallback.
                return value != null && int.TryParse(value, out parsed) ? parsed : fallback;
            }

            public static bool GetBool(string key, bool fallback)
            {
                string value = GetString(key, null);
                if (value == null) return fallback;
                // Only "1" or "true" in any case count as true; any other stored text, such as
                // "yes" or "", gives false rather than fallback.
                return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            }

            public static List<string> GetStringList(string key)
            {
                string value = GetString(key, null);
                var list = new List<string>();
                if (string.IsNullOrEmpty(value)) return list;
                // Empty parts are dropped and whitespace-only parts skipped, so "a||b| " yields
                // [a, b]; an item that itself held '|' comes back split.
                foreach (var part in value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!string.IsNullOrWhiteSpace(part)) list.Add(part);
                }
                return list;
            }

            public static void Set(string key, string value)
            {
                EnsureLoaded();
                // Null is stored as empty text, which GetString then returns instead of fallback,
                // GetInt treats as fallback and GetBool as false.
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
                // A null sequence stores empty text, which GetStringList turns into an empty list.
                Set(key, string.Join("|", values ?? new string[0]));
            }
        }
    }
}
