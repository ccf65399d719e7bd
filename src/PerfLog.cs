/*
 * Startup-timing and diagnostic hooks that leave normal behaviour unchanged. The marker methods
 * only run when PERFTEST is defined, and the other helpers return their input, an empty string or
 * false. Callers can therefore pass paths, suffixes and flags through them without branching.
 */
using System.Diagnostics;

namespace EllaVan
{
    /// <summary>
    /// Mess-Hilfe für die Startzeiten. In der normalen Fassung leer:
    /// alle Aufrufe werden weg-optimiert, kein Log, kein Overhead.
    /// </summary>
    internal static class PerfLog
    {
        /// <summary>
        /// Always false, so a check against it never succeeds.
        /// </summary>
        internal static bool Enabled
        {
            get { return false; }
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this marker and the ones below are
        /// dropped unless PERFTEST is defined where the call is compiled. Their arguments are then
        /// not evaluated either.
        /// </summary>
        [Conditional("PERFTEST")]
        public static void Mark(string name, string extra = null)
        {
        }

        [Conditional("PERFTEST")]
        public static void Memory(string name)
        {
        }

        [Conditional("PERFTEST")]
        public static void CoverStart()
        {
        }

        [Conditional("PERFTEST")]
        public static void CoverEnd()
        {
        }

        [Conditional("PERFTEST")]
        public static void FileOpened()
        {
        }

        [Conditional("PERFTEST")]
        public static void Flush()
        {
        }

        /// <summary>
        /// Im normalen Betrieb unverändert.
        /// </summary>
        internal static string DataDir(string normal)
        {
            // Returns the given folder as it is, including null.
            return normal;
        }

        /// <summary>
        /// Im normalen Betrieb leer.
        /// </summary>
        internal static string InstanceSuffix()
        {
            // An empty string, so appending it to a name leaves that name unchanged.
            return "";
        }

        /// <summary>
        /// Im normalen Betrieb unverändert.
        /// </summary>
        internal static string ManifestUrl(string normal)
        {
            return normal;
        }

        /// <summary>
        /// Gespeicherte Einsprungprofile werden im Normalbetrieb verwendet.
        /// </summary>
        internal static bool JitProfileDisabled()
        {
            return false;
        }

        /// <summary>
        /// Im normalen Betrieb leer.
        /// </summary>
        internal static string UserAgentSuffix()
        {
            return "";
        }
    }
}
