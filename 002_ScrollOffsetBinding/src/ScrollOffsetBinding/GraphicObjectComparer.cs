/*
 * Orders GraphText items by Text and GraphPoint items by Title using culture-sensitive
 * string.Compare, in which a null string sorts first.
 */
using System.Collections.Generic;

using GraphicObjects;

namespace ScrollOffsetBinding
{
    public class GraphTextComparer : IComparer<GraphText>
    {
        public int Compare(GraphText x, GraphText y)
        {           
            return string.Compare(x.Text, y.Text);
        }
    }

    public class GraphPointComparer : IComparer<GraphPoint>
    {
        public int Compare(GraphPoint x, GraphPoint y)
        {
            return string.Compare(x.Title, y.Title);
        }
    }
}
