/*
 * Stand-in for LibVLCSharp.WPF, which no package source serves here. VideoView is a plain WPF
 * control that holds the MediaPlayer it is given so the project's code can run; it draws no
 * video (LibVLC still plays the sound).
 */
using System.Windows.Controls;

namespace LibVLCSharp.WPF
{
    public class VideoView : ContentControl
    {
        public LibVLCSharp.Shared.MediaPlayer MediaPlayer { get; set; }
    }
}
