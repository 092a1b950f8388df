namespace JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts
{
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

    /// <summary>
    /// Builds the server scanner of one sync session.
    /// </summary>
    public interface IServerScannerConfigurator
    {
        IScanner<IServerScanNode> Configure(IBalancedStateController balancedStateController, IAbortForwarder abortForwarder, string sessionId);
    }
}
