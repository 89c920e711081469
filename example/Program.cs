// Does Media Center's part: launches the background add-in on a thread of its own, then does what
// the markup does for the station on the command line.
// Usage: Example.exe WHAT NAME   (WHAT is Artist for an artist's station, anything else for a tag)
using System;
using System.Threading;
using Microsoft.MediaCenter.Hosting;
using NormeZa.Code;
using NormeZa.Last;

static class Program
{
    static void Main(string[] args)
    {
        new Thread(() => new AddIn().Launch(AddInHost.Current)).Start();
        var player = new Player();
        Console.WriteLine("CanPlay: {0}", player.CanPlay);
        Console.WriteLine("Play: {0}", player.Play(null, args[0], args[1]));
    }
}
