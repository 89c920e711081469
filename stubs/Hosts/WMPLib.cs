// Stand-in for Windows Media Player's COM library (WMPLib) and its remoted control, which need
// Windows. One player keeps a playlist and a play state; it plays nothing and reads no tags.
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace WMPLib
{
    public enum WMPPlayState { wmppsUndefined = 0, wmppsStopped = 1, wmppsPaused = 2, wmppsPlaying = 3, wmppsMediaEnded = 8 }

    public interface IWMPMedia
    {
        string name { get; }
        double duration { get; }
        string getItemInfo(string attribute);
    }

    class Media : IWMPMedia
    {
        public Media(string url)
        {
            name = Path.GetFileNameWithoutExtension(url);
        }

        public string name { get; }
        public double duration { get { return 0; } }
        public string getItemInfo(string attribute) { return ""; }
    }

    /// <summary>
    /// The player, its playlist (currentPlaylist) and its controls (controls) in one object.
    /// </summary>
    public class WindowsMediaPlayer
    {
        internal static readonly WindowsMediaPlayer Running = new WindowsMediaPlayer();

        readonly List<IWMPMedia> playlist = new List<IWMPMedia>();
        int current = -1;

        public WMPPlayState playState { get; private set; }
        public WindowsMediaPlayer currentPlaylist { get { return this; } }
        public WindowsMediaPlayer controls { get { return this; } }

        public IWMPMedia newMedia(string url)
        {
            return new Media(url);
        }

        /// <summary>
        /// Replaces the playlist with this URL and plays it.
        /// </summary>
        public string URL
        {
            set
            {
                lock (playlist)
                {
                    playlist.Clear();
                    playlist.Add(newMedia(value));
                    current = 0;
                    playState = WMPPlayState.wmppsPlaying;
                }
            }
        }

        public void appendItem(IWMPMedia media)
        {
            lock (playlist) playlist.Add(media);
        }

        public IWMPMedia currentItem
        {
            get { lock (playlist) return current < 0 ? null : playlist[current]; }
        }

        public void stop()
        {
            playState = WMPPlayState.wmppsStopped;
        }

        /// <summary>
        /// Plays the next item; after the last one it stops.
        /// </summary>
        public void next()
        {
            lock (playlist)
            {
                if (current + 1 < playlist.Count)
                {
                    current++;
                    playState = WMPPlayState.wmppsPlaying;
                }
                else
                    playState = WMPPlayState.wmppsStopped;
            }
        }
    }

    public class RemotedWindowsMediaPlayer : Control
    {
        public object GetOcx()
        {
            return WindowsMediaPlayer.Running;
        }
    }
}
