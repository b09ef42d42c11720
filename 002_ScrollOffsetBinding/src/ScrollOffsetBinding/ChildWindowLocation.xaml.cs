/*
 * Lets the user pick a panorama in two steps: a grid of locations and, for the selected location,
 * a grid of its panoramas looked up in the pano list. Selecting a location rebuilds the pano grid,
 * and the search box jumps to the first location whose name starts with the typed text. OK or a
 * double-click on a pano stores the search text, location and pano back into the shared
 * LocationSearchSettings. Reopening restores them as a chain: the constructor selects the saved
 * location, then the two LayoutUpdated handlers scroll it into view and select the saved pano.
 */
using System.Windows;
using System.Windows.Controls;
using ScrollOffsetBinding.Resources;
using System;
namespace ScrollOffsetBinding
{
    public partial class ChildWindowLocation : ChildWindow
    {
        private PanoControlsBaseData.DataLocationList locationList;
        PanoControlsBaseData.DataPanoList panoList;
        LocationSearchSettings locationSearchSettings;
        /// <summary>
        /// One-shot flags read by the LayoutUpdated handlers; each asks for a single ScrollIntoView
        /// after the next layout pass and is cleared there.
        /// </summary>
        bool dataGridPlacesScrollInto;
        bool dataGridPanosScrollInto;

        private PanoControlsBaseData.DataPano selectedPano;
        /// <summary>
        /// Positions of the pano grid's columns, used only to set their localized headers.
        /// </summary>
        private const int ColumnLocation = 0;
        private const int ColumnHeight = 1;
        private const int ColumnCat1 = 2;
        private const int ColumnOnlineDate = 3;

        public PanoControlsBaseData.DataPano SelectedPano
        {
            set { selectedPano = value; }
            get { return selectedPano; }
        }

        public ChildWindowLocation(PanoControlsBaseData.DataLocationList locationListCtor, PanoControlsBaseData.DataPanoList panoListCtor, LocationSearchSettings locationSearchSettingsCtor)
        {
            locationList = locationListCtor;
            panoList = panoListCtor;
            locationSearchSettings = locationSearchSettingsCtor;
            InitializeComponent();
            this.Title = StringLibrary.SelLocationTitle;

            this.dataGridPanos.Columns[ColumnLocation].Header = StringLibrary.SelPanoColumnLocation;
            this.dataGridPanos.Columns[ColumnHeight].Header = StringLibrary.SelPanoColumnHeight;
            this.dataGridPanos.Columns[ColumnCat1].Header = StringLibrary.SelPanoColumnCat1;
            this.dataGridPanos.Columns[ColumnOnlineDate].Header = StringLibrary.SelPanoColumnOnlineDate;

            // Selecting the first row here raises dataGridPlaces_SelectionChanged, which fills the
            // pano grid before any saved selection is applied.
            this. UpdateLocationList();

            // after restart the selected text set
            if (locationSearchSettings.SelectedLocation != null)
            {
                this.textBoxSearch.Text = locationSearchSettings.SearchText;

                // Scrolling is left to dataGridPlaces_LayoutUpdated, which performs it once the
                // grid has gone through a layout pass.
                this.dataGridPlacesScrollInto = true;
      
                this.dataGridPlaces.SelectedItem = locationSearchSettings.SelectedLocation;
         
            }
        }


        private void UpdateLocationList()
        {
      
            this.dataGridPlaces.ItemsSource = locationList;

            if (locationList != null)
            {
                this.labelLocationCount.Content = StringLibrary.SelPanoCount + " " + locationList.Count.ToString();
            }


            if (locationList != null && locationList.Count > 0)
            {       
                // Selecting row 0 makes the pano grid show the first location's panos instead of
                // staying empty.
                this.dataGridPlaces.SelectedIndex = 0;
          }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the double-click path, OK closes even when no pano is selected, leaving
            // SelectedPano null for the caller to handle.
            this.SelectedPano = this.dataGridPanos.SelectedItem as PanoControlsBaseData.DataPano;
            
            locationSearchSettings.SearchText = this.textBoxSearch.Text;
            locationSearchSettings.SelectedLocation = this.dataGridPlaces.SelectedItem as PanoControlsBaseData.DataLocation;
            locationSearchSettings.SelectedPano = this.dataGridPanos.SelectedItem as PanoControlsBaseData.DataPano;
            
            this.DialogResult = true;
            
        }


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    
        private void dataGridPlaces_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // only if something was selected
            if (this.dataGridPlaces.SelectedItem != null)
            {
                // A new list is built on each change. When the selection becomes null, the pano
                // grid keeps showing the previous location's panos.
                PanoControlsBaseData.DataPanoList dataPanoListEvent = new PanoControlsBaseData.DataPanoList();

                PanoControlsBaseData.DataLocation dataLocation = this.dataGridPlaces.SelectedItem as PanoControlsBaseData.DataLocation;

                if (dataLocation != null)
                {

                    // Image numbers that GetPano cannot resolve are skipped, so the grid can hold
                    // fewer panos than dataLocation.Images lists.
                    foreach (string panoNr in dataLocation.Images)
                    {
                        PanoControlsBaseData.DataPano dataPano = panoList.GetPano(panoNr);
                        if (dataPano != null)
                        {
                            dataPanoListEvent.Add(dataPano);
                        }
                    }
                    dataPanoListEvent.Sort(new PanoControlsBaseData.PanoComparer());

                    this.dataGridPanos.ItemsSource = dataPanoListEvent;
                }

            }
        }

        private void dataGridPanos_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            bool isDoubleClick = MouseButtonHelper.IsDoubleClick(sender, e);
            if (isDoubleClick)
            {
                this.SelectedPano = this.dataGridPanos.SelectedItem as PanoControlsBaseData.DataPano;
                if (this.SelectedPano != null)
                {

                    locationSearchSettings.SearchText = this.textBoxSearch.Text;
                    locationSearchSettings.SelectedLocation = this.dataGridPlaces.SelectedItem as PanoControlsBaseData.DataLocation;
                    locationSearchSettings.SelectedPano = this.dataGridPanos.SelectedItem as PanoControlsBaseData.DataPano;

                    this.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(StringLibrary.SelPanoMessage1);

                }
            }
        }

        private void textBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Both sides are upper-cased, which makes the match case-insensitive: typing "lak"
            // selects a location named "Lakeside". An empty box matches at index 0 and selects the
            // first location. With no match, the selection stays unchanged.
            string textBoxContent = this.textBoxSearch.Text.ToUpper();

            if (this.dataGridPlaces.ItemsSource == null)
            {
                return;
            }

            foreach (PanoControlsBaseData.DataLocation dataLocationListItem in this.dataGridPlaces.ItemsSource)
            {
                string locationName = dataLocationListItem.Name.ToUpper();
                int ixMatch = locationName.IndexOf(textBoxContent);

                // Only a match at position 0 counts, so this is a prefix search; the loop stops at
                // the first such location in grid order.
                if (ixMatch == 0)
                {
                    this.dataGridPlaces.SelectedItem = dataLocationListItem;
                      this.dataGridPlaces.ScrollIntoView(dataLocationListItem, null);

                    break;
                }
            }

        }

        private void buttonReset_Click(object sender, RoutedEventArgs e)
        {
            this.textBoxSearch.Text = string.Empty;
         
            // Returns the selection to the first location, as right after opening.
            if (locationList != null && locationList.Count > 0)
            {
                this.dataGridPlaces.SelectedIndex = 0;
            }
        }

        private void dataGridPlaces_LayoutUpdated(object sender, EventArgs e)
        {
            if (dataGridPlacesScrollInto)
            {
                dataGridPlacesScrollInto = false;
                this.dataGridPlaces.ScrollIntoView(this.dataGridPlaces.SelectedItem, null);

                // after restart the selected text set
                if (locationSearchSettings.SelectedPano != null)
                {
                    this.dataGridPanosScrollInto = true;

                    this.dataGridPanos.SelectedItem = locationSearchSettings.SelectedPano;
                }
            }
        }

        private void dataGridPanos_LayoutUpdated(object sender, EventArgs e)
        {
            if (dataGridPanosScrollInto)
            {
                dataGridPanosScrollInto = false;
                this.dataGridPanos.ScrollIntoView(this.dataGridPanos.SelectedItem, null);

            }
        }
    }
}
