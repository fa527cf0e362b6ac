/*
 * Checks the readers of the shipped koppeltabel and of small temp files. KoppeltabelReader and
 * PrestatieLookupKoppeltabelReader must give the same prestaties grouped per zorgprofiel.
 * ZorgprofielLookupKoppeltabelReader gives the inverse grouping, and LookupReader and
 * ZorgprofielReader cover the finance type and zzpcodes formats.
 */
using System.Collections.Generic;
using System.Linq;
using WlzActivityAssistant.Core.Model;
using WlzActivityAssistant.Core.Service;
using WlzActivityAssistant.Service;
using Xunit;

namespace WlzActivityAssistant.Tests
{
    public class TableReaderTests
    {
        private const string Koppeltabel = @"Resources\koppeltabel.csv";

        public TableReaderTests()
        {
            TestEnvironment.UseDutchCultureAndOutputFolder();
        }

        // Kept: Z004, H531, H300 and H334. Dropped: H150 (ended 31-12-2017), H886 (unit "Rit"),
        // H999 (no zorgprofiel) and H100 (short row).
        private static void AssertPrestatiesPerZorgprofiel(ILookup<int, Prestatie> lookup)
        {
            // Groups are sorted by profile code; within a group the prestaties are compared in the
            // order the reader yields them.
            var codes = lookup.OrderBy(g => g.Key).Select(g => (g.Key, string.Join(",", g.Select(p => p.Code))));
            Assert.Equal(new[] { (4, "Z004,H531"), (5, "H531,H300,H334"), (6, "H531,H300"), (9, "H334") }, codes);
            // Each Prestatie carries the profile it is grouped under, so a prestatie linked to
            // several profiles appears once per profile.
            Assert.All(lookup, g => Assert.All(g, p => Assert.Equal(g.Key, p.Zorgprofiel)));
            // The first prestatie of profile 5 is H531.
            Assert.Equal("Dagactiviteit ouderen", lookup[5].First().Description);
        }

        [Fact]
        public void KoppeltabelReader_GroupsKeptPrestatiesPerZorgprofiel()
        {
            AssertPrestatiesPerZorgprofiel(new KoppeltabelReader(Koppeltabel).Parse());
        }

        [Fact]
        public void PrestatieLookupKoppeltabelReader_GroupsKeptPrestatiesPerZorgprofiel()
        {
            // Must yield exactly the same grouping as KoppeltabelReader.
            AssertPrestatiesPerZorgprofiel(new PrestatieLookupKoppeltabelReader(Koppeltabel).Parse());
        }

        [Fact]
        public void ZorgprofielLookupKoppeltabelReader_ListsZorgprofielenPerPrestatie()
        {
            var lookup = new ZorgprofielLookupKoppeltabelReader(Koppeltabel).Parse();

            Assert.Equal(new[] { "H300", "H334", "H531", "Z004" }, lookup.Select(g => g.Key).OrderBy(k => k));
            // A prestatie's profiles are listed as plain codes, in ascending order here.
            Assert.Equal(new[] { 4, 5, 6 }, lookup["H531"]);
            Assert.Equal(new[] { 5, 9 }, lookup["H334"]);
        }

        [Fact]
        public void LookupReader_MapsFirstColumnToSecond_FirstLineWins()
        {
            // The line "H334" has no second column and is skipped; for the duplicate H300 the
            // first value, MPT, is kept.
            var lookup = new LookupReader(TestEnvironment.TempFile("H300;MPT", "H300;ZZP", "H334", "Z004;ZZP")).Parse();

            Assert.Equal(new Dictionary<string, string> { ["H300"] = "MPT", ["Z004"] = "ZZP" }, lookup);
        }

        [Fact]
        public void ZorgprofielReader_ReadsLinesOfAtLeastFourColumns()
        {
            // The second line has only three columns and is dropped; the fourth column is not
            // among the checked fields.
            var zorgprofielen = new ZorgprofielReader(TestEnvironment.TempFile("4;4VV;Beschut wonen;VV", "5;5VV;Beschermd wonen")).Parse();

            var zorgprofiel = Assert.Single(zorgprofielen);
            Assert.Equal((4, "4VV", "Beschut wonen"), (zorgprofiel.Code, zorgprofiel.DescriptionShort, zorgprofiel.Description));
        }
    }
}
