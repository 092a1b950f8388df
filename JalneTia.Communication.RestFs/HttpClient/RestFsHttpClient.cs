/*
 * Turns the four verbs into one Send path that runs in a fixed order. It first waits as the
 * traffic controller says, then builds the message with the context headers, the optional If-Match
 * and If-None-Match headers and an optional JSON body. It sends the message, buffers the answer
 * and passes the traffic hint on. Only after that does it check the status, then parse and wrap
 * the body. The traffic hint is handed over before any failure is thrown.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using JalneTia.Communication.RestFs.Request;
using JalneTia.Communication.RestFs.TrafficControl;

namespace JalneTia.Communication.RestFs.HttpClient
{
    /// <summary>
    /// Sends RestFs requests with the context's headers, waits first as the traffic controller
    /// says, and hands each answer's traffic hint back to it. The request's query parameters are
    /// not added here: the address already holds them.
    /// </summary>
    public class RestFsHttpClient : IRestFsHttpClient
    {
        /// <summary>
        /// This method object is built once and shared by every Patch call.
        /// </summary>
        private static readonly HttpMethod PatchMethod = new HttpMethod("PATCH");

        private readonly IRestFsContext context;
        private readonly IRestFsResponseParser responseParser;
        private readonly ITrafficController trafficController;
        private readonly System.Net.Http.HttpClient httpClient;

        public RestFsHttpClient(IRestFsContext context, IRestFsResponseParser responseParser, ITrafficController trafficController)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (responseParser == null)
            {
                throw new ArgumentNullException("responseParser");
            }

            if (trafficController == null)
            {
                throw new ArgumentNullException("trafficController");
            }

            this.context = context;
            this.responseParser = responseParser;
            this.trafficController = trafficController;
            // This client keeps HttpClient's default time-out. When that time-out fires,
            // HttpClient throws a cancellation that did not come from the caller's token, so Send
            // turns it into HttpTemporaryProblemException.
            this.httpClient = new System.Net.Http.HttpClient();
        }

        public RestFsResponse<TResult> Get<TRequest, TResult>(string uri, TRequest request, CancellationToken cancellationToken)
            where TRequest : RestFsRequest where TResult : class
        {
            return this.Send<TResult>(HttpMethod.Get, uri, request, cancellationToken);
        }

        public RestFsResponse<TResult> Post<TRequest, TResult>(string uri, TRequest request, CancellationToken cancellationToken)
            where TRequest : RestFsRequest where TResult : class
        {
            return this.Send<TResult>(HttpMethod.Post, uri, request, cancellationToken);
        }

        public RestFsResponse<TResult> Patch<TRequest, TResult>(string uri, TRequest request, CancellationToken cancellationToken)
            where TRequest : RestFsRequest where TResult : class
        {
            return this.Send<TResult>(PatchMethod, uri, request, cancellationToken);
        }

        public RestFsResponse<TResult> Delete<TRequest, TResult>(string uri, TRequest request, CancellationToken cancellationToken)
            where TRequest : RestFsRequest where TResult : class
        {
            return this.Send<TResult>(HttpMethod.Delete, uri, request, cancellationToken);
        }

        private RestFsResponse<TResult> Send<TResult>(HttpMethod method, string uri, RestFsRequest request, CancellationToken cancellationToken)
            where TResult : class
        {
            // The wait happens before the message exists and uses the caller's token, so a cancel
            // during the wait sends nothing.
            this.trafficController.DelayThisRequest(cancellationToken);

            using (HttpRequestMessage message = RestFsHttpTransport.CreateRequest(method, uri, this.context))
            {
                // A null or empty etag adds no header, which makes the request unconditional.
                if (!string.IsNullOrEmpty(request.IfMatchHeader))
                {
                    message.Headers.TryAddWithoutValidation("If-Match", request.IfMatchHeader);
                }

                if (!string.IsNullOrEmpty(request.IfNoneMatchHeader))
                {
                    message.Headers.TryAddWithoutValidation("If-None-Match", request.IfNoneMatchHeader);
                }

                // Only a null body leaves the message without content; an empty string is still
                // sent as empty JSON content.
                if (request.Body != null)
                {
                    message.Content = new StringContent(request.Body, Encoding.UTF8, "application/json");
                }

                using (HttpResponseMessage response = RestFsHttpTransport.Send(this.httpClient, message, HttpCompletionOption.ResponseContentRead, cancellationToken))
                {
                    // The hint is handed over before the status check, so a failing answer still
                    // sets the controller's pace. When the header is absent, null is passed.
                    string trafficHint = RestFsHttpTransport.GetHeader(response, RestFsHttpTransport.TrafficHintHeaderName);
                    this.trafficController.SetCurrentTrafficHint(trafficHint);

                    // The body is read before the check so that it can become the exception's
                    // message.
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    RestFsHttpTransport.ThrowIfNotSuccess(response, body);

                    // An empty body parses to null, and the response's raw body is then null too.
                    // For example, a 204 answer with no content gives null for both.
                    TResult data = this.responseParser.Parse<TResult>(body);
                    return new RestFsResponse<TResult>(
                        uri,
                        response.StatusCode,
                        RestFsHttpTransport.GetHeader(response, RestFsHttpTransport.DetailedStatusHeaderName),
                        RestFsHttpTransport.GetHeader(response, RestFsHttpTransport.VersionHeaderName),
                        trafficHint,
                        data == null ? null : body,
                        data);
                }
            }
        }
    }
}
