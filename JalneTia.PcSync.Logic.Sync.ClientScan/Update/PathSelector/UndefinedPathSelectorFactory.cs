/*
 * Builds an UndefinedPathSelector for a given root, exposing it through the default path selector
 * factory contract used alongside the failed-path selector factory.
 */
using System.Diagnostics.CodeAnalysis;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathSelector
{
    [SuppressMessage(
        "StyleCopPlus.StyleCopPlusRules",
        "SP1305:FieldNamesMustNotUseHungarianNotation",
        Justification = "Reviewed.")]
    public class UndefinedPathSelectorFactory : IDefaultPathSelectorFactory<IClientScanNode>
    {
        /// <summary>
        /// Each call creates a fresh selector for the supplied root.
        /// </summary>
        public IPathSelector<IClientScanNode> Create(IClientScanNode root)
        {
            return new UndefinedPathSelector(root);
        }
    }
}
