namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node
{
    public enum ServerScanDataExclusionState
    {
        None,

        /// <summary>
        /// Some node below is excluded; the folder itself is kept locally as a placeholder.
        /// </summary>
        Implicitly,

        /// <summary>
        /// The node itself is excluded, and with it its whole subtree.
        /// </summary>
        Explicitly
    }
}
