/*
 * A list of lines, texts and points that loads them from the child elements of an XML root and
 * writes them back, leaving out objects horizontally outside the paper. It also serialises them
 * into a combined JSON object and into three separate pretty-printed JSON arrays. Editor actions
 * are applied across the whole list: hit tests that return the first object under the cursor,
 * selection by type, changes to the selected texts or lines, and a horizontal shift of every
 * object. Most methods branch on ObjType and then cast to the concrete class, so they rely on
 * ObjType matching the runtime type. List order decides both hit-test priority and output order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows;

namespace GraphicObjects
{
    public class GraphicObjectsList : List<GraphBase>
    {

        #region Methods

        /// <summary>
        /// Each child element becomes an object chosen by its local name. Line, Text and Point are
        /// created and any other name is skipped. Objects are appended after whatever the list
        /// already holds, so calling Load twice keeps both sets.
        /// </summary>
        public void Load(XElement rootElement, GuiLanguage guiLanguage)
        {
            IEnumerable<XElement> childList = from el in rootElement.Elements()
                                              where(el.NodeType != System.Xml.XmlNodeType.Comment)
                                              select el;
            foreach (XElement subEle in childList)
            {
                if (subEle.NodeType == System.Xml.XmlNodeType.Comment)
                {
                    continue;
                }
                switch (subEle.Name.LocalName)
                {
                    case "Line":
                        GraphLine line = new GraphLine();
                        // The language is set on each new object before its Load call and before
                        // it is added to the list.
                        line.GuiLanguage = guiLanguage;
                        line.Load(subEle);
                        this.Add(line);
                        break;
                    case "Text":
                        GraphText text = new GraphText();
                        text.GuiLanguage = guiLanguage;
                        text.Load(subEle);
                        this.Add(text);
                        break;
                    case "Point":
                        GraphPoint point = new GraphPoint();
                        point.GuiLanguage = guiLanguage;
                        point.Load(subEle);
                        this.Add(point);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// maxWidth is the right edge of the paper. Only X is checked, so objects at any Y are
        /// kept. Objects of other types, and any whose cast fails, keep printOnPaper true and are
        /// stored.
        /// </summary>
        public XElement Store(int maxWidth)
        {
            XElement xeObjects = new XElement("Objects");

            foreach (GraphBase graph in this)
            {
                bool printOnPaper = true;
                switch (graph.ObjType)
                {
                    case GraphicObjectType.Line:
                        GraphLine line = graph as GraphLine;
                        if (line != null)
                        {
                            // A line is dropped only when both ends lie off the same side. With
                            // maxWidth 800: X1=-10, X2=50 crosses the edge and is kept, and
                            // X1=-10, X2=900 spans the paper and is kept. X1=-10, X2=-5 and
                            // X1=810, X2=900 are dropped.
                            if( (line.X1 < 0 && line.X2 < 0) ||
                                (line.X1 > maxWidth && line.X2 > maxWidth) )
                            {
                                // line not on paper, do not store
                                printOnPaper = false;
                            }
                        }
                        break;
                    case GraphicObjectType.Text:
                        GraphText text = graph as GraphText;
                        if (text != null)
                        {
                            // Only the anchor PosX is tested, with inclusive bounds. With maxWidth
                            // 800, PosX 0 and PosX 800 are kept and PosX -1 or 801 is dropped.
                            if ((text.PosX < 0) ||
                                (text.PosX > maxWidth) )
                            {
                                // text not on paper, do not store
                                printOnPaper = false;
                            }
                        }
                        break;
                    case GraphicObjectType.Point:
                        GraphPoint point = graph as GraphPoint;
                        if (point != null)
                        {
                            // Same inclusive PosX test as for texts; the point's radius is not
                            // taken into account.
                            if ((point.PosX < 0) ||
                                (point.PosX > maxWidth))
                            {
                                // point not on paper, do not store
                                printOnPaper = false;
                            }
                        }
                        break;
                    default:
                        break;
                }

                if (printOnPaper)
                {
                    // Each kept object writes its own element through the virtual Store, in list
                    // order.
                    xeObjects.Add(graph.Store());
                }
            }

            return xeObjects;
        }

        /// <summary>
        /// Returns the first object in list order whose hit test succeeds, or null when none does
        /// or the list is empty. The loop stops at that hit, so later objects are not tested, and a
        /// GraphLine among them keeps the cursorPosition from its previous test.
        /// </summary>
        public GraphBase IsCursorOnObject(double posX, double posY)
        {
            GraphBase retSh = null;

            foreach (GraphBase sh in this)
            {
                if (sh.IsCursorOnObject(posX, posY))
                {
                    retSh = sh;
                    break;
                }
            }

            return retSh;
        }

        /// <summary>
        /// Sets the same flag on every object, so false clears the whole selection.
        /// </summary>
        public void SelectAll(bool select)
        {
            foreach (GraphBase graph in this)
            {
                graph.Selected = select;
            }
        }

        /// <summary>
        /// Selects every GraphLine and deselects everything else, so the previous selection is
        /// replaced, not extended.
        /// </summary>
        public void SelectAllLines()
        {
            foreach (GraphBase graph in this)
            {
                graph.Selected = (graph is GraphLine);
            }
        }

        /// <summary>
        /// Selects every GraphText and deselects everything else, replacing the previous selection.
        /// </summary>
        public void SelectAllTexts()
        {
            foreach (GraphBase graph in this)
            {
                graph.Selected = (graph is GraphText);
            }
        }
        /// <summary>
        /// Only objects whose ObjType is Point are tested, through their IsCursorOnObject. The
        /// first hit in list order is returned. The result is null when nothing hits or the hit
        /// object is not a GraphPoint.
        /// </summary>
        public GraphPoint IsCursorOnPoint(double posX, double posY)
        {
            GraphBase retSh = null;

            foreach (GraphBase graph in this)
            {
                if (graph.ObjType == GraphicObjectType.Point &&
                    graph.IsCursorOnObject(posX, posY))
                {
                    retSh = graph;
                    break;
                }
            }

            return retSh as GraphPoint;
        }

        /// <summary>
        /// Stops at the first Text-type object; an empty list gives false.
        /// </summary>
        public bool ContainsTextObjects()
        {
            foreach (GraphBase graph in this)
            {
                if (graph.ObjType == GraphicObjectType.Text)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Changes only objects that are both Text and selected. The as cast relies on every
        /// Text-type object being a GraphText.
        /// </summary>
        public void SetSelectedTextDirection(int newDirection)
        {
            foreach (GraphBase graph in this)
            {
                if (graph.ObjType == GraphicObjectType.Text && graph.Selected)
                {
                    GraphText graphText = graph as GraphText;
                    graphText.Direction = newDirection;
                }
            }
        }
        /// <summary>
        /// Same filter and cast as SetSelectedTextDirection; selected lines and points are left
        /// alone.
        /// </summary>
        public void SetSelectedCrLf(bool newCrLf)
        {
            foreach (GraphBase graph in this)
            {
                if (graph.ObjType == GraphicObjectType.Text && graph.Selected)
                {
                    GraphText graphText = graph as GraphText;
                    graphText.UseCrLf = newCrLf;
                }
            }
        }

        /// <summary>
        /// Same filter and cast as SetSelectedTextDirection; the new alignment is later written by
        /// ToJson and TextsToJson.
        /// </summary>
        public void SetSelectedHorizontalAlign(GraphText.HorizontalTextAlign newHorizontalTextAlign)
        {
            foreach (GraphBase graph in this)
            {
                if (graph.ObjType == GraphicObjectType.Text && graph.Selected)
                {
                    GraphText graphText = graph as GraphText;
                    graphText.HorizontalAlign = newHorizontalTextAlign;
                }
            }
        }

        /// <summary>
        /// Only Text-type objects are recolored, so selected lines keep their color;
        /// SetSelectedLineColor is the counterpart for lines.
        /// </summary>
        public void SetSelectedTextColor(int newColor)
        {
            foreach (GraphBase graph in this)
            {
                if (graph.ObjType == GraphicObjectType.Text && graph.Selected)
                {
                    graph.ObjColor = newColor;
                }
            }
        }

        /// <summary>
        /// Only Line-type objects are recolored; the value is the packed ARGB int that the A, R, G
        /// and B properties unpack.
        /// </summary>
        public void SetSelectedLineColor(int newColor)
        {
            foreach (GraphBase graph in this)
            {
                if (graph.ObjType == GraphicObjectType.Line && graph.Selected)
                {
                    graph.ObjColor = newColor;
                }
            }
        }

        /// <summary>
        /// Only vertical lines, where X1 exactly equals X2, are resized; other selected lines are
        /// left as they are. The endpoint with the larger Y stays fixed and the other is placed
        /// newLength below it in value.
        /// </summary>
        public void SetSelectedLineLength(int newLength)
        {
            foreach (GraphBase graph in this)
            {
                if (graph.ObjType == GraphicObjectType.Line && graph.Selected)
                {
                    GraphLine graphLine = graph as GraphLine;
                    if (graphLine.X1 == graphLine.X2)
                    {
                        // Example: Y1=300, Y2=100 with newLength 150 gives Y2=150, and Y1=100,
                        // Y2=300 gives Y1=150. When Y1 equals Y2 the else branch moves Y1.
                        if (graphLine.Y1 > graphLine.Y2)
                        {
                            graphLine.Y2 = graphLine.Y1 - newLength;
                        }
                        else
                        {
                            graphLine.Y1 = graphLine.Y2 - newLength;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shifts every line, point and text by offsetX on the X axis only; Y values are untouched.
        /// A negative offset moves left. Other object types are skipped.
        /// </summary>
        public void MoveX(int offsetX)
        {
            foreach (GraphBase graph in this)
            {
                switch (graph.ObjType)
                {
                    case GraphicObjectType.Line:
                        GraphLine line = graph as GraphLine;
                        if (line != null)
                        {
                            line.X1 += offsetX;
                            line.X2 += offsetX;
                        }
                        break;
                    case GraphicObjectType.Point:
                        GraphPoint point = graph as GraphPoint;
                        if (point != null)
                        {
                            point.PosX += offsetX;
                        }
                        break;
                    case GraphicObjectType.Text:
                        GraphText text = graph as GraphText;
                        if (text != null)
                        {
                            text.PosX += offsetX;
                        }
                        break;
                    default:
                        break;  // no operation here
                }
            }
        }

        /// <summary>
        /// Builds one JSON object with the arrays lines, texts and points, each in list order.
        /// Pieces are written with single quotes and converted to double quotes at the end, so any
        /// single quote that must stay inside a value has to be escaped or replaced first.
        /// </summary>
        public string ToJson()
        {
            string jsonLines = string.Empty;
            string jsonTexts = string.Empty;
            string jsonPoints = string.Empty;
            string ret = string.Empty;
            bool firstLine = true;
            bool firstText = true;
            bool firstPoint = true;

            foreach (GraphBase graph in this)
            {
                switch (graph.ObjType)
                {
                    case GraphicObjectType.Line:
                        GraphLine line = graph as GraphLine;
                        if (line != null)
                        {
                            // The first* flags put a comma before every element of an array except
                            // its first.
                            if (!firstLine)
                            {
                                jsonLines += ",";
                            }
                            jsonLines += "{ ";
                            // Color is written as '#RRGGBB' from the R, G and B bytes, dropping
                            // alpha: ObjColor -1 gives '#FFFFFF' and 0x00FF8000 gives '#FF8000'.
                            jsonLines += "'X1': " + line.X1.ToString(CultureInfo.InvariantCulture) + ", " +
                                         "'Y1': " + line.Y1.ToString(CultureInfo.InvariantCulture) + ", " +
                                         "'X2': " + line.X2.ToString(CultureInfo.InvariantCulture) + ", " +
                                         "'Y2': " + line.Y2.ToString(CultureInfo.InvariantCulture) + ", " +
                                         "'Col': " + "'#" +
                                                        line.ObjColorR.ToString("X2") +
                                                        line.ObjColorG.ToString("X2") +
                                                        line.ObjColorB.ToString("X2") + "'";
                            jsonLines += "} ";
                            firstLine = false;
                        }
                        break;
                    case GraphicObjectType.Text:
                        GraphText text = graph as GraphText;
                        if (text != null)
                        {
                            if (!firstText)
                            {
                                jsonTexts += ",";
                            }
                            jsonTexts += "{ ";
                            jsonTexts += "'X1': " + text.PosX.ToString(CultureInfo.InvariantCulture) + ", " +
                                         "'Y1': " + text.PosY.ToString(CultureInfo.InvariantCulture) + ", ";
                            string txt = text.Text.Replace("\r\n", "#");    // no line feed in JSON
                            txt = txt.Replace("'", "$");                    // no ' in JSON
                            // After the two Replace calls the text holds no CR LF pair and no
                            // single quote. JsonEscape then escapes backslashes, double quotes and
                            // any remaining control character, such as a lone LF.
                            jsonTexts += "'Text': " + "'" + JsonEscape(txt) + "', ";
                            // Left is the fallback, so any alignment other than Center or Right is
                            // written as left.
                            string strAlign = "left";
                            if (text.HorizontalAlign == GraphText.HorizontalTextAlign.Center)
                            {
                                strAlign = "center";
                            }
                            else if (text.HorizontalAlign == GraphText.HorizontalTextAlign.Right)
                            {
                                strAlign = "right";
                            }
                            jsonTexts += "'Align': " + "'" + strAlign + "', ";
                            jsonTexts += "'Angle': " + text.Direction + ", ";
                            jsonTexts += "'Col': " + "'#" +
                                                           text.ObjColorR.ToString("X2") +
                                                           text.ObjColorG.ToString("X2") +
                                                           text.ObjColorB.ToString("X2") + "', ";
                            // UseCrLf is written here as the quoted string "true" or "false",
                            // whereas TextsToJson writes a bare boolean.
                            jsonTexts += "'UseCrLf': " + "'";
                            if (text.UseCrLf)
                            {
                                jsonTexts += "true";
                            }
                            else
                            {
                                jsonTexts += "false";
                            }
                            jsonTexts += "' ";
                            jsonTexts += "} ";
                            firstText = false;
                        }
                        break;
                    case GraphicObjectType.Point:
                        GraphPoint point = graph as GraphPoint;
                        if (point != null)
                        {
                            if (!firstPoint)
                            {
                                jsonPoints += ",";
                            }
                            jsonPoints += "{ ";
                            jsonPoints += "'X1': " + point.PosX.ToString(CultureInfo.InvariantCulture) + ", " +
                                          "'Y1': " + point.PosY.ToString(CultureInfo.InvariantCulture) + ", " +
                                          "'R': " + point.Radius.ToString(CultureInfo.InvariantCulture) + ", ";
                            // The symbol is written as its numeric enum value here, whereas
                            // PointsToJson writes the enum name.
                            int iSymbol = (int)point.Symbol;
                            jsonPoints += "'S': " + iSymbol.ToString() + ", " +
                                          "'Col': " + "'#" +
                                                        point.ObjColorR.ToString("X2") +
                                                        point.ObjColorG.ToString("X2") +
                                                        point.ObjColorB.ToString("X2") + "', ";
                            jsonPoints += "'Id': " + "'" + point.ImageNr + "', ";
                            // Title and Url keep their single quotes as escapes, while text
                            // content maps them to $.
                            jsonPoints += "'Title': " + "'" + JsonEscape(point.Title) + "', ";
                            jsonPoints += "'Url': " + "'" + JsonEscape(point.Url) + "' ";
                            jsonPoints += "} ";
                            firstPoint = false;
                        }
                        break;
                    default:
                        break;
                }
            }
            // All three arrays are always present and empty when the list holds no object of that
            // type: an empty list gives {"lines": [], "texts": [], "points": []}.
            ret = "{'lines': [";
            ret += jsonLines;
            ret += "], 'texts': [";
            ret += jsonTexts;
            ret += "], 'points': [";
            ret += jsonPoints;
            ret += "]}";
            // This swaps every single quote for a double quote; quotes inside the values were
            // escaped by JsonEscape, so they are kept.
            return ret.Replace("'", "\"");
        }

        /// <summary>
        /// Returns a bare JSON array of the lines only, one property per row separated by
        /// Environment.NewLine, written with double quotes directly. Unlike ToJson, Col is the
        /// signed decimal ObjColor, so -1 appears as -1 rather than "#FFFFFF". With no lines the
        /// result is "[", two newlines, then "]".
        /// </summary>
        public string LinesToJson()
        {
            string json = string.Empty;
            string newLine = Environment.NewLine;
            bool first = true;

            json = "[" + newLine;
            foreach (GraphBase graph in this)
            {
                switch (graph.ObjType)
                {
                    case GraphicObjectType.Line:
                        GraphLine line = graph as GraphLine;
                        if (line != null)
                        {
                            // The comma and newline go before every object but the first, so no
                            // trailing comma is left before the closing bracket.
                            if (!first)
                            {
                                json += "," + newLine;
                            }
                            else
                            {
                                first = false;
                            }
                            json += "{" + newLine;
                            json += "\"X1\":" + line.X1.ToString(CultureInfo.InvariantCulture) + "," + newLine;
                            json += "\"Y1\":" + line.Y1.ToString(CultureInfo.InvariantCulture) + "," + newLine;
                            json += "\"X2\":" + line.X2.ToString(CultureInfo.InvariantCulture) + "," + newLine;
                            json += "\"Y2\":" + line.Y2.ToString(CultureInfo.InvariantCulture) + "," + newLine;
                            json += "\"Col\":" + line.ObjColor.ToString() + newLine;
                            json += "}";
                        }
                        break;
                    default:
                        // no operation
                        break;
                }
            }
            json += newLine + "]";

            return json;
        }

        /// <summary>
        /// Same layout as LinesToJson for texts, with the same CR LF to # and single quote to $
        /// mapping as ToJson, and Col as the decimal ObjColor.
        /// </summary>
        public string TextsToJson()
        {
            string json = string.Empty;
            string newLine = Environment.NewLine;
            bool first = true;

            json = "[" + newLine;
            foreach (GraphBase graph in this)
            {
                switch (graph.ObjType)
                {
                    case GraphicObjectType.Text:
                        GraphText text = graph as GraphText;
                        if (text != null)
                        {
                            if (!first)
                            {
                                json += "," + newLine;
                            }
                            else
                            {
                                first = false;
                            }
                            json += "{" + newLine;
                            json += "\"X1\":" + text.PosX.ToString(CultureInfo.InvariantCulture) + "," + newLine;
                            json += "\"Y1\":" + text.PosY.ToString(CultureInfo.InvariantCulture) + "," + newLine;
                            string txt = text.Text.Replace("\r\n", "#");    // no line feed in JSON
                            txt = txt.Replace("'", "$");                    // no ' in JSON
                            json += "\"Text\":\"" + JsonEscape(txt) + "\"," + newLine;
                            json += "\"Align\":\"";
                            switch (text.HorizontalAlign)
                            {
                                case GraphText.HorizontalTextAlign.Center:
                                    json += "center";
                                    break;
                                case GraphText.HorizontalTextAlign.Left:
                                    json += "left";
                                    break;
                                case GraphText.HorizontalTextAlign.Right:
                                    json += "right";
                                    break;
                                // An alignment outside the three cases leaves Align as an empty
                                // string.
                                default:
                                    // no operation
                                    break;
                            }
                            json += "\"," + newLine;
                            json += "\"Angle\":" + text.Direction + "," + newLine;
                            json += "\"Col\":" + text.ObjColor + "," + newLine;
                            json += "\"UseCrLf\":";
                            // Written as a bare JSON boolean, unlike the quoted string in ToJson.
                            if (text.UseCrLf)
                            {
                                json += "true";
                            }
                            else
                            {
                                json += "false";
                            }
                            json += newLine;
                            json += "}";
                        }
                        break;
                    default:
                        // no operation
                        break;
                }
            }
            json += newLine + "]";

            return json;
        }

        /// <summary>
        /// Same layout as LinesToJson for points. S is the enum name as a string and Col the
        /// decimal ObjColor, whereas ToJson writes a number and a hex string.
        /// </summary>
        public string PointsToJson()
        {
            string json = string.Empty;
            string newLine = Environment.NewLine;
            bool first = true;

            json = "[" + newLine;
            foreach (GraphBase graph in this)
            {
                switch (graph.ObjType)
                {
                    case GraphicObjectType.Point:
                        GraphPoint point = graph as GraphPoint;
                        if (point != null)
                        {
                            if (!first)
                            {
                                json += "," + newLine;
                            }
                            else
                            {
                                first = false;
                            }
                            json += "{" + newLine;
                            json += "\"X1\":" + point.PosX.ToString(CultureInfo.InvariantCulture) + "," + newLine;
                            json += "\"Y1\":" + point.PosY.ToString(CultureInfo.InvariantCulture) + "," + newLine;
                            json += "\"R\":" + point.Radius.ToString(CultureInfo.InvariantCulture) + "," + newLine;
                            json += "\"S\":\"" + point.Symbol.ToString() + "\"," + newLine;
                            json += "\"Col\":" + point.ObjColor + "," + newLine;
                            json += "\"Id\":\"" + point.ImageNr + "\"," + newLine;
                            json += "\"Title\":\"" + JsonEscape(point.Title) + "\"," + newLine;
                            json += "\"Url\":\"" + JsonEscape(point.Url) + "\"" + newLine;
                            json += "}";
                        }
                        break;
                    default:
                        // no operation
                        break;
                }
            }
            json += newLine + "]";

            return json;
        }

        /// <summary>
        /// Escapes a value for a JSON string: backslash, double quote and control characters, and
        /// the single quote, which ToJson turns into the string delimiter.
        /// </summary>
        private static string JsonEscape(string value)
        {
            StringBuilder escaped = new StringBuilder();
            // A null value is treated as empty, so a missing Title or Url becomes "".
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\' || c == '"')
                {
                    escaped.Append('\\').Append(c);
                }
                else if (c < ' ' || c == '\'')
                {
                    escaped.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }
        #endregion
    }
}
