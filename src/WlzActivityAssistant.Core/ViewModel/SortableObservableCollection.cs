/*
 * Adds in-place sorting to ObservableCollection by moving items one at a time, so bound views
 * receive Move notifications rather than a reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WlzActivityAssistant.Core.ViewModel
{
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        {
        }

        public SortableObservableCollection(List<T> l) : base(l)
        {
        }

        public SortableObservableCollection(IEnumerable<T> l) : base(l)
        {
        }

        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            InternalSort(Items.OrderBy(keySelector));
        }

        public void SortDescending<TKey>(Func<T, TKey> keySelector)
        {
            InternalSort(Items.OrderByDescending(keySelector));
        }

        public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            InternalSort(Items.OrderBy(keySelector, comparer));
        }

        private void InternalSort(IEnumerable<T> sortedItems)
        {
            var sortedItemsList = sortedItems.ToList();

            foreach (var item in sortedItemsList)
            {
                // Items are placed in sorted order, so each Move only disturbs positions not yet
                // fixed. For c, a, b: a moves from 1 to 0, giving a, c, b; then b moves from 2 to
                // 1, giving a, b, c.
                Move(IndexOf(item), sortedItemsList.IndexOf(item));
            }
        }
    }
}
