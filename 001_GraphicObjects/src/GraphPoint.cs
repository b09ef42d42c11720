/*
 * Represents a point marker with a position, radius, symbol shape, image reference, titles and
 * link, and converts it to and from a Point XML element. Load copies the recognised attributes
 * onto the properties. Store writes them back, leaving out several of them when they hold default
 * values, and Load accepts the result. IsCursorOnObject tests a box around the position, MoveDelta
 * shifts the position, and ToString picks a title by the inherited GUI language.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace GraphicObjects
{
  public class GraphPoint : GraphBase
  {
    /// <summary>
    /// Sets the type tag, a starting radius of 5 and a starting colour. Symbol starts as Circle
    /// from its initializer, and the strings start as null.
    /// </summary>
    public GraphPoint()
    {
      this.ObjType = GraphicObjectType.Point;
      this.Radius = 5;
      this.ObjColor = -65536;
    }

    private double posX;
    public double PosX
    {
      get { return this.posX; }
      set { this.posX = value; }
    }

    private double posY;
    public double PosY
    {
      get { return this.posY; }
      set { this.posY = value; }
    }

    private SymbolType symbol = SymbolType.Circle;
    public SymbolType Symbol
    {
      get { return this.symbol; }
      set { this.symbol = value; }
    }

    private double radius;
    public double Radius
    {
      get { return this.radius; }
      set { this.radius = value; }
    }

    private string imageNr;
    public string ImageNr
    {
      get { return this.imageNr; }
      set { this.imageNr = value; }
    }

    private string title;
    public string Title
    {
      get { return this.title; }
      set { this.title = value; }
    }

    private string titleE;
    public string TitleE
    {
      get { return this.titleE; }
      set { this.titleE = value; }
    }

    private string url;
    public string Url
    {
      get { return this.url; }
      set { this.url = value; }
    }

    /// <summary>
    /// Reads attributes by local name and sets only the properties whose attributes are present, so
    /// the others keep their current values; unknown names are skipped. A number that fails to
    /// parse becomes 0, because TryParse outputs zero on failure; for example X="abc" gives PosX 0.
    /// </summary>
    public void Load(XElement pointElement)
    {
      IEnumerable<XAttribute> attributes = pointElement.Attributes();
      foreach (XAttribute item in attributes)
      {
        switch (item.Name.LocalName)
        {
          case "X":
            Double value;
            Double.TryParse(item.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            this.PosX = value;
            break;
          case "Y":
            Double.TryParse(item.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            this.PosY = value;
            break;
          case "R":
            Double.TryParse(item.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            this.Radius = value;
            break;
          case "Color":
            int colValue;
            Int32.TryParse(item.Value, out colValue);
            this.ObjColor = colValue;
            break;
          case "Group":
            Int32.TryParse(item.Value, out colValue);
            this.Group = colValue;
            break;
          case "ImageNr":
            this.ImageNr = item.Value;
            break;
          case "Title":
            this.Title = item.Value;
            break;
          case "TitleE":
            this.TitleE = item.Value;
            break;
          case "URL":
            this.Url = item.Value;
            break;
          // The codes 1 to 3 match the numeric values of SymbolType; any other code leaves Symbol
          // unchanged.
          case "S":
            switch (item.Value)
            {
              case "1":
                this.Symbol = SymbolType.Circle;
                break;
              case "2":
                this.Symbol = SymbolType.Diamond;
                break;
              case "3":
                this.Symbol = SymbolType.Square;
                break;
            }
            break;
        }
      }
    }

    public override XElement Store()
    {
      XElement resultNode = new XElement("Point");

      // Positions are written with the invariant culture, so the decimal separator is a period on
      // every machine; Load parses them the same way.
      XAttribute attribute = new XAttribute("X", PosX.ToString(CultureInfo.InvariantCulture));
      resultNode.Add(attribute);

      attribute = new XAttribute("Y", PosY.ToString(CultureInfo.InvariantCulture));
      resultNode.Add(attribute);

      attribute = new XAttribute("R", Radius.ToString(CultureInfo.InvariantCulture));
      resultNode.Add(attribute);

      attribute = new XAttribute("Color", ObjColor.ToString());
      resultNode.Add(attribute);

      // ImageNr is always written, unlike the title and link attributes, which are left out when
      // empty; a point without one, such as a link to a web page, writes it empty.
      attribute = new XAttribute("ImageNr", ImageNr ?? string.Empty);
      resultNode.Add(attribute);

      if (!string.IsNullOrEmpty(Title))
      {
        attribute = new XAttribute("Title", Title);
        resultNode.Add(attribute);
      }

      if (!string.IsNullOrEmpty(TitleE))
      {
        attribute = new XAttribute("TitleE", TitleE);
        resultNode.Add(attribute);
      }

      // Group is left out when it equals 1. On reload, an absent Group leaves the property at
      // whatever value it already holds.
      if (!(this.Group == 1))
      {
        attribute = new XAttribute("Group", Group.ToString());
        resultNode.Add(attribute);
      }

      if (!string.IsNullOrEmpty(Url))
      {
        attribute = new XAttribute("URL", Url);
        resultNode.Add(attribute);
      }

      // Circle is not written. Load leaves Symbol unchanged when S is absent, so a newly
      // constructed point reads back as Circle from its initializer.
      if (this.Symbol != SymbolType.Circle)
      {
        switch (this.Symbol)
        {
          case SymbolType.Diamond:
            attribute = new XAttribute("S", "2");
            break;
          case SymbolType.Square:
            attribute = new XAttribute("S", "3");
            break;
        }
        resultNode.Add(attribute);
      }

      return resultNode;
    }

    /// <summary>
    /// The hit area is a square of side 2 × Radius centred on the position, with its edges
    /// included, not a circle. With centre (10,10) and Radius 5, cursor (14,14) hits, although it
    /// lies about 5.66 from the centre.
    /// </summary>
    public override bool IsCursorOnObject(double cursorX, double cursorY)
    {
      if (
        cursorX >= this.PosX - this.Radius 
        && cursorX <= this.PosX + this.Radius 
        && cursorY >= this.PosY - this.Radius
        && cursorY <= this.PosY + this.Radius)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public override void MoveDelta(double deltaX, double deltaY)
    {
      this.PosX += deltaX;
      this.PosY += deltaY;
    }

    /// <summary>
    /// Returns TitleE only when the language is English and TitleE is not empty. Otherwise it
    /// returns Title, which is null for a point that was never given one.
    /// </summary>
    public override string ToString()
    {
      if (this.GuiLanguage == GuiLanguage.English && !string.IsNullOrEmpty(this.TitleE))
      {
        return this.TitleE;
      }

      return this.Title;
    }
  }
}
