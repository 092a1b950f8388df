/*
 * Contract that receives a caught exception together with its IContext and returns nothing.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    public interface IServerExceptionMapper
    {
        void ThrowMappedSyncingException(Exception ex, IContext context);
    }
}
