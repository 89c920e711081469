using System.Diagnostics;

namespace NormeZa.Last
{
    public static class Util
    {
        /// <summary>
        /// The local radio service's base URL.
        /// </summary>
        public const string LocalBaseUrl = "http://localhost:18181/";

        public static bool IsWindowsMediaPlayerRunning()
        {
            return Process.GetProcessesByName("wmplayer").Length > 0;
        }
    }
}
