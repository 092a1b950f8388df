/*
 * Translates between Windows paths under one base folder and node paths relative to it. The
 * constructor normalizes the base to backslashes, lower case and a drive-letter prefix, with no
 * trailing backslash. WinPathToNodePath folds its input the same way, requires it to start with
 * the base, and turns the rest into a NodePath, returning null on any mismatch. NodePathToWinPath
 * appends a node path to the base and turns slashes into backslashes.
 */
using System;
using System.Text.RegularExpressions;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.ShellExtension
{
    public class WinPathConverter
    {
        private readonly string winBasePath;

        public WinPathConverter(string winBasePath)
        {
            if (winBasePath == null)
                throw new ArgumentNullException("winBasePath");

            if (winBasePath.Length < 3)
                throw new ArgumentException("base path must have at least 3 characters");

            winBasePath = winBasePath.Replace("/", @"\");
            winBasePath = winBasePath.ToLowerInvariant();

            // Slashes are already replaced, so both C:/x and C:\x pass, while a path without a
            // drive letter is rejected.
            if (!Regex.IsMatch(winBasePath, @"^[a-z]:\\"))
                throw new ArgumentException(@"base path must begin with X:/ or X:\");

            // For example, c:\sync\ becomes c:\sync, and c:\ becomes c:, so appended bodies always
            // bring their own leading backslash.
            if (winBasePath.EndsWith(@"\", StringComparison.OrdinalIgnoreCase))
            {
                winBasePath = winBasePath.Substring(0, winBasePath.Length - 1);
            }

            this.winBasePath = winBasePath;
        }

        public string NormalizedWinBasePath
        {
            get { return winBasePath; }
        }

        // returns null if winPath does not start with winBasePath
        public NodePath WinPathToNodePath(string winPath)
        {
            if (winPath == null)
                return null;

            if (winPath.Length < 3)
                return null;

            winPath = winPath.Replace("/", @"\");
            winPath = winPath.ToLowerInvariant();

            // This is a plain prefix test. The backslash check below is what rejects c:\syncx when
            // the base is c:\sync.
            if (!winPath.StartsWith(winBasePath, StringComparison.OrdinalIgnoreCase))
                return null;

            var pathBody = winPath.Substring(winBasePath.Length);
            NodePath returnValue;
            // For example, with base c:\sync, the path C:/Sync/A/ folds to c:\sync\a\, leaving the
            // body \a\, which is trimmed to \a.
            if (pathBody.Length > 1)
            {
                if (!pathBody.StartsWith(@"\", StringComparison.OrdinalIgnoreCase))
                    return null;

                if (pathBody.EndsWith(@"\", StringComparison.OrdinalIgnoreCase))
                {
                    pathBody = pathBody.Substring(0, pathBody.Length - 1);
                }

                try
                {
                    returnValue = new NodePath(pathBody);
                }
                catch (Exception)
                {
                    returnValue = null;
                }
            }
            else
            {
                // An empty body or a lone backslash is the base folder itself and maps to the
                // root. Any other single character means the path only shares a prefix with the
                // base.
                if (pathBody.Length == 0)
                    return new NodePath("/");

                if (pathBody.Equals(@"\"))
                    return new NodePath("/");

                return null;
            }

            return returnValue;
        }

        // returns the given path starting with the base path
        // Uses backslash ("\") as separator
        public string NodePathToWinPath(NodePath nodePath)
        {
            if (nodePath == null)
                throw new ArgumentNullException("nodePath");

            // The base has no trailing backslash, so the node path supplies the separator. For
            // base c:\sync and node path text /a/b, the result is c:\sync\a\b.
            return (winBasePath + nodePath).Replace("/", @"\");
        }
    }
}
