/*
 * Code behind the equalizer dialog. It edits the caller's equalizer in place (when the caller has
 * none, one is built from the saved preset and bands), and every change - preset, band slider,
 * on/off box, reset - is pushed to the player through EqTools.Apply so it is heard at once. A preset is copied
 * band by band into that equalizer; moving a slider or resetting turns the preset into "custom"
 * (-1). _loading keeps slider updates made in code from counting as user moves. When the window
 * closes, however it closes, the on/off state, preset index and band string are saved.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LibVLCSharp.Shared;
using AppSettings = EllaVan.MainWindow.AppSettings;

namespace EllaVan
{
    /// <summary>
    /// Equalizer: LibVLC presets, one slider per band within +-EqTools.MaxBandDb, an on/off box
    /// and a reset to flat. The caller reads ResultEqualizer and ResultEnabled after it closes.
    /// </summary>
    public partial class EqualizerDialog : Window
    {
        private readonly MediaPlayer _player;
        private readonly Equalizer _eq;
        private bool _enabled;
        /// <summary>LibVLC preset index shown in the list, or -1 for custom.</summary>
        private int _preset;
        private readonly Slider[] _sliders;
        private readonly TextBlock[] _values;
        /// <summary>Set while sliders or the preset list are changed from code.</summary>
        private bool _loading;

        /// <summary>The edited equalizer; never null.</summary>
        public Equalizer ResultEqualizer { get { return _eq; } }
        public bool ResultEnabled { get { return _enabled; } }

        public EqualizerDialog(MediaPlayer player, Equalizer current, bool enabled)
        {
            InitializeComponent();
            _player = player;
            _eq = current ?? EqTools.FromSettings(AppSettings.GetInt("EqPreset", -1), AppSettings.GetString("EqBands", ""));
            _enabled = enabled;
            EqTools.Clamp(_eq);     // the sliders cannot show values beyond the cap

            _preset = AppSettings.GetInt("EqPreset", -1);
            if (_preset < 0 || _preset >= _eq.PresetCount) _preset = -1;

            _loading = true;
            for (uint i = 0; i < _eq.PresetCount; i++)
                PresetCombo.Items.Add(_eq.PresetName(i));
            PresetCombo.SelectedIndex = _preset;
            EnabledBox.IsChecked = _enabled;

            _sliders = new Slider[_eq.BandCount];
            _values = new TextBlock[_eq.BandCount];
            for (uint i = 0; i < _eq.BandCount; i++)
            {
                var value = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
                var freq = new TextBlock { Text = FormatFrequency(_eq.BandFrequency(i)),
                                           HorizontalAlignment = HorizontalAlignment.Center };
                var slider = new Slider
                {
                    Orientation = Orientation.Vertical,
                    Minimum = -EqTools.MaxBandDb,
                    Maximum = EqTools.MaxBandDb,
                    SmallChange = 0.5,
                    LargeChange = 3,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(0, 4, 0, 4),
                    Tag = i
                };
                slider.ValueChanged += Band_ValueChanged;
                DockPanel.SetDock(value, Dock.Top);
                DockPanel.SetDock(freq, Dock.Bottom);
                var column = new DockPanel();
                column.Children.Add(value);
                column.Children.Add(freq);
                column.Children.Add(slider);    // last child fills the middle
                BandsPanel.Children.Add(column);
                _sliders[i] = slider;
                _values[i] = value;
            }
            ShowBands();
            _loading = false;

            this.Closed += (s, e) => SaveSettings();
        }

        /// <summary>Shows e.g. 60 Hz as "60 Hz" and 14000 Hz as "14 kHz".</summary>
        private static string FormatFrequency(float hz)
        {
            return hz >= 1000 ? (hz / 1000).ToString("0.#") + " kHz" : hz.ToString("0") + " Hz";
        }

        /// <summary>Moves every slider to the equalizer's band value.</summary>
        private void ShowBands()
        {
            bool wasLoading = _loading;
            _loading = true;
            for (uint i = 0; i < _sliders.Length; i++)
            {
                float amp = _eq.Amp(i);
                _sliders[i].Value = amp;
                _values[i].Text = amp.ToString("+0.0;-0.0;0.0");
            }
            _loading = wasLoading;
        }

        private void Apply()
        {
            EqTools.Apply(_player, _eq, _enabled);
        }

        private void Band_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_loading) return;
            var slider = (Slider)sender;
            uint band = (uint)slider.Tag;
            // One decimal, the precision the band string is saved with.
            float amp = (float)Math.Round(slider.Value, 1);
            _eq.SetAmp(amp, band);
            _values[band].Text = amp.ToString("+0.0;-0.0;0.0");

            // A hand-moved band no longer matches the preset.
            _preset = -1;
            _loading = true;
            PresetCombo.SelectedIndex = -1;
            _loading = false;
            Apply();
        }

        private void PresetCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loading || PresetCombo.SelectedIndex < 0) return;
            _preset = PresetCombo.SelectedIndex;
            // The preset's bands are copied into the edited equalizer, so ResultEqualizer stays
            // the same object; the preset's preamp is not needed, Apply sets it from the bands.
            using (var preset = new Equalizer((uint)_preset))
                for (uint i = 0; i < _eq.BandCount; i++)
                    _eq.SetAmp(preset.Amp(i), i);
            EqTools.Clamp(_eq);
            ShowBands();
            Apply();
        }

        private void EnabledBox_Click(object sender, RoutedEventArgs e)
        {
            _enabled = EnabledBox.IsChecked == true;
            Apply();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            for (uint i = 0; i < _eq.BandCount; i++) _eq.SetAmp(0f, i);
            _preset = -1;
            _loading = true;
            PresetCombo.SelectedIndex = -1;
            _loading = false;
            ShowBands();
            Apply();     // a flat curve is detached from the player
        }

        private void SaveSettings()
        {
            AppSettings.SetBool("EqEnabled", _enabled);
            AppSettings.SetInt("EqPreset", _preset);
            AppSettings.Set("EqBands", EqTools.SerializeBands(_eq));
            AppSettings.Save();
        }
    }
}
