/*
 * Performs one HTTP request per tracking URL, with the user agent taken from the program
 * configuration. The response is closed unread, and any failure is logged at debug level rather
 * than thrown, so callers never see an exception.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using NLog;
using SharedCode.Interfaces;

namespace UsageInfo
{
    public class TrackingSender : ITrackingSender
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        readonly IProgramConfiguration programConfiguration;

        public TrackingSender(IProgramConfiguration programConfiguration)
        {
            if (programConfiguration == null)
            {
                // A null configuration is rejected here because every SendRequest call reads
                // UserAgent from it.
                throw new ArgumentNullException("programConfiguration");
            }

            this.programConfiguration = programConfiguration;
        }

        public void SendRequest(string url)
        {
            Logger.Debug("+++");

            Logger.Debug("url=" + url);

            try
            {
                // Create a request to the backend.
                HttpWebRequest myHttpWebRequest;
                myHttpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                myHttpWebRequest.UserAgent = this.programConfiguration.UserAgent;

                // get the response from the backend.
                HttpWebResponse backendResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();

                // Closing the response frees the connection; only the request matters to the
                // backend.
                backendResponse.Close();
            }
            catch (Exception e)
            {
                // Swallowing the exception keeps Tracking's background loop running after a bad
                // URL or network failure.
                Logger.Debug(e);
            }

            Logger.Debug("---");
        }
    }
}
