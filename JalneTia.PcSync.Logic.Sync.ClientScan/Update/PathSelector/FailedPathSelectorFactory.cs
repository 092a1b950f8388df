/*
 * Builds a FailedPathSelector for a given root, exposing it through the default path selector
 * factory contract; the selector's constructor throws if the root has no oldest error retry time.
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
    public class FailedPathSelectorFactory : IDefaultPathSelectorFactory<IClientScanNode>
    {
        public IPathSelector<IClientScanNode> Create(IClientScanNode root)
        {
            return new FailedPathSelector(root);
        }
    }
}
