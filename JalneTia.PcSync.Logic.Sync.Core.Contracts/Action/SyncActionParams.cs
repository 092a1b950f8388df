/*
 * Bundles the context, joined tree path and client and server operations that ISyncAction.Sync
 * receives as one argument. Each property is assigned once in the constructor and has a private
 * setter, so code outside the class cannot replace it afterwards.
 */
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Action
{
    public class SyncActionParams
    {
        /// <summary>
        /// No argument is checked for null; each is stored exactly as passed.
        /// </summary>
        public SyncActionParams(
            IContext            context,
            IJoinedTreePath     joinedTreePath,
            IClientOperations   clientOperations,
            IServerOperations   serverOperations)
        {
            Context          = context;
            JoinedTreePath   = joinedTreePath;
            ClientOperations = clientOperations;
            ServerOperations = serverOperations;
        }

        public IContext Context { get; private set; }
        public IJoinedTreePath JoinedTreePath { get; private set; }
        public IClientOperations ClientOperations { get; private set; }
        public IServerOperations ServerOperations { get; private set; }
    }
}
