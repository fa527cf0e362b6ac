/*
 * Reads the coupling table into prestaties keyed by zorgprofiel code. A usable row has at least
 * nine columns: code in column 2, description in 3, a comma-separated list of zorgprofiel codes in
 * 4, a time unit in 5 and an optional end date in 8. A row naming several zorgprofielen becomes
 * one Prestatie per code. For example, ' 1, 2,' yields two entries with the same code and
 * description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WlzActivityAssistant.Core.Model;

// ReSharper disable StringLiteralTypo

namespace WlzActivityAssistant.Core.Service
{
    public class KoppeltabelReader
    {
        /// <summary>
        /// The time unit is matched exactly after trimming, so a different spelling or letter case
        /// drops the row.
        /// </summary>
        private readonly HashSet<string> _allowedTimeUnits = new HashSet<string>
        {
            "Minuut", "Uur", "Dagdeel (4 uur)", "Etmaal"
        };

        private readonly DateTime _sampleDate = new DateTime(2018, 4, 1);

        public KoppeltabelReader(string fileName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        }

        public ILookup<int, Prestatie> Parse()
        {
            var prestaties = new List<Prestatie>();
            foreach (var line in new CsvReader(FileName))
            {
                //Ignore invalid items
                if (line == null || line.Length < 9)
                    continue;

                //Ignore missing zorgprofielen (null or empty)
                if (string.IsNullOrEmpty(line[4]))
                    continue;

                //Ignore unknown time units
                if (!_allowedTimeUnits.Contains(line[5].Trim()))
                    continue;

                //Ignore prestaties that ended before our sample date
                DateTime? endDate = string.IsNullOrEmpty(line[8])
                    ? (DateTime?) null
                    : DateTime.Parse(line[8], CultureInfo.CurrentCulture);
                // Rows with no end date are kept. An end date is parsed with the machine's
                // culture, and a malformed one throws.
                if (endDate.HasValue && endDate < _sampleDate)
                    continue;

                //Grab code and description
                var code = line[2];
                var description = line[3];

                //Prepare splitting for multiple zorgprofielen
                var zorgprofielen = from inp in line[4].Split(',')
                    where !string.IsNullOrEmpty(inp)
                    let i = int.Parse(inp.Trim())
                    select i;

                //Add all of 'em
                prestaties.AddRange(from zp in zorgprofielen
                    select new Prestatie(code, description, zp));
            }

            return prestaties.ToLookup(p => p.Zorgprofiel);
        }

        private string FileName { get; }
    }
}
