/*
 * Builds a LegacyPathSelector for a root and an explicit node path, exposing it through the legacy
 * path selector factory contract; a null path makes the selector's constructor throw
 * ArgumentNullException.
 */
using System.Diagnostics.CodeAnalysis;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathSelector
{
    [SuppressMessage(
        "StyleCopPlus.StyleCopPlusRules",
        "SP1305:FieldNamesMustNotUseHungarianNotation",
        Justification = "Preserve naming style.")]
    public class LegacyPathSelectorFactory : ILegacyPathSelectorFactory
    {
        /// <summary>
        /// Each call returns a new selector, since the selector's depth counter cannot be reused.
        /// </summary>
        public IPathSelector<IClientScanNode> Create(IClientScanNode root, NodePath nodePath)
        {
            return new LegacyPathSelector(root, nodePath);
        }
    }
}
