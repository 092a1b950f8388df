/*
 * Checks six connection settings once, at construction, and keeps them in read-only properties,
 * with the user name stripped of one fixed mail-domain suffix.
 */
using System;

namespace JalneTia.Communication.RestFs
{
    /// <summary>
    /// All values are required; an empty or null one throws at construction.
    /// </summary>
    public class RestFsContext : IRestFsContext
    {
        public RestFsContext(string apiUri, string apiKey, string userAgent, string appHeader, string userName, string sessionId)
        {
            // The checks run in parameter order, so when several values are bad the exception
            // names the first of them, starting with apiUri.
            if (string.IsNullOrEmpty(apiUri))
            {
                throw new ArgumentException("invalid param", "apiUri");
            }

            if (string.IsNullOrEmpty(apiKey))
            {
                throw new ArgumentException("invalid param", "apiKey");
            }

            if (string.IsNullOrEmpty(userAgent))
            {
                throw new ArgumentException("invalid param", "userAgent");
            }

            if (string.IsNullOrEmpty(appHeader))
            {
                throw new ArgumentException("invalid param", "appHeader");
            }

            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("invalid param", "userName");
            }

            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentException("invalid param", "sessionId");
            }

            // Values are assigned only after every check has passed, so a failed construction
            // leaves no partly filled object.
            this.ApiUri = apiUri;
            this.ApiKey = apiKey;
            this.UserAgent = userAgent;
            this.AppHeader = appHeader;
            // Addresses built from UserName use this converted form, not the name as given.
            this.UserName = ConvertUserNameForWebdeHack(userName);
            this.SessionId = sessionId;
        }

        public string ApiUri { get; private set; }

        public string ApiKey { get; private set; }

        public string UserAgent { get; private set; }

        public string AppHeader { get; private set; }

        public string UserName { get; private set; }

        public string SessionId { get; private set; }

        /// <summary>
        /// The suffix test ignores case, but the cut keeps the rest of the name as given; a name
        /// ending in the suffix written in capitals loses all of it.
        /// </summary>
        private static string ConvertUserNameForWebdeHack(string origName)
        {
            // normalize
            if (origName.ToLowerInvariant().EndsWith("@web.de"))
            {
                // HACK!
                return origName.Substring(0, origName.Length - "@web.de".Length);
            }

            // Names that contain the suffix anywhere but at the end come back unchanged.
            return origName;
        }
    }
}
