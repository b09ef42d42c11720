/*
 * Holds one start point read from an XML element: Load copies the Title and ImageNr attributes
 * into string properties, and ToString returns the title. Both values stay null until Load finds
 * the matching attribute.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace ImageScroller
{
    public class StartPoint
    {
        private string title;
        private string imageNr;

        #region Public members
        public string Title
        {
            set { title = value; }
            get { return title; }
        }

        public string ImageNr
        {
            set { imageNr = value; }
            get { return imageNr; }
        }
        #endregion

        public void Load(XElement startPointElement)
        {
            IEnumerable<XAttribute> attributes = startPointElement.Attributes();
            foreach (XAttribute attribute in attributes)
            {
                // Only the local name is matched, so a namespace is ignored; other attributes are
                // skipped, and if two attributes share a local name the last one wins.
                switch (attribute.Name.LocalName)
                {
                    case "Title":
                        this.Title = attribute.Value;
                        break;
                    case "ImageNr":
                        this.ImageNr = attribute.Value;
                        break;
                }
            }
        }

        public override string ToString()
        {
            return Title;
        }

    }
}
