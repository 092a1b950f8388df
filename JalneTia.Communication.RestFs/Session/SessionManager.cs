/*
 * Obtains and caches a session id for the service; one lock shares it safely across threads.
 * GetNewSessionId returns the cached id while it exists and the caller's credentials match the
 * last ones used. Otherwise it logs in: it posts the form-encoded credentials and service id with
 * redirects off, expects a 302 answer, and reads the session query parameter from its Location
 * header. InvalidateSessionId clears the cached id so the next call logs in again. A missing
 * credential, a non-302 answer, or a redirect without a location or session id throws
 * SessionAuthorizationException and leaves the cached id null.
 */
using System;
using System.Net;

using NLog;

using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.Communication.RestFs.Helper;
using System.Net.Http;
using System.Net.Http.Headers;

namespace JalneTia.Communication.RestFs.Session
{
    public class SessionManager : ISessionManager
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string uri;
        private readonly string serviceId;
        private readonly object locker;

        /// <summary>
        /// The cached id is null until the first login, after invalidation and after a failed
        /// login.
        /// </summary>
        private string sessionId;
        /// <summary>
        /// Credentials of the last login attempt, compared with each caller's values to decide
        /// whether the cached id still belongs to them.
        /// </summary>
        private string currentUserName;
        private string currentPassword;

        public SessionManager(string uri, string serviceId)
        {
            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentNullException("uri");
            }

            if (string.IsNullOrEmpty(serviceId))
            {
                throw new ArgumentNullException("serviceId");
            }

            this.uri = uri;
            this.serviceId = serviceId;

            this.locker = new object();
        }

        public string GetNewSessionId(string userName, string password)
        {
            // The lock makes the check and the login one step, so concurrent callers with the same
            // credentials trigger a single login and then share its id.
            lock (this.locker)
            {
                if (!string.IsNullOrEmpty(this.sessionId) && !this.CredentialsHaveChanged(userName, password))
                {
                    return this.sessionId;
                }

                Logger.Debug("we use a new session id");
                // Fills this.sessionId or throws; an exception passes through the lock to the
                // caller.
                this.GetSessionId(userName, password);
                return this.sessionId;
            }
        }

        public void InvalidateSessionId()
        {
            lock (this.locker)
            {
                this.sessionId = null;
                Logger.Debug("session id invalidated");
            }
        }

        /// <summary>
        /// Missing stored credentials or missing new credentials count as a change. An empty pair
        /// therefore never reuses a cached id; it reaches GetSessionId, which rejects it. Names and
        /// passwords are compared ordinally and case-sensitively, so Bob and bob count as
        /// different.
        /// </summary>
        private bool CredentialsHaveChanged(string userName, string password)
        {
            if (string.IsNullOrEmpty(this.currentUserName) || string.IsNullOrEmpty(this.currentPassword))
            {
                return true; // there are no currentcredentials yet
            }

            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return true; // there are no new credentials yet
            }

            return string.CompareOrdinal(this.currentUserName, userName) != 0 || string.CompareOrdinal(this.currentPassword, password) != 0;
        }

        private void GetSessionId(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new SessionAuthorizationException("userName empty");
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new SessionAuthorizationException("password empty");
            }

            // Stored before the request, so the next call compares against these values even if
            // this login fails.
            this.currentUserName = userName;
            this.currentPassword = password;
            this.sessionId = null;

            // Redirects are turned off so the 302 itself, with its Location header, is returned
            // instead of being followed.
            HttpClientHandler clientHandler = new HttpClientHandler()
            {
                AllowAutoRedirect = false
            };

            var client = new System.Net.Http.HttpClient(clientHandler);
            var redirectContent = new StringContent(string.Format("username={0}&password={1}&serviceID={2}",
                                                                  Uri.EscapeDataString(userName),
                                                                  Uri.EscapeDataString(password),
                                                                  this.serviceId));
            redirectContent.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded") { CharSet = "UTF-8" };

            // Waits synchronously for the answer while holding the lock, so other callers block
            // until this login ends.
            var response = client.PostAsync(this.uri, redirectContent).Result;

            if (response.StatusCode != HttpStatusCode.Found)
            {
                Logger.Error("Unexpected status code: {0}", response.StatusCode);
                throw new SessionAuthorizationException("No redirect");
            }

            var redirectLocation = response.Headers.Location;
            if (null == redirectLocation)
            {
                Logger.Error("Location header empty");
                throw new SessionAuthorizationException("Location empty");
            }

            // If the helper finds no session parameter in the redirect address, the empty check
            // below rejects the login.
            this.sessionId = UriHelper.ExtractQueryParamValue(redirectLocation, "session");

            if (string.IsNullOrEmpty(this.sessionId))
            {
                Logger.Error("Session id not found: " + redirectLocation);
                throw new SessionAuthorizationException("Session id not found");
            }
        }
    }
}
