/*
 * Handles the main window's menu actions: burning an audio CD, the metadata, options and equalizer
 * dialogs, playlist sorting and M3U files, search filtering, opening a file passed at launch, and
 * shutdown. A burn runs in stages. Each queued track is transcoded to WAV by its own LibVLC
 * instance on a worker task, then cut down to raw 16-bit stereo PCM padded to whole 2352-byte
 * sectors. The total is checked against the 99-track and 80-minute limits, and IMAPI2 writes the
 * tracks track-at-once on a dedicated STA thread, posting progress back through the Dispatcher.
 * The playlist handlers share _playlist and _libraryItems and call RefreshPlaylistUI after they
 * change them.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using Microsoft.Win32;
using LibVLCSharp.Shared;

namespace EllaVan
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Progress runs from 0 to 50 while tracks are converted and from 50 to 100 while they are
        /// burned. The three early returns happen before any UI state changes, so nothing needs
        /// restoring on those paths.
        /// </summary>
        private async void BurnAudioCD_Click(object sender, RoutedEventArgs e)
        {
            if (_burnTracks.Count == 0)
            {
                SetBurnStatus(I18n.T("add_tracks_first"));
                return;
            }

            // A missing combo box and a selection that is not a BurnDriveInfo both lead to the
            // same "pick a burner" message.
            if (!(RecorderCombo?.SelectedItem is BurnDriveInfo driveInfo))
            {
                SetBurnStatus(I18n.T("pick_burner"));
                return;
            }

            var confirm = MessageBox.Show(
                I18n.T("burn_confirm", _burnTracks.Count),
                I18n.T("burn_cd"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (confirm != MessageBoxResult.OK)
            {
                return;
            }

            // The button is disabled and _burning is set before the first await, so the handler
            // cannot be started again mid-burn; the finally block undoes both on every exit path.
            BurnStartButton.IsEnabled = false;
            _burning = true;
            SetBurnStatus(I18n.T("converting"));
            BurnProgress.Value = 0;

            // The GUID in "N" format is 32 hex digits with no hyphens, which gives each burn its
            // own scratch folder under the user's temp directory.
            string tempDir = Path.Combine(Path.GetTempPath(), "EllaVan_Burn_" + Guid.NewGuid().ToString("N"));

            try
            {
                Directory.CreateDirectory(tempDir);

                var pcmFiles = new List<string>();
                // Sum of the padded audio sectors of all tracks, without pre-gaps; it drives both
                // the length check here and the free-space check in BurnTracksToDisc.
                long totalSectors = 0;

                // 1) Alle Quelldateien per libVLC nach 44.1kHz/16Bit-Stereo-WAV wandeln und
                //    direkt als 16-Bit-PCM ohne Header-Versatz ausrichten.
                for (int i = 0; i < _burnTracks.Count; i++)
                {
                    string src = _burnTracks[i];
                    // The two-digit index names the files track00, track01 and so on, in the same
                    // order as _burnTracks.
                    string wavPath = Path.Combine(tempDir, "track" + i.ToString("D2") + ".wav");

                    SetBurnStatus(I18n.T("converting_n", i + 1, _burnTracks.Count, Path.GetFileName(src)));
                    // Conversion fills the first half of the bar; for example, with 4 tracks,
                    // track index 2 starts at 2 * 50 / 4 = 25.
                    BurnProgress.Value = (double)i * 50.0 / _burnTracks.Count;

                    // ConvertToWav can block for up to ten minutes, so it runs on the thread pool;
                    // the continuation comes back to the UI thread, which is why the progress
                    // controls can be set directly afterwards.
                    bool ok = await Task.Run(() => ConvertToWav(src, wavPath));
                    if (!ok)
                    {
                        SetBurnStatus(I18n.T("convert_failed", Path.GetFileName(src)));
                        // Returning from inside try still runs finally, which re-enables the
                        // button and deletes the scratch folder along with any PCM files already
                        // written.
                        return;
                    }

                    string pcmPath = Path.ChangeExtension(wavPath, ".pcm");
                    // The returned length is already padded to a multiple of 2352 bytes, so the
                    // sector division below is exact.
                    long byteLength = await Task.Run(() => WriteCdAudioPcm(wavPath, pcmPath));
                    try
                    {
                        // The intermediate WAV is dropped as soon as its PCM copy exists. A failed
                        // delete is ignored because the whole folder is removed in finally.
                        File.Delete(wavPath);
                    }
                    catch
                    {
                    }
                    // Example: a 3-minute track is 180 * 75 = 13,500 sectors, or 31,752,000 bytes
                    // of PCM.
                    totalSectors += byteLength / 2352; // CD-DA: 16 Bit Stereo = 4 Byte/Sample, 588 Samples/Sektor
                    pcmFiles.Add(pcmPath);
                }

                // Audio-CD: max. 99 Titel, Gesamtlänge gegen das Audio-Zeitlimit prüfen.
                if (pcmFiles.Count > 99)
                {
                    // This limit is checked only after every track has been converted.
                    SetBurnStatus(I18n.T("max_99"));
                    return;
                }
                // CD-Audio: 75 Sektoren/Sekunde, je Titel 2 Sekunden (150 Sektoren) Pre-Gap.
                long usedMinutes = (totalSectors + 150L * pcmFiles.Count) / 4500;
                // 4500 is 75 sectors per second times 60. Example: 10 tracks with 39,000 audio
                // sectors plus 1,500 pre-gap sectors give 40,500 / 4500 = 9 minutes. Integer
                // division truncates, so 79.9 minutes counts as 79 and passes.
                if (usedMinutes >= 80)
                {
                    SetBurnStatus(I18n.T("too_long", usedMinutes));
                    return;
                }

                // 2) Brennvorgang per IMAPI2 im STA-Thread starten.
                SetBurnStatus(I18n.T("burn_starting"));
                BurnProgress.Value = 50;

                // IMAPI2 objects are created and used entirely on the STA thread. Any exception
                // thrown there faults the returned task and is rethrown at this await, so it
                // reaches the catch blocks below.
                await RunOnStaThread(() => BurnTracksToDisc(driveInfo.Id, pcmFiles, totalSectors));

                BurnProgress.Value = 100;
                SetBurnStatus(I18n.T("burn_ok_status"));
                MessageBox.Show(
                    I18n.T("burn_ok_status"),
                    I18n.T("done"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // COMException derives from Exception, so this catch must stay before the general
                // one; it catches IMAPI2 errors, while checks such as missing media or too little
                // space arrive as InvalidOperationException in the next block.
                SetBurnStatus(I18n.T("burn_error_status", ex.Message));
                MessageBox.Show(
                    I18n.T("burn_failed", ex.Message),
                    I18n.T("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                SetBurnStatus(I18n.T("error_status", ex.Message));
                MessageBox.Show(
                    I18n.T("burn_error", ex.Message),
                    I18n.T("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                _burning = false;
                BurnStartButton.IsEnabled = true;
                try
                {
                    if (Directory.Exists(tempDir))
                    {
                        // Recursive delete removes the remaining .pcm files. Errors are swallowed
                        // so cleanup can never replace the burn result shown to the user.
                        Directory.Delete(tempDir, true);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns true only when a plausible WAV file was written; every exception becomes false.
        /// Each call builds a LibVLC instance of its own and does not touch the playback player.
        /// </summary>
        private bool ConvertToWav(string inputPath, string outputPath)
        {
            try
            {
                // The transcode target (signed 16-bit little-endian, 2 channels, 44,100 Hz) is
                // exactly the format WriteCdAudioPcm accepts. The destination path has its
                // backslashes turned into forward slashes before it goes into the option string.
                string opt = ":sout=#transcode{acodec=s16l,channels=2,samplerate=44100}" +
                             ":std{access=file,mux=wav,dst=" + outputPath.Replace("\\", "/") + "}";

                // Video output is switched off, so only the audio stream goes through the
                // transcode chain.
                using (var vlc = new LibVLC("--no-video", "--no-sout-video"))
                using (var media = new Media(vlc, inputPath))
                {
                    media.AddOption(opt);
                    media.AddOption(":sout-keep");

                    using (var player = new LibVLCSharp.Shared.MediaPlayer(media))
                    {
                        // Muting and setting volume to zero keep the conversion silent on the
                        // speakers.
                        player.Mute = true;
                        player.Volume = 0;

                        // The event is set on both end-of-stream and error, so the wait ends
                        // either way; the file check at the end tells the two apart.
                        var done = new System.Threading.ManualResetEventSlim(false);
                        player.EndReached += (s, ev) => done.Set();
                        player.EncounteredError += (s, ev) => done.Set();
                        player.Play();
                        // When the ten-minute timeout expires without a signal, the code carries
                        // on to the same file check instead of failing at once.
                        done.Wait(TimeSpan.FromMinutes(10));
                        // Pauses half a second after the signal, before the player, media and
                        // LibVLC instance are disposed.
                        System.Threading.Thread.Sleep(500);
                    }
                }

                // 44 bytes is the size of a canonical WAV header, so a file holding only a header
                // counts as a failed conversion.
                return File.Exists(outputPath) && new FileInfo(outputPath).Length > 44;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Walks the RIFF chunks, checks the fmt chunk, copies the data payload unchanged to the
        /// .pcm file and zero-pads it to whole 2352-byte sectors. Returns the padded length, which
        /// is always a positive multiple of 2352; every other outcome throws InvalidDataException.
        /// </summary>
        internal static long WriteCdAudioPcm(string wavPath, string pcmPath)
        {
            using (var input = File.OpenRead(wavPath))
            using (var reader = new BinaryReader(input))
            using (var output = File.Create(pcmPath))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                {
                    throw new InvalidDataException("Konvertierte Datei ist keine WAV-Datei.");
                }
                // The RIFF size field is skipped; the loop is bounded by the real stream length
                // instead.
                reader.ReadUInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                {
                    throw new InvalidDataException("Konvertierte Datei ist keine WAV-Datei.");
                }

                bool supported = false;
                // A chunk header needs 8 bytes (4-byte id plus 4-byte size), so a shorter tail
                // ends the walk.
                while (input.Position + 8 <= input.Length)
                {
                    string chunkId = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    // The unsigned size is widened to long, so sizes above 2 GiB stay positive and
                    // the skip arithmetic below cannot overflow.
                    long chunkSize = reader.ReadUInt32();

                    if (chunkId == "fmt ")
                    {
                        // Format tag, channels, sample rate, byte rate, block align and bits per
                        // sample take the first 16 bytes of the fmt chunk, in this order.
                        int format = reader.ReadUInt16();
                        int channels = reader.ReadUInt16();
                        int sampleRate = reader.ReadInt32();
                        reader.ReadInt32(); // byterate
                        reader.ReadUInt16(); // block alignment
                        int bits = reader.ReadUInt16();
                        // Tag 1 is plain PCM and 65534 is the extensible WAV format. Either is
                        // accepted only for 2-channel, 44,100 Hz, 16-bit audio, which needs no
                        // resampling for CD-DA.
                        supported = (format == 1 || format == 65534) && channels == 2 &&
                                    sampleRate == 44100 && bits == 16;
                        if (!supported)
                        {
                            throw new InvalidDataException(
                                "Unerwartetes Audioformat (" + channels + " Kanäle, " + sampleRate +
                                " Hz, " + bits + " Bit).");
                        }
                        // Skips whatever follows the 16 bytes already read, plus the pad byte RIFF
                        // adds after odd-sized chunks. Example: an 18-byte fmt chunk skips 2 more
                        // bytes.
                        input.Position += chunkSize - 16 + (chunkSize & 1);
                        continue;
                    }

                    if (chunkId == "data")
                    {
                        // A data chunk that comes before any fmt chunk is rejected, because its
                        // format is unknown.
                        if (!supported)
                        {
                            throw new InvalidDataException("WAV-Datei ohne Formatangabe.");
                        }
                        long available = input.Length - input.Position;
                        // A declared size of 0, uint.MaxValue or more than the bytes left is
                        // replaced by everything remaining in the file.
                        long dataLength = chunkSize == 0 || chunkSize == uint.MaxValue || chunkSize > available
                            ? available
                            : chunkSize;
                        // Trims to whole 4-byte stereo frames; for example, 10,003 bytes become
                        // 10,000.
                        dataLength -= dataLength % 4;

                        var buffer = new byte[64 * 1024];
                        long remaining = dataLength;
                        while (remaining > 0)
                        {
                            // The cast cannot overflow because Math.Min caps the count at the 64
                            // KiB buffer size.
                            int read = input.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining));
                            if (read <= 0)
                            {
                                // An early end of stream stops the copy, and remaining then holds
                                // the bytes that were never read.
                                break;
                            }
                            output.Write(buffer, 0, read);
                            remaining -= read;
                        }

                        // Counts only the bytes actually copied, so a truncated file yields a
                        // shorter track rather than an error.
                        long byteLength = dataLength - remaining;
                        if (byteLength == 0)
                        {
                            throw new InvalidDataException("Konvertierte Datei enthält keine Audiodaten.");
                        }

                        // Example: 5,000 bytes leave 5000 % 2352 = 296, so padding is 2,056 and
                        // the track becomes 7,056 bytes, exactly 3 sectors. An exact multiple
                        // gives 2352 % 2352 = 0.
                        long padding = (2352 - byteLength % 2352) % 2352;
                        if (padding > 0)
                        {
                            // The padding is zero bytes, which is digital silence at the end of
                            // the track.
                            output.Write(new byte[padding], 0, (int)padding);
                        }
                        return byteLength + padding;
                    }

                    // Chunks other than fmt and data are skipped whole, including the odd-size pad
                    // byte.
                    input.Position += chunkSize + (chunkSize & 1);
                }

                // Reached only when the chunk walk ends without finding a data chunk.
                throw new InvalidDataException("Konvertierte Datei enthält keine Audiodaten.");
            }
        }

        /// <summary>
        /// Runs the action on a new STA thread and exposes its completion as a Task through a
        /// TaskCompletionSource. The bool result carries no meaning; only success or the stored
        /// exception matters.
        /// </summary>
        private static Task RunOnStaThread(Action action)
        {
            var tcs = new TaskCompletionSource<bool>();
            var t = new Thread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    // The exception is stored in the task rather than left to escape the thread,
                    // so the awaiting caller receives it.
                    tcs.SetException(ex);
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            // A foreground thread, so the runtime does not end it on its own while the burn is
            // still running.
            t.IsBackground = false;
            t.Start();
            return tcs.Task;
        }

        /// <summary>
        /// Runs on the STA thread from RunOnStaThread. The nested try/finally blocks release the
        /// media and then exclusive access, in the reverse order they were acquired, even when a
        /// track fails.
        /// </summary>
        private void BurnTracksToDisc(string recorderId, List<string> pcmFiles, long totalSectors)
        {
            var recorder = new IMAPI2.MsftDiscRecorder2();
            recorder.InitializeDiscRecorder(recorderId);
            // Exclusive access is requested without forcing it, so a drive that another program
            // holds makes this call fail with a COMException.
            recorder.AcquireExclusiveAccess(false, "EllaVan");

            try
            {
                var discFormat = new IMAPI2.MsftDiscFormat2TrackAtOnce
                {
                    Recorder = recorder,
                    ClientName = "EllaVan"
                };

                // The media check happens before PrepareMedia, so an unsuitable disc fails without
                // the media ever being locked.
                if (!discFormat.IsCurrentMediaSupported(recorder))
                {
                    throw new InvalidOperationException(I18n.T("no_audio_cd_media"));
                }

                // PrepareMedia must come before FreeSectorsOnMedia and AddAudioTrack are used; the
                // inner finally pairs it with ReleaseMedia.
                discFormat.PrepareMedia();
                try
                {
                    // Uses the same 150-sector pre-gap per track as the minute check in the click
                    // handler.
                    long requiredSectors = totalSectors + 150L * pcmFiles.Count;
                    if (discFormat.FreeSectorsOnMedia < requiredSectors)
                    {
                        // Both figures are turned into whole minutes at 4500 sectors each for the
                        // message.
                        throw new InvalidOperationException(
                            I18n.T("not_enough_space", requiredSectors / 4500, discFormat.FreeSectorsOnMedia / 4500));
                    }

                    for (int t = 0; t < pcmFiles.Count; t++)
                    {
                        // Copying the 1-based number into a local gives each Invoke lambda its own
                        // value. Invoke is synchronous, so the label updates before the track is
                        // written. Example: track 3 of 4 sets the bar to 50 + 2 * 50 / 4 = 75.
                        int track = t + 1;
                        Dispatcher.Invoke(() =>
                        {
                            SetBurnStatus(I18n.T("burning_track", track, pcmFiles.Count));
                            BurnProgress.Value = 50.0 + (track - 1) * 50.0 / pcmFiles.Count;
                        });

                        // Opens the .pcm file read-only as a COM stream, which AddAudioTrack
                        // writes as one track.
                        IMAPI2.IStream audio = CreateImapiStream(pcmFiles[t]);
                        try
                        {
                            discFormat.AddAudioTrack(audio);
                        }
                        finally
                        {
                            // The stream is released after every track, including a failed one, so
                            // its file handle does not stay open until the scratch folder is
                            // deleted.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(audio);
                        }
                    }
                }
                finally
                {
                    discFormat.ReleaseMedia();
                }
            }
            finally
            {
                recorder.ReleaseExclusiveAccess();
            }
        }

        /// <summary>
        /// This handler, CustomizeNavigation_Click and Options_Click all open the same options
        /// dialog.
        /// </summary>
        private void ManageLibraries_Click(object sender, RoutedEventArgs e)
        {
            OpenOptionsDialog();
        }

        // Öffnet den Metadaten-Editor für den gewählten bzw. aktuellen Titel.
        private void ApplyMediaInfoChanges_Click(object sender, RoutedEventArgs e)
        {
            // A selection in the playlist takes priority; otherwise the fallback chain in
            // GetCurrentPlayableMediaItem decides.
            MediaItem target = GetSelectedPlaylistMediaItem() ?? GetCurrentPlayableMediaItem();
            if (target == null || string.IsNullOrWhiteSpace(target.FilePath))
            {
                MessageBox.Show(
                    I18n.T("select_title_first"),
                    I18n.T("media_info"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            OpenMetadataEditor(target.FilePath);
        }

        private void OpenMetadataEditor(string filePath)
        {
            // ShowDialog blocks until the editor closes, so Saved is read only after the user has
            // finished.
            var dialog = new MetadataEditorDialog(filePath) { Owner = this };
            dialog.ShowDialog();
            if (dialog.Saved)
            {
                // The cached library entry for this path is dropped first, so the refreshed list
                // shows the new tags.
                InvalidateLibraryItem(filePath);
                RefreshPlaylistUI();
                SetStatus(I18n.T("meta_updated", System.IO.Path.GetFileName(filePath)));
            }
        }

        private void OpenOptionsDialog()
        {
            var dlg = new OptionsDialog { Owner = this };
            dlg.ShowDialog();
            if (dlg.SettingsChanged)
            {
                // The saved default volume, or 80 when none is stored, is pushed to the slider
                // only after the user changed settings.
                int vol = AppSettings.GetInt("DefaultVolume", 80);
                if (VolumeSlider != null)
                {
                    VolumeSlider.Value = vol;
                }
                ApplyNavVisibilityFromSettings();
                RefreshTexts();
                SetStatus(I18n.T("settings_saved"));
            }
        }

        private static void SetVis(UIElement el, bool visible)
        {
            if (el == null)
            {
                return;
            }
            // Collapsed rather than Hidden, so a hidden button also gives up its layout space.
            el.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Does nothing until a player exists; otherwise it pushes the stored equalizer and on/off
        /// state to the player.
        /// </summary>
        private void ApplyCurrentEqualizer()
        {
            if (_mediaPlayer == null)
            {
                return;
            }
            EqTools.Apply(_mediaPlayer, _activeEqualizer, _eqEnabled);
        }

        // ===================== Menüleisten-Aktionen =====================

        private void Equalizer_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is built around the live player, so it is refused until playback has
            // created one.
            if (_mediaPlayer == null)
            {
                MessageBox.Show(
                    I18n.T("play_first"),
                    I18n.T("eq_tip"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            try
            {
                var dlg = new EqualizerDialog(_mediaPlayer, _activeEqualizer, _eqEnabled) { Owner = this };
                dlg.ShowDialog();
                // The results are read after every close of the dialog, not only after a confirm,
                // and then re-applied to the player.
                _activeEqualizer = dlg.ResultEqualizer;
                _eqEnabled = dlg.ResultEnabled;
                ApplyCurrentEqualizer();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    I18n.T("eq_failed", ex.Message),
                    I18n.T("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Kontextmenü „Metadaten bearbeiten“ – öffnet den Metadaten-Editor für den gewählten Titel.
        private void PlaylistEditMetadata_Click(object sender, RoutedEventArgs e)
        {
            MediaItem item = GetSelectedPlaylistMediaItem();
            if (item == null || string.IsNullOrWhiteSpace(item.FilePath))
            {
                return;
            }
            OpenMetadataEditor(item.FilePath);
        }

        // ===================== Playlist-Sortierung (Menü) =====================

        private void SortByTitle_Click(object sender, RoutedEventArgs e)
        {
            // OrderBy is a stable sort using the default culture-aware string comparer; this key
            // is the file name without extension.
            _playlist = _playlist.OrderBy(p => System.IO.Path.GetFileNameWithoutExtension(p)).ToList();
            RefreshPlaylistUI();
        }

        private void SortByFileName_Click(object sender, RoutedEventArgs e)
        {
            _playlist = _playlist.OrderBy(p => System.IO.Path.GetFileName(p)).ToList();
            RefreshPlaylistUI();
        }

        private void SortByPath_Click(object sender, RoutedEventArgs e)
        {
            // Sorting by the full path groups tracks by folder first.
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

        // Wird aufgerufen, wenn die Datei per „Öffnen mit“/Datei-Doppelklick gestartet wird.
        private void TryOpenFromCommandLine()
        {
            try
            {
                // args[0] is the executable's own path, so the first file is args[1]; any further
                // arguments are ignored.
                var args = Environment.GetCommandLineArgs();
                if (args == null || args.Length < 2)
                {
                    return;
                }
                OpenFileExternally(args[1]);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns silently for a blank path or a missing file, opens an image or video in the
        /// preview, notes any other file in the crash log, and swallows any exception, so a bad
        /// argument never disturbs the window.
        /// </summary>
        public void OpenFileExternally(string filePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    return;
                }
                if (!File.Exists(filePath))
                {
                    return;
                }
                if (!IsAudioFile(filePath))
                {
                    if (IsExternalImageOrVideo(filePath)) OpenExternalPreview(filePath);
                    else CrashLog.Note("Ignored external file: " + filePath);
                    return;
                }
                // The window is restored before Activate so it comes to the front at normal size.
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
                Activate();
                AddFileIfMissing(filePath);
                RefreshPlaylistUI();
                // Looks the path up case-insensitively in _libraryItems, because PlayIndex takes
                // an index into that list. If it is not found, the file is only added and nothing
                // plays.
                int idx = _libraryItems.FindIndex(x => string.Equals(x.FilePath, filePath, StringComparison.OrdinalIgnoreCase));
                if (idx >= 0)
                {
                    PlayIndex(idx);
                }
            }
            catch
            {
            }
        }

        private void SetAsDefault_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(
                I18n.T("default_info"),
                I18n.T("default_title"), MessageBoxButton.OK, MessageBoxImage.Information);
            try
            {
                // The ms-settings URI opens only through the shell, hence UseShellExecute. If it
                // fails, the Control Panel Default Programs page is tried, and if that fails too a
                // warning is shown.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "ms-settings:defaultapps",
                    UseShellExecute = true
                });
            }
            catch
            {
                try
                {
                    System.Diagnostics.Process.Start("control.exe", "/name Microsoft.DefaultPrograms");
                }
                catch
                {
                    MessageBox.Show(
                        I18n.T("default_failed"),
                        I18n.T("error"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        // ===================== Playlists =====================

        private void CreatePlaylist_Click(object sender, RoutedEventArgs e)
        {
            // Saving is refused while _playlist is empty.
            if (_playlist.Count == 0)
            {
                MessageBox.Show(
                    I18n.T("library_empty_pl"),
                    I18n.T("pl_save_title"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            string dir = GetPlaylistsDirectory();
            // CreateDirectory does nothing when the folder exists; it makes sure the dialog's
            // initial directory is real.
            Directory.CreateDirectory(dir);

            var dlg = new SaveFileDialog
            {
                Title = I18n.T("pl_save_title"),
                Filter = I18n.T("pl_filter_save"),
                DefaultExt = ".m3u8",
                InitialDirectory = dir,
                FileName = I18n.T("pl_new_name")
            };

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            try
            {
                SaveM3u(dlg.FileName, _playlist);
                SetStatus(I18n.T("pl_saved", System.IO.Path.GetFileName(dlg.FileName)));
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    I18n.T("pl_save_failed", ex.Message),
                    I18n.T("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OpenPlaylist_Click(object sender, RoutedEventArgs e)
        {
            string dir = GetPlaylistsDirectory();
            Directory.CreateDirectory(dir);

            var dlg = new OpenFileDialog
            {
                Title = I18n.T("pl_open_title"),
                Filter = I18n.T("pl_filter_open"),
                InitialDirectory = dir,
                Multiselect = false
            };

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            try
            {
                var entries = LoadM3u(dlg.FileName);
                int added = 0;
                foreach (var entry in entries)
                {
                    // Lines that are not known library files or no longer exist are skipped
                    // without any message.
                    if (IsKnownLibraryFile(entry) && File.Exists(entry))
                    {
                        // Because added counts only growth of _playlist, entries that
                        // AddFileIfMissing does not append are not counted.
                        int before = _playlist.Count;
                        AddFileIfMissing(entry);
                        if (_playlist.Count > before)
                        {
                            added++;
                        }
                    }
                }

                RefreshPlaylistUI();
                ShowQueueView();
                SetStatus(I18n.T("pl_loaded", added, System.IO.Path.GetFileName(dlg.FileName)));
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    I18n.T("pl_load_failed", ex.Message),
                    I18n.T("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CreateAutoPlaylist_Click(object sender, RoutedEventArgs e)
        {
            // Only items with MediaType "Audio" and a path are passed on, as (path, artist, album,
            // genre) tuples; null tags become empty strings.
            var items = _libraryItems
                .Where(x => x.MediaType == "Audio" && !string.IsNullOrWhiteSpace(x.FilePath))
                .Select(x => Tuple.Create(x.FilePath, x.Artist ?? string.Empty, x.Album ?? string.Empty, x.Genre ?? string.Empty))
                .ToList();

            if (items.Count == 0)
            {
                MessageBox.Show(
                    I18n.T("no_audio_in_lib"),
                    I18n.T("auto_title"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var dlg = new AutoPlaylistDialog(items) { Owner = this };
            dlg.ShowDialog();
        }

        internal static string GetPlaylistsDirectory()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Playlists live in a Playlists folder under the roaming application-data directory.
            return System.IO.Path.Combine(appData, "EllaVan", "Playlists");
        }

        internal static void SaveM3u(string path, IEnumerable<string> files)
        {
            var sb = new StringBuilder();
            // Output is an #EXTM3U header followed by one path per line, LF line endings and no
            // per-track tags; blank entries are dropped.
            sb.Append("#EXTM3U\n");
            foreach (var f in files)
            {
                if (string.IsNullOrWhiteSpace(f))
                {
                    continue;
                }
                sb.Append(f).Append('\n');
            }
            // UTF8Encoding(false) writes UTF-8 without a byte-order mark.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        private static List<string> LoadM3u(string path)
        {
            var result = new List<string>();
            string baseDir = System.IO.Path.GetDirectoryName(path) ?? string.Empty;
            foreach (var line in File.ReadAllLines(path))
            {
                // Blank lines and every line starting with '#' are skipped, which covers the
                // header and any directives.
                string t = (line ?? string.Empty).Trim();
                if (string.IsNullOrEmpty(t) || t.StartsWith("#"))
                {
                    continue;
                }
                string entry = t;
                // Relative entries are resolved against the playlist's own folder. If GetFullPath
                // throws on an invalid path, the raw text is kept, and the caller's File.Exists
                // check then filters it out.
                if (!System.IO.Path.IsPathRooted(entry))
                {
                    try
                    {
                        entry = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, entry));
                    }
                    catch
                    {
                    }
                }
                result.Add(entry);
            }
            return result;
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            var current = tb.Text ?? string.Empty;
            // The placeholder text counts as an empty filter, so showing the hint never filters
            // the list.
            if (string.Equals(current, SearchPlaceholder, StringComparison.Ordinal))
            {
                _searchFilter = string.Empty;
            }
            else
            {
                _searchFilter = current.Trim();
            }
            // The timer is created once and restarted on every keystroke, so the list refreshes
            // only after typing pauses for 220 ms. Five keys 100 ms apart give a single refresh,
            // 220 ms after the last one.
            if (_searchDebounce == null)
            {
                _searchDebounce = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(220) };
                // Stopping inside Tick makes each start fire exactly once.
                _searchDebounce.Tick += (s, ev) => { _searchDebounce.Stop(); RefreshCenterList(); };
            }
            _searchDebounce.Stop();
            _searchDebounce.Start();
        }

        private void SearchBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            // The placeholder is cleared only when it is still showing, so real search text
            // survives a change of focus.
            if (string.Equals(tb.Text, SearchPlaceholder, StringComparison.Ordinal))
            {
                tb.Text = string.Empty;
                tb.Foreground = Brushes.White;
            }
        }

        private void SearchBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            // Only a blank box gets the placeholder back. The list is refreshed directly here
            // rather than through the debounce timer.
            if (string.IsNullOrWhiteSpace(tb.Text))
            {
                tb.Text = SearchPlaceholder;
                tb.Foreground = new SolidColorBrush(Color.FromRgb(113, 113, 122));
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
            // Fallback order: the item at the current playback index, then the selection in the
            // queue, the playlist and the now-playing list.
            if (_currentIndex >= 0 && _currentIndex < _libraryItems.Count)
            {
                return _libraryItems[_currentIndex];
            }
            var queueItem = QueueList?.SelectedItem as MediaItem;
            if (queueItem != null)
            {
                return queueItem;
            }
            var playlistItem = PlaylistList?.SelectedItem as MediaItem;
            if (playlistItem != null)
            {
                return playlistItem;
            }
            var nowItem = NowPlayingList?.SelectedItem as MediaItem;
            if (nowItem != null)
            {
                return nowItem;
            }
            return null;
        }

        private static IMAPI2.IStream CreateImapiStream(string path)
        {
            IMAPI2.IStream stream;
            // Opens the file read-only with normal attributes, without creating it, as a COM
            // IStream that IMAPI2 can read.
            SHCreateStreamOnFileEx(path, 0 /* STGM_READ */, FILE_ATTRIBUTE_NORMAL, false, IntPtr.Zero, out stream);
            return stream;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // Keeps the title-bar maximize icon in step with the new window state.
            UpdateMaximizeIcon();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Saved while the window still exists; once it is closed, RestoreBounds is empty.
            SaveWindowPlacement();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            try
            {
                if (_uiTimer != null)
                {
                    _uiTimer.Stop();
                }
                // Shutdown order: stop the UI timer, bump _playRequest, close the queue, wait at
                // most two seconds for _vlcThread, then dispose the player, the current media and
                // finally the LibVLC instance. Errors are swallowed so the exit below is always
                // reached.
                System.Threading.Interlocked.Increment(ref _playRequest);
                _vlcQueue.CompleteAdding();
                if (_vlcThread != null)
                {
                    _vlcThread.Join(2000);
                }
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
                {
                    _libVlc.Dispose();
                }
            }
            catch
            {
            }
            // Environment.Exit ends the process even while foreground threads, such as a burn's
            // STA thread, are still running.
            Environment.Exit(0);
        }
    }
}
