/*
 * Code behind the CD/DVD dialog. Button handlers collect paths, a burner id and a label on the UI
 * thread, then hand a DiscTools call to Run. Run disables the tabs and drive list, shows an
 * indeterminate progress bar and executes the call on a new STA thread through RunSta. It keeps
 * any exception message and reports success or failure once the thread ends. _busy blocks a second
 * job and window closing in the meantime, and _lastFailed tells SaveIso_Click whether to show its
 * own result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;

namespace EllaVan
{
    /// <summary>
    /// CD/DVD tools for the player: build a data disc from files and folders,
    /// save it as an ISO, burn an ISO to disc, or erase a rewritable disc.
    /// Disc work runs on its own STA thread so the window stays responsive.
    /// </summary>
    public partial class DiscToolsWindow : Window
    {
        private string _isoPath;      // .iso chosen for burning
        /// <summary>
        /// True while Run is active; checked by Run, Close_Click and the Closing handler.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Set by Run when its last action threw; read by SaveIso_Click, which passes no success
        /// text to Run.
        /// </summary>
        private bool _lastFailed;

        public DiscToolsWindow()
        {
            InitializeComponent();
            // Shows the size line for the empty list before any path is added.
            UpdateSize();
            // Burners are scanned once the window has loaded, and again on each Rescan click.
            this.Loaded  += (s, e) => Rescan();
            this.Closing += (s, e) => { if (_busy) e.Cancel = true; };
        }

        // --- Burners ---

        private void Rescan_Click(object sender, RoutedEventArgs e) { Rescan(); }

        private async void Rescan()
        {
            // Cleared first, so a failed scan leaves no stale burner selectable.
            DriveCombo.Items.Clear();
            StatusText.Text = I18n.T("searching_burners");

            List<DiscTools.Drive> drives = null;
            string err = null;
            // ListDrives creates IMAPI2 objects, so it runs on an STA thread like the disc jobs;
            // its exceptions are caught inside and shown as status text.
            await RunSta(() =>
            {
                try { drives = DiscTools.ListDrives(); }
                catch (Exception ex) { err = ex.Message; }
            });

            if (err != null) { StatusText.Text = I18n.T("burner_scan_failed", err); return; }

            // The continuation resumes on the UI thread, so the combo box can be filled here.
            foreach (var d in drives) DriveCombo.Items.Add(d);
            if (drives.Count > 0)
            {
                DriveCombo.SelectedIndex = 0;
                StatusText.Text = I18n.T("burners_found", drives.Count);
            }
            else StatusText.Text = I18n.T("no_burner");
        }

        /// <summary>
        /// Returns the chosen burner's Id, or null after asking the user in the status line to pick
        /// one.
        /// </summary>
        private string SelectedDrive()
        {
            var d = DriveCombo.SelectedItem as DiscTools.Drive;
            if (d == null) { StatusText.Text = I18n.T("pick_burner"); return null; }
            return d.Id;
        }

        // --- Data disc list ---

        private List<string> Paths()
        {
            // Items are the path strings added by AddPath, so ToString returns them unchanged.
            return DataList.Items.Cast<object>().Select(o => o.ToString()).ToList();
        }

        private void AddPath(string p)
        {
            if (string.IsNullOrWhiteSpace(p)) return;
            // Duplicates are dropped by exact string match against the existing items.
            if (!DataList.Items.Contains(p)) DataList.Items.Add(p);
        }

        private void UpdateSize()
        {
            var paths = Paths();
            // Recomputed from disk on every change by walking each listed folder.
            SizeText.Text = I18n.T("dt_size", paths.Count, DiscTools.Mb(DiscTools.TotalSize(paths)));
        }

        private void AddFiles_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                Multiselect = true,
                Filter = I18n.T("dt_all_files")
            };
            if (dlg.ShowDialog(this) == true)
            {
                foreach (string f in dlg.FileNames) AddPath(f);
                UpdateSize();
            }
        }

        private void AddFolder_Click(object sender, RoutedEventArgs e)
        {
            // Folders come from the Windows Forms dialog, which is disposed after use.
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog { Description = I18n.T("dt_pick_folder") })
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    AddPath(dlg.SelectedPath);
                    UpdateSize();
                }
            }
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (DataList.SelectedItem != null)
            {
                DataList.Items.Remove(DataList.SelectedItem);
                UpdateSize();
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            DataList.Items.Clear();
            UpdateSize();
        }

        private void DataList_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Only file drops are accepted; any other data shows the no-drop cursor.
            e.Effects = e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop)
                      ? System.Windows.DragDropEffects.Copy : System.Windows.DragDropEffects.None;
            e.Handled = true;
        }

        private void DataList_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // FileDrop data is a string array of full paths; other data yields null and the drop
            // is ignored.
            var dropped = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
            if (dropped == null) return;
            foreach (string p in dropped) AddPath(p);   // folders too
            UpdateSize();
        }

        // --- Data tab ---

        private async void BurnData_Click(object sender, RoutedEventArgs e)
        {
            var paths = Paths();
            // The list is checked before the burner, so an empty list is reported even when no
            // burner is selected.
            if (paths.Count == 0) { StatusText.Text = I18n.T("dt_empty"); return; }
            string id = SelectedDrive();
            if (id == null) return;

            // Label and paths are read here on the UI thread; the worker thread receives only
            // these values.
            string label = LabelBox.Text;
            await Run(() => DiscTools.BurnData(id, paths, label), I18n.T("dt_done_burn"));
        }

        private async void SaveIso_Click(object sender, RoutedEventArgs e)
        {
            var paths = Paths();
            if (paths.Count == 0) { StatusText.Text = I18n.T("dt_empty"); return; }
            string label = LabelBox.Text;

            // Suggests the trimmed label, or "Disc" when the label is blank, as the .iso file
            // name.
            var dlg = new SaveFileDialog
            {
                Filter = I18n.T("dt_iso_filter"),
                FileName = (string.IsNullOrWhiteSpace(label) ? "Disc" : label.Trim()) + ".iso"
            };
            if (dlg.ShowDialog(this) != true) return;
            string target = dlg.FileName;

            long size = 0;
            // Run gets no done text, so success is reported below with the byte count that the
            // lambda stored in size.
            await Run(() => size = DiscTools.CreateIsoFile(paths, label, target), null);
            // Skipped after a failure, because Run has already shown the error.
            if (!_lastFailed) StatusText.Text = I18n.T("dt_done_iso", DiscTools.Mb(size));
        }

        // --- ISO tab ---

        private void PickIso_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                Filter = I18n.T("dt_iso_filter") + "|" + I18n.T("dt_all_files")
            };
            if (dlg.ShowDialog(this) == true)
            {
                _isoPath = dlg.FileName;
                // Shows the file name with its size, e.g. "disc.iso  (700.0 MB)".
                IsoText.Text = Path.GetFileName(_isoPath) + "  (" + DiscTools.Mb(new FileInfo(_isoPath).Length) + ")";
            }
        }

        private async void BurnIso_Click(object sender, RoutedEventArgs e)
        {
            // The chosen file is checked again, since it may have been moved or deleted after it
            // was picked.
            if (string.IsNullOrEmpty(_isoPath) || !File.Exists(_isoPath))
            {
                StatusText.Text = I18n.T("dt_no_iso");
                return;
            }
            string id = SelectedDrive();
            if (id == null) return;
            string iso = _isoPath;
            await Run(() => DiscTools.BurnIso(id, iso), I18n.T("dt_done_burn"));
        }

        // --- Erase tab ---

        private async void EraseQuick_Click(object sender, RoutedEventArgs e) { await Erase(false); }
        private async void EraseFull_Click(object sender, RoutedEventArgs e)  { await Erase(true); }

        private async Task Erase(bool full)
        {
            string id = SelectedDrive();
            if (id == null) return;
            // Nothing is erased unless the user confirms with OK.
            if (MessageBox.Show(this, I18n.T("dt_confirm_erase"), I18n.T("dt_tab_erase"),
                    MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;
            await Run(() => DiscTools.Erase(id, full), I18n.T("dt_done_erase"));
        }

        // --- Plumbing ---

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while a job runs.
            if (!_busy) Close();
        }

        private async Task Run(Action work, string doneText)
        {
            // A second request while a job runs is dropped without notice.
            if (_busy) return;
            _busy = true;
            // Reset on every run, so SaveIso_Click reads only this run's outcome.
            _lastFailed = false;
            SetControlsEnabled(false);
            Busy.Visibility = Visibility.Visible;
            Busy.IsIndeterminate = true;
            StatusText.Text = I18n.T("dt_working");

            string err = null;
            // Errors are caught inside the thread, so the awaited task completes normally and the
            // UI is always restored below.
            await RunSta(() =>
            {
                try { work(); }
                catch (Exception ex) { err = ex.Message; }
            });

            Busy.IsIndeterminate = false;
            Busy.Visibility = Visibility.Collapsed;
            SetControlsEnabled(true);
            _busy = false;

            // A failure goes to both the status line and a warning box; success is announced only
            // when the caller supplied text.
            if (err != null)
            {
                _lastFailed = true;
                StatusText.Text = I18n.T("dt_failed", err);
                MessageBox.Show(this, I18n.T("dt_failed", err), I18n.T("dt_title"),
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (doneText != null)
            {
                StatusText.Text = doneText;
                MessageBox.Show(this, doneText, I18n.T("dt_title"),
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void SetControlsEnabled(bool on)
        {
            // Only the tabs and drive list are disabled; Close stays clickable, but Close_Click
            // ignores it while busy.
            Tabs.IsEnabled = on;
            DriveCombo.IsEnabled = on;
        }

        /// <summary>
        /// Runs <paramref name="action"/> on a fresh background STA thread, as
        /// IMAPI2 expects. Exceptions surface on the awaiting side.
        /// </summary>
        private static Task RunSta(Action action)
        {
            // The task completes from the worker thread once the action returns or throws.
            var tcs = new TaskCompletionSource<bool>();
            var th = new Thread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception ex) { tcs.SetException(ex); }
            });
            // The apartment state must be set before Start, and IMAPI2 objects are then created on
            // this thread.
            th.SetApartmentState(ApartmentState.STA);
            // Marked as a background thread, so a running job does not keep the process alive
            // after the app exits.
            th.IsBackground = true;
            th.Start();
            return tcs.Task;
        }
    }
}
