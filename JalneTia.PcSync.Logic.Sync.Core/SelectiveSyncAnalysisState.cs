namespace JalneTia.PcSync.Logic.Sync.Core
{
    /// <summary>
    /// Idle until started; Finished and Failed are final.
    /// </summary>
    public enum SelectiveSyncAnalysisState
    {
        Idle,
        Starting,
        Finished,
        Failed
    }
}
