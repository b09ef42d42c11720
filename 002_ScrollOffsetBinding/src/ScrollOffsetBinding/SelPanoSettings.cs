/*
 * Keeps the selection and sorting state for a panorama list: which column is sorted and in which
 * direction, the category and new-only filters, the search text, and the selected and current
 * panos.
 */
using PanoControlsBaseData;

namespace ScrollOffsetBinding
{
    public class SelPanoSettings
    {
        private PanoSelColumn sortedColumn;
        private SortOrder sortOrder;
        private bool newPanosOnly;
        private int selCat1;
        private DataPano selPano;
        private DataPano currentPano;
        private string searchText;

        /// <summary>
        /// Sorting starts with no column and ascending order; the new-only flag, category and
        /// search text start as false, 0 and null, and both pano references start as null.
        /// </summary>
        public SelPanoSettings()
        {
            sortedColumn = PanoSelColumn.None;
            sortOrder = SortOrder.Asc;
        }

        #region Public members
        public PanoSelColumn SortedColumn
        {
            set { sortedColumn = value; }
            get { return sortedColumn; }
        }

        public SortOrder SortOrder
        {
            set { sortOrder = value; }
            get { return sortOrder; }
        }

        public bool NewPanosOnly
        {
            set { newPanosOnly = value; }
            get { return newPanosOnly; }
        }

        public int SelCat1
        {
            set { selCat1 = value; }
            get { return selCat1; }
        }

        public DataPano SelPano
        {
            set { selPano = value; }
            get { return selPano; }
        }

        public DataPano CurrentPano
        {
            set { currentPano = value; }
            get { return currentPano; }
        }

        public string SearchText
        {
            set { searchText = value; }
            get { return searchText; }
        }

        #endregion
    }
}
