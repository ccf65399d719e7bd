/*
 * Keeps a LibVLC equalizer within safe gain and converts its band curve to and from a settings
 * string. FromSettings rebuilds an equalizer from a preset index and a stored band string via
 * ParseBands, then runs Clamp before FixPreamp. Apply repeats that pair before installing, because
 * FixPreamp must see bands that are already clamped. SerializeBands writes the form that
 * ParseBands reads back. Every band read or write is wrapped, so a failing band is skipped instead
 * of aborting the whole operation.
 */
using System;
using System.Globalization;
using System.Linq;
using LibVLCSharp.Shared;

namespace EllaVan
{
    /// <summary>
    /// Equalizer helpers: keeps every band within +-MaxBandDb, backs the
    /// preamp off by the loudest boosted band so boosts don't clip, and
    /// stores the bands as an invariant-culture string for the settings.
    /// </summary>
    internal static class EqTools
    {
        public const float MaxBandDb = 12f;
        public const int BandCount = 10;

        /// <summary>
        /// Sets the preamp to minus the loudest boosted band (at most
        /// MaxBandDb), so the boosted bands stay clear of clipping.
        /// </summary>
        public static void FixPreamp(Equalizer eq)
        {
            if (eq == null) return;
            // peak starts at 0, so cut bands never raise the preamp: bands {3, 8, -5} give -8, a
            // 15 dB band gives -12, and an all-cut curve gives 0.
            float peak = 0f;
            for (uint i = 0; i < eq.BandCount; i++)
                try { peak = Math.Max(peak, eq.Amp(i)); } catch { }
            // Never back off by more than the band cap.
            float pre = -Math.Min(MaxBandDb, peak);
            try { eq.SetPreamp(pre); } catch { }
        }

        public static bool IsFlat(Equalizer eq)
        {
            if (eq == null) return true;
            // Bands within 0.05 dB of zero count as flat; a band whose read throws is ignored.
            for (uint i = 0; i < eq.BandCount; i++)
                try { if (Math.Abs(eq.Amp(i)) > 0.05f) return false; }
                catch { }
            return true;
        }

        /// <summary>
        /// Pins every band into -MaxBandDb..+MaxBandDb; bands already in
        /// range are left untouched.
        /// </summary>
        public static void Clamp(Equalizer eq)
        {
            if (eq == null) return;
            for (uint i = 0; i < eq.BandCount; i++)
                try
                {
                    float a = eq.Amp(i);
                    // For example, 15 becomes 12 and -20 becomes -12; only bands that changed are
                    // written back.
                    float c = Math.Max(-MaxBandDb, Math.Min(MaxBandDb, a));
                    if (c != a) eq.SetAmp(c, i);
                }
                catch { }
        }

        /// <summary>C-locale "0.0;0.0;..." band string.</summary>
        public static string SerializeBands(Equalizer eq)
        {
            if (eq == null) return "";
            // Sized from the equalizer's own band count, so the string has one field per band.
            string[] parts = new string[eq.BandCount];
            for (uint i = 0; i < eq.BandCount; i++)
            {
                float a = 0f;
                // A band that cannot be read is written as 0.0.
                try { a = eq.Amp(i); } catch { }
                // Invariant culture keeps the dot as decimal separator in every locale, so -1.5 is
                // always written "-1.5".
                parts[i] = a.ToString("0.0", CultureInfo.InvariantCulture);
            }
            return string.Join(";", parts);
        }

        /// <summary>Null if missing, malformed, or the wrong band count.</summary>
        public static float[] ParseBands(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            string[] parts = s.Split(';');
            // Exactly BandCount fields are required; a trailing ';' adds an empty eleventh field
            // and rejects the string.
            if (parts.Length != BandCount) return null;
            float[] bands = new float[BandCount];
            // Any unparsable field, such as "1,5" with a comma, rejects the whole string.
            for (int i = 0; i < BandCount; i++)
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out bands[i]))
                    return null;
            return bands;
        }

        public static Equalizer FromSettings(int preset, string bands)
        {
            Equalizer eq;
            // A negative preset means the default equalizer, which is also used if building from
            // the preset throws.
            try { eq = preset >= 0 ? new Equalizer((uint)preset) : new Equalizer(); }
            catch { eq = new Equalizer(); }

            float[] b = ParseBands(bands);
            // Stored bands replace the preset's amplitudes; when the string is rejected, the
            // preset curve stays.
            if (b != null)
                for (uint i = 0; i < eq.BandCount && i < b.Length; i++)
                    try { eq.SetAmp(b[i], i); } catch { }
            Clamp(eq);        // stored bands may be out of range
            // Runs after Clamp, so the preamp reflects the final clamped bands.
            FixPreamp(eq);
            return eq;
        }

        /// <summary>Install or detach. A flat curve is detached, not installed.</summary>
        public static void Apply(MediaPlayer player, Equalizer eq, bool enabled)
        {
            if (player == null) return;
            try
            {
                // A disabled, missing or flat equalizer is detached instead of installed.
                if (enabled && eq != null && !IsFlat(eq))
                {
                    // Clamped again because the bands may have changed since FromSettings.
                    Clamp(eq);
                    FixPreamp(eq);
                    player.SetEqualizer(eq);
                }
                else
                {
                    player.UnsetEqualizer();
                }
            }
            catch { }
        }
    }
}
