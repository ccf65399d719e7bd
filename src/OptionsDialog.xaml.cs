/*
 * Code behind the options dialog. The constructor fills every control from AppSettings with the
 * same defaults the rest of the player reads them with. Save_Click writes them all back, saves the
 * store once, applies a changed theme or language at once and sets SettingsChanged so the main
 * window re-reads volume and navigation. Cancel (or closing the window) writes nothing; only the
 * cache button acts immediately, because clearing the cache is an action, not a setting.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using AppSettings = EllaVan.MainWindow.AppSettings;

namespace EllaVan
{
    /// <summary>
    /// Options: default volume, automatic library scan, library folders, visible navigation
    /// sections, theme, language, and clearing the metadata cache.
    /// </summary>
    public partial class OptionsDialog : Window
    {
        /// <summary>True once the user saved; the caller then re-applies the settings.</summary>
        public bool SettingsChanged { get; private set; }

        public OptionsDialog()
        {
            InitializeComponent();

            VolumeSlider.Value = AppSettings.GetInt("DefaultVolume", 80);
            AutoScanBox.IsChecked = AppSettings.GetBool("AutoScan", true);

            foreach (string folder in AppSettings.GetStringList("LibraryFolders"))
                LibraryList.Items.Add(folder);

            NavMusicBox.IsChecked = AppSettings.GetBool("NavMusic", true);
            NavArtistsBox.IsChecked = AppSettings.GetBool("NavArtists", true);
            NavAlbumsBox.IsChecked = AppSettings.GetBool("NavAlbums", true);
            NavGenresBox.IsChecked = AppSettings.GetBool("NavGenres", true);
            NavVideosBox.IsChecked = AppSettings.GetBool("NavVideos", true);
            NavPicturesBox.IsChecked = AppSettings.GetBool("NavPictures", true);
            NavOtherBox.IsChecked = AppSettings.GetBool("NavOther", true);

            // App.ThemeMode already maps a missing or unknown value to "system".
            switch (App.ThemeMode)
            {
                case "light": ThemeLightRadio.IsChecked = true; break;
                case "dark": ThemeDarkRadio.IsChecked = true; break;
                default: ThemeSystemRadio.IsChecked = true; break;
            }

            // Each item shows the language's own name and carries its code; the active language
            // is preselected, which is also the detected one when none is saved.
            foreach (string[] lang in I18n.Languages)
            {
                var item = new ComboBoxItem { Content = I18n.NameOf(lang[0]), Tag = lang[0] };
                LangCombo.Items.Add(item);
                if (lang[0] == I18n.Lang) LangCombo.SelectedItem = item;
            }
        }

        // --- Library folders ---

        private void AddFolder_Click(object sender, RoutedEventArgs e)
        {
            using (var dlg = new Forms.FolderBrowserDialog { Description = I18n.T("pick_folder") })
            {
                if (dlg.ShowDialog() != Forms.DialogResult.OK) return;
                string path = dlg.SelectedPath;
                // Windows paths are case-insensitive, so "C:\Music" and "c:\music" are one folder.
                bool known = LibraryList.Items.Cast<string>()
                    .Any(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrWhiteSpace(path) && !known) LibraryList.Items.Add(path);
            }
        }

        private void RemoveFolder_Click(object sender, RoutedEventArgs e)
        {
            if (LibraryList.SelectedItem != null) LibraryList.Items.Remove(LibraryList.SelectedItem);
        }

        // --- Cache ---

        private void ClearCache_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.MetadataCache.Clear();
            MessageBox.Show(this, I18n.T("cache_cleared"), I18n.T("opt_cache"),
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        // --- Save ---

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.SetInt("DefaultVolume", (int)VolumeSlider.Value);
            AppSettings.SetBool("AutoScan", AutoScanBox.IsChecked == true);
            AppSettings.SetStringList("LibraryFolders", LibraryList.Items.Cast<string>());

            AppSettings.SetBool("NavMusic", NavMusicBox.IsChecked == true);
            AppSettings.SetBool("NavArtists", NavArtistsBox.IsChecked == true);
            AppSettings.SetBool("NavAlbums", NavAlbumsBox.IsChecked == true);
            AppSettings.SetBool("NavGenres", NavGenresBox.IsChecked == true);
            AppSettings.SetBool("NavVideos", NavVideosBox.IsChecked == true);
            AppSettings.SetBool("NavPictures", NavPicturesBox.IsChecked == true);
            AppSettings.SetBool("NavOther", NavOtherBox.IsChecked == true);

            string theme = ThemeLightRadio.IsChecked == true ? "light"
                         : ThemeDarkRadio.IsChecked == true ? "dark" : "system";
            bool themeChanged = theme != App.ThemeMode;
            AppSettings.Set("ThemeMode", theme);

            // Lang is written only when the user picked another language, so an unsaved
            // (detected) language keeps following Windows.
            string lang = (LangCombo.SelectedItem as ComboBoxItem)?.Tag as string;
            bool langChanged = lang != null && lang != I18n.Lang;
            if (langChanged) AppSettings.Set("Lang", lang);

            AppSettings.Save();

            // ApplyTheme reads the ThemeMode just set; Init republishes the T_ texts, so open
            // windows switch language at once.
            if (themeChanged) App.ApplyTheme();
            if (langChanged) I18n.Init(lang);

            SettingsChanged = true;
            DialogResult = true;
        }
    }
}
