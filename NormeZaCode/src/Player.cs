/*
 * Turns a user's artist or tag request into a Media Center audio queue. Play checks the name, then
 * RequestTracks uses the saved username and password hash to fetch a newline-separated list of
 * track URLs from a local endpoint, and UpdateQueue hands them to Media Center before the add-in
 * goes full screen and closes. Failures are shown in a dialog using the exception text. CanPlay
 * reports whether both credentials are saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using NormeZa.Last;
using Timer=Microsoft.MediaCenter.UI.Timer;

namespace NormeZa.Code
{
    public class Player : ModelItem
    {
        /// <summary>
        /// Supplies the error dialog title, the string that marks an artist request, and the prefix
        /// that identifies a logon failure.
        /// </summary>
        private readonly Settings settings = new Settings();
        private readonly ArrayListDataSet tracks = new ArrayListDataSet();

        /// <summary>
        /// For debugging only!!
        /// </summary>
        public ArrayListDataSet Tracks
        {
            // Each read traces every track and flushes before returning the same live list.
            get
            {
                foreach (Track track in tracks)
                {
                    Trace.TraceInformation(track.ToString());
                }
                Trace.Flush();
                return tracks;
            }
        }

        public bool CanPlay
        {
            get
            {
                // A fresh Options is read on each call, so newly saved credentials count at once.
                var options = new Options();
                return 
                    !String.IsNullOrEmpty(options.SavedLastFmPasswordHash) && 
                    !String.IsNullOrEmpty(options.SavedLastFmUsername);
            }
        }

        /// <summary>
        /// For a WebException carrying an HTTP response, this returns the server's status
        /// description; any other exception yields its own Message.
        /// </summary>
        private static string GetMessageFromException(Exception ex)
        {
            var webException = ex as WebException;
            if (webException == null)
            {
                return ex.Message;
            }
            var webResponse = webException.Response as HttpWebResponse;
            if (webResponse == null)
            {
                return ex.Message;
            }
            return webResponse.StatusDescription;
        }

        private static WebClient GetAuthenticatedWebClient()
        {
            var webClient = new WebClient();
            var options = new Options();
            // A missing username is sent as an empty value, while the hash is sent as stored.
            webClient.QueryString["username"] = options.SavedLastFmUsername ?? "";
            webClient.QueryString["passwordHash"] = options.SavedLastFmPasswordHash;
            return webClient;
        }

        /// <summary>
        /// Returns true only when the request failed with a message starting with the logon-failed
        /// prefix; success and every other failure return false.
        /// </summary>
        public bool Play(PageSession pageSession, object hostObject, string what, string name)
        {
            // A name of only whitespace counts as empty.
            if (name.Trim() == "")
            {
                AddInHost.Current.MediaCenterEnvironment.Dialog("Please enter something to play!",
                                                                settings.DialogTitleForErrors,
                                                                DialogButtons.Ok, 0, true);
                return false;
            }

            IEnumerable<string> initialTrackUrls = null;
            try
            {
                initialTrackUrls = RequestTracks(what, name);
            }
            catch (Exception ex)
            {
                var exceptionMessage = GetMessageFromException(ex);
                Trace.TraceError("UpdateQueue Error: {0}", ex);
                AddInHost.Current.MediaCenterEnvironment.Dialog(
                    exceptionMessage,
                    settings.DialogTitleForErrors,
                    DialogButtons.Ok, 0, true);
                // Other errors leave initialTrackUrls null, so nothing is queued and false is
                // returned.
                if (exceptionMessage.StartsWith(settings.LogonFailedStartString))
                {
                    return true;
                }
            }

            // An empty list is not null, so the add-in still goes full screen and closes with
            // nothing queued.
            if (initialTrackUrls != null)
            {
                UpdateQueue(initialTrackUrls);
                Thread.Sleep(2000);
                AddInHost.Current.MediaCenterEnvironment.MediaExperience.GoToFullScreen();
                AddInHost.Current.ApplicationContext.CloseApplication();
            }
            
            return false;
        }

        private IEnumerable<string> RequestTracks(string what, string name)
        {
            var webClient = GetAuthenticatedWebClient();
            string whatString;
            string action;
            // Any other value, including null, is treated as a tag request.
            if (what == settings.PlayArtistMcmlString)
            {
                whatString = "arst";
                action = "PlayArtist";
            }
            else
            {
                whatString = "tag";
                action = "PlayTag";
            }
            webClient.QueryString[whatString] = name;
            // For an artist the request goes to LocalBaseUrl plus "PlayArtist", with username,
            // passwordHash and arst in the query string.
            var responseData = webClient.DownloadData(Util.LocalBaseUrl + action);
            var responseStream = new MemoryStream(responseData);
            var reader = new StreamReader(responseStream);
            var trackUrls = new List<string>();
            // Each line becomes one URL, and a blank line is kept as an empty entry.
            while (!reader.EndOfStream)
            {
                trackUrls.Add(reader.ReadLine());
            }
            return trackUrls;
        }

        private static void UpdateQueue(IEnumerable<string> initialTrackUrls)
        {
            // The first URL replaces what is playing and every later one is appended, so three
            // URLs give replace, append, append.
            bool doAppend = false;
            foreach (var url in initialTrackUrls)
            {
                AddInHost.Current.MediaCenterEnvironment.PlayMedia(MediaType.Audio, url, doAppend);
                doAppend = true;
            }
        }
        
        public bool Play(object hostObject, string what, string name)
        {
            // Uses the current page session.
            return Play(PageSession.Current, hostObject, what, name);
        }

        public void ShowQueue(object page)
        {
            // page must be a string, or the cast throws.
            PageSession.Current.GoToPage((string) page);
        }
    }
}
