namespace JalneTia.PcSync.Logic.Utilities.Json
{
    using System;
    using System.IO;

    using Contracts.Json;

    using Newtonsoft.Json;

    using NLog;

    /// <summary>
    /// Reads and writes objects as JSON text and files with the default serializer settings; a
    /// missing, unreadable or invalid input reads as null.
    /// </summary>
    public class JsonService : IJsonService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns false on any failure instead of throwing. The exception appears only in the
        /// debug log.
        /// </summary>
        public bool CreateJsonFile<T>(string fileFullPath, T objectToSerialize)
        {
            try
            {
                File.WriteAllText(fileFullPath, this.CreateJson(objectToSerialize));
                return true;
            }
            catch (Exception e)
            {
                Logger.Debug("CreateJsonFile failed, path: '" + fileFullPath + "', exception: ", e);
                return false;
            }
        }

        public T ParseJsonFile<T>(string fileFullPath) where T : class
        {
            try
            {
                // A missing or unreadable file is caught and comes back as null.
                return this.ParseJson<T>(File.ReadAllText(fileFullPath));
            }
            catch (Exception e)
            {
                Logger.Debug("ParseJsonFile failed, path: '" + fileFullPath + "', exception: ", e);
                return null;
            }
        }

        public T ParseJson<T>(string json) where T : class
        {
            try
            {
                // Malformed text comes back as null, the same as JSON null, so callers can't tell
                // the two apart.
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception e)
            {
                Logger.Debug("ParseJson failed, exception: ", e);
                return null;
            }
        }

        public string CreateJson<T>(T objectToSerialize)
        {
            // Not wrapped in a try, so serialization errors reach the caller. CreateJsonFile turns
            // them into false.
            return JsonConvert.SerializeObject(objectToSerialize);
        }

        public string CreateJson<T>(T objectToSerialize, bool indent, bool ignoreNullValue)
        {
            // Only null handling changes; every other setting stays at the serializer default.
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = ignoreNullValue ? NullValueHandling.Ignore : NullValueHandling.Include
            };
            return JsonConvert.SerializeObject(objectToSerialize, indent ? Formatting.Indented : Formatting.None, settings);
        }
    }
}
