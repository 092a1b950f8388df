namespace JalneTia.PcSync.Logic.Sync.Core
{
    using System;

    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;

    /// <summary>
    /// Reads the server's top-level folders once, for the user to choose which of them to sync.
    /// </summary>
    public interface ISelectiveSyncAnalysis
    {
        /// <summary>
        /// Raised on each change of State.
        /// </summary>
        event EventHandler<EventArgs> StateChangedEvent;

        SelectiveSyncAnalysisState State { get; }

        /// <summary>
        /// The top-level folders, with the saved exclusions unchecked; set when State is Finished.
        /// </summary>
        SummaryDirNode SummaryRoot { get; }

        void StartAnalysis();

        void AbortAnalysis();
    }
}
