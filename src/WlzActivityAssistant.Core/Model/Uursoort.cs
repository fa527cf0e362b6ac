using WlzActivityAssistant.Core.ViewModel;

namespace WlzActivityAssistant.Core.Model
{
    /// <summary>
    /// An hour type with its funding rules.
    /// </summary>
    public class Uursoort
    {
        public Uursoort(string id)
        {
            Id = id;
        }

        public string Id { get; }
        public SortableObservableCollection<Financiering> Financieringen { get; } = new SortableObservableCollection<Financiering>();
    }
}
