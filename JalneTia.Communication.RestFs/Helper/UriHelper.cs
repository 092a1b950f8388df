using System;

namespace JalneTia.Communication.RestFs.Helper
{
    /// <summary>
    /// Provides helper functions to handle resources Uri's in web API.
    /// </summary>
    public static class UriHelper
    {
        /// <summary>
        /// Extract the value of a query param from uri.
        /// </summary>
        /// <param name="uri">Input uri.</param>
        /// <param name="paramName">Query param name to extract value.</param>
        /// <returns>Value of query param or null if query param not exist.</returns>
        public static string ExtractQueryParamValue(Uri uri, string paramName)
        {
            if (null == uri)
            {
                return null;
            }

            var queryString = uri.Query;
            if (string.IsNullOrEmpty(queryString))
            {
                return null;
            }

            var prefix = paramName + "=";
            // Splitting on both '?' and '&' covers a query that begins with '?', so the first pair
            // is matched like the rest; e.g. "?a=1&b=2" gives "", "a=1", "b=2".
            var tokens = queryString.Split('?', '&');

            foreach (var token in tokens)
            {
                // The match is by prefix and case-sensitive, and the first hit wins; the value
                // comes back as it stands in the query, still percent-encoded.
                if (token.StartsWith(prefix))
                {
                    // A bare "name=" yields an empty string, which differs from the null returned
                    // when the param is absent.
                    return token.Substring(prefix.Length);
                }
            }

            return null;
        }
        
        /// <summary>
        /// Extract resource id from its Uri.
        /// Resource Uri for OX app suite is of the following format: "https://server_name:server_port/webapi/v1/me/default/resources/resource_id".
        /// </summary>
        /// <param name="resourceUriString">Uri of the resource.</param>
        /// <returns>Resource Id.</returns>
        public static string ExtractIdFromResourceUri(string resourceUriString)
        {
            return ExtractStringAfterLastSlash(resourceUriString);
        }

        /// <summary>
        /// Extract share token from shared uri.
        /// shared uri for OX app suite is of the following format: https://server_name:server_port/webapi/v1/share/share_token
        /// </summary>
        /// <param name="shareUriString">Shared uri.</param>
        /// <returns>Share token.</returns>
        public static string ExtractTokenFromShareUri(string shareUriString)
        {
            return ExtractStringAfterLastSlash(shareUriString);
        }

        /// <summary>
        /// Append name=value query param to the uri.
        /// </summary>
        /// <param name="uri">The uri to append query param.</param>
        /// <param name="name">Name of the query param to append.</param>
        /// <param name="value">Value of the query param to append.</param>
        /// <returns>New uri after append query param.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="uri"/>, <paramref name="name"/>, or <paramref name="value"/> is null or empty.</exception>
        public static string AppendQueryParam(string uri, string name, string value)
        {
            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentNullException("uri");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            //If query param already exist, use '&', otherwise use '?'.
            return string.Format(uri.IndexOf('?') == -1 ? "{0}?{1}={2}" : "{0}&{1}={2}", uri, name, value);
        }

        private static string ExtractStringAfterLastSlash(string stringToExtract)
        {
            if (string.IsNullOrEmpty(stringToExtract))
            {
                return null;
            }

            // A trailing '/' leaves an empty last token, so "…/resources/" yields an empty string,
            // not null; a string with no '/' comes back whole.
            var tokens = stringToExtract.Split('/');

            return tokens[tokens.Length - 1];
        }
    }
}
