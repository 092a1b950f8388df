/*
 * Reads and writes bool, int and string registry values, each found by a full key name and a value
 * name. It can also check whether values and subkeys exist and create or delete them. Each typed
 * getter has a second overload that takes a default value. CombineKeyName joins two key names into
 * the full key names that the other members take.
 */
namespace JalneTia.PcSync.Logic.Utilities.Contracts.Registry
{
    public interface IRegistryService
    {
        string CombineKeyName(string keyName1, string keyName2);

        bool GetBoolValue(string fullKeyName, string valueName);

        bool GetBoolValue(string fullKeyName, string valueName, bool defaultValue);

        void SetBoolValue(string fullKeyName, string valueName, bool value);

        int GetIntValue(string fullKeyName, string valueName);

        int GetIntValue(string fullKeyName, string valueName, int defaultValue);

        void SetIntValue(string fullKeyName, string valueName, int value);

        string GetStringValue(string fullKeyName, string valueName);

        string GetStringValue(string fullKeyName, string valueName, string defaultValue);

        void SetStringValue(string fullKeyName, string valueName, string value);

        bool ValueExists(string fullKeyName, string valueName);

        void DeleteValue(string fullKeyName, string valueName);

        bool SubKeyExists(string fullKeyName);

        void CreateSubKey(string fullKeyName);

        void DeleteSubKey(string fullKeyName);

        void DeleteSubKeyTree(string fullKeyName);
    }
}
