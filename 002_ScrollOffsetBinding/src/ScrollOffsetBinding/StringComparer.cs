/*
 * Orders graphic objects by their text when both are text objects; any pair that involves a
 * non-text object compares as equal, so their relative order is left to the sort.
 */
using System.Collections.Generic;
using GraphicObjects;

namespace ScrollOffsetBinding
{
    public class StringComparer : IComparer<GraphBase>
    {
        public int Compare(GraphBase x, GraphBase y)
        {
            if ((x.ObjType == GraphicObjectType.Text) && (y.ObjType == GraphicObjectType.Text))
            {
                GraphText gtx = x as GraphText;
                GraphText gty = y as GraphText;

                return string.Compare(gtx.Text, gty.Text);
            }
            else
            {
                return 0;
            }
        }
    }
}
