/*
 * Immutable event data for a track that started or stopped, carrying its name, album, artist,
 * elapsed seconds and duration, with a ToString that writes every field for tracing.
 */
using System;

namespace NormeZa.Last.MediaPlayer
{
  class TrackStoppedOrStartedEventArgs : EventArgs
  {
    readonly bool started;
    readonly string name;
    readonly string album;
    readonly string artist;
    readonly int elapsedSeconds;
    readonly int duration;

    /// <summary>
    /// This overload leaves elapsedSeconds at its default of 0, so ElapsedSeconds reads 0 and
    /// ToString shows Elapsed=0.
    /// </summary>
    public TrackStoppedOrStartedEventArgs(bool started, string name, string album, string artist, int duration)
    {
      this.started = started;
      this.name = name;
      this.album = album;
      this.artist = artist;
      this.duration = duration;
    }
    public TrackStoppedOrStartedEventArgs(bool started, string name, string album, string artist, int elapsedSeconds, int duration)
    {
      this.started = started;
      this.name = name;
      this.album = album;
      this.artist = artist;
      this.elapsedSeconds = elapsedSeconds;
      this.duration = duration;
    }
    /// <summary>
    /// Seconds track is.
    /// </summary>
    public int Duration
    {
      get { return duration; }
    }
    public int ElapsedSeconds
    {
      get { return elapsedSeconds; }
    }
    public bool Started
    {
      get { return started; }
    }
    public string Name
    {
      get { return name; }
    }
    public string Album
    {
      get { return album; }
    }
    public string Artist
    {
      get { return artist; }
    }

    public override string ToString()
    {
      // For example, started true, name "A", null album and artist, 0 elapsed and 200 duration
      // give Started=True, Name='A', Album='', Artist='', Elapsed=0, Duration=200.
      return string.Format("Started={0}, Name='{1}', Album='{2}', Artist='{3}', Elapsed={4}, Duration={5}", started, name, album, artist, elapsedSeconds, duration);
    }
  }
}
