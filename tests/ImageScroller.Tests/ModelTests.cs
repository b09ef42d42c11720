/*
 * Checks ImageScrollerModel against the sample site files that SampleSite reads: the base file
 * with start points, panoramas and regions, the overlay file of each panorama, the locations file,
 * the display option letters and the folder settings. LoadBase returns a model with only the base
 * file loaded, and other tests call LoadData or LoadLocations on top of it. One test walks every
 * panorama to show that the sample files name only panoramas, pictures and overlays that exist.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GraphicObjects;
using PanoControlsBaseData;
using ScrollOffsetBinding;
using Xunit;

namespace ImageScroller.Tests
{
    public class ModelTests
    {
        private static ImageScrollerModel LoadBase()
        {
            var model = new ImageScrollerModel();
            model.LoadDataBase(SampleSite.Read("ImageScrollerBase.xml"));
            return model;
        }

        [Fact]
        public void LoadDataBase_ReadsStartPointsPanoramasAndRegionNames()
        {
            ImageScrollerModel model = LoadBase();

            // Start points keep file order, while PanoList comes back sorted by title.
            Assert.Equal(new[] { "Summit View", "Lake Shore" }, model.StartPoints.Select(s => s.ToString()));
            Assert.Equal(new[] { "1001", "1002" }, model.StartPoints.Select(s => s.ImageNr));
            Assert.Equal(new[] { "Forest Pass", "Lake Shore", "Summit View" }, model.PanoList.Select(p => p.Title));
            Assert.Equal(new[] { "- Lowlands", "Alps", "Alps - High Valley" }, model.PanoList.Select(p => p.Cat1Name));

            DataPano summit = model.PanoList.GetPano("1001");
            Assert.True(summit.NewPano);
            Assert.Equal(2962, summit.Height);
            Assert.Equal(new System.DateTime(2011, 3, 5), summit.Date);
            Assert.Equal(7.98, summit.Longitude);
            Assert.Equal(46.58, summit.Latitude);

            // The forest panorama reads with height and longitude 0, and an unknown number gives
            // null rather than throwing.
            DataPano forest = model.PanoList.GetPano("1003");
            Assert.False(forest.NewPano);
            Assert.Equal(0, forest.Height);
            Assert.Equal(new System.DateTime(2010, 11, 1), forest.Date);
            Assert.Equal(0, forest.Longitude);
            Assert.Null(model.PanoList.GetPano("9999"));
        }

        [Fact]
        public void LoadData_ReadsImageDataAndOverlay_AndASecondLoadReplacesIt()
        {
            var model = new ImageScrollerModel();
            model.LoadData(SampleSite.Read("pano_xml/1001.xml"));

            ImageData image = model.ImageData;
            Assert.Equal(("1001", "Summit View", 300, 100, 220, 2400),
                (image.ImageId, image.ImageTitle, image.ImageStartPosX, image.ImageAngleLeft, image.ImageAngleRight, image.ImageWidth));
            Assert.Equal(2, model.ObjectList.OfType<GraphLine>().Count());
            Assert.Equal(2, model.ObjectList.OfType<GraphPoint>().Count());

            GraphText[] texts = model.ObjectList.OfType<GraphText>().ToArray();
            Assert.Equal(new[] { "East Ridge", "North Peak\r\n3120 m" }, texts.Select(t => t.Text));
            Assert.Equal((GraphText.HorizontalTextAlign.Left, 60, false), (texts[0].HorizontalAlign, texts[0].Direction, texts[0].UseCrLf));
            Assert.Equal((GraphText.HorizontalTextAlign.Center, 90, true), (texts[1].HorizontalAlign, texts[1].Direction, texts[1].UseCrLf));

            // A second LoadData replaces the image data and the whole object list instead of
            // adding to them, so 3 objects remain.
            model.LoadData(SampleSite.Read("pano_xml/1003.xml"));

            Assert.Equal("1003", model.ImageData.ImageId);
            Assert.Equal(3, model.ObjectList.Count);
        }

        [Fact]
        public void NamesAndHotspotLists_AreSortedByTheirShownTitles()
        {
            ImageScrollerModel model = LoadBase();
            model.LoadData(SampleSite.Read("pano_xml/1002.xml"));
            // A text added by hand is sorted by its Text along with the loaded one, and
            // GraphTextComparer puts Beacon before Lake Tower.
            model.ObjectList.Add(new GraphText { Text = "Beacon" });

            var names = model.ObjectList.OfType<GraphText>().ToList();
            names.Sort(new GraphTextComparer());
            Assert.Equal(new[] { "Beacon", "Lake Tower" }, names.Select(n => n.ToString()));

            var hotspots = model.ObjectList.OfType<GraphPoint>().ToList();
            // Each point's title is first copied from the panorama it leads to; the expected order
            // and the ToString output are those titles.
            hotspots.ForEach(h => h.Title = model.PanoList.GetPano(h.ImageNr).Title);
            hotspots.Sort(new GraphPointComparer());
            Assert.Equal(new[] { "Forest Pass", "Summit View" }, hotspots.Select(h => h.ToString()));
        }

        [Fact]
        public void LoadLocations_SortsPlacesByName_AndKeepsTheirPanoramasInOrder()
        {
            var model = new ImageScrollerModel();
            model.LoadLocations(SampleSite.Read("ImageScrollerLocations.xml"));

            Assert.Equal(new[] { "Forest Hamlet", "Upper Village" }, model.LocationList.Select(l => l.Name));
            Assert.Equal(new[] { "1001", "1002" }, model.LocationList[1].Images);
        }

        [Fact]
        public void SampleSite_EveryPanoramaNamedAnywhereHasItsPictureAndOverlay()
        {
            ImageScrollerModel model = LoadBase();
            model.LoadLocations(SampleSite.Read("ImageScrollerLocations.xml"));

            foreach (DataPano pano in model.PanoList)
            {
                // Each overlay is read from XmlFolder plus the panorama number and .xml, and its
                // picture must exist under ClientBin at ImageFolder plus the number and .jpg;
                // points without ImageNr are not checked.
                model.LoadData(SampleSite.Read(model.BaseSettings.XmlFolder + pano.PanoNr + ".xml"));
                Assert.Equal(pano.PanoNr, model.ImageData.ImageId);
                Assert.True(File.Exists(Path.Combine(SampleSite.ClientBin, model.BaseSettings.ImageFolder + pano.PanoNr + ".jpg")));
                Assert.All(model.ObjectList.OfType<GraphPoint>().Where(p => p.ImageNr != null),
                    p => Assert.NotNull(model.PanoList.GetPano(p.ImageNr)));
            }

            Assert.All(model.StartPoints, s => Assert.NotNull(model.PanoList.GetPano(s.ImageNr)));
            Assert.All(model.LocationList.SelectMany(l => l.Images), nr => Assert.NotNull(model.PanoList.GetPano(nr)));
        }

        [Fact]
        public void SetDisplayOptions_TurnsOnEachFlagByItsCaseSensitiveLetter()
        {
            var model = new ImageScrollerModel();

            // Each upper-case letter turns on one flag: L lines, P points, T texts, S start points
            // and A logging.
            model.SetDisplayOptions("LPTSA");
            Assert.Equal((true, true, true, true, true),
                (model.DisplayLine, model.DisplayPoint, model.DisplayText, model.DisplayStartPoint, model.LoggingOn));

            // Lower-case letters and the space turn nothing on, and the flags set by the earlier
            // call go off again, so each call sets all five flags afresh.
            model.SetDisplayOptions("lpta S");
            Assert.Equal((false, false, false, true, false),
                (model.DisplayLine, model.DisplayPoint, model.DisplayText, model.DisplayStartPoint, model.LoggingOn));
        }

        [Fact]
        public void BaseSettings_AppendsASlashToTheFoldersItIsGiven()
        {
            var settings = new BaseSettings();
            // Folders without a trailing slash get one, whether they are relative paths or URLs.
            settings.ImageFolder = "./large";
            settings.XmlFolder = "http://site.example/xml";

            Assert.Equal(("./large/", "http://site.example/xml/"), (settings.ImageFolder, settings.XmlFolder));
        }

        [Fact]
        public void IsMemberOf_MatchesTheRegionAndItsDirectChildrenOnly()
        {
            // IsMemberOf holds for item 1 itself and for its child 2, fails for 3, and does not
            // hold upward, from item 2 to item 1.
            DataCat regions = LoadBase().DataCats[0];
            DataCatItem alps = regions.GetItem(1);

            Assert.True(regions.IsMemberOf(alps, 1));
            Assert.True(regions.IsMemberOf(alps, 2));
            Assert.False(regions.IsMemberOf(alps, 3));
            Assert.False(regions.IsMemberOf(regions.GetItem(2), 1));
            Assert.Null(regions.GetItem(9));

            var deep = new DataCat();
            // Item 5 comes before its parent 2, and 2 before its parent 1, yet ParentItem is still
            // linked. Item 5 is a grandchild of 1 and IsMemberOf says false, so only one level
            // down counts.
            deep.Load(XElement.Parse("<Cat><Item Nr='5' Parent='2' /><Item Nr='1' Level='1' /><Item Nr='2' Parent='1' /></Cat>"));
            Assert.False(deep.IsMemberOf(deep.GetItem(1), 5));
            Assert.Same(deep.GetItem(2), deep.GetItem(5).ParentItem);
        }
    }
}
