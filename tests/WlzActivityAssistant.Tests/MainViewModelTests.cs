/*
 * Drives MainViewModel as the window would, by setting its bound properties and executing its
 * commands, then checks its collections and command states. The constructor sets the Dutch culture
 * and working folder before building a ViewModelLocator and taking its Main view model. The
 * helpers keep the order a user follows: add or select an hour type, pick a prestatie, tick
 * zorgprofielen, then add the rules. SelectedPrestatieChanged must run after CurrentPrestatie is
 * set, since that is what enables the profiles linked to the chosen prestatie.
 */
using System;
using System.Linq;
using WlzActivityAssistant.Core.Model;
using WlzActivityAssistant.ViewModel;
using Xunit;

namespace WlzActivityAssistant.Tests
{
    public class MainViewModelTests
    {
        private readonly MainViewModel _vm;

        public MainViewModelTests()
        {
            TestEnvironment.UseDutchCultureAndOutputFolder();
            _vm = new ViewModelLocator().Main;
        }

        private Uursoort AddUursoort(string id)
        {
            _vm.CurrentUursoortText = id;
            _vm.AddUursoort.Execute(null);
            return _vm.Uursoorten.Single(u => u.Id == id);
        }

        /// <summary>
        /// Setting CurrentPrestatie alone does not update the profile list; the command has to be
        /// executed too.
        /// </summary>
        private void PickPrestatie(string code)
        {
            _vm.CurrentPrestatie = _vm.Prestaties.Single(p => p.Code == code);
            _vm.SelectedPrestatieChanged.Execute(null);
        }

        /// <summary>
        /// Sets every item, so profiles not in codes are also deselected.
        /// </summary>
        private void SelectZorgprofielen(params int[] codes)
        {
            foreach (var item in _vm.MultiselectZorgprofielen)
                item.IsSelected = codes.Contains(item.Element.Code);
        }

        // As a user does it: pick the hour type in the tree, a prestatie, its profiles, and add.
        private Uursoort AddRules(string id, string prestatie, params int[] zorgprofielen)
        {
            // An existing hour type is reused, because AddUursoort is refused for an id already
            // present.
            var uursoort = _vm.Uursoorten.SingleOrDefault(u => u.Id == id) ?? AddUursoort(id);
            _vm.SelectedTreeItem = uursoort;
            PickPrestatie(prestatie);
            SelectZorgprofielen(zorgprofielen);
            _vm.AddFinanciering.Execute(null);
            return uursoort;
        }

        [Fact]
        public void Start_OffersLinkedZorgprofielenDisabled_AndEachPrestatieOnce()
        {
            // Only profiles that occur in the koppeltabel (4, 5, 6, 9) are offered, all disabled
            // and unselected until a prestatie is picked; prestaties that are linked to several
            // profiles appear once, sorted by code.
            Assert.Equal(new[] { 4, 5, 6, 9 }, _vm.Zorgprofielen.Select(z => z.Code));
            Assert.Equal(new[] { 4, 5, 6, 9 }, _vm.MultiselectZorgprofielen.Select(i => i.Element.Code));
            Assert.All(_vm.MultiselectZorgprofielen, i => Assert.False(i.IsEnabled || i.IsSelected));
            Assert.Equal(new[] { "H300", "H334", "H531", "Z004" }, _vm.Prestaties.Select(p => p.Code));
            Assert.Empty(_vm.Uursoorten);
        }

        [Fact]
        public void AddUursoort_RefusedWhileTextBlankOrIdTaken_KeepsIdOrder()
        {
            // The text starts out empty, and whitespace alone is also refused.
            Assert.False(_vm.AddUursoort.CanExecute(null));
            _vm.CurrentUursoortText = "  ";
            Assert.False(_vm.AddUursoort.CanExecute(null));

            AddUursoort("B");
            AddUursoort("A");

            // B was added before A, yet the list is kept in id order; the input text is cleared to
            // null after each add.
            Assert.Equal(new[] { "A", "B" }, _vm.Uursoorten.Select(u => u.Id));
            Assert.Null(_vm.CurrentUursoortText);
            _vm.CurrentUursoortText = "A";
            Assert.False(_vm.AddUursoort.CanExecute(null));
        }

        [Fact]
        public void SelectedPrestatieChanged_EnablesOnlyLinkedZorgprofielen()
        {
            PickPrestatie("H300");
            // H300 is linked to profiles 5 and 6 in the koppeltabel, so only those become enabled.
            Assert.Equal(new[] { 5, 6 }, _vm.MultiselectZorgprofielen.Where(i => i.IsEnabled).Select(i => i.Element.Code));

            // Clearing the prestatie and re-running the command disables every profile.
            _vm.CurrentPrestatie = null;
            _vm.SelectedPrestatieChanged.Execute(null);
            Assert.DoesNotContain(_vm.MultiselectZorgprofielen, i => i.IsEnabled);
        }

        [Fact]
        public void AddFinanciering_AddsSelectedEnabledProfilesWithConsecutivePriorities_ThenResets()
        {
            var a = AddUursoort("A");
            _vm.SelectedTreeItem = a;
            PickPrestatie("H531");
            SelectZorgprofielen(4, 6, 9); // 9 is not linked to H531
            _vm.CurrentPriority = 3;
            _vm.CurrentEndDate = new DateTime(2018, 12, 31);
            _vm.CurrentAgbCode = 12345678;
            _vm.AddFinanciering.Execute(null);

            // Profile 9 was ticked but stays disabled for H531, so it is skipped; the two enabled
            // profiles get consecutive priorities starting at CurrentPriority, 3 for profile 4 and
            // 4 for profile 6.
            Assert.Equal(new[] { (3, 4), (4, 6) }, a.Financieringen.Select(f => (f.Prioriteit, f.Zorgprofiel.Code)));
            Assert.All(a.Financieringen, f => Assert.Equal(("H531", 12345678, (DateTime?)new DateTime(2018, 12, 31)), (f.Prestatie.Code, f.AgbCode.Value, f.Einddatum)));
            // After adding, the prestatie, end date and AGB code are cleared, and CurrentPriority
            // moves on to 5, one past the last priority used.
            Assert.Null(_vm.CurrentPrestatie);
            Assert.Null(_vm.CurrentEndDate);
            Assert.Null(_vm.CurrentAgbCode);
            Assert.Equal(5, _vm.CurrentPriority);

            PickPrestatie("H300");
            SelectZorgprofielen(5);
            _vm.CurrentPriority = 4;
            // Priority 4 is already held by A's profile 6 rule, and the command refuses it; 5 is
            // accepted.
            Assert.False(_vm.AddFinanciering.CanExecute(null));
            _vm.CurrentPriority = 5;
            Assert.True(_vm.AddFinanciering.CanExecute(null));
        }

        [Fact]
        public void SelectedTreeItem_RuleOrHourTypeMakesItsHourTypeCurrent()
        {
            var a = AddUursoort("A");
            var b = AddRules("B", "H300", 5);

            // Selecting an hour type makes it current, and selecting a rule makes the hour type
            // that owns it current.
            _vm.SelectedTreeItem = a;
            Assert.Same(a, _vm.CurrentUursoort);
            _vm.SelectedTreeItem = b.Financieringen.Single();
            Assert.Same(b, _vm.CurrentUursoort);
        }

        [Fact]
        public void Remove_RemovesTheSelectedRuleOrHourType()
        {
            // With nothing selected in the tree, Remove cannot run.
            Assert.False(_vm.Remove.CanExecute(null));
            var a = AddRules("A", "H300", 5, 6);

            // Rules were added in profile order, so index 0 is the profile 5 rule; removing it
            // leaves the profile 6 rule.
            _vm.SelectedTreeItem = a.Financieringen[0];
            _vm.Remove.Execute(null);
            Assert.Equal(6, a.Financieringen.Single().Zorgprofiel.Code);

            // Removing the hour type takes it out of Uursoorten together with its remaining rule.
            _vm.SelectedTreeItem = a;
            _vm.Remove.Execute(null);
            Assert.Empty(_vm.Uursoorten);
        }

        [Fact]
        public void Commands_ImportOnlyWhileEmpty_ExportOnlyOnceARuleExists()
        {
            // Import is possible only while there are no hour types; an hour type without rules is
            // still not enough for either export.
            Assert.True(_vm.ImportCsv.CanExecute(null));
            AddUursoort("A");
            Assert.False(_vm.ImportCsv.CanExecute(null));
            Assert.False(_vm.GenerateCsv.CanExecute(null));
            Assert.False(_vm.GenerateXml.CanExecute(null));

            AddRules("A", "Z004", 4);
            Assert.True(_vm.GenerateCsv.CanExecute(null));
            Assert.True(_vm.GenerateXml.CanExecute(null));
        }
    }
}
