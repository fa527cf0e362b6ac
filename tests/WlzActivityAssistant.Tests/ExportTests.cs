/*
 * Checks the two export writers against the readers and shipped data they are paired with. Both
 * tests start from the same two hour types built by HourTypes, whose rules are resolved against
 * the zorgprofiel list and prestatie lookup loaded in the constructor. The CSV test writes the
 * rules and reads them back with ImportReader, expecting hour types sorted by id and rules by
 * priority. The XML test loads the written file with LINQ to XML and checks one activity per hour
 * type and one assignment per rule, in id and rank order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WlzActivityAssistant.Core.Model;
using WlzActivityAssistant.Core.Service;
using Xunit;

namespace WlzActivityAssistant.Tests
{
    public class ExportTests
    {
        private readonly ILookup<int, Prestatie> _prestatieLookup;
        private readonly List<Zorgprofiel> _zorgprofielen;

        public ExportTests()
        {
            TestEnvironment.UseDutchCultureAndOutputFolder();
            _prestatieLookup = TestEnvironment.PrestatieLookup();
            _zorgprofielen = TestEnvironment.Zorgprofielen();
        }

        /// <summary>
        /// Both Single calls throw when the profile code is unknown or the prestatie is not linked
        /// to that profile, so a typo fails the test here rather than in the writer; every rule
        /// begins on 1 April 2018.
        /// </summary>
        private Financiering Rule(int zorgprofiel, string prestatie, DateTime? einddatum, int prioriteit, int? agbCode = null, bool remove = false) =>
            new Financiering(_zorgprofielen.Single(z => z.Code == zorgprofiel),
                _prestatieLookup[zorgprofiel].Single(p => p.Code == prestatie),
                new DateTime(2018, 4, 1), einddatum, prioriteit, agbCode, remove);

        // Hour types out of id order, rules out of priority order.
        private Uursoort[] HourTypes()
        {
            var b = new Uursoort("B");
            // This rule fills every optional field (end date, AGB code, remove flag), so the round
            // trip and the XML both cover them, while the other two rules leave them empty.
            b.Financieringen.Add(Rule(5, "H300", new DateTime(2018, 12, 31), 2, 12345678, true));
            b.Financieringen.Add(Rule(6, "H531", null, 1));
            var a = new Uursoort("A");
            a.Financieringen.Add(Rule(4, "Z004", null, 1));
            return new[] { b, a };
        }

        [Fact]
        public void ImportCsvWriter_WritesWhatImportReaderReadsBackAsEqualRules()
        {
            var path = TestEnvironment.TempFile();
            var written = HourTypes();
            new ImportCsvWriter(path, written).Write();

            var read = new ImportReader(path, _zorgprofielen, _prestatieLookup).Parse();

            Assert.Equal(new[] { "A", "B" }, read.Select(u => u.Id));
            // written[1] is hour type A and read[0] is A after sorting; the rule sequences are
            // compared element by element with the default equality comparer.
            Assert.Equal(written[1].Financieringen, read[0].Financieringen);
            // B's rules were added with priority 2 before 1, so the expected sequence is sorted by
            // priority before comparing with what was read.
            Assert.Equal(written[0].Financieringen.OrderBy(f => f.Prioriteit), read[1].Financieringen);
        }

        [Fact]
        public void XmlWriter_WritesOneActivityPerHourTypeAndOneAssignmentPerRule()
        {
            var path = TestEnvironment.TempFile();
            // Maps each prestatie code to its finance type; the test expects H531 and H300 to map
            // to MPT and Z004 to ZZP.
            var financeTypes = new LookupReader(@"Resources\prestatie_financetypes.csv").Parse();
            new XmlWriter(path, HourTypes(), financeTypes).Write();

            var activities = XDocument.Load(path).Root.Elements("activity").ToList();
            Assert.Equal(new[] { "A", "B" }, activities.Select(a => (string)a.Element("id")));
            var assignments = activities[1].Descendants("productActivityAssignment").ToList();
            // Rank is the rule's priority, so B's priority 1 rule (H531) comes first even though
            // it was added second.
            Assert.Equal(new[] { "1", "2" }, assignments.Select(a => (string)a.Element("rank")));
            // The remove flag decides the mutation action: the plain rule gives 1, the H300 rule
            // with remove set gives 3.
            Assert.Equal(new[] { "1", "3" }, assignments.Select(a => (string)a.Element("mutationAction")));
            // The product element holds the zorgprofiel code, the declarableProduct element the
            // prestatie code.
            Assert.Equal(new[] { "6", "5" }, assignments.Select(a => (string)a.Element("product")));
            Assert.Equal(new[] { "H531", "H300" }, assignments.Select(a => (string)a.Element("declarableProduct")));
            Assert.Equal(new[] { "MPT", "MPT" }, assignments.Select(a => (string)a.Element("declarableProductFinanceId")));
            Assert.Equal("ZZP", (string)activities[0].Descendants("declarableProductFinanceId").Single());
            // Dates are written as year-month-day although the current culture is Dutch.
            Assert.Equal("2018-04-01", (string)assignments[1].Element("beginDate"));
            Assert.Equal("2018-12-31", (string)assignments[1].Element("endDate"));
            Assert.Equal("12345678", (string)assignments[1].Element("agbCode"));
            // A missing end date or AGB code leaves the element out instead of writing it empty.
            Assert.Null(assignments[0].Element("endDate"));
            Assert.Null(assignments[0].Element("agbCode"));
        }
    }
}
