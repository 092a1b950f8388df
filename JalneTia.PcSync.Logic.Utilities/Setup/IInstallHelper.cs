/*
 * Adds or removes the product entry in a config file, or deletes that file; removal reports its
 * result as a bool.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    public interface IInstallHelper
    {
        void AddProductToConfigFile();
        bool RemoveProductFromConfigFile();
        void DeleteConfigFile();
    }
}
