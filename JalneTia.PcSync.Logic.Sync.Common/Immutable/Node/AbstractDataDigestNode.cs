/*
 * Represents an immutable tree node that holds a data value and, when that data marks it as a
 * container, a set of child nodes keyed by strings in ordinal order. Every changing call returns a
 * memberwise clone that carries either new data or a freshly built child dictionary, so the
 * receiver is never altered. Digests are computed lazily and cached: TotalDigest combines the
 * node's data with DigestOverChildNodes, which combines each child's TotalDigest in key order, so
 * a request on the root walks the subtree once. Subclasses supply the three digest builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;


namespace JalneTia.PcSync.Logic.Sync.Common.Immutable.Node
{
	/// <summary>
	/// TNodeImpl must be the concrete subclass and also a TNode, so the cast in Clone yields a
	/// value that can be returned as TNode.
	/// </summary>
	public abstract class AbstractDataDigestNode<TNodeImpl, TNode, TData, TDigest>
		: IDataDigestNode<TNode, TData, TDigest>
		where TNodeImpl : AbstractDataDigestNode<TNodeImpl, TNode, TData, TDigest>, TNode
		where TNode : class, IDataDigestNode<TNode, TData, TDigest>
		where TData : class, IData
		where TDigest : class
	{

		#region Fields

		private TData data;
		/// <summary>
		/// Null means not yet computed, which is why TDigest is constrained to reference types; it
		/// is reset whenever data or children change.
		/// </summary>
		private TDigest totalDigest;
		/// <summary>
		/// Also null for non-containers.
		/// </summary>
		private TDigest digestOverchildNodes;
		/// <summary>
		/// Null exactly when the node is not a container. A dictionary is never modified after it
		/// is assigned here, so clones may share the same instance.
		/// </summary>
		private SortedDictionary<string, TNode> childNodeDictionary;

		#endregion

		
		#region Abstract methods for subclasses

		/// <summary>
		/// Used for non-container nodes.
		/// </summary>
		protected abstract TDigest CreateDigest(TData data);

		/// <summary>
		/// Used for containers, with the digest over their children.
		/// </summary>
		protected abstract TDigest CreateDigest(TData data, TDigest digestOverChildNodes);

		/// <summary>
		/// Receives the children's total digests in ordinal key order.
		/// </summary>
		protected abstract TDigest CreateDigest(IEnumerable<TDigest> childNodeTotalDigestValues);

		#endregion


		protected AbstractDataDigestNode(TData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			// Sets Key and IsContainer from the data, and creates an empty child dictionary if the
			// data is a container.
			SetDataInternal(data);
		}


		#region INode Members

		public string Key { get; private set; }

		public bool IsContainer { get; private set; }

		#endregion

		#region IDataNode Members

		public TData Data
		{
			get
			{
				return data;
			}
		}

		#endregion

		#region IDigestNode Members

		public TDigest TotalDigest
		{
			get
			{
				TDigest digest = totalDigest;
				if (digest == null)
				{
					// For a container with children "a" and "b", this computes CreateDigest over
					// a's and b's total digests, then CreateDigest(data, thatDigest).
					totalDigest = digest 
						= IsContainer ? CreateDigest(data, DigestOverChildNodes) : CreateDigest(data);
				}
				return digest;
			}
		}

		public TDigest DigestOverChildNodes
		{
			get
			{
				ThrowErrorIfThisIsNoContainer();

				TDigest digest = digestOverchildNodes;
				if (digest == null)
				{
					digestOverchildNodes = digest 
						= CreateDigest(childNodeDictionary.Values.Select(x => x.TotalDigest));
				}
				return digest;
			}
		}

		#endregion

		#region IDataDigestNode Members

		public int ChildNodesCount
		{
			get
			{
				ThrowErrorIfThisIsNoContainer();
				return childNodeDictionary.Count;
			}
		}

		public IEnumerable<string> ChildNodesKeys
		{
			get
			{
				ThrowErrorIfThisIsNoContainer();
				// Returns the dictionary's own key view, which stays consistent with this node
				// because that dictionary is never changed.
				return childNodeDictionary.Keys;
			}
		}

		public IEnumerable<TNode> ChildNodesValues
		{
			get
			{
				ThrowErrorIfThisIsNoContainer();
				return childNodeDictionary.Values;
			}
		}

		public TNode GetChildNode(string key)
		{
			ThrowErrorIfThisIsNoContainer();

			if (string.IsNullOrEmpty(key))
			{
				throw new ArgumentException("key must not be null or empty");
			}
			// The indexer throws KeyNotFoundException when no child has this key.
			return childNodeDictionary[key];
		}

		public TNode TryGetChildNode(string key)
		{
			ThrowErrorIfThisIsNoContainer();

			if (string.IsNullOrEmpty(key))
			{
				throw new ArgumentException("key must not be null or empty");
			}

			TNode result;
			// Leaves result null when the key is absent.
			childNodeDictionary.TryGetValue(key, out result);

			return result;
		}

		public TNode SetData(TData value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			// Reference comparison; passing the current instance returns this node unchanged, with
			// its cached digests kept.
			if (value == this.data)
			{
				// The cast through object is needed because the compiler cannot prove that this is
				// a TNode.
				return (TNode)(object)this;
			}

			var result = Clone();
			// Clears only the total digest, because the children are unchanged. If the new data is
			// no container, the children are dropped; if it has just become one, it starts with no
			// children.
			result.SetDataInternal(value);
			return result;
		}

		public TNode AddChildNode(TNode childNode)
		{
			ThrowErrorIfThisIsNoContainer();

			if (childNode == null)
			{
				throw new ArgumentNullException("childNode");
			}

			var childNodeKey = childNode.Key;
			if (string.IsNullOrEmpty(childNodeKey))
			{
				throw new ArgumentException("key of child node to add must not be null or empty");
			}

			var childNodeDict = CloneChildNodeDictionary();
			// Add throws ArgumentException on a duplicate key; since only the copy was touched,
			// this node is unchanged.
			childNodeDict.Add(childNodeKey, childNode);

			var result = Clone();
			result.SetChildNodeDictionaryInternal(childNodeDict);

			return result;
		}

		public TNode AddChildNodeCollection(IEnumerable<TNode> childNodes)
		{
			ThrowErrorIfThisIsNoContainer();

			if (childNodes == null)
			{
				throw new ArgumentNullException("childNodes");
			}

			// Building into a copy means an exception partway through leaves this node unchanged.
			// A duplicate key, inside the collection or against an existing child, throws.
			var childNodeDict = CloneChildNodeDictionary();
			foreach (var childNode in childNodes)
			{
				if (childNode == null)
				{
					throw new ArgumentNullException("childNodes", "child node within collection must not be null");
				}

				var childNodeKey = childNode.Key;
				if (string.IsNullOrEmpty(childNodeKey))
				{
					throw new ArgumentException("key of child node to add must not be null or empty");
				}

				childNodeDict.Add(childNodeKey, childNode);
			}

			var result = Clone();
			result.SetChildNodeDictionaryInternal(childNodeDict);

			return result;
		}

		public TNode RemoveAllChildNodes()
		{
			ThrowErrorIfThisIsNoContainer();

			var childNodeDict = CreateEmptyChildNodeDictionary();

			var result = Clone();
			result.SetChildNodeDictionaryInternal(childNodeDict);

			return result;
		}

		public TNode RemoveChildNode(string key)
		{
			ThrowErrorIfThisIsNoContainer();

			if (string.IsNullOrEmpty(key))
			{
				throw new ArgumentException("key of child node to remove must not be null or empty");
			}

			var childNodeDict = CloneChildNodeDictionary();

			// A missing key throws, so no new node is created.
			if (!childNodeDict.Remove(key))
			{
				throw new KeyNotFoundException();
			}

			var result = Clone();
			result.SetChildNodeDictionaryInternal(childNodeDict);

			return result;
		}

		public TNode RemoveChildNodeCollection(IEnumerable<string> keys)
		{
			ThrowErrorIfThisIsNoContainer();

			if (keys == null)
			{
				throw new ArgumentNullException("keys");
			}

			var childNodeDict = CloneChildNodeDictionary();

			foreach (var key in keys)
			{
				if (string.IsNullOrEmpty(key))
				{
					throw new ArgumentException("key of child node to remove must not be null or empty");
				}

				{
					if (!childNodeDict.Remove(key))
					{
						throw new KeyNotFoundException();
					}
				}
			}

			var result = Clone();
			result.SetChildNodeDictionaryInternal(childNodeDict);

			return result;
		}

		public TNode UpdateChildNode(TNode childNode)
		{
			ThrowErrorIfThisIsNoContainer();

			if (childNode == null)
			{
				throw new ArgumentNullException("childNode");
			}

			var childNodeKey = childNode.Key;
			if (string.IsNullOrEmpty(childNodeKey))
			{
				throw new ArgumentException("key of child node to add must not be null or empty");
			}

			var childNodeDict = CloneChildNodeDictionary();
			{
				// An update needs an existing child with the same key; the remove and then add
				// replaces it.
				if (!childNodeDict.Remove(childNodeKey))
				{
					throw new KeyNotFoundException();
				}
			}
			childNodeDict.Add(childNodeKey, childNode);

			var result = Clone();
			result.SetChildNodeDictionaryInternal(childNodeDict);

			return result;
		}

		public TNode UpdateChildNodeCollection(IEnumerable<TNode> childNodes)
		{
			ThrowErrorIfThisIsNoContainer();

			if (childNodes == null)
			{
				throw new ArgumentNullException("childNodes");
			}

			var childNodeDict = CloneChildNodeDictionary();
			foreach (var childNode in childNodes)
			{
				if (childNode == null)
				{
					throw new ArgumentNullException("childNodes", "child node within collection must not be null");
				}

				var childNodeKey = childNode.Key;
				if (string.IsNullOrEmpty(childNodeKey))
				{
					throw new ArgumentException("key of child node to add must not be null or empty");
				}

				{
					if (!childNodeDict.Remove(childNodeKey))
					{
						throw new KeyNotFoundException();
					}
				}
				childNodeDict.Add(childNodeKey, childNode);
			}

			var result = Clone();
			result.SetChildNodeDictionaryInternal(childNodeDict);

			return result;
		}

		private static SortedDictionary<string, TNode> CreateEmptyChildNodeDictionary()
		{
			// Ordinal comparison fixes the order in which children feed the digest, independent of
			// culture; for example "B" sorts before "a".
			return new SortedDictionary<string, TNode>(StringComparer.Ordinal);
		}

		private SortedDictionary<string, TNode> CloneChildNodeDictionary()
		{
			return new SortedDictionary<string, TNode>(this.childNodeDictionary, StringComparer.Ordinal);
		}

		private void SetChildNodeDictionaryInternal(SortedDictionary<string, TNode> modifiedChildNodeDictionary)
		{
			// Clearing both caches forces them to be recomputed from the new children.
			childNodeDictionary = modifiedChildNodeDictionary;
			// Save memory, destroy cached TotalDigest
			totalDigest = null;
			// Save memory, destroy cached DigestOverChildNodes
			digestOverchildNodes = null;
		}

		#endregion


		private TNodeImpl Clone()
		{
			// The clone is shallow, copying the cached digests and the dictionary reference; every
			// caller then replaces the data or the dictionary, which clears the stale digests.
			return (TNodeImpl)MemberwiseClone();
		}


		private void SetDataInternal(TData value)
		{
			data = value;
			// Save memory, destroy cached TotalDigest
			totalDigest = null;
			// Store the current IsContainer and Key as an immutable value
			SetKeyAndIsContainerInternal();
			// Container status may have changed, so create a new empty child 
			// dictionary if necessary
			InitOrExitChildNodesInternal();
		}

		private void SetKeyAndIsContainerInternal()
		{
			Key = Data.Key;
			// Only null is rejected; an empty key is accepted here, though adding a child with an
			// empty key throws.
			if (Key == null)
			{
				throw new ArgumentException("node key must not be null");
			}
			IsContainer = Data.IsContainer;
		}

		private void InitOrExitChildNodesInternal()
		{
			if (IsContainer)
			{
				// Keeps the existing children when the data changes but the node stays a
				// container.
				if (childNodeDictionary == null)
				{
					childNodeDictionary = CreateEmptyChildNodeDictionary();
				}
			}
			else
			{
				digestOverchildNodes = null;
				childNodeDictionary = null;
			}
		}

		private void ThrowErrorIfThisIsNoContainer()
		{
			if (!IsContainer)
			{
				throw new InvalidOperationException("operation is only allowed for a container");
			}
		}
	}
}
