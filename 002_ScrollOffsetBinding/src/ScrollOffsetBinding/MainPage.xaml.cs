/*
 * Runs a horizontally scrolling panorama viewer: a picture inside a ScrollViewer, with a Canvas
 * overlay of lines, hotspot symbols, text labels and a compass scale. At startup a base XML file
 * is downloaded, and its callback chooses the first picture, loads its bitmap and its own overlay
 * XML, fills the menus and then requests a locations file. Most navigation paths record the
 * current offset in history, call LoadBitmap and LoadXml, adjust history and post a numbered
 * statistics action. The offset is copied from the horizontal ScrollBar into XPosition, whose
 * setter redraws the overlay at picture coordinate minus offset. The fields newScrollPosition and
 * loadFirstTime connect the asynchronous image and XML callbacks.
 */
namespace ScrollOffsetBinding
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Browser;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using GraphicObjects;
    using ImageScroller;
    using LinqToVisualTree;
    using PanoControlsBaseData;
    using ScrollOffsetBinding.Resources;

    public partial class MainPage : UserControl, INotifyPropertyChanged
    {
        private double posYOffset = 19;

        /// <summary>
        /// Backs YPosition; it is set to 1 in the constructor and changes only through the property
        /// setter.
        /// </summary>
        private double _yPosition;

        /// <summary>
        /// Backs XPosition and holds the current horizontal scroll offset. The drawing methods
        /// subtract it from picture x coordinates, and navigation code passes it to history as the
        /// offset of the picture being left.
        /// </summary>
        private double _xPosition;

        /// <summary>
        /// When true, the overlay XML callback scrolls to the start position given in the XML.
        /// LoadXml sets it: true for newly chosen pictures, false for history and favorite loads
        /// that carry their own offset.
        /// </summary>
        private bool loadFirstTime = true;

        /// <summary>
        /// Offset to apply once the next picture has opened. LoadBitmap sets it to the requested
        /// offset, a first-time overlay load can replace it with the XML start position, and
        /// image1_ImageOpened applies whatever value it holds at that moment.
        /// </summary>
        private double newScrollPosition;

        /// <summary>
        /// Holds settings, display flags, panorama and location lists, start points and the overlay
        /// objects of the current picture.
        /// </summary>
        private ImageScrollerModel model;

        /// <summary>
        /// Navigation history; CurrentItemIndex marks the shown picture and drives the enabled
        /// state of the back and forward buttons.
        /// </summary>
        private History history;

        /// <summary>
        /// Favorites use the History type. They are listed after the four fixed entries of
        /// comboBoxFavorites and persist as one string in isolated storage.
        /// </summary>
        private History favorites;

        /// <summary>
        /// Set inside the fade-out callback of LoadBitmap, so during a fade it still names the
        /// previous picture; adding a favorite reads it.
        /// </summary>
        private string currentImageName;

        private string currentXmlName;

        /// <summary>
        /// Title from the most recently processed overlay XML, copied into new favorites.
        /// </summary>
        private string currentTitle;

        /// <summary>
        /// Picture number from the ImageNr init parameter; when it is empty, the base callback
        /// replaces it with a random panorama number.
        /// </summary>
        private string startUpImageNr = string.Empty;

        /// <summary>
        /// Set to English only when the culture name starts with "en"; otherwise it keeps the
        /// field's default. Messages and tooltips use German text when it equals
        /// GuiLanguage.German.
        /// </summary>
        private GuiLanguage guiLanguage;

        /// <summary>
        /// True between StartImageMove and StopImageMove; MoveImage scrolls only while it is set.
        /// </summary>
        private bool mouseMove;

        /// <summary>
        /// Last pointer position during a drag, relative to this page; each MoveImage step measures
        /// its delta from here.
        /// </summary>
        private Point currentMousePosition;

        /// <summary>
        /// One shared generator, used both for the random start picture and for the random button.
        /// </summary>
        private Random random = new Random();

        public MainPage()
        {
            try
            {
                // The model is created before InitializeComponent, so event handlers raised while
                // the XAML loads, such as the check box handlers that write display flags, already
                // find it.
                this.model = new ImageScrollerModel();
                this.history = new History();
                this.favorites = new History();
                this._yPosition = 1;
                this._xPosition = 1;

                string language = System.Threading.Thread.CurrentThread.CurrentCulture.Name;

                // Matches only culture names that begin with "en", e.g. en-US or en-GB; any other
                // culture leaves guiLanguage unchanged.
                if (language.IndexOf("en") == 0)
                {
                    this.guiLanguage = GuiLanguage.English;
                }

                this.InitializeComponent();

                // bind scrollviewer size to application size
                this.scrollViewer.Height = this.Height;
                this.scrollViewer.Width = this.Width;
                
                // read parameter from html code
                IDictionary<string, string> initParams = (Application.Current as App).InitParams;
                string displayObjects;
                string keyName;

                // Reads the host page's init parameters Display, ImageFolder, XmlFolder and
                // ImageNr. Display defaults to an empty string; a missing folder key leaves the
                // model's current value, and a missing ImageNr leaves the start picture to be
                // chosen at random.
                displayObjects = string.Empty;
                keyName = "Display";
                if (initParams.ContainsKey(keyName))
                {
                    displayObjects = initParams[keyName];
                }

                this.model.SetDisplayOptions(displayObjects);

                keyName = "ImageFolder";
                if (initParams.ContainsKey(keyName))
                {
                    this.model.BaseSettings.ImageFolder = initParams[keyName];
                }

                keyName = "XmlFolder";
                if (initParams.ContainsKey(keyName))
                {
                    this.model.BaseSettings.XmlFolder = initParams[keyName];
                }

                startUpImageNr = string.Empty;
                keyName = "ImageNr";
                if (initParams.ContainsKey(keyName))
                {
                    startUpImageNr = initParams[keyName];
                }

                // Starts the asynchronous base XML download. All further loading happens in its
                // callback, so the code after this call runs before any base data exists.
                this.LoadBaseXml();

                // Favorites are read from isolated storage synchronously and fill their combo box
                // before any download completes.
                this.LoadFavorites();

                // Each time a new bitmap finishes loading, image1_ImageOpened shows the picture
                // again and applies newScrollPosition.
                this.image1.ImageOpened += new EventHandler<RoutedEventArgs>(image1_ImageOpened);
            }
            catch (Exception ex)
            {
                // Any exception during construction is reported with a German message, whatever
                // guiLanguage holds, and the rest of the constructor is skipped.
                MessageBox.Show("Ein Fehler ist augetreten: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows or hides the controls according to the display options.
        /// </summary>
        private void ShowControls()
        {
            // This only hides the name controls; the overlay callback shows them again when
            // DisplayText is set and overlay data has loaded.
            if (!this.model.DisplayText)
            {
               this.comboBoxNames.Visibility = Visibility.Collapsed;
               this.checkBoxLabelShow.Visibility = Visibility.Collapsed;
            }

            // DisplayPoint governs more than the hotspots: the title, navigation, favorites,
            // dialog and random controls are shown or hidden as one group with them.
            var controlVisibility = this.model.DisplayPoint ? Visibility.Visible : Visibility.Collapsed;
            this.textBlockTitle.Visibility = controlVisibility;
            this.checkBoxHotSpotShow.Visibility = controlVisibility;
            this.buttonBack.Visibility = controlVisibility;
            this.buttonForward.Visibility = controlVisibility;
            this.comboBoxFavorites.Visibility = controlVisibility;
            this.buttonSelectPano.Visibility = controlVisibility;
            this.buttonAbout.Visibility = controlVisibility;
            this.buttonMap.Visibility = controlVisibility;
            this.buttonRandom.Visibility = controlVisibility;
            this.comboBoxHotspots.Visibility = controlVisibility;
            this.buttonSelectPlace.Visibility = controlVisibility;

            // DisplayStartPoint shows or hides the start point list together with the four
            // external hyperlink buttons.
            if (this.model.DisplayStartPoint)
            {
                this.comboBoxStartPoints.Visibility = Visibility.Visible;
                this.hyperlinkButtonPano.Visibility = Visibility.Visible;
                this.hyperlinkButtonSwissPanoTour.Visibility = Visibility.Visible;
                this.hyperlinkButtonSwissPanoTourUS.Visibility = Visibility.Visible;
                this.hyperlinkButtonSwissPanoTourAP.Visibility = Visibility.Visible;
            }
            else
            {
                this.comboBoxStartPoints.Visibility = Visibility.Collapsed;
                this.hyperlinkButtonPano.Visibility = Visibility.Collapsed;
                this.hyperlinkButtonSwissPanoTour.Visibility = Visibility.Collapsed;
                this.hyperlinkButtonSwissPanoTourUS.Visibility = Visibility.Collapsed;
                this.hyperlinkButtonSwissPanoTourAP.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Processes the results of the downloading.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Download string completed event args.</param>
        private void xmlClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws when the download failed, so a missing or unreadable
                // overlay file ends in the catch block below, as does an exception thrown from
                // LoadData.
                this.model.LoadData(e.Result);

                // Only for newly chosen pictures: the XML start position replaces the offset
                // stored by LoadBitmap. It is scrolled to now and applied again by
                // image1_ImageOpened if the picture opens later.
                if (this.loadFirstTime)
                {
                    this.newScrollPosition = this.model.ImageData.ImageStartPosX;
                    this.scrollViewer.ScrollToHorizontalOffset(this.newScrollPosition);
                }

                this.textBlockTitle.Text = this.model.ImageData.ImageId + ": " + this.model.ImageData.ImageTitle;
                this.currentTitle = this.model.ImageData.ImageTitle;                    

                // Draws here when the picture has no positive start position or when a positive
                // target offset exists. Example: a history load with start position 800 and stored
                // offset 0 skips this call and relies on later XPosition changes or toggles to
                // draw.
                if (this.model.ImageData.ImageStartPosX <= 0 || newScrollPosition > 0)
                {
                    this.DrawObjects();
                }

                // names //
                List<GraphText> graphTextList = new List<GraphText>();
                // Text objects fill the names list, sorted by GraphTextComparer, behind a prompt
                // string at index 0. SelectedIndex 0 therefore shows the prompt, and the selection
                // handler ignores it because it is not a GraphText.
                GraphText graphText;

                foreach (GraphBase item in this.model.ObjectList)
                {
                    graphText = null;
                    if (item is GraphText)
                    {
                        graphText = item as GraphText;
                        graphTextList.Add(graphText);
                    }
                }

                graphTextList.Sort(new GraphTextComparer());

                this.comboBoxNames.Items.Clear();
                this.comboBoxNames.Items.Add(StringLibrary.MainSelectSummit);
                foreach (GraphText item in graphTextList)
                {
                    this.comboBoxNames.Items.Add(item);
                }

                this.comboBoxNames.SelectedIndex = 0;
                // Shows the name controls again after ShowControls or the catch block below has
                // hidden them.
                if (this.model.DisplayText)
                {
                    this.comboBoxNames.Visibility = Visibility.Visible;
                    this.checkBoxLabelShow.Visibility = Visibility.Visible;
                }

                { //Hotspots//
                    // Only points that carry a picture number become list entries, and each takes
                    // the title of its panorama when the panorama list contains that number.
                    List<GraphPoint> graphPointList = new List<GraphPoint>();
                    GraphPoint graphPoint;

                    foreach (GraphBase item in this.model.ObjectList)
                    {
                        graphPoint = null;
                        if (item is GraphPoint)
                        {
                            graphPoint = item as GraphPoint;

                            if (!string.IsNullOrWhiteSpace(graphPoint.ImageNr))
                            {
                                graphPointList.Add(graphPoint);

                                DataPano pano = this.model.PanoList.GetPano(graphPoint.ImageNr);
                                if (pano != null)
                                {
                                    graphPoint.Title = pano.Title;
                                }
                            }
                        }
                    }

                    // Hotspots are sorted by GraphPointComparer and placed after their own prompt
                    // string, in the same way as the names list.
                    graphPointList.Sort(new GraphPointComparer());

                    this.comboBoxHotspots.Items.Clear();
                    this.comboBoxHotspots.Items.Add(StringLibrary.MainSelectHotspot);
                    foreach (GraphPoint item in graphPointList)
                    {
                        this.comboBoxHotspots.Items.Add(item);
                    }

                    this.comboBoxHotspots.SelectedIndex = 0;
                }

                // Each hyperlink button targets an external page identified by the current ImageId
                // followed by StringLibrary.ZenroViaUrl; the other three also get the _Blank
                // target to open in a new window.
                this.hyperlinkButtonPano.NavigateUri = new Uri("http://www.panorama-pictures.example/default.aspx?Det=" + this.model.ImageData.ImageId + StringLibrary.ZenroViaUrl, UriKind.RelativeOrAbsolute);

                this.hyperlinkButtonSwissPanoTour.NavigateUri = new Uri("http://www.tour-eu.example/SwissPanoTour/default.aspx?PictId=" + this.model.ImageData.ImageId + StringLibrary.ZenroViaUrl, UriKind.RelativeOrAbsolute);
                this.hyperlinkButtonSwissPanoTour.TargetName = "_Blank";

                this.hyperlinkButtonSwissPanoTourUS.NavigateUri = new Uri("http://www.tour-us.example/SwissPanoTour/default.aspx?PictId=" + this.model.ImageData.ImageId + StringLibrary.ZenroViaUrl, UriKind.RelativeOrAbsolute);
                this.hyperlinkButtonSwissPanoTourUS.TargetName = "_Blank";

                this.hyperlinkButtonSwissPanoTourAP.NavigateUri = new Uri("http://www.tour-ap.example/SwissPanoTour/default.aspx?PictId=" + this.model.ImageData.ImageId + StringLibrary.ZenroViaUrl, UriKind.RelativeOrAbsolute);
                this.hyperlinkButtonSwissPanoTourAP.TargetName = "_Blank";
            }
            catch (Exception)
            {
                // If the overlay data cannot be processed, the name list and label toggle are
                // hidden until an overlay loads again, rather than left showing stale data.
                this.comboBoxNames.Visibility = Visibility.Collapsed;
                this.checkBoxLabelShow.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Processes the results of the download.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Download string completed event args.</param>
        private void xmlClient_DownloadStringCompletedBase(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // The message stays German unless guiLanguage differs from German. The early
                // return means no picture, overlay, menus or locations are loaded at all.
                string message = "Daten können nicht vom Webserver geladen werden.\n\nDie Anwendung kann nicht gestartet werden.";

                if (this.guiLanguage != GuiLanguage.German)
                {
                    message = "Data cannot be loaded by the web server.\n\nThe application cannot be launched.";
                }

                MessageBox.Show(message);
               
                return;
            }

            // Runs before every step below, which read PanoList, StartPoints and display flags
            // from the model.
            this.model.LoadDataBase(e.Result);

            // With no ImageNr parameter, a random panorama number is taken from the loaded list.
            if (string.IsNullOrEmpty(startUpImageNr))
            {
                startUpImageNr = this.model.PanoList[random.Next(0, Math.Max(0, this.model.PanoList.Count))].PanoNr;
            }

            // The target offset passed here is the current XPosition, 1 unless a scroll has
            // already happened. When an overlay is requested, its first-time load replaces it with
            // the XML start position.
            this.LoadBitmap(startUpImageNr, _xPosition);
            // Makes this page the binding source for LayoutRoot, which exposes XPosition and
            // YPosition to XAML bindings.
            this.LayoutRoot.DataContext = this;

            // The overlay XML is fetched only when at least one overlay kind (lines, points or
            // text) is displayed.
            if (this.model.DisplayLine || this.model.DisplayPoint || this.model.DisplayText)
            {
                this.LoadXml(startUpImageNr, true);
            }            

            this.UpdateFacebookLikeUrl(startUpImageNr);
            // Action 0 records the start picture, and UpdateHistory then adds it to history and
            // sets the back and forward buttons.
            this.SendStatToWebServer(0, startUpImageNr);
            this.UpdateHistory(startUpImageNr);
            // Controls are shown or hidden only after base data has set the display options. The
            // start point list is then built, and the locations file is requested last.
            this.ShowControls();
            this.LoadStartPoints();
            LoadLocationsXml();
        }

        /// <summary>
        /// Processes the results of location xml downloading.
        /// </summary>
        private void xmlClient_DownloadStringCompletedLocations(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Failure is handled as in the base callback; on failure buttonSelectPlace is not
                // enabled here.
                string message = "Daten können nicht vom Webserver geladen werden.\n\nDie Anwendung kann nicht gestartet werden.";

                if (this.guiLanguage != GuiLanguage.German)
                {
                    message = "Data cannot be loaded by the web server.\n\nThe application cannot be launched.";
                }

                MessageBox.Show(message);

                return;
            }

            this.model.LoadLocations(e.Result);
            // The place dialog needs LocationList, so its button is enabled only after the
            // locations have loaded.
            this.buttonSelectPlace.IsEnabled = true;
        }

        private void LoadStartPoints()
        {
            // Rebuilds the start point list behind a prompt string at index 0; the selection
            // handler acts only on StartPoint items, so index 0 does nothing.
            this.comboBoxStartPoints.Items.Clear();
            this.comboBoxStartPoints.Items.Add(StringLibrary.MainStartPoint);
            foreach (StartPoint item in this.model.StartPoints)
            {
                this.comboBoxStartPoints.Items.Add(item);
            }

            this.comboBoxStartPoints.SelectedIndex = 0;
        }

        /// <summary>
        /// Raises change notification like XPosition, but OnPropertyChanged redraws only for
        /// XPosition.
        /// </summary>
        public double YPosition
        {
            get
            {
                return this._yPosition;
            }

            set
            {
                this._yPosition = value;
                this.OnPropertyChanged("YPosition");
            }
        }

        /// <summary>
        /// Written by the horizontal ScrollBar's ValueChanged handler; each assignment notifies
        /// listeners and redraws the overlay through OnPropertyChanged.
        /// </summary>
        public double XPosition
        {
            get
            {
                return this._xPosition;
            }

            set
            {
                this._xPosition = value;
                this.OnPropertyChanged("XPosition");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Besides raising PropertyChanged, a change of XPosition redraws the whole overlay, so
        /// every scroll step rebuilds all canvas children.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }

            if (property == "XPosition")
            {
                this.DrawObjects();
            }
        }

        /// <summary>
        /// Rebuilds the overlay from scratch. The canvas is cleared, each model object whose x
        /// coordinates fall in the visible range and whose kind is displayed is recreated as a
        /// shape or text, and the compass scale is added last so it lies on top.
        /// </summary>
        public void DrawObjects()
        {
            // Handlers can call this before the canvas element is assigned; in that case it does
            // nothing.
            if (this.canvas1 == null)
            {
                return;
            }

            this.canvas1.Children.Clear();
            // Visible range in picture coordinates. If the right edge comes out below 200, e.g.
            // offset 0 with viewport width 0 before layout, the range is widened to 0..10000 so
            // objects are not culled away.
            double left = this.scrollViewer.HorizontalOffset;
            double right = left + this.scrollViewer.ViewportWidth;
            if (right < 200)
            {
                right = 10000;
            }

            foreach (GraphBase item in this.model.ObjectList)
            {
                switch (item.ObjType)
                {
                    case GraphicObjectType.Line:
                        if (this.model.DisplayLine)
                        {
                            GraphLine line = (GraphLine)item;
                            // A line is drawn only when both of its ends lie in the visible range;
                            // a line crossing the viewport edge is left out.
                            if ((line.X1 >= left && line.X2 >= left) && (line.X1 <= right && line.X2 <= right))
                            {
                                Line l = new Line();
                                // Picture x becomes canvas x by subtracting the offset: with
                                // offset 1200, a line from 1300 to 1500 spans 100 to 300 on the
                                // canvas. Y values are used unchanged.
                                l.X1 = line.X1 - this._xPosition;
                                l.Y1 = line.Y1;
                                l.X2 = line.X2 - this._xPosition;
                                l.Y2 = line.Y2;
                                l.Stroke = new SolidColorBrush(Color.FromArgb(line.ObjColorA, line.ObjColorR, line.ObjColorG, line.ObjColorB));
                                l.StrokeThickness = 1;

                                this.canvas1.Children.Add(l);
                            }
                        }

                        break;

                    case GraphicObjectType.Point:
                        if (this.model.DisplayPoint)
                        {
                            GraphPoint point = (GraphPoint)item;
                            // Point culling uses only the centre x, so a symbol centred just
                            // outside the range is skipped even if part of it would show.
                            if (point.PosX >= left && point.PosX <= right)
                            {
                                switch (point.Symbol)
                                {
                                    case SymbolType.Circle:
                                        Ellipse circle = new Ellipse();
                                        // A selected circle is orange, with a diameter of three
                                        // times the radius instead of two. Only circles show
                                        // selection; diamonds and squares look the same either
                                        // way.
                                        if (item.Selected)
                                        {
                                            circle.Width = point.Radius * 3;
                                            circle.Height = point.Radius * 3;
                                            circle.Fill = new SolidColorBrush(Colors.Orange);
                                        }
                                        else
                                        {
                                            circle.Width = point.Radius * 2;
                                            circle.Height = point.Radius * 2;
                                            circle.Fill = new SolidColorBrush(Color.FromArgb(item.ObjColorA, item.ObjColorR, item.ObjColorG, item.ObjColorB));
                                        }

                                        // The Tag links the shape back to its GraphPoint; the
                                        // click and mouse-move handlers read it to decide what to
                                        // load and which cursor to show.
                                        circle.Tag = point;

                                        this.canvas1.Children.Add(circle);
                        
                                        if (item.Selected)
                                        {
                                            // These offsets centre the symbol on the point. With
                                            // radius 4, a selected circle is 12 wide and placed 6
                                            // left of and above PosX, PosY; an unselected one is 8
                                            // wide and placed 4 left of and above it.
                                            Canvas.SetLeft(circle, point.PosX - this._xPosition - 3 * point.Radius / 2);
                                            Canvas.SetTop(circle, point.PosY - 3 * point.Radius / 2);
                                        }
                                        else
                                        {
                                            Canvas.SetLeft(circle, point.PosX - this._xPosition - point.Radius);
                                            Canvas.SetTop(circle, point.PosY - point.Radius);
                                        }

                                        circle.MouseLeftButtonDown += this.image1_MouseLeftButtonDown;
                                        circle.MouseMove += this.Point_MouseMove;
                                        circle.MouseLeave += this.Point_MouseLeave;

                                        this.SetTooltip(point, circle);
                                        break;

                                    case SymbolType.Diamond:
                                        Polygon rhomb = new Polygon();
                                        // The four corners sit at the edge midpoints of a 2r by 2r
                                        // box, so the same offset of r centres the diamond on the
                                        // point.
                                        rhomb.Points.Add(new Point(point.Radius, 0));
                                        rhomb.Points.Add(new Point(2 * point.Radius, point.Radius));
                                        rhomb.Points.Add(new Point(point.Radius, 2 * point.Radius));
                                        rhomb.Points.Add(new Point(0, point.Radius));

                                        rhomb.Fill = new SolidColorBrush(Color.FromArgb(item.ObjColorA, item.ObjColorR, item.ObjColorG, item.ObjColorB));
                                        rhomb.Tag = point;

                                        this.canvas1.Children.Add(rhomb);

                                        Canvas.SetLeft(rhomb, point.PosX - this._xPosition - point.Radius);
                                        Canvas.SetTop(rhomb, point.PosY - point.Radius);

                                        rhomb.MouseLeftButtonDown += this.image1_MouseLeftButtonDown;
                                        rhomb.MouseMove += this.Point_MouseMove;
                                        rhomb.MouseLeave += this.Point_MouseLeave;

                                        this.SetTooltip(point, rhomb);
                                        break;

                                    case SymbolType.Square:
                                        Rectangle square = new Rectangle();
                                        square.Width = point.Radius * 2;
                                        square.Height = point.Radius * 2;
                                        square.Fill = new SolidColorBrush(Color.FromArgb(item.ObjColorA, item.ObjColorR, item.ObjColorG, item.ObjColorB));
                                        square.Tag = point;

                                        this.canvas1.Children.Add(square);

                                        Canvas.SetLeft(square, point.PosX - this._xPosition - point.Radius);
                                        Canvas.SetTop(square, point.PosY - point.Radius);

                                        square.MouseLeftButtonDown += this.image1_MouseLeftButtonDown;
                                        square.MouseMove += this.Point_MouseMove;
                                        square.MouseLeave += this.Point_MouseLeave;

                                        this.SetTooltip(point, square);
                                        break;
                                }
                            }
                        }

                        break;

                    case GraphicObjectType.Text:
                        if (this.model.DisplayText)
                        {
                            GraphText text = (GraphText)item;
                            if (text.PosX >= left && text.PosX <= right)
                            {
                                String str = text.Text;
                                // Unless UseCrLf is set, CRLF breaks in the label become comma
                                // separators, which keeps the label on one line.
                                if (!text.UseCrLf)
                                {
                                    str = str.Replace("\r\n", ", ");
                                }

                                TextBlock textBlock = new TextBlock();
                                textBlock.Text = str;
                                if (item.Selected)
                                {
                                    textBlock.Foreground = new SolidColorBrush(Colors.Orange);
                                }
                                else
                                {
                                    textBlock.Foreground = new SolidColorBrush(Color.FromArgb(item.ObjColorA, item.ObjColorR, item.ObjColorG, item.ObjColorB));
                                }

                                // The size is read before the TextBlock joins the canvas. The
                                // translation below shifts the block left by none, half or all of
                                // this width for left, centre or right alignment, and up by this
                                // height so its bottom edge meets PosY.
                                double height = textBlock.ActualHeight;
                                double width = textBlock.ActualWidth;

                                TransformGroup group1 = new TransformGroup();
                                TranslateTransform translate1 = new TranslateTransform();
                                switch (text.HorizontalAlign)
                                {
                                    case GraphText.HorizontalTextAlign.Left:
                                        textBlock.TextAlignment = TextAlignment.Left;
                                        translate1.X = 0;
                                        break;
                                    case GraphText.HorizontalTextAlign.Center:
                                        textBlock.TextAlignment = TextAlignment.Center;
                                        translate1.X = -width / 2;
                                        break;
                                    case GraphText.HorizontalTextAlign.Right:
                                        textBlock.TextAlignment = TextAlignment.Right;
                                        translate1.X = -width;
                                        break;
                                }

                                translate1.Y = -height;
                                group1.Children.Add(translate1);

                                RotateTransform rotate1 = new RotateTransform();                                
                                // The rotation follows the translation and turns about the element
                                // origin placed at PosX, PosY, so the label pivots around its
                                // anchor. Direction 90 gives angle 0 and horizontal text;
                                // Direction 0 gives -90, a quarter turn counterclockwise.
                                rotate1.Angle = text.Direction - 90;
                                rotate1.CenterX = 0;
                                rotate1.CenterY = 0;
                                group1.Children.Add(rotate1);

                                textBlock.RenderTransform = group1;

                                this.canvas1.Children.Add(textBlock);

                                Canvas.SetLeft(textBlock, text.PosX - this._xPosition);
                                Canvas.SetTop(textBlock, text.PosY);
                            }
                        }

                        break;
                }
            }

            this.DrawDirectionScale();
        }

        /// <summary>
        /// The tooltip appears above the shape and describes the click. A point with a picture
        /// number gets a load text, with the panorama title when the list knows it; otherwise a URL
        /// or title gives an external-page text; a point with none of these gets no tooltip.
        /// </summary>
        private void SetTooltip(GraphPoint graphPoint, Shape shape)
        {
            ToolTipService.SetPlacement(shape, PlacementMode.Top);
            if (!string.IsNullOrEmpty(graphPoint.ImageNr))
            {
                DataPano pano = this.model.PanoList.GetPano(graphPoint.ImageNr);
                if (this.guiLanguage == GuiLanguage.German)
                {
                    if (pano != null)
                    {
                        ToolTipService.SetToolTip(shape, "Klick: Panoramabild '" + pano.Title + "' wird geladen und angezeigt.");
                    }
                    else
                    {
                        ToolTipService.SetToolTip(shape, "Klick: Panoramabild wird geladen und angezeigt.");
                    }
                } 
                else
                {
                    if (pano != null)
                    {
                        ToolTipService.SetToolTip(shape, "Click: Panoramic picture of '" + pano.Title + "' loaded and indicated.");
                    }
                    else
                    {
                        ToolTipService.SetToolTip(shape, "Click: Panoramic picture of the clicked dot (= location) is loaded and indicated.");
                    }
                }
            }
            else if (!string.IsNullOrEmpty(graphPoint.Url) || !string.IsNullOrEmpty(graphPoint.Title) || !string.IsNullOrEmpty(graphPoint.TitleE))
            {
                // The German text prefers Title and falls back to Url; the English text always
                // shows Url.
                if (this.guiLanguage == GuiLanguage.German)
                {
                    if (string.IsNullOrEmpty(graphPoint.Title))
                    {
                        ToolTipService.SetToolTip(shape, "Klick: Externe Homepage '" + graphPoint.Url + "' wird angezeigt.");
                    }
                    else
                    {
                        ToolTipService.SetToolTip(shape, "Klick: Externe Homepage '" + graphPoint.Title + "' wird angezeigt.");
                    }
                }
                else
                {
                    ToolTipService.SetToolTip(shape, "Click: External homepage '" + graphPoint.Url + "' is indicated.");
                }
            }
        }

        /// <summary>
        /// Draws a compass scale along the top of the overlay from the picture's left and right
        /// edge angles. Ticks come every 15 degrees: 10 px tall with a direction label at multiples
        /// of 45, and 5 px otherwise.
        /// </summary>
        private void DrawDirectionScale()
        {
            // Equal edge angles would make range zero and the divisions below impossible, so no
            // scale is drawn.
            if (this.model.ImageData.ImageAngleRight == this.model.ImageData.ImageAngleLeft)
            {
                return;
            }

            int angleScaleStep = 15;
            int posX = 0;
            int range = this.model.ImageData.ImageAngleRight - this.model.ImageData.ImageAngleLeft;
            // Integer division rounds the left angle to a multiple of 15 toward zero, so the first
            // tick can lie left of the picture. Left 100, right 220 and width 3600 give start 90,
            // 30 px per degree and a first tick at -300.
            int startAngle = this.model.ImageData.ImageAngleLeft / angleScaleStep * angleScaleStep;
            int firstTickPosX = this.model.ImageData.ImageWidth / range * (startAngle - this.model.ImageData.ImageAngleLeft);
            int tickNr = 0;

            while (startAngle < this.model.ImageData.ImageAngleRight)
            {
                // The expression evaluates left to right as ((tickNr * width) / range) * step in
                // integers. For width 3600, range 120, step 15, each tick is 450 px after the
                // previous one.
                posX = firstTickPosX + tickNr * this.model.ImageData.ImageWidth / range * angleScaleStep;
                Line l = new Line();
                l.X1 = posX - this._xPosition;
                l.Y1 = 0;
                l.X2 = posX - this._xPosition;
                // Ticks at multiples of 45 are twice as tall and get a direction label below them.
                if (startAngle % 45 == 0)
                {
                    l.Y2 = 10;
                }
                else
                {
                    l.Y2 = 5;
                }

                l.Stroke = new SolidColorBrush(Colors.White);
                l.StrokeThickness = 1;

                this.canvas1.Children.Add(l);

                if (startAngle % 45 == 0)
                {
                    string direction = string.Empty;
                    // Angles from 360 to 675 map to the same directions as 0 to 315, so a scale
                    // that runs past north still gets labels, e.g. 405 shows NE. Any other
                    // multiple of 45, such as a negative angle, gets an empty label.
                    switch (startAngle)
                    {
                        case 0:
                        case 360:
                            direction = "N";
                            break;
                        case 45:
                        case 405:
                            direction = "NE";
                            break;
                        case 90:
                        case 450:
                            direction = "E";
                            break;
                        case 135:
                        case 495:
                            direction = "SE";
                            break;
                        case 180:
                        case 540:
                            direction = "S";
                            break;
                        case 225:
                        case 585:
                            direction = "SW";
                            break;
                        case 270:
                        case 630:
                            direction = "W";
                            break;
                        case 315:
                        case 675:
                            direction = "NW";
                            break;
                    }

                    TextBlock label = new TextBlock();
                    label.Text = direction;
                    label.TextAlignment = TextAlignment.Center;
                    label.VerticalAlignment = VerticalAlignment.Top;
                    label.Foreground = new SolidColorBrush(Colors.White);
                    // The label is centred on its tick using the ActualWidth read at this point,
                    // and placed 10 px down, just below the long tick.
                    double labelPosX = posX - this._xPosition - label.ActualWidth / 2;

                    this.canvas1.Children.Add(label);

                    Canvas.SetLeft(label, labelPosX);
                    Canvas.SetTop(label, 10);
                }

                tickNr++;
                startAngle = startAngle + angleScaleStep;
            }
        }

        /// <summary>
        /// Highlights the chosen label. All selections are cleared, this item is marked, the view
        /// scrolls so it sits 100 px from the left edge, and the overlay is redrawn at once so the
        /// highlight shows even if the offset does not change. The other two lists return to their
        /// prompts, which their handlers ignore.
        /// </summary>
        private void comboBoxNames_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.comboBoxNames.SelectedItem != null && this.comboBoxNames.SelectedItem is GraphText)
            {
                this.model.ObjectList.SelectAll(false);
                GraphText item = (GraphText)this.comboBoxNames.SelectedItem;
                if (item != null)
                {
                    item.Selected = true;

                    this.scrollViewer.ScrollToHorizontalOffset(item.PosX - 100);
                    this.DrawObjects();

                    if (this.comboBoxStartPoints.Items.Count > 0)
                    {
                        this.comboBoxStartPoints.SelectedIndex = 0;
                    }

                    if (this.comboBoxHotspots.Items.Count > 0)
                    {
                        this.comboBoxHotspots.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the names handler for hotspot points, with the names list reset to its prompt
        /// instead of the hotspot list.
        /// </summary>
        private void comboBoxHotspots_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.comboBoxHotspots.SelectedItem != null && this.comboBoxHotspots.SelectedItem is GraphPoint)
            {
                this.model.ObjectList.SelectAll(false);
                GraphPoint item = (GraphPoint)this.comboBoxHotspots.SelectedItem;
                if (item != null)
                {
                    item.Selected = true;

                    this.scrollViewer.ScrollToHorizontalOffset(item.PosX - 100);
                    this.DrawObjects();

                    if (this.comboBoxStartPoints.Items.Count > 0)
                    {
                        this.comboBoxStartPoints.SelectedIndex = 0;
                    }

                    if (this.comboBoxNames.Items.Count > 0)
                    {
                        this.comboBoxNames.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the current offset to history, then loads the chosen start point's picture at
        /// offset 0, with loadFirst true so the XML start position takes over; statistics action 8.
        /// </summary>
        private void comboBoxStartPoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.comboBoxStartPoints.SelectedItem != null && this.comboBoxStartPoints.SelectedItem is StartPoint)
            {
                StartPoint item = (StartPoint)this.comboBoxStartPoints.SelectedItem;
                if (item != null)
                {
                    this.history.UpdateScrollPos(this._xPosition);
                    this.LoadBitmap(item.ImageNr, 0);
                    this.LoadXml(item.ImageNr, true);
                    this.UpdateHistory(item.ImageNr);
                    this.SendStatToWebServer(8, item.ImageNr);
                }
            }
        }

        /// <summary>
        /// Shows a hand over a symbol whose Tag holds a GraphPoint and the arrow otherwise,
        /// assigning Cursor only when it changes.
        /// </summary>
        private void Point_MouseMove(object sender, MouseEventArgs e)
        {
            GraphPoint point = (GraphPoint)((sender as Shape).Tag);
            if (point != null)
            {
                if (Cursor != Cursors.Hand)
                {
                    Cursor = Cursors.Hand;
                }
            }
            else
            {
                if (Cursor != Cursors.Arrow)
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }

        private void Point_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Cursor != Cursors.Arrow)
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Shared by the picture and by every overlay symbol. With hotspots shown, a symbol click
        /// either loads the symbol's panorama or opens its URL; a click on the picture itself, or
        /// any click while hotspots are hidden, starts a drag.
        /// </summary>
        private void image1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.model.DisplayPoint)
            {
                Cursor = Cursors.Arrow;
                var shape = sender as Shape;
                if (shape != null)
                {
                    var point = shape.Tag as GraphPoint;
                    if (point != null)
                    {
                        // The offset of the picture being left is passed to history before either
                        // kind of navigation.
                        this.history.UpdateScrollPos(this._xPosition);

                        if (!string.IsNullOrEmpty(point.ImageNr))
                        {
                            this.LoadBitmap(point.ImageNr, 0);
                            this.LoadXml(point.ImageNr, true);
                            this.UpdateHistory(point.ImageNr);
                            this.UpdateFacebookLikeUrl(point.ImageNr);
                            this.SendStatToWebServer(1, point.ImageNr);

                            // Puts the start point list back on its prompt, so the same start
                            // point raises a selection change if it is chosen again.
                            if (this.comboBoxStartPoints.Items.Count > 0)
                            {
                                this.comboBoxStartPoints.SelectedIndex = 0;
                            }
                        }
                        else if (!string.IsNullOrEmpty(point.Url))
                        {
                            var url = point.Url;
                            url = url.Replace("http://", ""); // remove http://
                            url = url.Replace("www.", ""); // remove www

                            if (url.Length > 18)
                            {
                                url = url.Remove(18);
                            }

                            this.SendStatToWebServer(9, url);
                            HtmlPage.Window.Navigate(new Uri(point.Url), "_blank");
                            return;
                        }
                    }
                }
                else
                {
                    // The sender is not a Shape, so the click hit the picture itself, and a drag
                    // starts from the pointer position.
                    this.StartImageMove(e.GetPosition(this));
                    return;
                }
            }
            else
            {
                this.StartImageMove(e.GetPosition(this));
            }
        }

        /// <summary>
        /// Hides the overlay and fades the current picture out. The source is replaced in the
        /// completion handler below, and image1_ImageOpened shows everything again.
        /// </summary>
        private void LoadBitmap(string filename, double scrollPosition)
        {
            this.canvas1.Visibility = Visibility.Collapsed;

            ImageFadeOut.Begin();
            // The image source is swapped only after the fade-out has finished, so the old picture
            // fades before the new one loads. The handler removes itself, so it runs once.
            EventHandler fadeOutCompleted = null;
            fadeOutCompleted = (send, args) =>
            {
                ImageFadeOut.Completed -= fadeOutCompleted;
                this.scrollViewer.Visibility = Visibility.Collapsed;
                this.image1.Opacity = 0;
                this.currentImageName = filename;

                var bitmap = new BitmapImage();
                // A bare picture number becomes ImageFolder/number.jpg; a value that contains "/"
                // is used as the URI itself.
                if (filename.IndexOf("/") < 0)
                {
                    bitmap.UriSource = new Uri(this.model.BaseSettings.ImageFolder + "/" + filename + ".jpg", UriKind.RelativeOrAbsolute);
                }
                else
                {
                    bitmap.UriSource = new Uri(filename, UriKind.RelativeOrAbsolute);
                }

                image1.Source = bitmap;
                this.image1.Opacity = 0;
            };
            ImageFadeOut.Completed += fadeOutCompleted;

            // Stored at once, before the fade completes, so a first-time overlay load may still
            // replace it before the picture opens.
            this.newScrollPosition = scrollPosition;
        }

        /// <summary>
        /// Runs when the new bitmap has loaded. It restores opacity, scrolls to newScrollPosition
        /// and shows the scroll viewer and overlay that LoadBitmap hid.
        /// </summary>
        private void image1_ImageOpened(object sender, RoutedEventArgs e)
        {
            this.image1.Opacity = 255;
            this.scrollViewer.ScrollToHorizontalOffset(newScrollPosition);
            this.scrollViewer.Visibility = Visibility.Visible;
            this.canvas1.Visibility = Visibility.Visible;
        }

        private void scrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // The ScrollViewer raises no event when its offset changes; the horizontal ScrollBar in
            // its template carries the offset. Following that bar's value keeps XPosition, and with
            // it the overlay, in step with every scroll.
            this.scrollViewer.ApplyTemplate();
            // First throws if the template has no horizontal ScrollBar, so the ScrollViewer
            // template has to contain one.
            ScrollBar horizontalScrollBar = this.scrollViewer.Descendants().OfType<ScrollBar>().First(bar => bar.Orientation == Orientation.Horizontal);
            horizontalScrollBar.ValueChanged += (s, args) => this.XPosition = args.NewValue;
        }

        /// <summary>
        /// Each call uses a new WebClient, and its result reaches
        /// xmlClient_DownloadStringCompleted, which reads loadFirstTime when it runs. A second call
        /// before the first completes therefore changes the flag for the earlier download too.
        /// </summary>
        private void LoadXml(string filename, bool loadFirst)
        {
            this.loadFirstTime = loadFirst;
            this.currentXmlName = filename;
 
            WebClient xmlClient = new WebClient();
	        xmlClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.xmlClient_DownloadStringCompleted);
            // The overlay file is XmlFolder/number.xml, named like the picture file.
            xmlClient.DownloadStringAsync(new Uri(this.model.BaseSettings.XmlFolder + "/" + filename + ".xml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Base data comes from ImageScrollerBase.xml at a relative path; its callback drives the
        /// rest of startup.
        /// </summary>
        private void LoadBaseXml()
        {
            WebClient xmlClient = new WebClient();
            xmlClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.xmlClient_DownloadStringCompletedBase);
            xmlClient.DownloadStringAsync(new Uri("./ImageScrollerBase.xml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Called only from the base callback, after the menus have been built.
        /// </summary>
        private void LoadLocationsXml()
        {
            WebClient xmlClient = new WebClient();
            xmlClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.xmlClient_DownloadStringCompletedLocations);
            xmlClient.DownloadStringAsync(new Uri("./ImageScrollerLocations.xml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// The label check box controls lines and text together and enables the names list to
        /// match. The null checks cover calls made before the element is assigned.
        /// </summary>
        private void checkBoxLabelShow_Checked(object sender, RoutedEventArgs e)
        {
            this.model.DisplayLine = true;
            this.model.DisplayText = true;

            if (this.comboBoxNames != null)
            {
                this.comboBoxNames.IsEnabled = true;
            }

            this.DrawObjects();
        }

        private void checkBoxLabelShow_Unchecked(object sender, RoutedEventArgs e)
        {
            this.model.DisplayLine = false;
            this.model.DisplayText = false;

            if (this.comboBoxNames != null)
            {
                this.comboBoxNames.IsEnabled = false;
            }

            this.DrawObjects();
        }

        /// <summary>
        /// Hotspot visibility changes only drawing and click handling; the controls that
        /// ShowControls ties to DisplayPoint keep their state.
        /// </summary>
        private void checkBoxHotSpotShow_Checked(object sender, RoutedEventArgs e)
        {
            this.model.DisplayPoint = true;
            this.DrawObjects();
        }

        private void checkBoxHotSpotShow_Unchecked(object sender, RoutedEventArgs e)
        {
            this.model.DisplayPoint = false;
            this.DrawObjects();
        }

        /// <summary>
        /// Steps back one entry. The current offset is passed to history, and the earlier entry
        /// loads at its stored offset with loadFirst false so the XML start position does not
        /// override it. Only then does the index move; statistics action 2.
        /// </summary>
        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            int nextIndex = this.history.CurrentItemIndex - 1;
            
            if (nextIndex >= 0)
            {
                this.history.UpdateScrollPos(this._xPosition);
                HistoryItem item = this.history[nextIndex];
                this.LoadBitmap(item.ImageNr, item.ScrollerPos);
                this.LoadXml(item.ImageNr, false);
                this.history.CurrentItemIndex = nextIndex;
                this.EnableBackForward();
                this.UpdateFacebookLikeUrl(item.ImageNr);
                this.SendStatToWebServer(2, item.ImageNr);
            }
        }

        /// <summary>
        /// Forward counterpart of buttonBack_Click, bounded by history.Count; statistics action 3.
        /// </summary>
        private void buttonForward_Click(object sender, RoutedEventArgs e)
        {
            int nextIndex = this.history.CurrentItemIndex + 1;
            
            if (nextIndex < this.history.Count)
            {
                this.history.UpdateScrollPos(this._xPosition);
                HistoryItem item = this.history[nextIndex];
                this.LoadBitmap(item.ImageNr, item.ScrollerPos);
                this.LoadXml(item.ImageNr, false);
                this.history.CurrentItemIndex = nextIndex;
                this.EnableBackForward();
                this.UpdateFacebookLikeUrl(item.ImageNr);
                this.SendStatToWebServer(3, item.ImageNr);
            }
        }

        /// <summary>
        /// Adds an entry that holds only the picture number, then refreshes the back and forward
        /// buttons.
        /// </summary>
        private void UpdateHistory(string imageNr)
        {
            HistoryItem hItem = new HistoryItem(imageNr);
            this.history.AddItem(hItem);
            this.EnableBackForward();
        }

        /// <summary>
        /// Called after every history change, so the button states always follow the current index.
        /// </summary>
        private void EnableBackForward()
        {
            this.buttonBack.IsEnabled = this.history.HasPrevItem();
            this.buttonForward.IsEnabled = this.history.HasNextItem();
        }

        /// <summary>
        /// Fixed entries: 0 is the prompt, 1 adds, 2 edits, 3 is the separator line, and favorites
        /// start at 4. Index 0 is ignored, which also ends re-entry when the handler resets
        /// SelectedIndex to 0; the separator does nothing.
        /// </summary>
        private void comboBoxFavorites_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.comboBoxFavorites.SelectedIndex > 0)
            {
                switch (this.comboBoxFavorites.SelectedIndex)
                {
                    case 0:
                        break;
                    case 3:
                        break;
                    // The current picture, offset and title go into both history and favorites.
                    // The list is then saved to isolated storage and the prompt is selected again.
                    case 1:
                        // add
                        HistoryItem hItem = new HistoryItem(this.currentImageName);
                        hItem.ScrollerPos = this._xPosition;
                        hItem.Title = this.currentTitle;
                        this.history.AddItem(hItem);
                        this.favorites.Add(hItem);
                        this.comboBoxFavorites.Items.Add(hItem);
                        this.EnableBackForward();
                        this.StoreFavorites();
                        MessageBox.Show(StringLibrary.MainFavoriteAdded);
                        this.comboBoxFavorites.SelectedIndex = 0;
                        break;
                    case 2:
                        // delete
                        var w = new ChildWindowDelFavorit(this.favorites);
                        // The edit dialog receives the favorites object. When it closes, the list
                        // is saved and the combo box rebuilt, which also selects the prompt again.
                        w.Closed += new EventHandler((object s, EventArgs args) =>
                        {
                            this.StoreFavorites();
                            this.UpdateFavorites();
                        });

                        w.Show();
                        break;
                    default:
                        if (this.comboBoxFavorites.SelectedItem is HistoryItem)
                        {
                            HistoryItem favItem = this.comboBoxFavorites.SelectedItem as HistoryItem;
                            // A new history item copies the favorite's number, title and offset,
                            // and the picture loads at that offset with loadFirst false;
                            // statistics action 7. Unlike the other navigation paths, no current
                            // offset is passed to history first.
                            if (favItem != null)
                            {
                                // load item
                                HistoryItem hItem2 = new HistoryItem(favItem.ImageNr);
                                hItem2.Title = favItem.Title;
                                hItem2.ScrollerPos = favItem.ScrollerPos;
                                this.history.AddItem(hItem2);
                                this.EnableBackForward();
                                this.LoadBitmap(hItem2.ImageNr, hItem2.ScrollerPos);
                                this.LoadXml(hItem2.ImageNr, false);
                                this.UpdateFacebookLikeUrl(hItem2.ImageNr);
                                this.SendStatToWebServer(7, hItem2.ImageNr);

                                this.comboBoxFavorites.SelectedIndex = 0;
                            }
                        }

                        break;
                }
            }
        }

        private void StoreFavorites()
        {
            // All favorites are stored as the one string from GetAsString under the key Favorites;
            // LoadFavorites reads it back with SetFromString.
            IsolatedStorageSettings.ApplicationSettings["Favorites"] = this.favorites.GetAsString();
        }

        private void LoadFavorites()
        {
            // The ApplicationSettings indexer throws when the key is missing, as on a first run.
            // The empty catch covers that case and parse failures, and the combo box is built
            // either way.
            try
            {
                if (IsolatedStorageSettings.ApplicationSettings != null)
                {
                    if (IsolatedStorageSettings.ApplicationSettings["Favorites"] != null)
                    {
                        this.favorites.SetFromString(IsolatedStorageSettings.ApplicationSettings["Favorites"].ToString());
                    }
                }
            }
            catch
            {
            }

            this.UpdateFavorites();
        }

        private void UpdateFavorites()
        {
            // Rebuilds the four fixed entries in the order that the selection handler's cases
            // expect, then appends the favorites.
            this.comboBoxFavorites.Items.Clear();
            this.comboBoxFavorites.Items.Add(StringLibrary.MainMyFavorites);
            this.comboBoxFavorites.Items.Add(StringLibrary.MainAddFavorite);
            this.comboBoxFavorites.Items.Add(StringLibrary.MainEditFavorites);
            this.comboBoxFavorites.Items.Add("---------------------------");
            foreach (HistoryItem item in this.favorites)
            {
                this.comboBoxFavorites.Items.Add(item);
            }

            this.comboBoxFavorites.SelectedIndex = 0;
        }

        private void buttonSelectPano_Click(object sender, RoutedEventArgs e)
        {
            // The selection dialog receives the panorama list, selection settings and categories.
            // After OK with a chosen panorama, the current offset goes to history, a new entry is
            // added and the picture loads at 0 with the XML start position applying; statistics
            // action 6.
            var w = new ChildWindowSelPano(this.model.PanoList, this.model.SelPanoSettings, this.model.DataCats);
            w.Closed += new EventHandler((object s, EventArgs args) =>
            {
                DataPano newPano = w.SelectedPano;
                if (w.DialogResult == true && newPano != null)
                {
                    // update scroller pos
                    this.history.UpdateScrollPos(this._xPosition);

                    // add new item
                    HistoryItem hItem = new HistoryItem(newPano.PanoNr);
                    hItem.Title = newPano.Title;
                    // The new entry starts with the offset of the picture being left.
                    hItem.ScrollerPos = this._xPosition;
                    this.history.AddItem(hItem);
                    this.EnableBackForward();
                    this.LoadBitmap(newPano.PanoNr, 0);
                    this.LoadXml(newPano.PanoNr, true);
                    this.UpdateFacebookLikeUrl(newPano.PanoNr);
                    this.SendStatToWebServer(6, newPano.PanoNr);
                }
            });

            w.Show();
        }

        /// <summary>
        /// Releasing the button or leaving the picture ends any drag.
        /// </summary>
        private void image1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.StopImageMove();
        }

        private void image1_MouseLeave(object sender, MouseEventArgs e)
        {
            this.StopImageMove();
        }

        private void image1_MouseMove(object sender, MouseEventArgs e)
        {
            this.MoveImage(e.GetPosition(this));
        }

        private void StopImageMove()
        {
            if (this.mouseMove)
            {
                Cursor = Cursors.Arrow;
                this.mouseMove = false;
            }
        }

        /// <summary>
        /// The hand cursor marks an active drag, and the saved position is the base for the first
        /// MoveImage delta.
        /// </summary>
        private void StartImageMove(Point position)
        {
            Cursor = Cursors.Hand;
            this.currentMousePosition = position;
            this.mouseMove = true;
        }

        /// <summary>
        /// The picture follows the pointer: moving 40 px right gives deltaX -40 and lowers the
        /// offset by 40. ScrollViewer keeps the offset within its range, and the resulting scroll
        /// bar change updates XPosition and redraws the overlay.
        /// </summary>
        private void MoveImage(Point newPosition)
        {
            if (this.mouseMove)
            {
                var deltaX = this.currentMousePosition.X - newPosition.X;

                this.currentMousePosition = newPosition;
                var newOffset = this.scrollViewer.HorizontalOffset + deltaX;
                this.scrollViewer.ScrollToHorizontalOffset(newOffset);
            }
        }

        private void buttonAbout_Click(object sender, RoutedEventArgs e)
        {
            var w = new ChildWindowAbout();
            w.Show();
        }

        private void buttonMap_Click(object sender, RoutedEventArgs e)
        {
            // The map opens on the picture at the history's current index. A confirmed choice
            // loads like one from the selection dialog, with statistics action 5.
            var histItem = this.history[this.history.CurrentItemIndex];
            var w = new ChildWindowMap(this.model.PanoList, this.model.SelPanoSettings, histItem.ImageNr);
            w.Closed += new EventHandler((object s, EventArgs args) =>
            {
                DataPano newPano = w.SelectedPano;
                if (w.DialogResult == true && newPano != null)
                {
                    // update scroller pos
                    this.history.UpdateScrollPos(this._xPosition);

                    // add new item
                    HistoryItem hItem = new HistoryItem(newPano.PanoNr);
                    hItem.Title = newPano.Title;
                    hItem.ScrollerPos = this._xPosition;
                    this.history.AddItem(hItem);
                    this.EnableBackForward();
                    this.LoadBitmap(newPano.PanoNr, 0);
                    this.LoadXml(newPano.PanoNr, true);
                    this.UpdateFacebookLikeUrl(newPano.PanoNr);
                    this.SendStatToWebServer(5, newPano.PanoNr);
                }
            });

            w.Show();
        }

        private void buttonRandom_Click(object sender, RoutedEventArgs e)
        {
            // Next returns a value below Count, or 0 when the list is empty, so this check skips
            // the empty case; statistics action 4.
            int index = random.Next(0, this.model.PanoList.Count);
            if (index < this.model.PanoList.Count)
            {
                DataPano newPano = this.model.PanoList[index];
                if (newPano != null)
                {
                    // update scroller pos
                    this.history.UpdateScrollPos(this._xPosition);

                    // add new item
                    HistoryItem hItem = new HistoryItem(newPano.PanoNr);
                    hItem.Title = newPano.Title;
                    hItem.ScrollerPos = this._xPosition;
                    this.history.AddItem(hItem);
                    this.EnableBackForward();
                    this.LoadBitmap(newPano.PanoNr, 0);
                    this.LoadXml(newPano.PanoNr, true);
                    this.UpdateFacebookLikeUrl(newPano.PanoNr);
                    this.SendStatToWebServer(4, newPano.PanoNr);
                }
            }
        }

        // select action
        //   0 = start pano
        //   1 = hotspot clicked
        //   2 = back button
        //   3 = forward button    
        //   4 = random button
        //   5 = map button (pano selected)
        //   6 = selpano button (pano selected)
        //   7 = favorite combo box (pano selected)
        //   8 = start point combo box (pano selected)
        //   9 = external homepage (hotspot link clicked)
        // 10 = select place (pano selected)
        private void SendStatToWebServer(int actionId, string panoNr)
        {
            // Posts only when LoggingOn is set. The base address is the XAP location cut at
            // "/ClientBin" or "/Bin" and stripped of "/ImageScroller2.xap", so
            // host/app/ClientBin/x.xap becomes host/app.
            if (this.model.LoggingOn)
            {
                WebClient client = new WebClient();
                var baseUrl = System.Windows.Application.Current.Host.Source.AbsoluteUri;

                var pos = baseUrl.IndexOf("/ClientBin");
                if (pos >= 0)
                {
                    baseUrl = baseUrl.Remove(pos);
                }

                pos = baseUrl.IndexOf("/Bin");
                if (pos >= 0)
                {
                    baseUrl = baseUrl.Remove(pos);
                }

                pos = baseUrl.IndexOf("/ImageScroller2.xap");
                if (pos >= 0)
                {
                    baseUrl = baseUrl.Replace("/ImageScroller2.xap", "");
                }

                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler((object s, DownloadStringCompletedEventArgs arg) =>
                {
                });

                // The body is the action id, a semicolon and the picture number, e.g. "1;" plus
                // the number for a hotspot click.
                client.UploadStringAsync(new Uri(baseUrl + "/PanoTourStat.ashx"), actionId.ToString() + ";" +  panoNr);
            }
        }

        private void UpdateFacebookLikeUrl(string pictId)
        {
        }

        private void buttonSelectPlace_Click(object sender, RoutedEventArgs e)
        {
            // The location dialog receives the location list, panorama list and search settings;
            // its button is enabled only after locations load. A confirmed pick loads like the
            // other dialogs, with statistics action 10.
            var w = new ChildWindowLocation(this.model.LocationList, this.model.PanoList, model.LocationSearchSettings);
            w.Closed += new EventHandler((object s, EventArgs args) =>
            {
                DataPano newPano = w.SelectedPano;
                if (w.DialogResult == true && newPano != null)
                {
                    // update scroller pos
                    this.history.UpdateScrollPos(this._xPosition);

                    // add new item
                    HistoryItem hItem = new HistoryItem(newPano.PanoNr);
                    hItem.Title = newPano.Title;
                    hItem.ScrollerPos = this._xPosition;
                    this.history.AddItem(hItem);
                    this.EnableBackForward();
                    this.LoadBitmap(newPano.PanoNr, 0);
                    this.LoadXml(newPano.PanoNr, true);
                    this.UpdateFacebookLikeUrl(newPano.PanoNr);
                    this.SendStatToWebServer(10, newPano.PanoNr);
                }
            });

            w.Show();
        }
    }
}
