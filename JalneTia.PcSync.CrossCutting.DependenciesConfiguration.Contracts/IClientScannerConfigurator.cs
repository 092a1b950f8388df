namespace JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts
{
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    /// <summary>
    /// Builds the client scanner of one sync session.
    /// </summary>
    public interface IClientScannerConfigurator
    {
        IScanner<IClientScanNode> Configure(IBalancedStateController balancedStateController, IAbortForwarder abortForwarder);
    }
}
