/*
 * A straight line between two endpoints, read from and written to a Line XML element with
 * invariant-culture numbers, and dragged by its start point, end point or body. IsCursorOnObject
 * records which part the cursor hit in cursorPosition, and MoveDelta reads that field. A drag must
 * therefore hit-test first and then move. A miss resets the field to None, which makes later moves
 * do nothing until the next hit.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace GraphicObjects
{
    public class GraphLine : GraphBase
    {
        #region Member variables

        enum CursorPosition
        {
            None = 0,
            StartPoint,
            EndPoint,
            Line
        }
        /// <summary>
        /// Set only by IsCursorOnObject and read by MoveDelta. It starts at None, so calling
        /// MoveDelta before any hit test leaves the line unchanged.
        /// </summary>
        CursorPosition cursorPosition = CursorPosition.None;

        private double x1;
        private double y1;
        private double x2;
        private double y2;
        /// <summary>
        /// Defaults to true. Store writes the P attribute only when it is false, and Load leaves it
        /// true when P is absent.
        /// </summary>
        private bool print = true;

        #endregion


        #region Constructors

        public GraphLine()
            : base()
        {
            this.ObjType = GraphicObjectType.Line;
        }

        #endregion


        #region Properties

        public double X1
        {
            get { return x1; }
            set { x1 = value; }
        }

        public double Y1
        {
            get { return y1; }
            set { y1 = value; }
        }

        public double X2
        {
            get { return x2; }
            set { x2 = value; }
        }

        public double Y2
        {
            get { return y2; }
            set { y2 = value; }
        }

        public bool Print
        {
            get { return print; }
            set { print = value; }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Attributes are matched by local name in any order. Unknown names are ignored, and
        /// missing attributes keep the values the object already had.
        /// </summary>
        public void Load(XElement lineElement)
        {
            double result;
            IEnumerable<XAttribute> attributes = from att in lineElement.Attributes() select att;
            foreach (XAttribute attribute in attributes)
            {
                switch (attribute.Name.LocalName)
                {
                    case "X1":
                        // TryParse sets result to 0 on failure, so a malformed coordinate such as
                        // "abc" becomes 0 instead of throwing.
                        double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                        this.X1 = result;
                        break;
                    case "Y1":
                        double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                        this.Y1 = result;
                        break;
                    case "X2":
                        double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                        this.X2 = result;
                        break;
                    case "Y2":
                        double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                        this.Y2 = result;
                        break;
                    case "Color":
                        int iResult;
                        // Parsed as a decimal integer, the same form Store writes with ToString. A
                        // value that does not parse becomes 0, which is fully transparent black
                        // rather than the -1 default.
                        int.TryParse(attribute.Value, out iResult);
                        this.ObjColor = iResult;
                        break;
                    case "P":
                        // Only the exact string "true" gives true. "false", "True" or any other
                        // value gives false.
                        this.Print = (attribute.Value == "true");
                        break;
                    default:
                        break;
                }
            }
        }

        public override XElement Store()
        {
            XElement xeLine = new XElement("Line");

            // Invariant culture writes a dot as the decimal separator, so Load, which also parses
            // with InvariantCulture, reads the same number back whatever the machine's culture.
            XAttribute xaX1 = new XAttribute("X1", this.X1.ToString(CultureInfo.InvariantCulture));
            xeLine.Add(xaX1);
            XAttribute xaY1 = new XAttribute("Y1", this.Y1.ToString(CultureInfo.InvariantCulture));
            xeLine.Add(xaY1);
            XAttribute xaX2 = new XAttribute("X2", this.X2.ToString(CultureInfo.InvariantCulture));
            xeLine.Add(xaX2);
            XAttribute xaY2 = new XAttribute("Y2", this.Y2.ToString(CultureInfo.InvariantCulture));
            xeLine.Add(xaY2);
            XAttribute xaColor = new XAttribute("Color", this.ObjColor.ToString() );
            xeLine.Add(xaColor);
            // P is written only for non-printing lines; on load a missing P falls back to the
            // default of true.
            if (this.Print == false)
            {
                XAttribute xaNoPrint = new XAttribute("P", "false");
                xeLine.Add(xaNoPrint);
            }

            return xeLine;
        }

        public override bool IsCursorOnObject(double posX, double posY)
        {
            double delta = 2.0;     // catch all within  +/-2 pixel

            // Order matters: the endpoints are tested before the body, so a click within 2 of an
            // end drags only that end. When both ends are that close, the start point wins.
            if (IsCursorOnStartPoint(posX, posY, delta))
            {
                this.cursorPosition = CursorPosition.StartPoint;
                return true;
            }
            if (IsCursorOnEndPoint(posX, posY, delta))
            {
                this.cursorPosition = CursorPosition.EndPoint;
                return true;
            }
            if (IsCursorOnLine(posX, posY, delta))
            {
                this.cursorPosition = CursorPosition.Line;
                return true;
            }

            this.cursorPosition = CursorPosition.None;
            return false;
        }

        /// <summary>
        /// Moves the part chosen by the last IsCursorOnObject call. Example: after a hit on the
        /// start point (10,10), a delta of (5,-3) gives X1=15, Y1=7 with the end point unchanged.
        /// For Line both points shift, and for None nothing changes.
        /// </summary>
        public override void MoveDelta(double deltaX, double deltaY)
        {
            switch (this.cursorPosition)
            {
                case CursorPosition.Line:
                    this.X1 += deltaX;
                    this.X2 += deltaX;
                    this.Y1 += deltaY;
                    this.Y2 += deltaY;
                    break;
                case CursorPosition.StartPoint:
                    this.X1 += deltaX;
                    this.Y1 += deltaY;
                    break;
                case CursorPosition.EndPoint:
                    this.X2 += deltaX;
                    this.Y2 += deltaY;
                    break;
                default:
                    return;
            }

            return;
        }

        private bool IsCursorOnStartPoint(double posX, double posY, double delta)
        {
            // A square of side 2*delta centred on the point, with inclusive bounds: with X1=10 and
            // delta 2, posX from 8 to 12 passes.
            if ((this.X1 - delta <= posX) && (this.X1 + delta >= posX) &&
                (this.Y1 - delta <= posY) && (this.Y1 + delta >= posY) )
            {
                return true;
            }
            return false;
        }

        private bool IsCursorOnEndPoint(double posX, double posY, double delta)
        {
            if ((this.X2 - delta <= posX) && (this.X2 + delta >= posX) &&
                (this.Y2 - delta <= posY) && (this.Y2 + delta >= posY) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests only the rectangle spanned by the two endpoints, widened by delta on each side.
        /// The cursor is rejected only when it lies beyond both endpoints on one axis. For a line
        /// from (0,0) to (100,100), the cursor (90,10) passes every check and counts as a hit.
        /// </summary>
        private bool IsCursorOnLine(double posX, double posY, double delta)
        {
            if ((posX < this.X1 - delta) && (posX < this.X2 - delta))
            {
                return false;
            }
            if ((posX > this.X1 + delta) && (posX > this.X2 + delta))
            {
                return false;
            }
            if ((posY < this.Y1 - delta) && (posY < this.Y2 - delta))
            {
                return false;
            }
            if ((posY > this.Y1 + delta) && (posY > this.Y2 + delta))
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
