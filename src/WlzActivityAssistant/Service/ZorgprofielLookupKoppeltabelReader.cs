/*
 * Applies the same CSV filters as the reader above but inverts the result. Each kept row is
 * expanded into one code/profile pair per listed profile number, and the pairs are returned as an
 * ILookup from code to profile numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WlzActivityAssistant.Core.Model;
using WlzActivityAssistant.Core.Service;

namespace WlzActivityAssistant.Service
{
    public class ZorgprofielLookupKoppeltabelReader
    {
        private readonly HashSet<string> _allowedTimeUnits = new HashSet<string>(new[]
        {
            "Minuut",
            "Uur",
            "Dagdeel (4 uur)",
            "Etmaal"
        });

        /// <summary>
        /// Cutoff for the end-date filter: a row whose end date falls before this date is dropped,
        /// and a missing end date keeps the row.
        /// </summary>
        private readonly DateTime _sampleDate = new DateTime(2018, 1, 1);
        public ZorgprofielLookupKoppeltabelReader(string fileName)
        {
            this.FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        }
        private string FileName { get; }

        public ILookup<string, int> Parse()
        {
            var prestaties = new List<Prestatie>();
            foreach (var row in new CsvReader(FileName))
            {
                if (row == null)
                    continue;

                if (row.Length < 9 || string.IsNullOrEmpty(row[4]) || !_allowedTimeUnits.Contains(row[5].Trim()))
                    continue;

                var endDate = string.IsNullOrEmpty(row[8]) ? (DateTime?)null : DateTime.Parse(row[8], CultureInfo.CurrentCulture);
                if (endDate != null && endDate < _sampleDate)
                    continue;

                var code = row[2];
                var description = row[3];
                
                // The filter runs before Trim, so a whitespace-only piece such as " " passes it,
                // trims to "" and makes int.Parse throw.
                var zorgprofielen = row[4].Split(',').Where(inp => !string.IsNullOrEmpty(inp)).Select(i => int.Parse(i.Trim()));
                prestaties.AddRange(zorgprofielen.Select(zp => new Prestatie(code,description, zp)));
            }

            var prestatieZorgprofielPair = prestaties.Select(p => new ProfielCodePair(p.Zorgprofiel, p.Code));
            // A code on several rows collects all their profiles under one key, and repeats are
            // kept: rows for code A with "3" and "3,4" give A → 3, 3, 4.
            return prestatieZorgprofielPair.ToLookup(p => p.Prestatie, p => p.Zorgprofiel);
        }
    }

    /// <summary>
    /// Carries one code/profile pair into ToLookup; the constructor rejects a null code.
    /// </summary>
    internal class ProfielCodePair
    {
        public ProfielCodePair(int zorgprofiel, string prestatie)
        {
            this.Zorgprofiel = zorgprofiel;
            this.Prestatie = prestatie ?? throw new ArgumentNullException(nameof(prestatie));
        }

        public int Zorgprofiel { get; }
        public string Prestatie { get; }
    }
}
