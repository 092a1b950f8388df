/*
 * Base for sync event arguments; each concrete subclass must implement Dump.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    using System;

    public abstract class SyncEventArgs : EventArgs
    {
        protected SyncEventArgs()
        {
        }

        public abstract void Dump();
    }
}
