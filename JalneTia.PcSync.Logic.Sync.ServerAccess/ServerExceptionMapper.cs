/*
 * Turns exceptions from server calls into the sync layer's exception types, so callers can tell
 * whether to restart one operation, restart the session or stop it. ThrowMappedSyncingException
 * never returns normally. A temporary HTTP problem becomes a no-internet session restart, a
 * CustomHttpClientException is mapped by its status code, and any other exception is rethrown
 * unchanged. Each mapped exception carries the context, a message taken from the original
 * exception and the original exception itself.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionRestart;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

using System.Net;

namespace JalneTia.PcSync.Logic.Sync.ServerAccess
{
    public class ServerExceptionMapper : IServerExceptionMapper
    {
        public void ThrowMappedSyncingException(Exception exception, IContext context)
        {
            if (exception is HttpTemporaryProblemException)
            {
                throw new SessionRestartNoInternetException(context, exception.Message, exception);
            }

            var httpClientException = exception as CustomHttpClientException;
            if (httpClientException != null)
            {
                ThrowExceptionFromStatusCode(context, httpClientException);
            }
            
            // Reached only for exceptions of neither type above, because the status-code mapping
            // throws on every path.
            throw exception;
        }

        /// <summary>
        /// Throws on every path. An empty exception message is replaced with "default message", so
        /// every mapped exception gets non-empty text.
        /// </summary>
        private static void ThrowExceptionFromStatusCode(IContext context, CustomHttpClientException exception)
        {
            HttpStatusCode statusCode = exception.StatusCode;
            string bodyContent = exception.Message;

            if (string.IsNullOrEmpty(bodyContent))
            {
                bodyContent = "default message";
            }

            // Codes 400, 402, 403, 413, 414, 415, 501 and 507 stop the session and 401 restarts
            // it. Codes 404, 408, 409, 423, 429 and 500, 502, 503, 504 restart only the current
            // operation. Codes 304 and 412 get their own exceptions, which report the outcome of
            // If-None-Match and If-Match checks.
            switch (statusCode)
            {
                // defined error codes handled
                case HttpStatusCode.BadRequest:
                    throw new SessionStopServerProtocolException(context, bodyContent, exception);

                case HttpStatusCode.Unauthorized:
                    throw new SessionRestartSessionExpiredException(context, bodyContent, exception);

                case HttpStatusCode.NotFound:
                    throw new OperationRestartNotFoundException(context, bodyContent, exception);

                case HttpStatusCode.NotImplemented:
                    throw new SessionStopServerProtocolException(context, bodyContent, exception);

                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.BadGateway: // Waiting
                case HttpStatusCode.ServiceUnavailable: // Waiting
                case HttpStatusCode.GatewayTimeout: // Waiting
                    throw new OperationRestartTempServerProblemException(context, bodyContent, exception);

                // only for GET requests which specify an If-None-Match header
                case HttpStatusCode.NotModified:
                    throw new NotModifiedSyncException(context, bodyContent, exception);

                // not defined in this context
                case HttpStatusCode.PaymentRequired:
                case HttpStatusCode.Forbidden:
                    throw new SessionStopFileSystemPermissionException(context, bodyContent, exception);

                // only for operations
                // with if match header field
                case HttpStatusCode.PreconditionFailed:
                    throw new PreconditionFailedSyncException(context, bodyContent, exception);
                case HttpStatusCode.Conflict:       // server object was locked, 
                case (HttpStatusCode)423:           // server object was locked, (webDAV)
                    throw new OperationRestartConflictException(context, bodyContent, exception);

                case (HttpStatusCode)429:   // too many requests, happens for example when syncing blacklist items
                    throw new OperationRestartTooManyRequestsException(context, bodyContent, exception);
                
                case (HttpStatusCode)507: // insufficient storage
                    throw new SessionStopStorageCapacityServerException(context, bodyContent, exception);

                case HttpStatusCode.RequestTimeout:
                    throw new OperationRestartTempServerProblemException(context, bodyContent, exception);

                // likely client protocol implementation error
                // improper request data
                case HttpStatusCode.RequestEntityTooLarge:
                case HttpStatusCode.RequestUriTooLong:
                case HttpStatusCode.UnsupportedMediaType:
                    throw new SessionStopServerProtocolException(context, bodyContent, exception);

                // all other unspecified errors
                default:
                    // Codes not listed above, such as 405, rethrow the original
                    // CustomHttpClientException, so the caller receives it unmapped.
                    throw exception;
            }
        }
    }
}
