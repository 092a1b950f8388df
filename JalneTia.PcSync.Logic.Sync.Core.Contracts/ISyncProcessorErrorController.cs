/*
 * Routes exceptions: unexpected ones come with a tracking event name, and expected ones return a
 * bool.
 */
using System;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts
{
    public interface ISyncProcessorErrorController
    {
        void HandleUnexpectedException(Exception ex, string errorTrackingEventName);
        bool HandleExpectedException(Exception ex);
    }
}
