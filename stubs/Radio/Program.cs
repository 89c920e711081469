// Stand-in for the local radio service that Player asks for tracks, which can't be had here.
// Usage: Radio.exe BASE-URL USERNAME PASSWORD-HASH CATALOGUE
// The catalogue has one track a line: URL, artist and comma-separated tags, split by tabs.
// PlayArtist?arst=NAME and PlayTag?tag=NAME answer the matching URLs, one a line, without regard
// to case; a request for another account gets 403.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Radio
{
    static class Program
    {
        static void Main(string[] args)
        {
            string[][] tracks = File.ReadAllLines(args[3]).Where(l => l != "").Select(l => l.Split('\t')).ToArray();
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Radio service listening at {0}", args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                var query = context.Request.QueryString;
                var response = context.Response;
                string answer = "";
                if (query["username"] != args[1] || query["passwordHash"] != args[2])
                {
                    response.StatusCode = 403;
                    response.StatusDescription = "Logon failed: unknown username or password";
                }
                else if (context.Request.Url.AbsolutePath == "/PlayArtist")
                    answer = Matching(tracks, t => Same(t[1], query["arst"]));
                else if (context.Request.Url.AbsolutePath == "/PlayTag")
                    answer = Matching(tracks, t => t[2].Split(',').Any(tag => Same(tag, query["tag"])));
                else
                    response.StatusCode = 404;
                Console.WriteLine("{0} {1}", response.StatusCode, context.Request.Url.PathAndQuery);
                byte[] body = Encoding.UTF8.GetBytes(answer);
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
        }

        static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static string Matching(string[][] tracks, Func<string[], bool> match)
        {
            return string.Concat(tracks.Where(match).Select(t => t[0] + "\n"));
        }
    }
}
