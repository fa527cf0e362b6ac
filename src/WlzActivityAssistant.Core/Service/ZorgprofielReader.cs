/*
 * Loads zorgprofielen from a semicolon file, taking a numeric code and then two text fields from
 * the first three columns.
 */
using System;
using System.Collections.Generic;
using WlzActivityAssistant.Core.Model;

namespace WlzActivityAssistant.Core.Service
{
    public class ZorgprofielReader
    {
        public ZorgprofielReader(string fileName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        }

        public List<Zorgprofiel> Parse()
        {
            var zorgprofielen = new List<Zorgprofiel>();
            foreach (var line in new CsvReader(FileName))
            {
                // Lines need at least four fields even though only three are used. A non-numeric
                // first field makes int.Parse throw and stops the load.
                if (line == null || line.Length <= 3)
                    continue;
                zorgprofielen.Add(new Zorgprofiel(int.Parse(line[0]), line[1], line[2]));
            }

            return zorgprofielen;
        }

        private string FileName { get; }
    }
}
