using System;
using JalneTia.PcSync.Logic.Utilities.Contracts.Json;

namespace JalneTia.Communication.RestFs.HttpClient
{
    /// <summary>
    /// Parses JSON bodies through the JSON service; a body asked for as a string is returned as it
    /// came.
    /// </summary>
    public class RestFsResponseParser : IRestFsResponseParser
    {
        private readonly IJsonService jsonService;

        public RestFsResponseParser(IJsonService jsonService)
        {
            if (jsonService == null)
            {
                throw new ArgumentNullException("jsonService");
            }

            this.jsonService = jsonService;
        }

        public T Parse<T>(string content) where T : class
        {
            if (string.IsNullOrEmpty(content))
            {
                return null;
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)content;
            }

            return this.jsonService.ParseJson<T>(content);
        }
    }
}
