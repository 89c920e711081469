// Stand-in for Windows Media Center's add-in API (Microsoft.MediaCenter*), which runs only inside
// Media Center. Each call prints one line saying what Media Center was asked; playing goes to the
// stand-in Windows Media Player, as Media Center plays through it.
using System;
using Microsoft.MediaCenter.Hosting;
using WMPLib;

namespace Microsoft.MediaCenter
{
    public enum DialogButtons { Ok = 1 }

    public enum MediaType { Audio }

    public class MediaCenterEnvironment
    {
        public MediaExperience MediaExperience { get; } = new MediaExperience();

        /// <summary>
        /// Only prints, ignoring the buttons, timeout and modality, whereas Media Center shows a
        /// dialog with those buttons and closes it after the timeout.
        /// </summary>
        public void Dialog(string text, string caption, DialogButtons buttons, int timeout, bool isModal)
        {
            AddInHost.Print("Dialog '{0}': {1}", caption, text);
        }

        public void PlayMedia(MediaType mediaType, object media, bool addToQueue)
        {
            AddInHost.Print("PlayMedia {0} {1} addToQueue={2}", mediaType, media, addToQueue);
            WindowsMediaPlayer player = WindowsMediaPlayer.Running;
            if (addToQueue)
                player.currentPlaylist.appendItem(player.newMedia((string)media));
            else
                player.URL = (string)media;
        }
    }

    public class MediaExperience
    {
        public MediaTransport Transport { get; } = new MediaTransport();

        public void GoToFullScreen()
        {
            AddInHost.Print("GoToFullScreen");
        }
    }

    public class MediaTransport
    {
        public void SkipForward()
        {
            AddInHost.Print("SkipForward");
            WindowsMediaPlayer.Running.controls.next();
        }
    }
}

namespace Microsoft.MediaCenter.Hosting
{
    public interface IAddInEntryPoint
    {
        void Launch(AddInHost host);
    }

    public class AddInHost
    {
        public static AddInHost Current { get; } = new AddInHost();
        public MediaCenterEnvironment MediaCenterEnvironment { get; } = new MediaCenterEnvironment();
        public ApplicationContext ApplicationContext { get; } = new ApplicationContext();

        internal static void Print(string format, params object[] args)
        {
            Console.WriteLine("Media Center: " + format, args);
        }
    }

    public class ApplicationContext
    {
        public void CloseApplication()
        {
            AddInHost.Print("CloseApplication");
        }
    }

    public class PageSession
    {
        public static PageSession Current { get; } = new PageSession();

        public void GoToPage(string source)
        {
            AddInHost.Print("GoToPage {0}", source);
        }
    }
}

namespace Microsoft.MediaCenter.UI
{
    public class ModelItem { }

    public class ArrayListDataSet : System.Collections.ArrayList { }

    /// <summary>
    /// Has no members, unlike Media Center's UI timer, which has an interval, can be started and
    /// stopped, and raises a Tick event.
    /// </summary>
    public class Timer { }
}
