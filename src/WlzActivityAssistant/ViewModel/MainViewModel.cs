/*
 * Backs the main window: it loads code tables from CSV resources, lets the user build a list of
 * Uursoort entries each holding Financiering entries tied to a Zorgprofiel and a Prestatie, and
 * writes that list out as CSV or XML or replaces it by importing a CSV. Choosing a Prestatie
 * enables only the Zorgprofielen that ZorgprofielLookup links to it, and adding creates one
 * Financiering per selected, enabled profile with consecutive priorities. SelectedTreeItem drives
 * CurrentUursoort, which the add and reset steps need to be set. Commands are created lazily on
 * first read, and their can-execute checks read the current collection state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using MoreLinq;
using WlzActivityAssistant.Core.Model;
using WlzActivityAssistant.Core.Service;
using WlzActivityAssistant.Core.ViewModel;
using WlzActivityAssistant.Service;

namespace WlzActivityAssistant.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Prestaties grouped by an int key; the constructor indexes it with a Zorgprofiel's Code,
        /// and a missing key yields an empty group rather than an error.
        /// </summary>
        private ILookup<int, Prestatie> PrestatieLookup { get; }
        /// <summary>
        /// Maps a Prestatie code to the Zorgprofiel codes it may be combined with; read when the
        /// chosen Prestatie changes to enable profiles.
        /// </summary>
        private ILookup<string, int> ZorgprofielLookup { get; }
        /// <summary>
        /// Only passed on to XmlWriter; not read elsewhere here.
        /// </summary>
        private Dictionary<string, string> FinanceTypeLookup { get; }
        #region Buttons
        public RelayCommand ImportCsv
        {
            get
            {
                // Import is only offered while the list is empty, since it replaces the whole
                // collection.
                return _importCsv ?? (_importCsv = new RelayCommand(ExecuteImportCsv, () => !Uursoorten.Any()));
            }
        }

        public RelayCommand GenerateCsv
        {
            get
            {
                // Export needs at least one Uursoort holding at least one Financiering; the XML
                // command uses the same check.
                return _generateCsv ?? (_generateCsv = new RelayCommand(ExecuteGenerateCsv, () => Uursoorten.Any(u => u.Financieringen.Any())));
            }
        }

        public RelayCommand GenerateXml
        {
            get
            {
                return _generateXml ?? (_generateXml = new RelayCommand(ExecuteGenerateXml, () => Uursoorten.Any(u => u.Financieringen.Any())));
            }
        }

        public RelayCommand AddFinanciering
        {
            get
            {
                return _addFinanciering ?? (_addFinanciering = new RelayCommand(ExecuteAddFinanciering, ValidateAddFinanciering));
            }
        }
        public RelayCommand AddUursoort
        {
            // Rejects blank text and any Id already in the list, so Ids stay unique.
            get { return _addUursoort ?? (_addUursoort = new RelayCommand(ExecuteAddUursoort, () => !string.IsNullOrWhiteSpace(CurrentUursoortText) && Uursoorten.All(u => u.Id != CurrentUursoortText))); }
        }

        public RelayCommand Remove
        {
            get { return _remove ?? (_remove = new RelayCommand(ExecuteRemoveCommand, () => SelectedTreeItem != null)); }
        }
        #endregion

        #region Constructor
        public MainViewModel()
        {
            PrestatieLookup = new PrestatieLookupKoppeltabelReader(@"Resources\koppeltabel.csv").Parse();
            ZorgprofielLookup = new ZorgprofielLookupKoppeltabelReader(@"Resources\koppeltabel.csv").Parse();
            // Keeps only profiles whose Code has at least one Prestatie in PrestatieLookup;
            // profiles without a match appear in no list below.
            Zorgprofielen = new ZorgprofielReader(@"Resources\zzpcodes.csv").Parse().Where(p => PrestatieLookup[p.Code].Any()).ToList();
            FinanceTypeLookup = new LookupReader(@"Resources\prestatie_financetypes.csv").Parse();

            // Flattens all groups into one list with one Prestatie per Code, ordered by Code.
            Prestaties = PrestatieLookup.SelectMany(pl => pl).DistinctBy(p => p.Code).OrderBy(p => p.Code).ToList();

            Uursoorten = new SortableObservableCollection<Uursoort>();
            CurrentBeginDate = new DateTime(2018, 4, 1);

            // Every profile starts unselected and disabled; it becomes enabled only once a
            // Prestatie is chosen and ExecuteSelectedPrestatieChanged runs.
            MultiselectZorgprofielen = new ObservableCollection<SelectionItem<Zorgprofiel>>(Zorgprofielen.Select(zp => new SelectionItem<Zorgprofiel>(zp, false, false)));
            CurrentPriority = 1;
            CurrentAgbCode = null;
        }
        #endregion

        #region Binding Properties
        public ObservableCollection<SelectionItem<Zorgprofiel>> MultiselectZorgprofielen
        {
            get { return _multiselectZorgprofielen; }
            set { Set(ref _multiselectZorgprofielen, value); }
        }
        public object SelectedTreeItem
        {
            get { return _selectedTreeItem; }
            set
            {
                Set(ref _selectedTreeItem, value);
                // Keeps CurrentUursoort in step with the tree: a selected Financiering makes its
                // parent Uursoort current, found by scanning all Uursoorten with ==, and First
                // throws if none holds it. Any other selection leaves CurrentUursoort unchanged.
                switch (_selectedTreeItem)
                {
                    case Financiering f:
                        CurrentUursoort = Uursoorten.First(u => u.Financieringen.Any(f2 => f2 == f));
                        break;
                    case Uursoort u:
                        CurrentUursoort = u;
                        break;
                }
            }
        }

        public RelayCommand SelectedPrestatieChanged
        {
            get { return _selectedPrestatieChanged ?? (_selectedPrestatieChanged = new RelayCommand(ExecuteSelectedPrestatieChanged)); }
        }
        public Prestatie CurrentPrestatie
        {
            get { return _currentPrestatie; }
            set { Set(ref _currentPrestatie, value); }
        }
        public DateTime? CurrentBeginDate
        {
            get { return _currentBeginDate; }
            set { Set(ref _currentBeginDate, value); }
        }

        public DateTime? CurrentEndDate
        {
            get { return _currentEndDate; }
            set { Set(ref _currentEndDate, value); }
        }
        public int CurrentPriority
        {
            get { return _currentPriority; }
            set { Set(ref _currentPriority, value); }
        }

        public Uursoort CurrentUursoort
        {
            get { return _currentUursoort; }
            set { Set(ref _currentUursoort, value); }
        }
        public string CurrentUursoortText
        {
            get { return _currentUursoortText; }
            set { Set(ref _currentUursoortText, value); }
        }
        public int? CurrentAgbCode
        {
            get { return _currentAgbCode; }
            set { Set(ref _currentAgbCode, value); }
        }
        private void ExecuteGenerateCsv()
        {
            var d = new SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                FileName = "wlz_uursoorten_import",
                DefaultExt = ".csv",
                Filter = "CSV files (.csv)|*.csv"
            };
            if (d.ShowDialog() == true)
            {
                new ImportCsvWriter(d.FileName, Uursoorten).Write();
            }
        }
        private void ExecuteSelectedPrestatieChanged()
        {
            foreach (var item in MultiselectZorgprofielen)
            {
                // IsSelected is left as it is on disabled items; ExecuteAddFinanciering skips them
                // by also checking IsEnabled.
                item.IsEnabled = ZorgprofielLookup[CurrentPrestatie?.Code].Contains(item.Element.Code);
            }
        }

        private void ResetInputs()
        {
            CurrentPrestatie = null;
            CurrentEndDate = null;
            // Proposes the next free priority, e.g. existing priorities 1, 2 and 5 give 6, and an
            // empty list gives 1. Needs CurrentUursoort to be set.
            CurrentPriority = CurrentUursoort.Financieringen.Any() ? CurrentUursoort.Financieringen.Max(f => f.Prioriteit) + 1 : 1;
            CurrentAgbCode = null;
        }

        private void ExecuteRemoveCommand()
        {
            switch (SelectedTreeItem)
            {
                case Financiering f:
                    // The parent is found by scanning every Uursoort for the same Financiering, as
                    // in SelectedTreeItem.
                    var fUursoort = Uursoorten.First(u => u.Financieringen.Any(f2 => f2 == f));
                    fUursoort.Financieringen.Remove(f);
                    break;
                case Uursoort u:
                    Uursoorten.Remove(u);
                    break;
            }
        }

        private void ExecuteAddUursoort()
        {
            Uursoorten.Add(new Uursoort(CurrentUursoortText));
            // Re-sorts by Id after each add so the list stays ordered.
            Uursoorten.Sort(u => u.Id);
            CurrentUursoortText = null;
        }

        #endregion

        #region Commands
        private void ExecuteAddFinanciering()
        {
            // One Financiering per profile that is both selected and enabled; CurrentPriority++
            // numbers them consecutively, e.g. priority 3 with two profiles gives 3 and 4 and
            // leaves 5. If none qualify, nothing is added but the inputs still reset.
            foreach (var cp in MultiselectZorgprofielen.Where(i => i.IsSelected && i.IsEnabled).Select(e => e.Element))
            {
                // ValidateAddFinanciering requires CurrentBeginDate to be set, which .Value relies
                // on.
                CurrentUursoort.Financieringen.Add(new Financiering(cp, CurrentPrestatie, CurrentBeginDate.Value, CurrentEndDate, CurrentPriority++, CurrentAgbCode, false));
            }
            // Keeps Financieringen ordered by priority.
            CurrentUursoort.Financieringen.Sort(f => f.Prioriteit);
            ResetInputs();
        }
        private bool ValidateAddFinanciering()
        {
            // The priority must exceed every existing one in the current Uursoort, so a new entry
            // never shares or falls below an older priority. Only IsSelected is checked here, not
            // IsEnabled.
            return CurrentUursoort != null
                && CurrentPrestatie != null
                && CurrentBeginDate != null
                && (!CurrentUursoort.Financieringen.Any() || CurrentPriority > CurrentUursoort.Financieringen.Max(f => f.Prioriteit))
                && MultiselectZorgprofielen.Any(i => i.IsSelected);
        }

        private void ExecuteGenerateXml()
        {
            var d = new SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                FileName = "wlz_uursoorten_import",
                DefaultExt = ".xml",
                Filter = "XML files (.xml)|*.xml"
            };
            if (d.ShowDialog() == true)
            {
                new XmlWriter(d.FileName, Uursoorten, FinanceTypeLookup).Write();
            }
        }

        private void ExecuteImportCsv()
        {
            var d = new OpenFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                DefaultExt = ".csv",
                Filter = "CSV files (.csv)|*.csv"
            };
            if (d.ShowDialog() != true)
            {
                return;
            }

            // Replaces the collection object rather than filling it; the setter raises change
            // notification so bindings pick up the new instance.
            Uursoorten = new SortableObservableCollection<Uursoort>(new ImportReader(d.FileName, Zorgprofielen, PrestatieLookup).Parse());
            Uursoorten.Sort(u => u.Id);
        }

        public List<Zorgprofiel> Zorgprofielen
        {
            get { return _zorgprofielen; }
            set { Set(ref _zorgprofielen, value); }
        }
        public List<Prestatie> Prestaties
        {
            get { return _prestaties; }
            set { Set(ref _prestaties, value); }
        }
        public SortableObservableCollection<Uursoort> Uursoorten
        {
            get { return _uursoorten; }
            set { Set(ref _uursoorten, value); }
        }
        #endregion

        #region Backing fields
        private RelayCommand _addFinanciering, _addUursoort, _remove, _generateCsv, _generateXml, _importCsv, _selectedPrestatieChanged;
        private DateTime? _currentBeginDate;
        private DateTime? _currentEndDate;
        private Prestatie _currentPrestatie;
        private int _currentPriority;
        private Uursoort _currentUursoort;
        private string _currentUursoortText;
        private int? _currentAgbCode;
        private ObservableCollection<SelectionItem<Zorgprofiel>> _multiselectZorgprofielen;
        private List<Prestatie> _prestaties;
        private SortableObservableCollection<Uursoort> _uursoorten;
        private object _selectedTreeItem;
        private List<Zorgprofiel> _zorgprofielen;
        #endregion
    }
}
