/*
 * Rebuilds uursoorten and their financing rules from a semicolon file, checking each line against
 * the prestatie lookup and zorgprofiel list built by the other readers. Lines are grouped by their
 * first column into Uursoort objects, each created the first time its id appears. Lines that fail
 * a check are skipped without notice. A non-numeric zorgprofiel column, however, makes int.Parse
 * throw and aborts the whole parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WlzActivityAssistant.Core.Model;

namespace WlzActivityAssistant.Core.Service
{
    public class ImportReader
    {
        public ImportReader(string fileName, List<Zorgprofiel> zorgprofielen, ILookup<int, Prestatie> prestatieLookup)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Zorgprofielen = zorgprofielen ?? throw new ArgumentNullException(nameof(zorgprofielen));
            PrestatieLookup = prestatieLookup ?? throw new ArgumentNullException(nameof(prestatieLookup));
        }

        public List<Uursoort> Parse()
        {
            var uursoorten = new List<Uursoort>();
            foreach (var line in new CsvReader(FileName))
            {
                // Columns 0 to 5 are required; column 6 (AGB code) and column 7 (remove flag) are
                // read only when present.
                if (line == null || line.Length < 6)
                    continue;

                //Find uursoort or create new
                var uursoort = FindOrCreateUursoort(line[0], uursoorten);

                //Read zorgprofiel, skip if it has no prestaties
                var zorgprofiel = int.Parse(line[1]);
                // The uursoort already exists at this point, so a line rejected here or below
                // still leaves a possibly empty uursoort in the result. An ILookup returns an
                // empty sequence for an unknown key, so an unknown zorgprofiel is skipped here
                // rather than throwing.
                if (!PrestatieLookup[zorgprofiel].Any())
                    continue;

                //Read prestatie code, skip if not present in lookuptable
                var product = line[2];
                if (PrestatieLookup[zorgprofiel].All(p => p.Code != product))
                    continue;

                //Read dates, as the writer writes them (dd-MM-yyyy), whatever the machine's culture
                if (!DateTime.TryParse(line[3], CultureInfo.GetCultureInfo("nl-NL"), DateTimeStyles.None, out var begindatum))
                    continue;

                DateTime? einddatum = null;
                if (DateTime.TryParse(line[4], CultureInfo.GetCultureInfo("nl-NL"), DateTimeStyles.None, out var d))
                    einddatum = d;

                // A missing or unparseable end date stays null, and comparing null with a date
                // yields false, so open-ended rules pass. A rule whose end comes before its begin
                // is dropped.
                if (einddatum < begindatum)
                    continue;

                //Read rank (required)
                if (!int.TryParse(line[5], out var rank))
                    continue;

                //Read optional fields
                var agbCode = default(int?);
                if (line.Length >= 7 && int.TryParse(line[6], out int parsedAgbCode))
                    agbCode = parsedAgbCode;

                var remove = false;
                // Any nonzero integer counts as true, so 1 and 2 both mark the rule for removal;
                // text that is not a number leaves the flag false.
                if (line.Length >= 8 && int.TryParse(line[7], out int removeFlag))
                    remove = removeFlag != 0;

                //Add new item
                uursoort.Financieringen.Add(new Financiering(
                    Zorgprofielen.FirstOrDefault(zp => zp.Code == zorgprofiel),
                    PrestatieLookup[zorgprofiel].FirstOrDefault(p => p.Code == product),
                    begindatum,
                    einddatum,
                    rank,
                    agbCode,
                    remove));

                //Sort based on priority
                uursoort.Financieringen.Sort(f => f.Prioriteit);
            }

            return uursoorten;
        }

        private static Uursoort FindOrCreateUursoort(string id, ICollection<Uursoort> uursoorten)
        {
            // Try to find
            var uursoort = uursoorten.FirstOrDefault(u => u.Id == id);
            if (uursoort != null)
                return uursoort;

            // Create new
            uursoort = new Uursoort(id);
            uursoorten.Add(uursoort);
            return uursoort;
        }

        private string FileName { get; }
        private List<Zorgprofiel> Zorgprofielen { get; }
        private ILookup<int, Prestatie> PrestatieLookup { get; }
    }
}
