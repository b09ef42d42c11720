using PanoControlsBaseData;

namespace ScrollOffsetBinding
{
    /// <summary>
    /// Holds the places dialog's search text, selected place and selected panorama between
    /// displays. It only stores these values; all stay null until set.
    /// </summary>
    public class LocationSearchSettings
    {
        private string searchText;
        private DataLocation selectedLocation;
        private DataPano selectedPano;

        #region Public members
        public string SearchText
        {
            set { searchText = value; }
            get { return searchText; }
        }

        public DataLocation SelectedLocation
        {
            set { selectedLocation = value; }
            get { return selectedLocation; }
        }

        public DataPano SelectedPano
        {
            set { selectedPano = value; }
            get { return selectedPano; }
        }

        #endregion
    }
}
