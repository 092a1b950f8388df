/*
 * Holds the immutable result of one REST file-system call: the requested address, the HTTP status,
 * three header-derived strings, and the body as raw text and as typed data.
 */
using System;
using System.Net;

namespace JalneTia.Communication.RestFs
{
    public class RestFsResponse<T> where T : class
    {
        public RestFsResponse(
            string uri,
            HttpStatusCode statusCode,
            string xuiDetailedStatus,
            string xuiVersion,
            string xuiTrafficHint,
            string contentString,
            T contentData)
        {
            // A response must name the address it came from; null or empty is rejected.
            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentException("invalid param", "uri");
            }

            // Text and typed data must come together. An empty body with null data is valid, while
            // text with null data, or data with empty text, throws.
            var hasContentString = !String.IsNullOrEmpty(contentString);
            var hasContentData = contentData != null;
            if (hasContentString != hasContentData)
            {
                throw new ArgumentException("invalid param", "contentData");
            }

            this.Uri = uri;
            this.StatusCode = statusCode;
            // Missing header values become empty strings so readers need no null checks.
            // ContentData may be null, but only when ContentString is empty.
            this.XuiDetailedStatus = xuiDetailedStatus ?? string.Empty;
            this.XuiVersion = xuiVersion ?? string.Empty;
            this.XuiTrafficHint = xuiTrafficHint ?? string.Empty;
            this.ContentString = contentString ?? string.Empty;
            this.ContentData = contentData;
        }

        public string Uri { get; private set; }

        public HttpStatusCode StatusCode { get; private set; }

        public string XuiDetailedStatus { get; private set; }

        public string XuiVersion { get; private set; }

        public string XuiTrafficHint { get; private set; }

        public string ContentString { get; private set; }

        public T ContentData { get; private set; }
    }
}
