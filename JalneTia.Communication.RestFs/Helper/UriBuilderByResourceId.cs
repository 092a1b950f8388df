using System;

namespace JalneTia.Communication.RestFs.Helper
{
    /// <summary>
    /// Represents implementation of <see cref="IUriBuilderByResourceId"/> interface.
    /// </summary>
    public class UriBuilderByResourceId : IUriBuilderByResourceId
    {
        private readonly string format;

        /// <summary>
        /// Initializes a new instance of the <see cref="UriBuilderByResourceId"/> class with specified format string.
        /// </summary>
        /// <param name="format">The format string used to build Uri. Format string must have exactly one placeholder in place for the resource id.</param>
        public UriBuilderByResourceId(string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                throw new ArgumentException("invalid param", "format");
            }

            this.format = format;
        }

        public string Build(string resourceId)
        {
            // Empty ids are rejected so a built address never ends at the bare collection segment.
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentException("invalid param", "resourceId");
            }

            // Braces in the format other than the id placeholder must be doubled, or string.Format
            // throws FormatException.
            return string.Format(this.format, resourceId);
        }
    }
}
