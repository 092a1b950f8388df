namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Reflection;

    using NLog;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    /// <summary>
    /// Implements IMetaDataStore.
    /// Saves/loads a given object to/from json files.
    /// </summary>
    public class MetaDataStoreJson : IMetaDataStore
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string FileExtensionJson = ".json";

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaDataStoreJson"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// storeWinDirPath must not be null
        /// </exception>
        /// <param name="storeWinDirPath">
        /// The store win dir path, i.e. the directory where the json files live.
        /// </param>
        public MetaDataStoreJson(string storeWinDirPath)
        {
            if (storeWinDirPath == null)
            {
                throw new ArgumentNullException("storeWinDirPath");
            }

            this.StoreWinDirPath = storeWinDirPath;
            // This is a static shared by all instances, and it is set again each time an instance
            // is built. If it cannot be resolved it becomes null, and Load and Save then fail and
            // report through their catch blocks.
            TypeDataContractJsonSerializer = GetDataContractJsonSerializerType();
        }

        /// <summary>
        /// Gets StoreWinDirPath.
        /// </summary>
        public string StoreWinDirPath { get; }

        private static Type TypeDataContractJsonSerializer { get; set; }

        /// <summary>
        /// Determines the windows file path for the given storeName.
        /// </summary>
        /// <param name="storeName">
        /// Name of the store.
        /// </param>
        /// <returns>
        /// The windows file path.
        /// </returns>
        public string GetStoreWinFilePath(string storeName)
        {
            // Example: store name "2w_00_archive" gives "<dir>\2w_00_archive.json".
            return Path.Combine(this.StoreWinDirPath, storeName + FileExtensionJson);
        }

        /// <summary>
        /// Determines whether the given file exists.
        /// </summary>
        /// <param name="storeName">
        /// Name of the store.
        /// </param>
        /// <returns>
        /// <c>true</c> if the file exists; otherwise, <c>false</c>.
        /// </returns>
        public bool StoreFileExists(string storeName)
        {
            // Any error, such as a bad path, is reported as a missing file rather than thrown.
            try
            {
                return File.Exists(this.GetStoreWinFilePath(storeName));
            }
            catch (Exception exception)
            {
                Logger.Debug("--- failed (exception occured): {0}", exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Tries to delete the given store file.
        /// </summary>
        /// <param name="storeName">
        /// Name of the store.
        /// </param>
        public void TryToDeleteStoreFile(string storeName)
        {
            try
            {
                // A missing file is not an error for File.Delete; other failures are only logged.
                File.Delete(this.GetStoreWinFilePath(storeName));
            }
            catch (Exception exception)
            {
                Logger.Debug("--- failed (exception occured): {0}", exception.Message);
            }
        }

        /// <summary>
        /// Loads an object from the json file.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the object to load.
        /// </typeparam>
        /// <param name="name">
        /// The name of the store.
        /// </param>
        /// <returns>
        /// The object or null if the object could not be loaded.
        /// </returns>
        public T Load<T>(string name) where T : class
        {
            Logger.Debug("+++ name: {0}", name);

            try
            {
                // Every failure, including a missing file or unreadable JSON, returns null, so
                // callers cannot tell a missing store from a broken one.
                using (var fileStream = new FileStream(this.GetStoreWinFilePath(name), FileMode.Open))
                {
                    var result = (T)ReadObject(fileStream, typeof(T));
                    Logger.Debug("--- ok");
                    return result;
                }
            }
            catch (FileNotFoundException)
            {
                Logger.Debug("--- file not found (we ignore this); name: {0}", name);
                return null;
            }
            catch (Exception exception)
            {
                Logger.Debug("--- failed (exception occured): {0}", exception.Message);
                return null;
            }
        }

        /// <summary>
        /// Saves the object to a json file.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the object to save
        /// </typeparam>
        /// <param name="name">
        /// The name of the store.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// True on success, false on error.
        /// </returns>
        public bool Save<T>(string name, T data) where T : class
        {
            Logger.Debug("+++ name: {0}", name);

            try
            {
                // FileMode.Create truncates the old file first, so a failed write can leave a
                // partial file that Load later treats as unreadable and returns null.
                using (var fileStream = new FileStream(this.GetStoreWinFilePath(name), FileMode.Create))
                {
                    WriteObject(fileStream, data, typeof(T));
                    Logger.Debug("--- ok");
                    return true;
                }
            }
            catch (Exception exception)
            {
                Logger.Debug("--- failed (exception occured): {0}", exception.Message);
                return false;
            }
        }

        /// <summary>
        /// The serializer is looked up by name through reflection. The first assembly is tried,
        /// then the second, and the result is null if neither loads.
        /// </summary>
        private static Type GetDataContractJsonSerializerType()
        {
            const string AssemblyName = "System.Runtime.Serialization, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
            const string ClassName = "System.Runtime.Serialization.Json.DataContractJsonSerializer";

            try
            {
                return Assembly.Load(AssemblyName).GetType(ClassName);
            }
            catch (Exception exception)
            {
                Logger.Trace("System.Runtime.Serialization", exception);
            }

            const string AssemblyName2 = "System.ServiceModel.Web, Version=3.5.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
            const string ClassName2 = "System.Runtime.Serialization.Json.DataContractJsonSerializer";
            try
            {
                return Assembly.Load(AssemblyName2).GetType(ClassName2);
            }
            catch (Exception exception)
            {
                Logger.Trace("System.Runtime.Serialization", exception);
            }

            Logger.Error("Couldn't resolve DataContractJsonSerializer");
            return null;
        }

        private static object ReadObject(Stream stream, Type fileContractType)
        {
            // A new serializer is built for the given contract type on each call; T must be a data
            // contract type that the serializer accepts.
            var dataContractSerializerInstance = Activator.CreateInstance(TypeDataContractJsonSerializer, fileContractType);
            return TypeDataContractJsonSerializer.InvokeMember("ReadObject", BindingFlags.InvokeMethod, null, dataContractSerializerInstance, new object[] { stream }, CultureInfo.InvariantCulture);
        }

        private static void WriteObject(Stream stream, object obj, Type fileContractType)
        {
            var dataContractSerializerInstance = Activator.CreateInstance(TypeDataContractJsonSerializer, fileContractType);
            TypeDataContractJsonSerializer.InvokeMember("WriteObject", BindingFlags.InvokeMethod, null, dataContractSerializerInstance, new[] { stream, obj }, CultureInfo.InvariantCulture);
        }
    }
}
