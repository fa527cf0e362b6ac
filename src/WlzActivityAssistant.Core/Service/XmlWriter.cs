/*
 * Serializes the uursoorten and their financing rules into one ioImport XML document. It holds a
 * header with a fresh GUID and the current local time, then one activity per uursoort sorted by
 * id, each listing its rules sorted by priority. Each rule's prestatie code is looked up in the
 * finance-type dictionary. A code missing from that dictionary makes the indexer throw
 * KeyNotFoundException, and then nothing is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WlzActivityAssistant.Core.Model;

namespace WlzActivityAssistant.Core.Service
{
    public class XmlWriter
    {
        public XmlWriter(string fileName, IEnumerable<Uursoort> uursoorten, Dictionary<string, string> financeTypeLookup)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Uursoorten = uursoorten ?? throw new ArgumentNullException(nameof(uursoorten));
            FinanceTypeLookup = financeTypeLookup ?? throw new ArgumentNullException(nameof(financeTypeLookup));
        }

        /// <summary>
        /// A rule marked Remove gets mutationAction 3 and any other rule gets 1, while the activity
        /// itself always carries 1. A null end date or AGB code produces an empty element.
        /// </summary>
        public void Write()
        {
            var d =
                new XElement("ioImport",
                    new XElement("header",
                        new XElement("id", Guid.NewGuid()),
                        new XElement("creationDate", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                        new XElement("startDateExchangePeriod", "2018-01-01T00:00:00"),
                        new XElement("endDateExchangePeriod", "2018-01-01T00:00:00"),
                        new XElement("senderName", "Obrovan Healthcare iWlz Activity Assistant"),
                        new XElement("version", "2.0")),
                    from u in Uursoorten.OrderBy(u => u.Id)
                    select new XElement("activity",
                        new XElement("mutationAction", "1"),
                        new XElement("id", u.Id),
                        new XElement("productActivityAssignments",
                            from f in u.Financieringen.OrderBy(f => f.Prioriteit)
                            select new XElement("productActivityAssignment",
                                new XElement("mutationAction", f.Remove ? "3" : "1"),
                                new XElement("product", f.Zorgprofiel.Code),
                                new XElement("productFinanceId", "ZZP"), //Always ZZP
                                new XElement("declarableProduct", f.Prestatie.Code),
                                new XElement("declarableProductFinanceId", FinanceTypeLookup[f.Prestatie.Code]),
                                new XElement("rank", f.Prioriteit),
                                new XElement("beginDate", f.Begindatum.ToString("yyyy-MM-dd")),
                                new XElement("endDate", f.Einddatum?.ToString("yyyy-MM-dd")),
                                new XElement("agbCode", f.AgbCode)
                            )
                        )
                    )
                );

            //Remove any empty tags (missing end dates and AGB codes)
            d.Descendants().Where(e => string.IsNullOrEmpty(e.Value)).Remove();
            // Empty elements are removed just before saving. This also drops
            // productActivityAssignments for an uursoort without rules, leaving that activity with
            // only mutationAction and id. Save overwrites any existing file.
            d.Save(FileName);
        }

        private string FileName { get; }
        private IEnumerable<Uursoort> Uursoorten { get; }
        private Dictionary<string, string> FinanceTypeLookup { get; }
    }
}
