namespace JalneTia.PcSync.Logic.Sync.Common
{
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    /// <summary>
    /// Defines the Context.
    /// </summary>
    public class Context : IContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Context"/> class.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="resourceId">
        /// The resource id.
        /// </param>
        public Context(string path, string resourceId)
        {
            this.Path = path;
            this.ResourceId = resourceId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Context"/> class.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        public Context(string path)
        {
            this.Path = path;
            // ResourceId is never null here; an empty string stands for no resource.
            this.ResourceId = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Context"/> class.
        /// </summary>
        public Context()
        {
            this.Path = string.Empty;
            this.ResourceId = string.Empty;
        }

        /// <summary>
        /// Gets the Path.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets the ResourceId.
        /// </summary>
        public string ResourceId { get; private set; }
    }
}
