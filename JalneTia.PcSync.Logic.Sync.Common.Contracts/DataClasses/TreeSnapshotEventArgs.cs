/*
 * Carries a tree snapshot's root node and its version number; IScanner exposes the latest
 * successful one.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    public class TreeSnapshotEventArgs<TNode> where TNode : class
    {
        public TreeSnapshotEventArgs(TNode rootNode, ulong version)
        {
            // A snapshot without a root is rejected, so RootNode is never null.
            if (rootNode == null)
            {
                throw new System.ArgumentNullException("rootNode");
            }

            this.RootNode = rootNode;
            this.Version = version;
        }

        public TNode RootNode { get; private set; }

        public ulong Version { get; private set; }
    }
}
