/*
 * Contract for a keyed tree node whose child-editing methods all return a TNode instead of void,
 * in line with this Immutable namespace. Each add, remove or update, single or in a collection,
 * yields a node. Children are looked up by key, either with GetChildNode or with the
 * TryGetChildNode variant.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node
{
    using System.Collections.Generic;

    public interface INode<TNode>
    {
        string Key { get; }

        bool IsContainer { get; }

        int ChildNodesCount { get; }

        IEnumerable<string> ChildNodesKeys { get; }

        IEnumerable<TNode> ChildNodesValues { get; }

        TNode GetChildNode(string key);

        TNode TryGetChildNode(string key);

        TNode AddChildNode(TNode childNode);

        TNode AddChildNodeCollection(IEnumerable<TNode> childNodes);

        TNode RemoveAllChildNodes();

        TNode RemoveChildNode(string key);

        TNode RemoveChildNodeCollection(IEnumerable<string> keys);

        TNode UpdateChildNode(TNode childNode);

        TNode UpdateChildNodeCollection(IEnumerable<TNode> childNodes);
    }
}
