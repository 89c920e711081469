using System;
using System.IO;

namespace NormeZa.Last
{
    /// <summary>
    /// The saved account, read when created from NormeZa/Options.txt in the user's application-data
    /// folder: the username on the first line and the password hash on the second. No file, or an
    /// empty or missing line, gives null.
    /// </summary>
    public class Options
    {
        public Options()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NormeZa", "Options.txt");
            string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            SavedLastFmUsername = Line(lines, 0);
            SavedLastFmPasswordHash = Line(lines, 1);
        }

        public string SavedLastFmUsername { get; private set; }
        public string SavedLastFmPasswordHash { get; private set; }

        private static string Line(string[] lines, int index)
        {
            return index < lines.Length && lines[index] != "" ? lines[index] : null;
        }
    }
}
