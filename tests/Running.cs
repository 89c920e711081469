using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NormeZa.Last;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NormeZa.Tests
{
    /// <summary>
    /// A stand-in process that runs until disposed: the radio service or Windows Media Player.
    /// </summary>
    sealed class Running : IDisposable
    {
        public const string Username = "alice";
        public const string PasswordHash = "5f4dcc3b5aa765d61d8327deb882cf99";

        readonly Process process;
        readonly Process child;

        Running(Process process, Process child = null)
        {
            this.process = process;
            this.child = child;
        }

        static Process Start(string program, string arguments)
        {
            return Process.Start(new ProcessStartInfo(program, arguments)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
        }

        public static Running Radio()
        {
            var radio = Start("mono", $"Radio.exe {Util.LocalBaseUrl} {Username} {PasswordHash} catalogue.txt");
            radio.StandardOutput.ReadLine();
            return new Running(radio);
        }

        public static Running Wmplayer()
        {
            // Mono names a process that it starts itself after the program it ran, so a shell of
            // its own starts the player, and reaps it when it is ended.
            var shell = Start("sh", "-c \"sh wmplayer; true\"");
            Assert.True(SpinWait.SpinUntil(Util.IsWindowsMediaPlayerRunning, 5000));
            return new Running(shell, Process.GetProcessesByName("wmplayer").Single());
        }

        public void Dispose()
        {
            (child ?? process).Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// Captures what Media Center's stand-in prints, and gives each test its own application-data
    /// folder.
    /// </summary>
    public abstract class MediaCenterTest : IDisposable
    {
        readonly TextWriter console = Console.Out;
        readonly StringWriter printed = new StringWriter();

        protected MediaCenterTest()
        {
            var appData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            Directory.CreateDirectory(Path.Combine(appData, "NormeZa"));
            Console.SetOut(TextWriter.Synchronized(printed));
        }

        protected static void SaveAccount(params string[] lines)
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            File.WriteAllLines(Path.Combine(appData, "NormeZa", "Options.txt"), lines);
        }

        protected string[] Printed
        {
            get { return printed.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }
    }
}
