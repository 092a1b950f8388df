/*
 * Defines three kinds of work that can be requested for a node path. The subclasses add no data,
 * so consumers tell tasks apart by their runtime type.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.DirectoryWatcher
{
    public abstract class NodeTask
    {
        /// <summary>
        /// Assigned once in the constructor and never changed afterwards; the constructor does not
        /// check it for null.
        /// </summary>
        private readonly NodePath path;

        protected NodeTask(NodePath path)
        {
            this.path = path;
        }

        public NodePath Path
        {
            get { return path; }
        }

    }

    public class NodeTaskClear : NodeTask
    {
        public NodeTaskClear(NodePath path)
            : base(path)
        {
        }

    }

    public class NodeTaskDeleteAndResetParent : NodeTask
    {
        public NodeTaskDeleteAndResetParent(NodePath path)
            : base(path)
        {
        }
    }

    public class NodeTaskReset : NodeTask
    {
        public NodeTaskReset(NodePath path)
            : base(path)
        {
        }
    }

}
