/*
 * Holds a rooted path as a list of name segments and converts it to and from text using either
 * separator. The public constructor turns backslashes into slashes, then validates and splits the
 * text. ParentPath and AppendName build new instances through the private constructor, each with
 * its own new list, so an existing instance never changes. The root path has no segments and
 * prints as a lone separator.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;

    public class NodePath
    {
        /// <summary>
        /// Segments run from the top level down, and an empty list means root. The list is never
        /// handed out directly: Segments returns a copy.
        /// </summary>
        private readonly List<string> segments;

        public NodePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("value must not be null or empty", "path");
            }

            // Converting first means "\a\b" and "/a/b" give the same segments, and the checks
            // below only need to look for '/'.
            path = path.Replace("\\", "/");

            // A lone separator, including a lone backslash after conversion, is the root, with no
            // segments.
            if (path.Equals("/", StringComparison.OrdinalIgnoreCase))
            {
                this.segments = new List<string>();
                return;
            }

            if (!path.StartsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("value must start with separator", "path");
            }

            if (path.EndsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("value must not end with separator", "path");
            }

            if (path.Contains("//"))
            {
                throw new ArgumentException("value must not contain two consecutive separators", "path");
            }

            // Leading, trailing and doubled separators are rejected above, so the only empty piece
            // is the leading one; for example, "/a/b.txt" gives ["a", "b.txt"].
            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            this.segments = new List<string>(segments);
        }

        /// <summary>
        /// Takes the given list without copying it, so callers must pass a list that nothing else
        /// holds.
        /// </summary>
        private NodePath(List<string> segments)
        {
            this.segments = segments;
        }

        public bool IsRoot
        {
            get { return this.segments.Count == 0; }
        }

        public ReadOnlyCollection<string> Segments
        {
            // Wraps a copied array, so callers cannot change this path's segments through the
            // returned collection.
            get { return new ReadOnlyCollection<string>(this.segments.ToArray()); }
        }

        public string Name
        {
            get
            {
                if (!this.IsRoot)
                {
                    return this.segments[this.segments.Count - 1];
                }

                return string.Empty;
            }
        }

        public string NameWithoutExtension
        {
            get
            {
                string name = this.Name;

                // Splits at the last dot: "archive.tar.gz" gives "archive.tar", ".hidden" gives an
                // empty string, and a name with no dot is returned whole.
                var lastIndexOfDot = name.LastIndexOf(".", StringComparison.OrdinalIgnoreCase);
                if (-1 != lastIndexOfDot)
                {
                    return name.Substring(0, lastIndexOfDot);
                }

                return name;
            }
        }

        public string Extension
        {
            get
            {
                string name = this.Name;

                var lastIndexOfDot = name.LastIndexOf(".", StringComparison.OrdinalIgnoreCase);
                // The result keeps the dot, so "archive.tar.gz" gives ".gz"; the root, or a name
                // with no dot, gives an empty string.
                if (-1 != lastIndexOfDot)
                {
                    return name.Substring(lastIndexOfDot);
                }

                return string.Empty;
            }
        }

        public NodePath ParentPath
        {
            get
            {
                if (this.IsRoot)
                {
                    throw new InvalidOperationException("root dir cannot have a parent dir.");
                }

                // GetRange copies all segments except the last, so /a/b/c gives /a/b and /a gives
                // the root.
                return new NodePath(this.segments.GetRange(0, this.segments.Count - 1));
            }
        }

        public NodePath AppendName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("value must not be empty", "name");
            }

            // Backslashes are converted before the check, so a name containing either separator is
            // rejected instead of being split into several segments.
            name = name.Replace("\\", "/");

            if (name.Contains("/"))
            {
                throw new ArgumentException("value must not contain separator", "name");
            }

            // Copies the current segments and adds the name at the end, leaving this instance
            // unchanged.
            return new NodePath(new List<string>(this.segments) { name });
        }

        public override string ToString()
        {
            return this.ToString("/");
        }

        public string ToNativeString()
        {
            return this.ToString("\\");
        }

        /// <summary>
        /// Each segment gets a leading separator, so ["a", "b"] gives "/a/b" or "\a\b"; the root
        /// gives just the separator.
        /// </summary>
        private string ToString(string separator)
        {
            if (this.segments.Count == 0)
            {
                return separator;
            }

            StringBuilder stringBuilder = new StringBuilder();

            foreach (string segment in this.segments)
            {
                stringBuilder.Append(separator);
                stringBuilder.Append(segment);
            }

            return stringBuilder.ToString();
        }
    }
}
