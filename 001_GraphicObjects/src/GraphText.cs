/*
 * Represents a text label with a position, horizontal alignment, direction and three flags, and
 * converts it to and from a Text XML element. Load sets the properties from the recognised
 * attributes and throws only on an unknown HAlign value. Store writes the properties back and
 * omits alignment, direction and flags that equal their defaults, which are the constructor's
 * Center and the field initializers. IsCursorOnObject tests a fixed box around the position,
 * MoveDelta shifts it, and ToString flattens line breaks for display on one line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace GraphicObjects
{
  public class GraphText : GraphBase
  {
    /// <summary>
    /// Without this line the enum default would be Left. Store omits HAlign for Center, so an
    /// element without HAlign reloads as centred only because of this assignment.
    /// </summary>
    public GraphText()
    {
      this.ObjType = GraphicObjectType.Text;
      this.HorizontalAlign = HorizontalTextAlign.Center;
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

    private string text;
    public string Text
    {
      get { return this.text; }
      set { this.text = value; }
    }

    public enum HorizontalTextAlign
    {
      Left, Center, Right
    }

    private HorizontalTextAlign horizontalAlign;
    public HorizontalTextAlign HorizontalAlign
    {
      get { return this.horizontalAlign; }
      set { this.horizontalAlign = value; }
    }

    /// <summary>
    /// 90 is the default direction, and Store writes D only for other values.
    /// </summary>
    private int direction = 90;
    public int Direction
    {
      get { return direction; }
      set { direction = value; }
    }

    /// <summary>
    /// The three flags start as true. Store writes them only as "false", so an element without them
    /// reloads as true.
    /// </summary>
    private bool useCrLf = true;
    public bool UseCrLf
    {
      get { return useCrLf; }
      set { useCrLf = value; }
    }

    private bool print = true;
    public bool Print
    {
      get { return print; }
      set { print = value; }
    }

    private bool useForIndex = true;
    public bool UseForIndex
    {
      get { return this.useForIndex; }
      set { this.useForIndex = value; }
    }

    /// <summary>
    /// Absent attributes leave properties at their current values, and unknown attribute names are
    /// skipped. An X or Y that fails to parse becomes 0.
    /// </summary>
    public void Load(XElement textElement)
    {
      IEnumerable<XAttribute> attributes = textElement.Attributes();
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
          case "Text":
            this.Text = item.Value;
            break;
          case "Color":
            Int32 colValue;
            Int32.TryParse(item.Value, out colValue);
            this.ObjColor = colValue;
            break;
          case "HAlign":
            switch (item.Value)
            {
              case "Left":
                this.HorizontalAlign = HorizontalTextAlign.Left;
                break;
              case "Center":
                this.HorizontalAlign = HorizontalTextAlign.Center;
                break;
              case "Right":
                this.HorizontalAlign = HorizontalTextAlign.Right;
                break;
              default:
                // An unrecognised alignment text aborts the whole load, and the values are
                // case-sensitive, so "left" throws.
                throw new Exception("Unknown horizontal text alignment. " + item.Value);
            }
            break;
          case "D": // Direction
            Int32 directionValue = 90;
            Int32.TryParse(item.Value, out directionValue);
            this.Direction = directionValue;
            break;
          // Only the exact text "true" gives true, so "True" or "1" reads as false.
          case "CrLf":
            this.UseCrLf = item.Value == "true";
            break;
          case "P":
            this.Print = item.Value == "true";
            break;
          case "I":
            this.UseForIndex = item.Value == "true";
            break;
        }
      }
    }

    public override XElement Store()
    {
      XElement resultNode = new XElement("Text");

      XAttribute attribute = new XAttribute("X", this.PosX.ToString(CultureInfo.InvariantCulture));
      resultNode.Add(attribute);

      attribute = new XAttribute("Y", this.PosY.ToString(CultureInfo.InvariantCulture));
      resultNode.Add(attribute);

      attribute = new XAttribute("Text", this.Text);
      resultNode.Add(attribute);

      // VAlign is always written as Bottom. Load has no case for it, so it maps to no property
      // when the element is read back.
      attribute = new XAttribute("VAlign", "Bottom");
      resultNode.Add(attribute);

      attribute = new XAttribute("Color", this.ObjColor.ToString());
      resultNode.Add(attribute);

      // Center maps to no text, which leaves alignText empty so that HAlign is omitted; Load then
      // keeps the constructor's Center.
      string alignText = string.Empty;
      switch (this.HorizontalAlign)
      {
        case HorizontalTextAlign.Left:
          alignText = "Left";
          break;
        case HorizontalTextAlign.Right:
          alignText = "Right";
          break;
      }
      if (!string.IsNullOrEmpty(alignText))
      {
        attribute = new XAttribute("HAlign", alignText);
        resultNode.Add(attribute);
      }

      if (this.Direction != 90)
      {
        attribute = new XAttribute("D", this.Direction.ToString());
        resultNode.Add(attribute);
      }

      if (!this.UseCrLf)
      {
        attribute = new XAttribute("CrLf", "false");
        resultNode.Add(attribute);
      }

      if (!this.Print)
      {
        attribute = new XAttribute("P", "false");
        resultNode.Add(attribute);
      }

      if (!this.UseForIndex)
      {
        attribute = new XAttribute("I", "false");
        resultNode.Add(attribute);
      }

      return resultNode;
    }

    /// <summary>
    /// The hit box is fixed at 10 units either side horizontally and 4 units vertically, regardless
    /// of text length or alignment. A label at (100,50) is hit anywhere from (90,46) to (110,54),
    /// edges included.
    /// </summary>
    public override bool IsCursorOnObject(double posX, double posY)
    {
      double precision = 10;
      double height = 4;
      if (this.PosX - precision <= posX && this.PosX + precision >= posX 
        && this.PosY - height <= posY && this.PosY + height >= posY)
      {
        return true;
      }
      return false;
    }

    public override void MoveDelta(double deltaX, double deltaY)
    {
      this.PosX += deltaX;
      this.PosY += deltaY;
    }

    /// <summary>
    /// Replaces each CR LF pair with a comma and a space, so "Line1\r\nLine2" displays as "Line1,
    /// Line2". A lone \n is left as it is.
    /// </summary>
    public override string ToString()
    {
      return this.Text.Replace("\r\n", ", ");
    }
  }
}
