/*
 * Turns objects into JSON text or files and parses JSON text or files back into reference types.
 * CreateJsonFile reports its success as a bool.
 */
namespace JalneTia.PcSync.Logic.Utilities.Contracts.Json
{
    public interface IJsonService
    {
        bool CreateJsonFile<T>(string fileFullPath, T objectToSerialize);

        T ParseJsonFile<T>(string fileFullPath) where T : class;

        T ParseJson<T>(string json) where T : class;

        string CreateJson<T>(T objectToSerialize);

        string CreateJson<T>(T objectToSerialize, bool indent, bool ignoreNullValue);
    }
}
