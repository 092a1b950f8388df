/*
 * Holds named parameters in a sorted map and converts between that map and command-line text of
 * the form /name=value. BuildArguments joins each pair as a quoted /name=value token separated by
 * spaces, and ParseArguments reads such tokens back through AddParam, so GetParam can return
 * values that were written by the other side.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    using System;
    using System.Collections.Generic;

    public class CommandLine
    {
        private const string Quote = "\"";
        /// <summary>
        /// Sorted, so BuildArguments emits parameters in key order whatever order they were added
        /// in; a repeated name keeps only the last value.
        /// </summary>
        private readonly IDictionary<string, string> dictionary;

        public CommandLine()
        {
            this.dictionary = new SortedDictionary<string, string>();
        }

        /// <summary>
        /// Returns an empty string for an unknown name, so a missing parameter looks the same as
        /// one set to empty.
        /// </summary>
        public string GetParam(string paramName)
        {
            if (!this.dictionary.ContainsKey(paramName))
            {
                return string.Empty;
            }

            return this.dictionary[paramName];
        }

        public void AddParam(string paramName, string paramValue)
        {
            // Null is stored as empty so BuildArguments never concatenates a null value.
            if (paramValue == null)
            {
                paramValue = string.Empty;
            }

            this.dictionary[paramName] = paramValue;
        }

        public string BuildArguments()
        {
            var arguments = string.Empty;

            foreach (var keyValue in this.dictionary)
            {
                if (arguments.Length > 0)
                {
                    arguments += " ";
                }

                var singleArgument = BuildSingleArgument(keyValue.Key, keyValue.Value);
                arguments += Enquote(singleArgument);
            }

            return arguments;
        }

        public void ParseArguments(string[] args)
        {
            foreach (var arg in args)
            {
                this.ParseSingleArgument(arg);
            }
        }

        private static string Enquote(string s)
        {
            return Quote + s + Quote;
        }

        private static string BuildSingleArgument(string paramName, string paramValue)
        {
            return "/" + paramName + "=" + paramValue;
        }

        /// <summary>
        /// Tokens without a leading slash or without an equals sign are skipped. The split is at
        /// the first equals sign, so "/mode=install" gives name "mode" and value "install", and any
        /// later equals signs stay in the value.
        /// </summary>
        private void ParseSingleArgument(string arg)
        {
            if (!arg.StartsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var indexOf = arg.IndexOf("=", StringComparison.OrdinalIgnoreCase);

            if (indexOf == -1)
            {
                return;
            }

            var name = arg.Substring(1, indexOf - 1);
            var value = arg.Substring(indexOf + 1, arg.Length - indexOf - 1);

            this.AddParam(name, value);
        }
    }
}
