/*
 * A resource id paired with its type, plus two predefined alias-container instances named ROOT and
 * TRASH. The string constructor turns a type name into a ResourceType through GetResourceType,
 * then hands off to the typed constructor, which checks the id.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    using System;

    public class Resource
    {
        public static readonly Resource Root = new Resource(ResourceType.Aliascontainer, "ROOT");

        public static readonly Resource Trash = new Resource(ResourceType.Aliascontainer, "TRASH");

        /// <summary>
        /// The type text is resolved before the id is checked, so an unknown type throws even when
        /// the id is also invalid.
        /// </summary>
        public Resource(string resourceType, string id)
            : this(GetResourceType(resourceType), id)
        {

        }

        public Resource(ResourceType type, string id)
        {
            // A null or empty id throws, so Id is never empty.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id must not be null or empty");
            }

            this.Type = type;
            this.Id = id;
        }
        public ResourceType Type { get; private set; }

        public string Id { get; private set; }

        public static ResourceType GetResourceType(string resourceType)
        {
            // Matching is ordinal and case-sensitive: only "file", "container" and
            // "aliascontainer" are accepted, so "File" throws ArgumentException, and a null
            // argument throws NullReferenceException from the Equals call.
            if (resourceType.Equals("file", StringComparison.Ordinal))
            {
                return ResourceType.File;
            }
            
            if (resourceType.Equals("container", StringComparison.Ordinal))
            {
                return ResourceType.Container;
            }
            
            if (resourceType.Equals("aliascontainer", StringComparison.Ordinal))
            {
                return ResourceType.Aliascontainer;
            }
            
            throw new ArgumentException("invalid resource type");
        }
    }
}
