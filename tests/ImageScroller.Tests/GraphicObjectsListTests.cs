/*
 * Checks the graphic overlay list through its public calls: loading objects from an Objects XML
 * element, writing them back with Store, hit testing by cursor position, bulk edits on the
 * selection, and the several JSON exports. Each test builds its list with Load from an inline XML
 * fragment, so the list holds the objects in fragment order, and several asserts depend on that
 * order. InCommaCulture runs a test body under a culture whose decimal separator is a comma, which
 * shows that reading and writing numbers does not follow the current culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using GraphicObjects;
using Xunit;

namespace ImageScroller.Tests
{
    public class GraphicObjectsListTests
    {
        /// <summary>
        /// Wraps the fragment in an Objects root and loads it with English as the GUI language;
        /// XElement.Parse reads it, so the fragment must be well-formed XML with its quotes and
        /// entities escaped.
        /// </summary>
        private static GraphicObjectsList Load(string objects)
        {
            var list = new GraphicObjectsList();
            list.Load(XElement.Parse("<Objects>" + objects + "</Objects>"), GuiLanguage.English);
            return list;
        }

        /// <summary>
        /// Clones the invariant culture so that only the two separators differ; the finally block
        /// restores the previous culture even when an assert inside throws, so later tests on the
        /// thread do not run in the comma culture.
        /// </summary>
        private static void InCommaCulture(Action action)
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                action();
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        /// <summary>
        /// Returns the names in document order, so the asserts that use it also check the order in
        /// which Store writes attributes.
        /// </summary>
        private static string[] AttributeNames(XElement element)
        {
            return element.Attributes().Select(a => a.Name.LocalName).ToArray();
        }

        [Fact]
        public void Store_LeavesOutWhatLiesWhollyOffThePaper_AndOmitsDefaultAttributes()
        {
            // With a width of 500, the first line lies wholly right of 500 and goes, while the
            // second, from -10 to 600, only crosses the edge and stays. The text at X -5 and the
            // point at 501 go, the point at exactly 500 stays, and the Unknown element is not kept
            // at all.
            GraphicObjectsList list = Load(
                "<Line X1='600' Y1='0' X2='700' Y2='0' />" +
                "<Line X1='-10' Y1='0' X2='600' Y2='0' />" +
                "<Text X='-5' Y='0' Text='Gone' />" +
                "<Text X='250' Y='40' Text='Kept' />" +
                "<Point X='501' Y='0' ImageNr='1002' />" +
                "<Point X='500' Y='9' URL='http://site.example/' />" +
                "<Unknown X='1' />");

            XElement stored = list.Store(500);

            Assert.Equal(new[] { "Line", "Text", "Point" }, stored.Elements().Select(e => e.Name.LocalName));
            // Store writes Color on every kind, VAlign on texts, R on points, and an ImageNr on
            // the point that was loaded without one, even when the input had none of these; it
            // leaves out absent optional values such as P, HAlign or Title.
            Assert.Equal(new[] { "X1", "Y1", "X2", "Y2", "Color" }, AttributeNames(stored.Element("Line")));
            Assert.Equal(new[] { "X", "Y", "Text", "VAlign", "Color" }, AttributeNames(stored.Element("Text")));
            Assert.Equal(new[] { "X", "Y", "R", "Color", "ImageNr", "URL" }, AttributeNames(stored.Element("Point")));
        }

        [Fact]
        public void Store_WritesEveryOtherValue_SoThatLoadReadsTheSameObjectsBack()
        {
            // Every optional attribute is given a non-default value, so each one must survive a
            // Store and Load round trip; the second Load uses German, which shows the language
            // does not change what is stored.
            GraphicObjectsList list = Load(
                "<Line X1='1' Y1='2' X2='3' Y2='4' Color='255' P='false' />" +
                "<Text X='5' Y='6' Text='Two&#13;&#10;lines' Color='7' HAlign='Right' D='45' CrLf='false' P='false' I='false' />" +
                "<Point X='8' Y='9' R='3' Color='10' ImageNr='1001' Title='Ridge' TitleE='Ridge E' Group='2' URL='http://site.example/' S='3' />");

            var again = new GraphicObjectsList();
            again.Load(list.Store(100), GuiLanguage.German);

            XElement stored = again.Store(100);
            // Comparing the whole XML text checks the values as well, not just the attribute names
            // listed below.
            Assert.Equal(list.Store(100).ToString(), stored.ToString());
            Assert.Equal(new[] { "X1", "Y1", "X2", "Y2", "Color", "P" }, AttributeNames(stored.Element("Line")));
            Assert.Equal(new[] { "X", "Y", "Text", "VAlign", "Color", "HAlign", "D", "CrLf", "P", "I" }, AttributeNames(stored.Element("Text")));
            Assert.Equal(new[] { "X", "Y", "R", "Color", "ImageNr", "Title", "TitleE", "Group", "URL", "S" }, AttributeNames(stored.Element("Point")));
        }

        [Fact]
        public void StoreAndLoad_WritePositionsWithAPoint_WhateverTheCulture()
        {
            // Under the comma culture 12.5 must still load as twelve and a half, and Store must
            // write 0.5, 12.5, 3.25 and 1.5 with a point.
            InCommaCulture(() =>
            {
                GraphicObjectsList list = Load("<Line X1='0.5' Y1='1' X2='2' Y2='3' /><Text X='12.5' Y='2' Text='A' /><Point X='3.25' Y='4' R='1.5' />");
                Assert.Equal(12.5, ((GraphText)list[1]).PosX);

                XElement stored = list.Store(100);
                Assert.Equal("0.5", stored.Element("Line").Attribute("X1").Value);
                Assert.Equal("12.5", stored.Element("Text").Attribute("X").Value);
                Assert.Equal(("3.25", "1.5"), (stored.Element("Point").Attribute("X").Value, stored.Element("Point").Attribute("R").Value));
            });
        }

        [Fact]
        public void IsCursorOnObject_TakesALineEndBeforeItsBody_AndMoveDeltaMovesWhatWasHit()
        {
            // A vertical line from (10,10) to (10,100). A hit near one end makes MoveDelta move
            // only that end, a hit on the body moves both ends, and after a miss MoveDelta moves
            // nothing, so the line acts on whatever the last IsCursorOnObject found.
            GraphicObjectsList list = Load("<Line X1='10' Y1='10' X2='10' Y2='100' />");
            var line = (GraphLine)list[0];

            // (11,12) lies next to the start point, so only X1 and Y1 move, by (5,5).
            Assert.Same(line, list.IsCursorOnObject(11, 12));
            line.MoveDelta(5, 5);
            Assert.Equal((15.0, 15.0, 10.0, 100.0), (line.X1, line.Y1, line.X2, line.Y2));

            // (9,99) is near the end point (10,100), so only the end moves, and Y2 goes up to 90.
            Assert.Same(line, list.IsCursorOnObject(9, 99));
            line.MoveDelta(0, -10);
            Assert.Equal((15.0, 15.0, 10.0, 90.0), (line.X1, line.Y1, line.X2, line.Y2));

            // The line now runs from (15,15) to (10,90); at y 60 its x is 15 - 5 * 45 / 75 = 12,
            // so (12,60) hits the body and both X values move by 3.
            Assert.Same(line, list.IsCursorOnObject(12, 60));
            line.MoveDelta(3, 0);
            Assert.Equal((18.0, 15.0, 13.0, 90.0), (line.X1, line.Y1, line.X2, line.Y2));

            // A miss returns null, and the MoveDelta(3,3) after it leaves all four values
            // unchanged.
            Assert.Null(list.IsCursorOnObject(50, 50));
            line.MoveDelta(3, 3);
            Assert.Equal((18.0, 15.0, 13.0, 90.0), (line.X1, line.Y1, line.X2, line.Y2));
        }

        [Fact]
        public void HitTests_UseBoxes_TheFirstHitWins_AndIsCursorOnPointLooksAtPointsOnly()
        {
            // A text and a point share the position (100,50); the point has radius 5, and a second
            // point lies at (300,50).
            GraphicObjectsList list = Load(
                "<Text X='100' Y='50' Text='Label' />" +
                "<Point X='100' Y='50' R='5' ImageNr='1' />" +
                "<Point X='300' Y='50' R='5' ImageNr='2' />");

            // (104,53) lies inside both objects; IsCursorOnObject returns the text because it
            // comes first in the list, while IsCursorOnPoint skips the text and finds the point.
            Assert.Same(list[0], list.IsCursorOnObject(104, 53));
            Assert.Same(list[1], list.IsCursorOnPoint(104, 53));
            // (91,50) is 9 pixels left of the point, beyond its reach of 5, but still inside the
            // text's box.
            Assert.Same(list[0], list.IsCursorOnObject(91, 50));
            Assert.Null(list.IsCursorOnPoint(91, 50));
            // (304,54) is about 5.7 pixels from the point's centre, more than its radius, and it
            // still hits, so the hit area is a square of half-width R and not a circle.
            Assert.Same(list[2], list.IsCursorOnObject(304, 54));
            // At y 56 the cursor is 6 below the point and also outside the text's box, so nothing
            // is hit.
            Assert.Null(list.IsCursorOnObject(100, 56));
        }

        [Fact]
        public void SelectionAndBulkEdits_ChangeOnlyTheSelectedObjectsOfTheirKind()
        {
            // The first two lines are vertical and drawn in opposite directions, the third slants;
            // one text and one point follow.
            GraphicObjectsList list = Load(
                "<Line X1='10' Y1='100' X2='10' Y2='40' />" +
                "<Line X1='50' Y1='20' X2='50' Y2='80' />" +
                "<Line X1='20' Y1='10' X2='30' Y2='50' />" +
                "<Text X='5' Y='5' Text='A' />" +
                "<Point X='7' Y='7' />");
            var lines = list.OfType<GraphLine>().ToArray();
            var text = list.OfType<GraphText>().Single();

            list.SelectAllLines();
            Assert.Equal(new[] { true, true, true, false, false }, list.Select(g => g.Selected));
            // With length 30, the first line keeps Y1 100 and its Y2 goes from 40 to 70, while the
            // second keeps Y2 80 and its Y1 goes from 20 to 50. In both cases the end with the
            // larger Y stays and the other end moves; the slanting third line keeps both of its
            // ends.
            list.SetSelectedLineLength(30);
            list.SetSelectedLineColor(255);
            // A text colour set while only lines are selected leaves the text at its default of
            // -1.
            list.SetSelectedTextColor(7);
            Assert.Equal((100.0, 70.0), (lines[0].Y1, lines[0].Y2));
            Assert.Equal((50.0, 80.0), (lines[1].Y1, lines[1].Y2));
            Assert.Equal((10.0, 50.0), (lines[2].Y1, lines[2].Y2));
            Assert.All(lines, l => Assert.Equal(255, l.ObjColor));
            Assert.Equal(-1, text.ObjColor);

            list.SelectAllTexts();
            Assert.Equal(new[] { false, false, false, true, false }, list.Select(g => g.Selected));
            list.SetSelectedTextDirection(45);
            list.SetSelectedCrLf(false);
            list.SetSelectedHorizontalAlign(GraphText.HorizontalTextAlign.Right);
            list.SetSelectedTextColor(7);
            // In the same way, a line colour set while only texts are selected leaves the lines at
            // 255.
            list.SetSelectedLineColor(9);
            Assert.Equal((45, false, GraphText.HorizontalTextAlign.Right, 7), (text.Direction, text.UseCrLf, text.HorizontalAlign, text.ObjColor));
            Assert.All(lines, l => Assert.Equal(255, l.ObjColor));

            list.SelectAll(false);
            Assert.DoesNotContain(list, g => g.Selected);
            // With nothing selected, MoveX still shifts every object by 100 along X, both ends of
            // each line included.
            list.MoveX(100);
            Assert.Equal((110.0, 100.0, 110.0, 70.0), (lines[0].X1, lines[0].Y1, lines[0].X2, lines[0].Y2));
            Assert.Equal((105.0, 5.0), (text.PosX, text.PosY));
            Assert.Equal((107.0, 7.0), (list.OfType<GraphPoint>().Single().PosX, list.OfType<GraphPoint>().Single().PosY));
        }

        [Fact]
        public void ToJson_WritesColoursAsRgb_ReplacesQuotesAndLineBreaks_AndWritesPointsWithOrWithoutTexts()
        {
            // Colours given as signed numbers must come out as #RRGGBB text. A point without Color
            // gets #FF0000, without S gets 1, and without Title or URL gets empty strings, and a
            // list without texts still writes an empty texts array.
            GraphicObjectsList withoutTexts = Load(
                "<Line X1='1' Y1='2' X2='3' Y2='4' Color='-16711936' />" +
                "<Point X='5' Y='6' R='2' ImageNr='7' />");
            Assert.Equal(
                "{\"lines\": [{ \"X1\": 1, \"Y1\": 2, \"X2\": 3, \"Y2\": 4, \"Col\": \"#00FF00\"} ], \"texts\": [], \"points\": [" +
                "{ \"X1\": 5, \"Y1\": 6, \"R\": 2, \"S\": 1, \"Col\": \"#FF0000\", \"Id\": \"7\", \"Title\": \"\", \"Url\": \"\" } ]}",
                withoutTexts.ToJson());

            // In text content ToJson replaces the apostrophe with $ and the CR LF pair with #,
            // writes the alignment in lower case and UseCrLf as the string true. A text without
            // Color gets #FFFFFF, and a comma after the closing brace separates the points.
            GraphicObjectsList withTexts = Load(
                "<Text X='10' Y='20' Text='It&apos;s&#13;&#10;here' HAlign='Right' D='45' />" +
                "<Point X='5' Y='6' R='2' S='2' ImageNr='7' Title='T' URL='http://u.example/' />" +
                "<Point X='8' Y='9' R='3' Color='-16776961' ImageNr='1' />");
            Assert.Equal(
                "{\"lines\": [], \"texts\": [{ \"X1\": 10, \"Y1\": 20, \"Text\": \"It$s#here\", \"Align\": \"right\", \"Angle\": 45, " +
                "\"Col\": \"#FFFFFF\", \"UseCrLf\": \"true\" } ], \"points\": [" +
                "{ \"X1\": 5, \"Y1\": 6, \"R\": 2, \"S\": 2, \"Col\": \"#FF0000\", \"Id\": \"7\", \"Title\": \"T\", \"Url\": \"http://u.example/\" } ," +
                "{ \"X1\": 8, \"Y1\": 9, \"R\": 3, \"S\": 1, \"Col\": \"#0000FF\", \"Id\": \"1\", \"Title\": \"\", \"Url\": \"\" } ]}",
                withTexts.ToJson());
        }

        [Fact]
        public void Json_EscapesQuotesBackslashesAndLineFeeds_AndWritesNumbersWithAPoint()
        {
            // Unlike those replacements, a quote, a backslash and a lone line feed in a text, and
            // an apostrophe or quote in a title, must parse back as the same characters with
            // System.Text.Json, and X 1.5 must read back as a number under the comma culture.
            InCommaCulture(() =>
            {
                GraphicObjectsList list = Load(
                    "<Text X='1.5' Y='2' Text='Say \"hi\"&#10;C:\\temp' />" +
                    "<Point X='3' Y='4' Title='Tom&apos;s \"hut\"' URL='http://u.example/?a=\\b' />");

                using JsonDocument all = JsonDocument.Parse(list.ToJson());
                JsonElement text = all.RootElement.GetProperty("texts")[0];
                JsonElement point = all.RootElement.GetProperty("points")[0];
                Assert.Equal((1.5, "Say \"hi\"\nC:\\temp"), (text.GetProperty("X1").GetDouble(), text.GetProperty("Text").GetString()));
                Assert.Equal(("Tom's \"hut\"", "http://u.example/?a=\\b"), (point.GetProperty("Title").GetString(), point.GetProperty("Url").GetString()));

                using JsonDocument texts = JsonDocument.Parse(list.TextsToJson());
                Assert.Equal("Say \"hi\"\nC:\\temp", texts.RootElement[0].GetProperty("Text").GetString());
                using JsonDocument points = JsonDocument.Parse(list.PointsToJson());
                Assert.Equal("Tom's \"hut\"", points.RootElement[0].GetProperty("Title").GetString());
            });
        }

        [Fact]
        public void KindToJson_WritesOneArrayPerKind_WithRawColoursAndSymbolNames()
        {
            // LinesToJson, TextsToJson and PointsToJson each write one JSON array with one
            // property per line, joined by Environment.NewLine. Colours stay raw numbers: -1 for a
            // line or text without Color, -65536 for a point without it.
            GraphicObjectsList list = Load(
                "<Line X1='1' Y1='2' X2='3' Y2='4' Color='-16711936' />" +
                "<Line X1='5' Y1='6' X2='7' Y2='8' />" +
                "<Text X='10' Y='20' Text='It&apos;s&#13;&#10;here' HAlign='Left' CrLf='false' />" +
                "<Point X='5' Y='6' R='2' S='2' ImageNr='7' Title='T' URL='http://u.example/' />");
            string n = Environment.NewLine;

            Assert.Equal(
                "[" + n + "{" + n + "\"X1\":1," + n + "\"Y1\":2," + n + "\"X2\":3," + n + "\"Y2\":4," + n + "\"Col\":-16711936" + n + "}," + n +
                "{" + n + "\"X1\":5," + n + "\"Y1\":6," + n + "\"X2\":7," + n + "\"Y2\":8," + n + "\"Col\":-1" + n + "}" + n + "]",
                list.LinesToJson());
            // In this format a text without a direction gets an angle of 90, UseCrLf is a JSON
            // boolean, and the text still gets the $ and # replacements.
            Assert.Equal(
                "[" + n + "{" + n + "\"X1\":10," + n + "\"Y1\":20," + n + "\"Text\":\"It$s#here\"," + n + "\"Align\":\"left\"," + n +
                "\"Angle\":90," + n + "\"Col\":-1," + n + "\"UseCrLf\":false" + n + "}" + n + "]",
                list.TextsToJson());
            // S 2 is written as the symbol name Diamond, not as a number.
            Assert.Equal(
                "[" + n + "{" + n + "\"X1\":5," + n + "\"Y1\":6," + n + "\"R\":2," + n + "\"S\":\"Diamond\"," + n + "\"Col\":-65536," + n +
                "\"Id\":\"7\"," + n + "\"Title\":\"T\"," + n + "\"Url\":\"http://u.example/\"" + n + "}" + n + "]",
                list.PointsToJson());
            // An empty list gives the two brackets with two line breaks between them, not [].
            Assert.Equal("[" + n + n + "]", new GraphicObjectsList().PointsToJson());
        }

        [Fact]
        public void GraphTextLoad_ThrowsOnAnUnknownAlignment()
        {
            // An alignment name that the loader does not know makes Load throw a plain Exception
            // whose message contains the bad value.
            var exception = Assert.Throws<Exception>(() => new GraphText().Load(XElement.Parse("<Text X='1' HAlign='Middle' />")));
            Assert.Contains("Middle", exception.Message);
        }
    }
}
