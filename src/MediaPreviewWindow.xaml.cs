/*
 * Shows a preview window that steps through a list of file paths, rendering each one as a
 * zoomable, draggable image or as a LibVLC video, chosen by file extension. The constructor or
 * LoadList sets the list and index, then LoadCurrent picks OpenImage or OpenVideo. OpenVideo
 * defers InitVideoPlayback until the video view has loaded. Each video gets a fresh LibVLC engine,
 * player and media, and DisposeVideoResources tears all three down before another file is shown
 * and again once the window has closed. Key handlers reuse the button handlers for wrap-around
 * navigation, and fullscreen state is saved in fields and restored from them.
 */
using LibVLCSharp.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EllaVan
{
    public partial class MediaPreviewWindow : Window
    {
        /// <summary>
        /// LibVLC engine, player and media for the current video. All three are null while an image
        /// is shown and are created anew for each video.
        /// </summary>
        private LibVLC _libVLC;
        private LibVLCSharp.Shared.MediaPlayer _mediaPlayer;
        private Media _media;

        /// <summary>
        /// Paths being browsed and the position of the one on screen. Wherever _index is set, it is
        /// kept within 0..Count-1 of a non-empty list.
        /// </summary>
        private List<string> _files;
        private int _index;

        /// <summary>
        /// Current image scale factor. The mouse wheel handler keeps it between 1.0 and 6.0, and it
        /// is reset to 1.0 for each new file.
        /// </summary>
        private double _zoom = 1.0;
        private bool _isFullscreen = false;
        /// <summary>
        /// Of these saved settings, _previousWindowState and _previousTopmost are captured on
        /// entering fullscreen and restored on leaving it.
        /// </summary>
        private WindowState _previousWindowState;
        private WindowStyle _previousWindowStyle;
        private ResizeMode _previousResizeMode;
        private bool _previousTopmost;
        /// <summary>
        /// Drag state: the mouse position and scroll offsets captured at mouse-down. Each move
        /// scrolls relative to where the drag began rather than adding up small deltas.
        /// </summary>
        private bool _isDraggingImage;
        private Point _dragStartPoint;
        private double _dragStartHorizontalOffset;
        private double _dragStartVerticalOffset;

        /// <summary>
        /// Lower-case extensions treated as video. Every other extension, or none, is opened as an
        /// image.
        /// </summary>
        private readonly string[] _videoExtensions =
        {
            ".mp4", ".mkv", ".avi", ".mov", ".wmv"
        };

        /// <summary>
        /// A null list is treated as empty. An out-of-range start index falls back to 0, so for a
        /// list of 3 files a startIndex of 5 shows the first file.
        /// </summary>
        public MediaPreviewWindow(List<string> files, int startIndex)
        {
            InitializeComponent();

            _files = files ?? new List<string>();

            if (_files.Count == 0)
            {
                MessageBox.Show(
                    "Keine Dateien für die Vorschau gefunden.",
                    "Hinweis",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

                // Closed once shown, since the caller still calls Show on it.
                Loaded += (s, e) => Close();
                return;
            }

            if (startIndex < 0 || startIndex >= _files.Count)
                startIndex = 0;

            _index = startIndex;

            // Loads the starting file before the window is shown. For a video, playback waits for
            // the view's Loaded event if the view is not loaded yet.
            LoadCurrent();
            Focus();
        }

        /// <summary>
        /// Replaces the browsed list on an existing window and brings the window forward. A null or
        /// empty list is ignored and the current file stays shown. The caller's list reference is
        /// stored directly.
        /// </summary>
        public void LoadList(List<string> files, int startIndex)
        {
            if (files == null || files.Count == 0)
                return;

            _files = files;

            if (startIndex < 0 || startIndex >= _files.Count)
                startIndex = 0;

            _index = startIndex;

            LoadCurrent();

            // Activation, focus and restoring from minimized are each wrapped separately, so a
            // failure in one still lets the others run.
            try
            {
                Activate();
            }
            catch
            {
                // ignore
            }

            try
            {
                Focus();
            }
            catch
            {
                // ignore
            }

            if (WindowState == WindowState.Minimized)
            {
                try
                {
                    WindowState = WindowState.Normal;
                }
                catch
                {
                    // ignore
                }
            }
        }

        /// <summary>
        /// Compares the lower-cased extension, so "CLIP.MP4" counts as video. A path without an
        /// extension gives an empty string, which matches nothing and is treated as an image.
        /// </summary>
        private bool IsVideoFile(string filePath)
        {
            string ext = Path.GetExtension(filePath)?.ToLowerInvariant() ?? string.Empty;
            return _videoExtensions.Contains(ext);
        }

        /// <summary>
        /// Tears down player, media and engine in that order and nulls each field, so a repeated
        /// call does nothing more. Muting, zeroing volume, stopping, detaching from the view and
        /// disposing each sit in their own try, so one failing step does not skip the rest.
        /// </summary>
        private void DisposeVideoResources()
        {
            try
            {
                if (_mediaPlayer != null)
                {
                    try { _mediaPlayer.Mute = true; } catch { }
                    try { _mediaPlayer.Volume = 0; } catch { }
                    try { _mediaPlayer.Stop(); } catch { }
                    try { if (PreviewVideoView != null) PreviewVideoView.MediaPlayer = null; } catch { }
                    try { _mediaPlayer.Media = null; } catch { }
                    try { _mediaPlayer.Dispose(); } catch { }
                    _mediaPlayer = null;
                }

                if (_media != null)
                {
                    try { _media.Dispose(); } catch { }
                    _media = null;
                }

                if (_libVLC != null)
                {
                    try { _libVLC.Dispose(); } catch { }
                    _libVLC = null;
                }
            }
            catch
            {
                // bewusst leer
            }
        }

        /// <summary>
        /// Returns the image to 1x scale, the top-left scroll position and the arrow cursor, and
        /// cancels any drag flag. It runs on every file change and again after an image has loaded.
        /// </summary>
        private void ResetImageZoom()
        {
            _zoom = 1.0;
            _isDraggingImage = false;

            if (ImageScaleTransform != null)
            {
                ImageScaleTransform.ScaleX = 1.0;
                ImageScaleTransform.ScaleY = 1.0;
            }

            if (ImageScrollViewer != null)
            {
                ImageScrollViewer.ScrollToHorizontalOffset(0);
                ImageScrollViewer.ScrollToVerticalOffset(0);
                ImageScrollViewer.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Shows _files[_index]. A missing file raises an error box and returns early, leaving the
        /// previous title, content and button state in place.
        /// </summary>
        private void LoadCurrent()
        {
            if (_files == null || _files.Count == 0)
                return;

            var file = _files[_index];

            if (!File.Exists(file))
            {
                MessageBox.Show(
                    "Datei nicht gefunden:\n" + file,
                    "Fehler",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return;
            }

            TitleText.Text = Path.GetFileName(file);

            // For "a.mkv" this goes to OpenVideo; for "a.png" or "a.txt" it goes to OpenImage.
            if (IsVideoFile(file))
                OpenVideo(file);
            else
                OpenImage(file);

            UpdateNavigationButtons();
        }

        /// <summary>
        /// Both buttons are always made visible. They are enabled only when there are at least two
        /// files, because with one file both would reload the same entry.
        /// </summary>
        private void UpdateNavigationButtons()
        {
            bool hasMultiple = _files != null && _files.Count > 1;

            if (PrevButton != null)
                PrevButton.Visibility = Visibility.Visible;

            if (NextButton != null)
                NextButton.Visibility = Visibility.Visible;

            if (!hasMultiple)
            {
                PrevButton.IsEnabled = false;
                NextButton.IsEnabled = false;
                return;
            }

            PrevButton.IsEnabled = true;
            NextButton.IsEnabled = true;
        }

        /// <summary>
        /// Any running video is disposed first, so its playback ends before the image is shown.
        /// </summary>
        private void OpenImage(string file)
        {
            DisposeVideoResources();
            ResetImageZoom();

            if (PreviewImage != null)
                PreviewImage.Visibility = Visibility.Visible;

            if (ImageScrollViewer != null)
                ImageScrollViewer.Visibility = Visibility.Visible;

            if (PreviewVideoView != null)
                PreviewVideoView.Visibility = Visibility.Collapsed;

            if (HintText != null)
                HintText.Text = "Mausrad = Zoom | Ziehen = Verschieben | F11 = Vollbild";

            try
            {
                var bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(file, UriKind.Absolute);
                // OnLoad decodes the whole file during EndInit, so the file is not held open
                // afterwards. Freeze makes the bitmap read-only.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                bi.EndInit();
                bi.Freeze();

                PreviewImage.Source = bi;

                // This second reset is queued at Loaded priority, so it runs after the dispatcher
                // has processed layout for the new source. That returns the scroll position to the
                // origin for the new image's extents.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ResetImageZoom();
                }), System.Windows.Threading.DispatcherPriority.Loaded);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Bild konnte nicht geöffnet werden:\n\n" + ex.Message,
                    "Bildfehler",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Switches the visible area to the video view and clears the image source. The previous
        /// video is disposed later, inside InitVideoPlayback.
        /// </summary>
        private void OpenVideo(string file)
        {
            ResetImageZoom();

            if (PreviewImage != null)
            {
                PreviewImage.Source = null;
                PreviewImage.Visibility = Visibility.Collapsed;
            }

            if (ImageScrollViewer != null)
                ImageScrollViewer.Visibility = Visibility.Collapsed;

            if (PreviewVideoView != null)
                PreviewVideoView.Visibility = Visibility.Visible;

            if (HintText != null)
                HintText.Text = "← → = Vor / Zurück | F11 = Vollbild | ESC = Zurück";

            // If the view is not loaded yet, playback is deferred to its Loaded event. The handler
            // unsubscribes itself, so it runs just once, for this file.
            if (PreviewVideoView != null && !PreviewVideoView.IsLoaded)
            {
                RoutedEventHandler handler = null;

                handler = (s, e) =>
                {
                    PreviewVideoView.Loaded -= handler;
                    InitVideoPlayback(file);
                };

                PreviewVideoView.Loaded += handler;
                return;
            }

            InitVideoPlayback(file);
        }

        /// <summary>
        /// Disposes the previous video objects, creates a new engine, player and media, attaches
        /// the player to the view and starts playback. Any exception on this path ends in an error
        /// box.
        /// </summary>
        private void InitVideoPlayback(string file)
        {
            try
            {
                DisposeVideoResources();

                // Core.Initialize loads the native LibVLC libraries and is called before each new
                // LibVLC instance.
                Core.Initialize();

                // These options turn off the on-screen title, snapshot preview, OSD, statistics
                // and automatic subtitle files. They also set file and network caching, both in
                // milliseconds.
                _libVLC = new LibVLC(new[]
                {
                    "--no-video-title-show",
                    "--no-snapshot-preview",
                    "--no-osd",
                    "--no-stats",
                    "--no-sub-autodetect-file",
                    "--quiet",
                    "--file-caching=300",
                    "--network-caching=500"
                });

                _mediaPlayer = new LibVLCSharp.Shared.MediaPlayer(_libVLC);
                _media = new Media(_libVLC, new Uri(file));

                PreviewVideoView.MediaPlayer = _mediaPlayer;
                _mediaPlayer.Play(_media);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Video konnte nicht geöffnet werden:\n\n" + ex.Message,
                    "Videofehler",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Steps back with wrap-around: from index 0 in a list of 4, it goes to index 3.
        /// </summary>
        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            if (_files == null || _files.Count == 0)
                return;

            _index--;
            if (_index < 0)
                _index = _files.Count - 1;

            LoadCurrent();
        }

        /// <summary>
        /// Steps forward with wrap-around: from index 3 in a list of 4, it goes back to index 0.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (_files == null || _files.Count == 0)
                return;

            _index++;
            if (_index >= _files.Count)
                _index = 0;

            LoadCurrent();
        }

        /// <summary>
        /// Fullscreen here means hiding the title bar, maximizing and staying on top. Entering
        /// saves the current WindowState and Topmost; leaving restores them and shows the title bar
        /// again.
        /// </summary>
        private void ToggleFullscreen()
        {
            if (!_isFullscreen)
            {
                _previousWindowState = WindowState;
                _previousTopmost = Topmost;

                if (TitleBar != null)
                    TitleBar.Visibility = Visibility.Collapsed;

                if (HintText != null)
                    HintText.Text = "ESC oder F11 = Vollbild verlassen · ←/→ = Wechseln";

                WindowState = WindowState.Maximized;
                Topmost = true;
                _isFullscreen = true;
            }
            else
            {
                Topmost = _previousTopmost;

                if (TitleBar != null)
                    TitleBar.Visibility = Visibility.Visible;

                if (HintText != null)
                    HintText.Text = "Mausrad = Zoom · Ziehen = Verschieben · F11 = Vollbild · ←/→ = Wechseln";

                WindowState = _previousWindowState;
                _isFullscreen = false;
            }
        }

        /// <summary>
        /// A double click toggles maximize instead of starting a drag. DragMove throws when the
        /// left button is no longer pressed, and the empty catch absorbs that.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                MaximizeButton_Click(sender, null);
                return;
            }

            try
            {
                DragMove();
            }
            catch
            {
                // ignore
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles between maximized and normal, then sets the title-bar icon glyph to match the
        /// new state.
        /// </summary>
        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;

            if (MaximizeIcon != null)
                MaximizeIcon.Text = WindowState == WindowState.Maximized ? "\uE923" : "\uE922";
        }

        private void FullscreenButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleFullscreen();
        }

        /// <summary>
        /// Arrow keys call the click handlers with null arguments, which those handlers do not
        /// read. Escape leaves fullscreen first, and closes the window only when it is not
        /// fullscreen.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right)
            {
                NextButton_Click(null, null);
                return;
            }

            if (e.Key == Key.Left)
            {
                PrevButton_Click(null, null);
                return;
            }

            if (e.Key == Key.F11)
            {
                ToggleFullscreen();
                return;
            }

            if (e.Key == Key.Escape)
            {
                if (_isFullscreen)
                {
                    ToggleFullscreen();
                    return;
                }

                Close();
            }
        }

        /// <summary>
        /// Each wheel event changes zoom by 0.1 whatever the size of Delta, then clamps to
        /// 1.0..6.0. For example, one step up from 5.95 gives 6.05, which is clamped to 6.0.
        /// Marking the event handled keeps the scroll viewer from also scrolling.
        /// </summary>
        private void ImageScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (PreviewImage == null || PreviewImage.Visibility != Visibility.Visible)
                return;

            double zoomStep = e.Delta > 0 ? 0.1 : -0.1;
            _zoom += zoomStep;

            if (_zoom < 1.0) _zoom = 1.0;
            if (_zoom > 6.0) _zoom = 6.0;

            ImageScaleTransform.ScaleX = _zoom;
            ImageScaleTransform.ScaleY = _zoom;

            if (ImageScrollViewer != null)
                ImageScrollViewer.Cursor = _zoom > 1.0 ? Cursors.SizeAll : Cursors.Arrow;

            e.Handled = true;
        }


        /// <summary>
        /// Dragging starts only when zoomed beyond 1.0 with an image visible. The mouse is captured
        /// so that moves and the release still arrive if the pointer leaves the viewer.
        /// </summary>
        private void ImageScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_zoom <= 1.0 || ImageScrollViewer == null || PreviewImage == null || PreviewImage.Visibility != Visibility.Visible)
                return;

            _isDraggingImage = true;
            _dragStartPoint = e.GetPosition(ImageScrollViewer);
            _dragStartHorizontalOffset = ImageScrollViewer.HorizontalOffset;
            _dragStartVerticalOffset = ImageScrollViewer.VerticalOffset;
            ImageScrollViewer.Cursor = Cursors.Hand;
            ImageScrollViewer.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Scrolls against the pointer movement from the starting offsets. With a start offset of
        /// 200 and the mouse moved 50 pixels right, the horizontal offset becomes 150, so the image
        /// follows the pointer.
        /// </summary>
        private void ImageScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDraggingImage || ImageScrollViewer == null)
                return;

            var currentPoint = e.GetPosition(ImageScrollViewer);
            var delta = currentPoint - _dragStartPoint;

            ImageScrollViewer.ScrollToHorizontalOffset(_dragStartHorizontalOffset - delta.X);
            ImageScrollViewer.ScrollToVerticalOffset(_dragStartVerticalOffset - delta.Y);
        }

        /// <summary>
        /// Ends the drag and releases capture. The cursor goes back to the move cursor while still
        /// zoomed, or to the arrow at 1.0.
        /// </summary>
        private void ImageScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isDraggingImage || ImageScrollViewer == null)
                return;

            _isDraggingImage = false;
            ImageScrollViewer.ReleaseMouseCapture();
            ImageScrollViewer.Cursor = _zoom > 1.0 ? Cursors.SizeAll : Cursors.Arrow;
            e.Handled = true;
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Mutes and stops playback as closing begins. Disposal is left to OnClosed, which runs
        /// only once closing has actually completed.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (_mediaPlayer != null)
                {
                    try { _mediaPlayer.Mute = true; } catch { }
                    try { _mediaPlayer.Stop(); } catch { }
                }
            }
            catch
            {
                // ignore
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Releases the player, media and engine after the window has closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            DisposeVideoResources();
            base.OnClosed(e);
        }
    }
}
