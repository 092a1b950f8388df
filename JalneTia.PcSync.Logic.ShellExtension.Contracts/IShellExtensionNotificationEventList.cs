/*
 * Registry of event names added per named-pipe server connection, which can be removed per
 * connection and listed as names.
 */
using System.Collections.Generic;
using System.IO.Pipes;

namespace JalneTia.PcSync.Logic.ShellExtension.Contracts
{
    public interface IShellExtensionNotificationEventList
    {
        void Add(NamedPipeServerStream conn, string eventName);
        void Remove(NamedPipeServerStream conn);
        IEnumerable<string> GetEventNames();
    }
}
