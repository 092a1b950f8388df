/*
 * Root object of the JSON config file, holding the list of installed product records.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    using System.Collections.Generic;

    public class ConfigData
    {
        public ConfigData()
        {
            this.InstalledProducts = new List<InstalledProduct>();
        }

        public List<InstalledProduct> InstalledProducts { get; private set; }
    }
}
