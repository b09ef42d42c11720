using System.Collections.Generic;
using System.Windows;

namespace LinqToVisualTree
{    
    /// <summary>
    /// Allows a control to be able to "see" it's parent
    /// controls and children controls.
    /// </summary>    
    public interface ILinqTree<T>
    {
        /// <summary>
        /// The current object parent. 
        /// </summary>
        T Parent { get; }
        
        /// <summary>
        /// Return the children for this object.
        /// </summary>
        /// <returns></returns>
        IEnumerable<T> Children();
    }
}
