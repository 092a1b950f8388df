/*
 * Obtains a service context string for a user in two HTTP steps that share the httpWebRequest
 * field, so Stop can abort whichever request is in flight. GetServiceContext first posts the
 * URL-escaped credentials and service id as a form to the configured address with redirects turned
 * off, and keeps the Location header of a 301 or 302 answer. It then posts an empty body to that
 * location and returns the response text. A stop request, a missing redirect, an enhanced-status
 * header or a non-OK final status gives an empty string; errors are logged rather than thrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

using NLog;

namespace JalneTia.Communication.RestFs
{
    public class PersonalAgentContextService : CommunicationDefinitions.Interfaces.IPersonalAgentContextService
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string uasUrl;
        private readonly string uasServiceId;
        private readonly string userAgent;
        private readonly string appHeader;
        /// <summary>
        /// Holds the request being built or sent so Stop, called from another thread, can abort it.
        /// Every return after a request has been created sets it back to null.
        /// </summary>
        private HttpWebRequest httpWebRequest;

        public PersonalAgentContextService(string uasUrl, string uasServiceId, string userAgent, string appHeader)
        {
            this.uasUrl = uasUrl;
            this.uasServiceId = uasServiceId;
            this.userAgent = userAgent;
            this.appHeader = appHeader;
        }

        /// <summary>
        /// Only ever set to true, so after Stop any later call that reaches either check returns an
        /// empty string without sending.
        /// </summary>
        private bool IsStop { get; set; }

        public void Stop()
        {
            Logger.Debug("Stop");
            this.IsStop = true;
            // Aborting makes a pending GetRequestStream or GetResponse throw. The catch blocks log
            // the error, and the method then returns an empty string because no usable location or
            // OK status was recorded.
            this.httpWebRequest?.Abort();
        }

        public string GetServiceContext(string userName, string password)
        {
            Logger.Debug("GetServiceContext");

            // Empty credentials return before any request object is created.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }

            string location = string.Empty;
            // Credentials are percent-escaped so characters such as & or = cannot split the form
            // fields; for example, the password a&b is sent as a%26b. The service id is inserted
            // unescaped.
            string body = string.Format(
                CultureInfo.InvariantCulture,
                "username={0}&password={1}&serviceID={2}",
                UrlEncode(userName),
                UrlEncode(password),
                uasServiceId);
            // ContentLength below is set from this byte count, so it must match exactly what is
            // written to the request stream.
            byte[] bodyBytes = Encoding.ASCII.GetBytes(body);

            this.httpWebRequest = (HttpWebRequest)WebRequest.Create(this.uasUrl);
            this.httpWebRequest.Method = "POST";
            this.httpWebRequest.UserAgent = userAgent;
            // Redirects are not followed because step two needs the Location header of the 301/302
            // answer itself.
            this.httpWebRequest.AllowAutoRedirect = false;
            this.httpWebRequest.Accept = "*/*";
            // Starts as NotFound so the final OK check fails unless a response really reported OK.
            // Step one overwrites it, for example with 302. That value still fails the check if
            // step two throws before it gets a response.
            HttpStatusCode statusCode = HttpStatusCode.NotFound;
            string xuiEnhancedStatus = string.Empty;
            try
            {
                // The check comes after the request is stored in the field. A Stop that arrives
                // before this point is honored here, and one that arrives later can abort the
                // stored request.
                if (this.IsStop)
                {
                    this.httpWebRequest = null;
                    return string.Empty;
                }

                this.httpWebRequest.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
                this.httpWebRequest.ContentLength = bodyBytes.Length;
                using (Stream stream = this.httpWebRequest.GetRequestStream())
                {
                    stream.Write(bodyBytes, 0, bodyBytes.Length);
                }

                using (HttpWebResponse httpWebResponse = this.httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    if (httpWebResponse != null)
                    {
                        statusCode = httpWebResponse.StatusCode;
                        // A non-empty X-UI-Enhanced-Status header makes the method give up after
                        // this step, even when a location was returned.
                        xuiEnhancedStatus = httpWebResponse.GetResponseHeader("X-UI-Enhanced-Status");
                        if (statusCode == HttpStatusCode.MovedPermanently || statusCode == HttpStatusCode.Found)
                        {
                            location = httpWebResponse.GetResponseHeader("location");
                        }
                    }
                }
            }
            catch (WebException webException)
            {
                Logger.Error("GetServiceContext: UAS");
                Logger.Error("GetServiceContext UAS", webException);
                // Only protocol errors carry a response whose status can be logged; other
                // failures, such as an abort, may carry none.
                if (webException.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpStatusCode httpStatus = ((HttpWebResponse)webException.Response).StatusCode;
                    Logger.Error("GetServiceContext: HttpStatus=" + httpStatus);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetServiceContext: UAS");
                Logger.Error("GetServiceContext UAS", ex);
            }

            Logger.Debug("GetServiceContext: Location received=" + !string.IsNullOrEmpty(location));
            Logger.Debug("GetServiceContext: Enhanced Status=" + xuiEnhancedStatus);
            // Step two runs only when a redirect location exists and no enhanced status was sent.
            if (string.IsNullOrEmpty(location) || !string.IsNullOrEmpty(xuiEnhancedStatus))
            {
                this.httpWebRequest = null;
                return string.Empty;
            }

            string result = string.Empty;
            // Step two goes to the redirect target, adding the application header and asking for
            // JSON.
            this.httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(location);
            this.httpWebRequest.Method = "POST";
            this.httpWebRequest.Headers.Add("X-UI-APP: " + appHeader);
            this.httpWebRequest.UserAgent = userAgent;
            this.httpWebRequest.Accept = "application/json";
            try
            {
                if (this.IsStop)
                {
                    this.httpWebRequest = null;
                    return string.Empty;
                }

                // The POST has no body, so the length is set to zero explicitly.
                this.httpWebRequest.ContentLength = 0;
                using (HttpWebResponse httpWebResponse = this.httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    StreamReader streamReader = null;
                    if (httpWebResponse != null)
                    {
                        statusCode = httpWebResponse.StatusCode;
                        streamReader = new StreamReader(httpWebResponse.GetResponseStream());
                    }

                    // A null response leaves streamReader null; using accepts a null resource, and
                    // the inner check skips reading.
                    using (streamReader)
                    {
                        if (streamReader != null)
                        {
                            result = streamReader.ReadToEnd();
                            streamReader.Close();
                        }
                    }
                }
            }
            catch (WebException webException)
            {
                Logger.Error("GetServiceContext: HSP");
                Logger.Error("GetServiceContext HSP", webException);
                if (webException.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpStatusCode httpStatus = ((HttpWebResponse)webException.Response).StatusCode;
                    Logger.Error("GetServiceContext: HttpStatus=" + httpStatus);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetServiceContext: HSP");
                Logger.Error("GetServiceContext HSP", ex);
            }

            // This discards a body read from a non-OK answer and rejects a status left over from
            // step one.
            if (statusCode != HttpStatusCode.OK)
            {
                result = string.Empty;
            }

            Logger.Debug("GetServiceContext: Context length=" + result.Length);
            this.httpWebRequest = null;
            return result;
        }

        private static string UrlEncode(string url)
        {
            return Uri.EscapeDataString(url);
        }
    }
}
