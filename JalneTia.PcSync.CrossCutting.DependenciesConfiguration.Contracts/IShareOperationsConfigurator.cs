namespace JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts
{
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

    /// <summary>
    /// Builds the share operations of one server session.
    /// </summary>
    public interface IShareOperationsConfigurator
    {
        IShareOperations Configure(IAbortForwarder abortForwarder, string shareGuestEmail, string sessionId);
    }
}
