namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate
{
    /// <summary>
    /// The sync actions are created based on work done after:
    /// - comparing archive etags and scan etags (modification/addition and deletion)
    /// - reestablish known online state if lost on client side
    /// The sync action request is stored in the node.
    /// </summary>
    public interface IUnverifiedNodesCompletion
    {
        /// <summary>
        /// Compares archive and scan etags and stores the resulting sync action request in each
        /// node.
        /// </summary>
        void CompleteUnverifiedNodes();
    }
}
