/*
 * Shows every panorama with a nonzero longitude as a small clickable square on a map and returns
 * the one the user clicks. The constructor looks up the current pano and, when it is found,
 * centres the map on it at zoom level 12; it then builds the markers. Each marker carries its
 * DataPano in Tag, which the click handler reads back as SelectedPano before closing with a true
 * result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Microsoft.Maps.MapControl;


using ScrollOffsetBinding.Resources;
namespace ScrollOffsetBinding
{
    public partial class ChildWindowMap : ChildWindow
    {
        private PanoControlsBaseData.DataPanoList panoList;
        SelPanoSettings selPanoSettings;
        private PanoControlsBaseData.DataPano currentDataPano;
        private PanoControlsBaseData.DataPano selectedPano;
        /// <summary>
        /// Replaced on each CreatePolyLines call; the field initializer only gives it a value
        /// before the first build.
        /// </summary>
        private MapLayer polygonPointLayer = new MapLayer();

        public ChildWindowMap(PanoControlsBaseData.DataPanoList panoListCtor, SelPanoSettings selPanoSettingsCtor, string numberCurrentPano)
        {
            panoList = panoListCtor;
            selPanoSettings = selPanoSettingsCtor;
            InitializeComponent();
            this.Title = StringLibrary.MapWindowTitle;

            currentDataPano = panoList.GetPano(numberCurrentPano);

            if (currentDataPano != null)
            {
                Location mapCenter = new Location(currentDataPano.Latitude, currentDataPano.Longitude);
                this.panoMap.SetView(mapCenter, 12);

            }

            CreatePolyLines();
        }

        public PanoControlsBaseData.DataPano SelectedPano
        {
            set { selectedPano = value; }
            get { return selectedPano; }
        }

        private void CreatePolyLines()
        {
            // Clearing NewPolygonLayer first means a repeated call replaces the markers instead of
            // stacking a second layer on top.
            if (this.NewPolygonLayer.Children.Count > 0)
            {
                this.NewPolygonLayer.Children.Clear();
            }
            this.polygonPointLayer = new MapLayer();
            this.NewPolygonLayer.Children.Add(this.polygonPointLayer);

            foreach (PanoControlsBaseData.DataPano dataPano in panoList)
            {
                // without Longitude there is no correct location
                if (dataPano.Longitude != 0)
                {
                    Location panoLocation = new Location(dataPano.Latitude, dataPano.Longitude);
                    Rectangle panoPoint = new Rectangle();
                    panoPoint.Fill = new SolidColorBrush(Colors.Red);
                    panoPoint.Stroke = new SolidColorBrush(Colors.Yellow);
                    panoPoint.StrokeThickness = 1;
                    // The current pano is drawn at 12 by 12 and every other pano at 8 by 8;
                    // without a current pano, all markers get the small size.
                    if (currentDataPano != null && currentDataPano.PanoNr == dataPano.PanoNr)
                    {
                        panoPoint.Width = 12;
                        panoPoint.Height = 12;
                    }
                    else
                    {
                        panoPoint.Width = 8;
                        panoPoint.Height = 8;
                    }
                    // Tag carries the pano so panoPoint_MouseLeftButtonDown can recover it from
                    // the sender without a lookup.
                    panoPoint.Tag = dataPano;
                    panoPoint.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(panoPoint_MouseLeftButtonDown);
                    panoPoint.MouseEnter += new System.Windows.Input.MouseEventHandler(panoPoint_MouseEnter);
                    panoPoint.MouseLeave += new System.Windows.Input.MouseEventHandler(panoPoint_MouseLeave);


                    // Tooltips are attached only to panos that have a title, and they appear to
                    // the right of the marker.
                    if (!string.IsNullOrEmpty(dataPano.Title))
                    {

                        ToolTipService.SetPlacement(panoPoint, PlacementMode.Right);

                        ToolTipService.SetToolTip(panoPoint, dataPano.Title);
                    }
             
                    // AddChild pins the marker to its map location, so it stays on that spot as
                    // the map pans and zooms.
                    this.polygonPointLayer.AddChild(panoPoint, panoLocation);

                }
            }
        }


        private void panoPoint_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        private void panoPoint_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void panoPoint_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Undoes the Hand cursor set by panoPoint_MouseEnter, since the window closes on this
            // click.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            Rectangle rectSelectedPoint = (Rectangle)sender;
            // The cast relies on every marker's Tag holding a DataPano, as CreatePolyLines sets
            // it.
            PanoControlsBaseData.DataPano dataPano = (PanoControlsBaseData.DataPano)rectSelectedPoint.Tag;
            this.SelectedPano = dataPano;
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
