/*
 * Reads a CSV table and groups its rows by profile number. Each row that passes the field-count,
 * profile, time-unit and end-date filters yields one Prestatie per number listed in its fifth
 * column, and the result is an ILookup keyed by that number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WlzActivityAssistant.Core.Model;
using WlzActivityAssistant.Core.Service;

namespace WlzActivityAssistant.Service
{
    public class PrestatieLookupKoppeltabelReader
    {
        private readonly HashSet<string> _allowedTimeUnits = new HashSet<string>(new[]
        {
            "Minuut",
            "Uur",
            "Dagdeel (4 uur)",
            "Etmaal"
        });

        private readonly DateTime _sampleDate = new DateTime(2018, 4, 1);
        public PrestatieLookupKoppeltabelReader(string fileName)
        {
            this.FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        }
        private string FileName { get; }

        public ILookup<int, Prestatie> Parse()
        {
            var prestaties = new List<Prestatie>();
            foreach (var row in new CsvReader(FileName))
            {
                if (row == null)
                    continue;

                // Checking Length first keeps row[4], row[5] and row[8] in range; rows with an
                // empty profile column are skipped.
                if (row.Length < 9 || string.IsNullOrEmpty(row[4]) || !_allowedTimeUnits.Contains(row[5].Trim()))
                    continue;

                // Parsed with the current culture, so the accepted date format depends on machine
                // settings; an unparsable value throws out of Parse.
                var endDate = string.IsNullOrEmpty(row[8]) ? (DateTime?)null : DateTime.Parse(row[8], CultureInfo.CurrentCulture);
                // Rows with no end date are always kept; only an end date before the cutoff drops a
                // row.
                if (endDate != null && endDate < _sampleDate)
                    continue;

                var code = row[2];
                var description = row[3];
                // Example: "12, 15," splits into "12", " 15" and ""; the empty piece is dropped
                // and the others trim and parse to 12 and 15.
                var zorgprofielen = row[4].Split(',').Where(inp => !string.IsNullOrEmpty(inp)).Select(i => int.Parse(i.Trim()));
                prestaties.AddRange(zorgprofielen.Select(zp => new Prestatie(code,description, zp)));
            }

            return prestaties.ToLookup(p => p.Zorgprofiel);
        }
    }
}
