using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

namespace JalneTia.Communication.RestFs.HttpClient
{
    /// <summary>
    /// What the RestFs and file clients share on the wire: the headers that carry the context, and
    /// the mapping of failures to the exceptions the sync engine reacts to.
    /// </summary>
    internal static class RestFsHttpTransport
    {
        internal const string AppHeaderName = "X-UI-APP";
        internal const string ApiKeyHeaderName = "X-UI-API-KEY";
        internal const string SessionHeaderName = "X-UI-SESSION";
        internal const string DetailedStatusHeaderName = "X-UI-DETAILED-STATUS";
        internal const string VersionHeaderName = "X-UI-VERSION";
        internal const string TrafficHintHeaderName = "X-UI-TRAFFIC-HINT";

        internal static HttpRequestMessage CreateRequest(HttpMethod method, string uri, IRestFsContext context)
        {
            var message = new HttpRequestMessage(method, uri);
            message.Headers.TryAddWithoutValidation("User-Agent", context.UserAgent);
            message.Headers.TryAddWithoutValidation(AppHeaderName, context.AppHeader);
            message.Headers.TryAddWithoutValidation(ApiKeyHeaderName, context.ApiKey);
            message.Headers.TryAddWithoutValidation(SessionHeaderName, context.SessionId);
            // Bodies go at once: waiting for a 100 Continue only slows every post down.
            message.Headers.ExpectContinue = false;
            return message;
        }

        /// <summary>
        /// Returns the answer whatever its status. A cancelled token ends in
        /// OperationCanceledException; a network failure or a time-out in
        /// HttpTemporaryProblemException.
        /// </summary>
        internal static HttpResponseMessage Send(System.Net.Http.HttpClient client, HttpRequestMessage message, HttpCompletionOption completionOption, CancellationToken token)
        {
            try
            {
                return client.SendAsync(message, completionOption, token).GetAwaiter().GetResult();
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                throw;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException || ex is IOException)
            {
                throw new HttpTemporaryProblemException(message.Method + " " + message.RequestUri + ": " + ex.Message);
            }
        }

        internal static string GetHeader(HttpResponseMessage response, string name)
        {
            return response.Headers.TryGetValues(name, out var values) ? values.FirstOrDefault() : null;
        }

        /// <summary>
        /// Throws CustomHttpClientException for any status outside 2xx, with the server's detailed
        /// status, or else the body, as its message.
        /// </summary>
        internal static void ThrowIfNotSuccess(HttpResponseMessage response, string body)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            string detailedStatus = GetHeader(response, DetailedStatusHeaderName);
            throw new CustomHttpClientException(response.StatusCode, string.IsNullOrEmpty(detailedStatus) ? body : detailedStatus);
        }
    }
}
