/*
 * Starts the background add-in. It adds a Tracer trace listener and traces the player form's track
 * stop and start events. A keyboard hook skips to the next track on a right-arrow key-down and
 * only traces a left one. The form's message loop then runs on this thread.
 */
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.MediaCenter.Hosting;
using NormeZa.Last.KeyHook;
using NormeZa.Last.MediaPlayer;

namespace NormeZa.Last
{
    /// <summary>
    /// The background add-in's entry point: Media Center calls Launch on a thread of its own.
    /// </summary>
    public class AddIn : IAddInEntryPoint
    {
        public void Launch(AddInHost host)
        {
            Trace.Listeners.Add(new Tracer());
            var form = new MediaPlayerForm();
            form.TrackStoppedOrStarted += (sender, e) => Trace.TraceInformation(e.ToString());
            var hooker = new Hooker();
            hooker.ArrowKey += (sender, e) =>
            {
                Trace.TraceInformation("ArrowKey Left={0}", e.Left);
                if (!e.Left)
                {
                    form.Next();
                }
            };
            hooker.Start();
            // Blocks until the form closes, so Launch returns only then.
            Application.Run(form);
        }
    }
}
