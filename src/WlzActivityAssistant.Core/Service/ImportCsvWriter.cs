/*
 * Writes all uursoorten and their financing rules back to a semicolon file, ordered by uursoort id
 * and then by priority, in the column layout that ImportReader parses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WlzActivityAssistant.Core.Model;

namespace WlzActivityAssistant.Core.Service
{
    public class ImportCsvWriter
    {
        public ImportCsvWriter(string fileName, IEnumerable<Uursoort> uursoorten)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Uursoorten = uursoorten ?? throw new ArgumentNullException(nameof(uursoorten));
        }

        public void Write()
        {
            using (var sw =
                new StreamWriter(FileName))
            {
                foreach (var uursoort in Uursoorten.OrderBy(u => u.Id))
                {
                    foreach (var f in uursoort.Financieringen.OrderBy(f => f.Prioriteit))
                    {
                        // A null end date or AGB code becomes an empty field, dates use dd-MM-yyyy
                        // and Remove becomes 1 or 0, which gives eight columns per line.
                        sw.WriteLine(
                            $"{uursoort.Id};{f.Zorgprofiel.Code};{f.Prestatie.Code};{f.Begindatum:dd-MM-yyyy};{f.Einddatum:dd-MM-yyyy};{f.Prioriteit};{f.AgbCode};{(f.Remove ? "1" : "0")}");
                    }
                }
            }
        }

        private string FileName { get; }
        private IEnumerable<Uursoort> Uursoorten { get; }
    }
}
