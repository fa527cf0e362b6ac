/*
 * Feeds semicolon-separated lines through ImportReader and checks how it groups, filters and
 * parses them. The columns used are hour type id, zorgprofiel code, prestatie code, begin date as
 * day-month-year, optional end date, priority, optional AGB code and optional remove flag. A line
 * whose profile, prestatie, begin date, end date order or priority cannot be used is dropped
 * without stopping the parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WlzActivityAssistant.Core.Model;
using WlzActivityAssistant.Core.Service;
using Xunit;

namespace WlzActivityAssistant.Tests
{
    public class ImportReaderTests
    {
        public ImportReaderTests()
        {
            TestEnvironment.UseDutchCultureAndOutputFolder();
        }

        /// <summary>
        /// Each call writes a fresh temp file and reloads the shipped zorgprofiel and koppeltabel
        /// data.
        /// </summary>
        private static List<Uursoort> Parse(params string[] lines) =>
            new ImportReader(TestEnvironment.TempFile(lines), TestEnvironment.Zorgprofielen(), TestEnvironment.PrestatieLookup()).Parse();

        [Fact]
        public void Parse_GroupsRulesPerHourTypeSortedByPriority()
        {
            // B's lines are split by A's line and come in priority order 2 then 1.
            var uursoorten = Parse(
                "B;5;H300;01-04-2018;31-12-2018;2",
                "A;4;Z004;01-04-2018;;1",
                "B;6;H531;01-04-2018;;1");

            // Hour type order is sorted here before comparing, so only the grouping is checked;
            // within B the rule order itself is asserted.
            Assert.Equal(new[] { "A", "B" }, uursoorten.Select(u => u.Id).OrderBy(id => id));
            var b = uursoorten.Single(u => u.Id == "B").Financieringen;
            Assert.Equal(new[] { (1, 6, "H531"), (2, 5, "H300") },
                b.Select(f => (f.Prioriteit, f.Zorgprofiel.Code, f.Prestatie.Code)));
            Assert.Equal(new DateTime(2018, 4, 1), b[1].Begindatum);
            Assert.Equal(new DateTime(2018, 12, 31), b[1].Einddatum);
            // Each rule refers to the Zorgprofiel object from the zzpcodes list, which is where
            // the short name 4VV comes from.
            Assert.Equal("4VV", uursoorten.Single(u => u.Id == "A").Financieringen.Single().Zorgprofiel.DescriptionShort);
        }

        [Fact]
        public void Parse_SkipsLinesItCannotUse()
        {
            var uursoorten = Parse(
                "A;5;H300;01-04-2018;;1",
                "A;5;H300",                       // short line
                "A;4;H300;01-04-2018;;2",         // prestatie not linked to profile 4
                "A;10;H300;01-04-2018;;3",        // profile without prestaties
                "A;5;H300;geen datum;;4",         // unreadable begin date
                "A;5;H300;01-04-2018;31-03-2018;5", // end before begin
                "A;5;H300;01-04-2018;;hoog");     // unreadable rank

            // Only the first line survives, with priority 1.
            Assert.Equal(1, uursoorten.Single().Financieringen.Single().Prioriteit);
        }

        [Fact]
        public void Parse_ReadsOptionalAgbCodeAndRemoveFlag_AndLeavesMissingEndDateOpen()
        {
            // The last line has only six columns and an end date that cannot be read.
            var rules = Parse(
                "A;5;H300;01-04-2018;31-12-2018;1;12345678;1",
                "A;6;H531;01-04-2018;;2;;0",
                "A;9;H334;01-04-2018;onbekend;3").Single().Financieringen;

            // An empty or absent AGB column gives null, and only the value 1 sets the remove flag.
            Assert.Equal(new int?[] { 12345678, null, null }, rules.Select(f => f.AgbCode));
            Assert.Equal(new[] { true, false, false }, rules.Select(f => f.Remove));
            // An unreadable end date leaves the rule open-ended, unlike an unreadable begin date,
            // which drops the line.
            Assert.Equal(new DateTime?[] { new DateTime(2018, 12, 31), null, null }, rules.Select(f => f.Einddatum));
        }

        [Fact]
        public void Parse_ReadsTheWrittenDayMonthYearDates_AlsoUnderAMonthFirstCulture()
        {
            // The tables are loaded before the culture switch, so only ImportReader's own date
            // parsing runs under en-US.
            var zorgprofielen = TestEnvironment.Zorgprofielen();
            var prestatieLookup = TestEnvironment.PrestatieLookup();
            // Under en-US, 01-04-2018 would read month-first as 4 January and 31-12-2018 would not
            // parse, so the expected values show that the reader parses day-month-year regardless
            // of culture.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");

            var rule = new ImportReader(TestEnvironment.TempFile("A;5;H300;01-04-2018;31-12-2018;1"), zorgprofielen, prestatieLookup)
                .Parse().Single().Financieringen.Single();

            Assert.Equal((new DateTime(2018, 4, 1), (DateTime?)new DateTime(2018, 12, 31)), (rule.Begindatum, rule.Einddatum));
        }
    }
}
