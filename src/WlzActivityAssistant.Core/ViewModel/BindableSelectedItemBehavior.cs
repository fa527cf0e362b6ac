using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace WlzActivityAssistant.Core.ViewModel
{
    /// <summary>
    /// Keeps a TreeView's selection and a bindable SelectedItem property in step, since
    /// TreeView.SelectedItem itself is read-only and cannot be bound two-way.
    /// </summary>
    public class BindableSelectedItemBehavior : Behavior<TreeView>
    {
        #region SelectedItem Property

        public static readonly DependencyProperty
            SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object),
                typeof(BindableSelectedItemBehavior), new UIPropertyMetadata(null, OnSelectedItemChanged));
        
        /// <summary>
        ///     Binds to the SelectedItem property in the ViewModel
        /// </summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        #endregion //SelectedItem Property

        #region Events

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        /// <summary>
        /// AssociatedObject may already be null while detaching, so the handler is removed only
        /// when it is still set.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
        }

        /// <summary>
        ///     When the selected TreeViewItem changes we need to update the SelectedItem property
        /// </summary>
        private void OnTreeViewSelectedItemChanged(object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }

        /// <summary>
        ///     Change the selected TreeViewItem when the SelectedItem property changed
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Only a TreeViewItem container can be selected from here; a bound data item that is
            // not a container leaves the tree's selection unchanged.
            if (e.NewValue is TreeViewItem item)
            {
                item.SetValue(
                    TreeViewItem.IsSelectedProperty, true);
            }
        }

        #endregion //Event
    }
    //End of class
}
//End of namespace
