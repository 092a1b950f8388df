namespace JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts
{
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

    /// <summary>
    /// Builds the sync worker of one sync session over its two scanners.
    /// </summary>
    public interface ISyncWorkerConfigurator
    {
        ISyncWorker Configure(ISyncProcessorStateController syncProcessorStateController, IBalancedStateController balancedStateController, IScanner<IClientScanNode> clientScanner, IScanner<IServerScanNode> serverScanner, string sessionId);
    }
}
