/*
 * A hidden, borderless form hosts a Windows Media Player control remoted through Media Center,
 * lets callers queue URLs, skip and stop, and raises an event when a track starts or stops. Every
 * public action and every one-second timer tick first calls InitializedWindowsMediaPlayer, which
 * moves to the UI thread, creates the control once and returns false while the player is not
 * running. Calls that touch the player object are invoked onto the UI thread. The timer compares
 * the current item's title, artist and album with the previous tick's values to spot track
 * changes, and counts elapsed seconds by counting ticks.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.MediaCenter.Hosting;
using WMPLib;
using Timer = System.Windows.Forms.Timer;

#endregion

namespace NormeZa.Last.MediaPlayer
{
    public class MediaPlayerForm : Form
    {
        private IContainer components;
        /// <summary>
        /// Enabled at creation with a 1000 ms interval, so elapsed play time is the number of
        /// playing ticks rather than a position read from the player.
        /// </summary>
        private Timer DurationTimer;
        private RemotedWindowsMediaPlayer remotedWindowsMediaPlayer;
        /// <summary>
        /// Stays null until initialization succeeds; a non-null value is what makes later
        /// initialization calls return true at once.
        /// </summary>
        private WindowsMediaPlayer windowsMediaPlayer;

        /// <summary>
        /// -1 means no track is being followed. The first playing tick of a track sets 0 and each
        /// later playing tick adds one, so a track seen on four ticks ends at 3.
        /// </summary>
        private int previousElapsedTime = -1;
        /// <summary>
        /// Track details from the last playing tick; all three are set back to null when playback
        /// stops.
        /// </summary>
        private string previousTitle;
        private string previousAlbum;
        private string previousArtist;
        /// <summary>
        /// Whole seconds, truncated from the player's floating-point duration.
        /// </summary>
        private int previousDuration;

        public MediaPlayerForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.DurationTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // DurationTimer
            // 
            this.DurationTimer.Enabled = true;
            this.DurationTimer.Interval = 1000;
            this.DurationTimer.Tick += new System.EventHandler(this.DurationTimer_Tick);
            // 
            // MediaPlayerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(10, 10);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = new System.Drawing.Point(-100, -100);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MediaPlayerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MediaPlayerForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.MediaPlayerForm_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private void MediaPlayerForm_Load(object sender, EventArgs e)
        {
            InitializedWindowsMediaPlayer();
        }

        private bool InitializedWindowsMediaPlayer()
        {
            // QueueUrl, Next and StopPlaying can be reached off the UI thread: the player control
            // is created on the UI thread all the same. The lock keeps a second one from being made.
            if (InvokeRequired)
            {
                return (bool)Invoke(new Func<bool>(InitializedWindowsMediaPlayer));
            }
            lock (this)
            {
                if (windowsMediaPlayer != null)
                {
                    return true;
                }
                // Nothing is cached on this path, so a later call retries once the player is
                // running.
                if (!Util.IsWindowsMediaPlayerRunning())
                {
                    return false;
                }
                try
                {
                    remotedWindowsMediaPlayer = new RemotedWindowsMediaPlayer();

                    // Adding the control can throw. It is tried up to ten times, 500 ms apart,
                    // which can block for about five seconds; the tenth failure gives up.
                    for (int i = 0; i < 10; i++)
                    {
                        try
                        {
                            Controls.Add(remotedWindowsMediaPlayer);
                            break;
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError("Error adding RemotedWIndowsMedia Player: {0}", e);
                            if (i == 9)
                            {
                                throw;
                            }
                            Thread.Sleep(500);
                        }
                    }

                    // Assigned only after the control has been added, so any earlier failure
                    // leaves this field null and the next call starts over.
                    windowsMediaPlayer = (WindowsMediaPlayer)remotedWindowsMediaPlayer.GetOcx();
                    Trace.TraceInformation("Initialized WMP");
                    return true;
                }
                catch (Exception e)
                {
                    // Reached by any creation failure, including the rethrow after the tenth
                    // failed add.
                    Trace.TraceInformation("Error creating RemotedWindowsMediaPlayer: {0}", e);
                    return false;
                }
            }
        }

        private delegate void QueueUrlDelegate(string url, bool first);

        /// <summary>
        /// With first set, assigning URL replaces whatever is loaded; otherwise the media is
        /// appended to the current playlist. Errors are traced and swallowed, so callers get no
        /// failure signal.
        /// </summary>
        private void PrivateQueueUrl(string url, bool first)
        {
            try
            {
                IWMPMedia media = windowsMediaPlayer.newMedia(url);
                if (first)
                {
                    Trace.TraceInformation("Queuing {0} (first song)", url);
                    windowsMediaPlayer.URL = url;
                }
                else
                {
                    Trace.TraceInformation("Queuing {0} (already playing)", url);
                    windowsMediaPlayer.currentPlaylist.appendItem(media);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Error queueing up {0}: {1}", url, e);
            }
        }

        /// <summary>
        /// If the player is unavailable, the URL is dropped without notice. Invoke blocks the
        /// caller until the UI thread has queued it.
        /// </summary>
        public void QueueUrl(string url, bool first)
        {
            if (InitializedWindowsMediaPlayer())
            {
                QueueUrlDelegate d = PrivateQueueUrl;
                Invoke(d, url, first);
            }
        }


        public void Next()
        {
            if (InitializedWindowsMediaPlayer())
            {
                // Skipping goes through the Media Center transport, not the player object, so the
                // skip itself is not invoked.
                AddInHost.Current.MediaCenterEnvironment.MediaExperience.Transport.SkipForward();
            }
        }

        /// <summary>
        /// Follows the same pattern as QueueUrl: nothing happens unless initialization succeeds,
        /// and the stop runs on the UI thread.
        /// </summary>
        public void StopPlaying()
        {
            if (InitializedWindowsMediaPlayer())
            {
                Invoke(new StopPlayingDelegate(PrivateStopPlaying));
            }
        }

        private delegate void StopPlayingDelegate();

        private void PrivateStopPlaying()
        {
            try
            {
                windowsMediaPlayer.controls.stop();
            }
            catch (Exception e)
            {
                Trace.TraceError("Error asking Windows Media Player to stop: {0}", e);
            }
        }


        /// <summary>
        /// Runs on the UI thread, so the Invoke inside initialization is not needed here, and any
        /// handler of TrackStoppedOrStarted also runs there.
        /// </summary>
        private void DurationTimer_Tick(object sender, EventArgs e)
        {
            if (!InitializedWindowsMediaPlayer())
            {
                return;
            }
            try
            {
                IWMPMedia media = windowsMediaPlayer.controls.currentItem;
                if (media == null)
                {
                    return;
                }

                string title = media.name;
                // The artist reported is read from the album artist attribute.
                string artist = media.getItemInfo("WM/AlbumArtist");
                string album = media.getItemInfo("WM/AlbumTitle");
                int duration = (int)media.duration;

                var playState = windowsMediaPlayer.playState;
                if (playState == WMPPlayState.wmppsStopped ||
                    playState == WMPPlayState.wmppsMediaEnded ||
                    playState == WMPPlayState.wmppsUndefined)
                {
                    // A stop is reported only if a track was being followed, with the elapsed
                    // seconds counted so far. Clearing the fields makes the next playing tick
                    // count as a new track.
                    if (previousArtist != null)
                    {
                        OnTrackStoppedOrStarted(new TrackStoppedOrStartedEventArgs(false, previousTitle, previousAlbum, previousArtist, previousElapsedTime, duration));
                    }
                    previousTitle = previousAlbum = previousArtist = null;
                    previousElapsedTime = -1;
                    return;
                }
                // Returning before the elapsed count means paused time is not added.
                if (playState == WMPPlayState.wmppsPaused)
                {
                    Trace.TraceInformation("MediaPlayerInfo.DurationTimer_Tick but paused for {0}", title);
                    return;
                }

                int elapsed;
                // A change in any of the three fields counts as a new track. For example, if track
                // A was seen on five ticks and then B appears, A is reported stopped with elapsed
                // 4 and its stored duration, B is reported started, and counting restarts at 0.
                if (title != previousTitle || previousArtist != artist || previousAlbum != album)
                {
                    if (previousTitle != null)
                    {
                        OnTrackStoppedOrStarted(new TrackStoppedOrStartedEventArgs(false, previousTitle, previousAlbum, previousArtist, previousElapsedTime, previousDuration));
                    }
                    OnTrackStoppedOrStarted(new TrackStoppedOrStartedEventArgs(true, title, album, artist, duration));

                    Trace.TraceInformation("MediaPlayerInfo.DurationTimer_Tick.  Title changed from {0} to {1}", previousTitle, title);
                    elapsed = 0;
                }
                else
                {
                    elapsed = previousElapsedTime + 1;
                }
                previousTitle = title;
                previousArtist = artist;
                previousAlbum = album;
                previousDuration = duration;
                previousElapsedTime = elapsed;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error handing DurationTimer_Tick: {0}", ex);
            }
        }

        internal event EventHandler<TrackStoppedOrStartedEventArgs> TrackStoppedOrStarted;

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a call through null.
        /// </summary>
        private void OnTrackStoppedOrStarted(TrackStoppedOrStartedEventArgs args)
        {
            EventHandler<TrackStoppedOrStartedEventArgs> handler = TrackStoppedOrStarted;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
