/*
 * Turns a two-column semicolon file into a dictionary from the first column to the second,
 * ignoring lines with fewer than two fields.
 */
using System;
using System.Collections.Generic;

namespace WlzActivityAssistant.Core.Service
{
    public class LookupReader
    {
        public LookupReader(string fileName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        }

        public Dictionary<string, string> Parse()
        {
            var lookup = new Dictionary<string, string>();
            foreach (var line in new CsvReader(FileName))
            {
                if (line == null || line.Length < 2)
                    continue;

                // When a key repeats, the first line wins and later ones are ignored.
                if (lookup.ContainsKey(line[0]))
                    continue;

                lookup.Add(line[0], line[1]);
            }

            return lookup;
        }

        private string FileName { get; }
    }
}
