/*
 * Wraps an element with selected and enabled flags for a multi-select list; both flags raise
 * property-change notifications through ViewModelBase so the view updates, while Element does not
 * notify.
 */
using GalaSoft.MvvmLight;

namespace WlzActivityAssistant.ViewModel
{
    public class SelectionItem<T> : ViewModelBase
    {
        private bool _isSelected;
        private bool _isEnabled;

        /// <summary>
        /// Items are enabled unless told otherwise.
        /// </summary>
        public SelectionItem(T element, bool isSelected = false, bool isEnabled = true)
        {
            Element = element;
            IsSelected = isSelected;
            IsEnabled = isEnabled;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(ref _isEnabled, value); }
        }
        public T Element { get; set; }
    }
}
