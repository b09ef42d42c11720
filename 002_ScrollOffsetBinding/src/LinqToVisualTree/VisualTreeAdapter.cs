/*
 * Wraps a WPF visual-tree node so tree queries can walk it: Children yields each visual child in
 * index order, and Parent returns the visual parent.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace LinqToVisualTree
{
    public class VisualTreeAdapter : ILinqTree<DependencyObject>
    {
        private DependencyObject _item;

        public VisualTreeAdapter(DependencyObject item)
        {
            _item = item;
        }

        public IEnumerable<DependencyObject> Children()
        {
            // The count is read once, when enumeration starts; nothing runs until the sequence is
            // enumerated.
            var childrenCount = VisualTreeHelper.GetChildrenCount(_item);
            for (int i = 0; i < childrenCount; i++)
                yield return VisualTreeHelper.GetChild(_item, i);
        }

        public DependencyObject Parent
        {
            get { return VisualTreeHelper.GetParent(_item); }
        }
    }

}
