using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.MediaCenter.Hosting;
using NormeZa.Last;
using NormeZa.Last.KeyHook;
using NormeZa.Last.MediaPlayer;
using Xunit;

namespace NormeZa.Tests
{
    public class BackgroundAddInTests : MediaCenterTest
    {
        /// <summary>
        /// Runs a MediaPlayerForm's message loop on a thread of its own, as Launch does, and
        /// collects its events.
        /// </summary>
        sealed class FormHost : IDisposable
        {
            /// <summary>
            /// Filled on the form's thread and drained on the test thread, where Next and
            /// NoMoreEvents wait on it.
            /// </summary>
            public readonly BlockingCollection<TrackStoppedOrStartedEventArgs> Events = new BlockingCollection<TrackStoppedOrStartedEventArgs>();
            public MediaPlayerForm Form { get; private set; }
            readonly Thread thread;

            public FormHost()
            {
                // Set once the form is shown, so Form is assigned and its handle exists before any
                // test calls Invoke or QueueUrl on it.
                var shown = new ManualResetEventSlim();
                thread = new Thread(() =>
                {
                    Form = new MediaPlayerForm();
                    Form.TrackStoppedOrStarted += (sender, e) => Events.Add(e);
                    Form.Shown += (sender, e) => shown.Set();
                    Application.Run(Form);
                });
                thread.Start();
                shown.Wait();
            }

            public TrackStoppedOrStartedEventArgs Next()
            {
                // Waits up to 3 seconds; a timeout fails the test with "no event".
                Assert.True(Events.TryTake(out var e, 3000), "no event");
                return e;
            }

            public void NoMoreEvents()
            {
                // Two and a half seconds with no event counts as silence; an event taken in that
                // time fails the test and is named in the message.
                Assert.False(Events.TryTake(out var e, 2500), "unexpected " + e);
            }

            public void Dispose()
            {
                // Close has to run on the form's thread; closing ends Application.Run there, so
                // Join can return.
                Form.Invoke(new Action(Form.Close));
                thread.Join();
            }
        }

        static void AssertEvent(bool started, string name, TrackStoppedOrStartedEventArgs e)
        {
            Assert.Equal(started, e.Started);
            Assert.Equal(name, e.Name);
        }

        [Fact]
        public void FirstUrlStartsOnceAndStopPlayingStopsOnce()
        {
            using (Running.Wmplayer())
            using (var host = new FormHost())
            {
                host.Form.QueueUrl("http://localhost/music/One.mp3", true);
                AssertEvent(true, "One", host.Next());
                host.NoMoreEvents();
                host.Form.StopPlaying();
                AssertEvent(false, "One", host.Next());
                host.NoMoreEvents();
            }
        }

        [Fact]
        public void TrackChangeStopsTheOldTrackWithItsTicksAndStartsTheNew()
        {
            using (Running.Wmplayer())
            using (var host = new FormHost())
            {
                host.Form.QueueUrl("http://localhost/music/One.mp3", true);
                host.Form.QueueUrl("http://localhost/music/Two.mp3", false);
                AssertEvent(true, "One", host.Next());
                // The pause puts the stopped track's ElapsedSeconds inside the 1 to 3 range
                // asserted below.
                Thread.Sleep(2500);
                host.Form.Next();
                var stopped = host.Next();
                AssertEvent(false, "One", stopped);
                Assert.InRange(stopped.ElapsedSeconds, 1, 3);
                AssertEvent(true, "Two", host.Next());
                // Queuing with true while Two plays gives a stop for Two and then a start for
                // Three.
                host.Form.QueueUrl("http://localhost/music/Three.mp3", true);
                AssertEvent(false, "Two", host.Next());
                AssertEvent(true, "Three", host.Next());
                host.Form.StopPlaying();
            }
        }

        [Fact]
        public void NothingHappensWhileNoPlayerRunsThenQueuingMakesThePlayerOnTheFormsThread()
        {
            using (var host = new FormHost())
            {
                // No wmplayer process is running yet, so this queuing raises no event.
                host.Form.QueueUrl("http://localhost/music/One.mp3", true);
                host.NoMoreEvents();
                using (Running.Wmplayer())
                {
                    host.Form.QueueUrl("http://localhost/music/One.mp3", true);
                    AssertEvent(true, "One", host.Next());
                    // InvokeRequired is true on the test thread only if the control's handle was
                    // made on another thread, the form's.
                    Assert.True(host.Form.Controls[0].InvokeRequired, "player control made off the form's thread");
                }
            }
        }

        /// <summary>
        /// Key input whose keys after the first come once a handler runs, and that says when the
        /// hook has read all of it.
        /// </summary>
        sealed class KeyInput : StringReader
        {
            public readonly ManualResetEventSlim Handling = new ManualResetEventSlim();
            public readonly ManualResetEventSlim AllRead = new ManualResetEventSlim();
            int linesRead;

            public KeyInput(string keys) : base(keys) { }

            public override string ReadLine()
            {
                // Every read after the first waits up to 3 seconds for a handler to start, so the
                // later keys are read while the first handler still runs.
                if (linesRead++ > 0) Handling.Wait(3000);
                var line = base.ReadLine();
                // Null means the input is used up; AllRead then lets the first handler see that
                // the hook read every key.
                if (line == null) AllRead.Set();
                return line;
            }
        }

        [Fact]
        public void HookerRaisesArrowKeyDownsOnlyInPressOrderWhileAHandlerIsSlow()
        {
            var lefts = new BlockingCollection<bool>();
            var input = new KeyInput("Left\nA\nRight\nUp\nLeft\n");
            Console.SetIn(input);
            bool? keysReadDuringFirstHandler = null;
            var hooker = new Hooker();
            hooker.ArrowKey += (sender, e) =>
            {
                input.Handling.Set();
                // Only the first handler waits for all keys to be read; if reading stalled until
                // handlers returned, this would time out after 3 seconds and record false.
                if (keysReadDuringFirstHandler == null) keysReadDuringFirstHandler = input.AllRead.Wait(3000);
                lefts.Add(e.Left);
            };
            hooker.Start();
            var seen = new List<bool>();
            while (lefts.TryTake(out var left, 4000)) seen.Add(left);
            // A and Up raise nothing and each key-up is dropped, so five keys give three events,
            // in order.
            Assert.Equal(new[] { true, false, true }, seen);
            Assert.True(keysReadDuringFirstHandler, "the hook waited for a handler");
        }

        [Fact]
        public void TracerJoinsWritesAndKeepsTheLatestLines()
        {
            // Writes without a line end join the next WriteLine, so a, b and c make one line
            // "abc". With MaxLines 2 only "d" and "e" remain.
            var tracer = new Tracer { MaxLines = 2 };
            tracer.Write("a");
            tracer.Write("b");
            tracer.WriteLine("c");
            tracer.WriteLine("d");
            tracer.WriteLine("e");
            Assert.Equal(new[] { "d", "e" }, tracer.GetTrace());
            // With MaxLines 0 no line is kept.
            tracer.MaxLines = 0;
            tracer.WriteLine("f");
            Assert.Empty(tracer.GetTrace());
            tracer = new Tracer();
            tracer.Write("a");
            tracer.WriteLine("b");
            Assert.Equal(new[] { "ab" }, tracer.GetTrace());
        }

        [Fact]
        public void LaunchSkipsOnTheRightArrow()
        {
            using (Running.Wmplayer())
            {
                Console.SetIn(new StringReader("Right\n"));
                var launch = new Thread(() => new AddIn().Launch(AddInHost.Current));
                launch.Start();
                Assert.True(SpinWait.SpinUntil(() => Printed.Contains("Media Center: SkipForward") && Application.OpenForms.Count > 0, 10000));
                var form = (MediaPlayerForm)Application.OpenForms[0];
                // Closing the form ends Application.Run inside Launch, so the launch thread
                // finishes and can be joined.
                form.Invoke(new Action(form.Close));
                launch.Join();
            }
        }
    }
}
