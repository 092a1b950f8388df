/*
 * Declares one factory contract whose single method combines the program configuration, tracking
 * service, abort forwarder, user name and session id into an IServerInspector for a server
 * session.
 */
namespace JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts
{
    using SharedCode.Interfaces;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

    /// <summary>
    /// Builds a server inspector for one server session.
    /// </summary>
    public interface IServerInspectorConfigurator
    {
        IServerInspector Configure(IProgramConfiguration programConfiguration, ITrackingService trackingService, IAbortForwarder abortForwarder, string userName, string sessionId);
    }
}
