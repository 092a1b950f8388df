namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    /// <summary>
    /// One config record: which user installed which product at which version.
    /// </summary>
    public class InstalledProduct
    {
        public string User { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }
    }
}
