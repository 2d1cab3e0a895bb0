using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TSVParser
{
    /// <summary>
    /// Reads the game's tab separated data files.
    /// </summary>
    public class parser
    {
        /// <summary>
        /// Every row of the text asset `name` (header row included, callers skip it), split at
        /// tabs. Line ends may be \n or \r\n; blank lines are left out. The rows are a list, so
        /// callers may walk them more than once.
        /// </summary>
        public static IEnumerable<string[]> parseResource(string name)
        {
            TextAsset asset = Resources.Load<TextAsset>(name);
            if (asset == null)
            {
                throw new ArgumentException("No data file named " + name);
            }
            return parse(asset.text);
        }

        public static List<string[]> parse(string text)
        {
            return text.Split('\n')
                .Select(line => line.TrimEnd('\r'))
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split('\t'))
                .ToList();
        }
    }
}
