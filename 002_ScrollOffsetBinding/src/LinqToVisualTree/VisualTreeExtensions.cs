using System.Collections.Generic;
using System.Windows;

namespace LinqToVisualTree
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// All descendants of the item in its visual tree, depth first: each child, then that
        /// child's own descendants. Lazy, like VisualTreeAdapter.Children.
        /// </summary>
        public static IEnumerable<DependencyObject> Descendants(this DependencyObject item)
        {
            ILinqTree<DependencyObject> adapter = new VisualTreeAdapter(item);
            foreach (DependencyObject child in adapter.Children())
            {
                yield return child;

                foreach (DependencyObject descendant in child.Descendants())
                {
                    yield return descendant;
                }
            }
        }
    }
}
