/*
 * Scans a tree of TNode nodes, exposing the current root and the latest successful snapshot;
 * requesting a new snapshot returns a version number.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public interface IScanner<TNode> where TNode : class
    {
        TNode CurrentRootNode { get; }

        TreeSnapshotEventArgs<TNode> LatestSuccessfulSnapshot { get; }

        ulong TriggerNewSuccessfulSnapshotCalculation();

        void Run();
    }
}
