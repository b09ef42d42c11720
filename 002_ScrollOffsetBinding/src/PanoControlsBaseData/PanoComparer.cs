/*
 * Orders panoramas by title with culture-sensitive string comparison.
 */
using System.Collections.Generic;

namespace PanoControlsBaseData
{
    public class PanoComparer : IComparer<DataPano>
    {
        public int Compare(DataPano x, DataPano y)
        {
            return string.Compare(x.Title, y.Title);
        }
    }
}
