/*
 * Holds an image scroller's settings and data collections and fills them from XML strings.
 * LoadData reads the root's image attributes and its Objects section. LoadDataBase adds start
 * points, panoramas and categories, and LoadLocations adds named locations with their image lists.
 * Each loader parses the whole string first, so text that is not well-formed XML throws before any
 * collection is changed. SetDisplayOptions turns a string of letters into the display and logging
 * flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GraphicObjects;
using ImageScroller;
using PanoControlsBaseData;
using System.Xml;
using System.Xml.Linq;

namespace ScrollOffsetBinding
{
    /// <summary>
    /// Structures the data as it is loaded from file and remains as it is fetched from the file. The former is then added to with runtime only data
    /// </summary>
    public class ImageScrollerModel
    {
        /// <summary>
        /// Creates every collection and settings object up front, so the getters return usable
        /// empty instances before any load call; only a setter given null can make them null.
        /// </summary>
        public ImageScrollerModel()
        {
            objectList = new GraphicObjectsList();
            baseSettings = new BaseSettings();
            imageData = new ImageData();
            startPoints = new List<StartPoint>();
            panoList = new DataPanoList();
            selPanoSettings = new SelPanoSettings();
            locationSearchSettings = new LocationSearchSettings();
            dataCats = new DataCats();
            locationList = new DataLocationList();
        }

        private GraphicObjectsList objectList;
        private BaseSettings baseSettings;

        /// <summary>
        /// All false until SetDisplayOptions or a setter changes them.
        /// </summary>
        private bool displayText;
        private bool displayPoint;
        private bool displayLine;
        private bool displayStartPoint;

        private ImageData imageData;

        private List<StartPoint> startPoints;

        private DataPanoList panoList;

        private SelPanoSettings selPanoSettings;
        private LocationSearchSettings locationSearchSettings;

        private DataCats dataCats;

        /// <summary>
        /// Set by the letter A in SetDisplayOptions.
        /// </summary>
        private bool loggingOn;

        private DataLocationList locationList;

        public GraphicObjectsList ObjectList
        {
            get { return objectList; }
            set { objectList = value; }
        }
        public BaseSettings BaseSettings
        {
            get { return baseSettings; }
            set { baseSettings = value; }
        }

        public bool DisplayText
        {
            get { return displayText; }
            set { displayText = value; }
        }

        public bool DisplayPoint
        {
            get { return displayPoint; }
            set { displayPoint = value; }
        }
        public bool DisplayLine
        {
            get { return displayLine; }
            set { displayLine = value; }
        }
        public bool DisplayStartPoint
        {
            get { return displayStartPoint; }
            set { displayStartPoint = value; }
        }

        public ImageData ImageData
        {
            get { return imageData; }
            set { imageData = value; }
        }

        public List<StartPoint> StartPoints
        {
            get { return startPoints; }
            set { startPoints = value; }
        }

        public DataPanoList PanoList
        {
            get { return panoList; }
            set { panoList = value; }
        }

        public SelPanoSettings SelPanoSettings
        {
            get { return selPanoSettings; }
            set { selPanoSettings = value; }
        }

        public LocationSearchSettings LocationSearchSettings
        {
            get { return locationSearchSettings; }
            set { locationSearchSettings = value; }
        }

        public DataCats DataCats
        {
            get { return dataCats; }
            set { dataCats = value; }
        }
        public bool LoggingOn
        {
            get { return loggingOn; }
            set { loggingOn = value; }
        }

        /// <summary>
        /// There is no setter and the code never reassigns the field, so LoadLocations fills the
        /// same instance a caller already holds.
        /// </summary>
        public DataLocationList LocationList
        {
            get { return locationList; }
        }
        /// <summary>
        /// Each letter is matched case-sensitively, and every flag is rewritten on each call, so a
        /// missing letter turns its flag off. For example, "LT" turns line and text on and turns
        /// point, start point and logging off. A null string throws.
        /// </summary>
        public void SetDisplayOptions(string options)
        {
            displayLine = (options.IndexOf("L") >= 0);
            displayPoint = (options.IndexOf("P") >= 0);
            displayText = (options.IndexOf("T") >= 0);
            displayStartPoint = (options.IndexOf("S") >= 0);
            loggingOn = (options.IndexOf("A") >= 0);
        }

        /// <summary>
        /// Rebuilds the object list from an ImageScroller document. The list is cleared only after
        /// parsing succeeds. Image data is replaced only when the root is named ImageScroller,
        /// while the root's Objects children are read whatever the root's name.
        /// </summary>
        public void LoadData(string xmlAsString)
        {
            // Load the file into an XDocument.
            XDocument xDoc = XDocument.Parse(xmlAsString);
            // Iterate through all descendants of 
            // all child elements of the root element.
            objectList.Clear();
            // XDocument.Elements() yields just the root element, so the outer loop runs once.
            IEnumerable<XElement> nodes = from c in xDoc.Elements()
                                        select c;
            int valueInt;
            foreach (XElement node in nodes)
            {
                if (node.Name.LocalName == "ImageScroller")
                {
                    // A fresh ImageData means values from an earlier load are not carried over
                    // when this document omits an attribute.
                    imageData = new ImageData();
                    valueInt = 0;
                    IEnumerable<XAttribute> attributes = node.Attributes();
                    foreach (XAttribute attribute in attributes)
                    {
                        // Unknown attribute names are ignored, and matching uses the local name
                        // only, so any namespace on an attribute does not matter.
                        switch (attribute.Name.LocalName)
                        {
                            case "ID":
                                imageData.ImageId = attribute.Value;
                                break;
                            case "Title":
                                imageData.ImageTitle = attribute.Value;
                                break;
                            case "X":
                                // int.TryParse sets valueInt to 0 on failure, so a value that is not a
                                // number is stored as 0 rather than keeping an earlier attribute's
                                // value.
                                int.TryParse(attribute.Value, out valueInt);
                                imageData.ImageStartPosX = valueInt;
                                break;
                            case "A1":
                                int.TryParse(attribute.Value, out valueInt);
                                imageData.ImageAngleLeft = valueInt;
                                break;
                            case "A2":
                                int.TryParse(attribute.Value, out valueInt);
                                imageData.ImageAngleRight = valueInt;
                                break;
                            case "Width":
                                int.TryParse(attribute.Value, out valueInt);
                                imageData.ImageWidth = valueInt;
                                break;
                        }
                    }
                }
                // Reassigning nodes does not disturb the outer foreach, which keeps the enumerator
                // it started with; from here on, nodes means the root's direct children.
                nodes = from c2 in node.Elements()
                        select c2;

                foreach (XElement node2 in nodes)
                {
                    if (node2.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }
                    switch (node2.Name.LocalName)
                    {
                        case "Objects":
                            // The list is re-sorted right after each Objects element is loaded, so
                            // whenever one is present the list is left ordered by StringComparer.
                            objectList.Load(node2, GuiLanguage.English); 
                            objectList.Sort(new StringComparer());
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds start points, panoramas and categories from an ImageScrollerBase document. Unlike
        /// LoadData it clears nothing first, so calling it twice adds the start points a second
        /// time.
        /// </summary>
        public void LoadDataBase(string xmlAsString)
        {
            // Load the file into an XDocument.
            XDocument xDoc = XDocument.Parse(xmlAsString);
            // Iterate through all descendants of 
            // all child elements of the root element.
            IEnumerable<XElement> nodes = from c in xDoc.Elements()
                                        select c;
            IEnumerable<XElement> nodes2;
            foreach (XElement node in nodes)
            {
                // Any other root name adds nothing, though the category update and the pano sort
                // below still run.
                if (node.Name.LocalName == "ImageScrollerBase")
                {
                    nodes2 = from c2 in node.Elements()
                             select c2;
                    foreach (XElement node2 in nodes2)
                    {
                        if (node2.Name.LocalName == "StartPoints")
                        {
                            IEnumerable<XElement> nodes3 = from c3 in node2.Elements()
                                                        select c3;
                            foreach (XElement node3 in nodes3)
                            {
                                if (node3.NodeType == XmlNodeType.Comment)
                                {
                                    continue;
                                }
                                // Each child of StartPoints becomes one StartPoint, whatever its
                                // element name; the StartPoint reads its own element.
                                StartPoint sp = new StartPoint();
                                sp.Load(node3);
                                startPoints.Add(sp);
                            }
                        }
                        else if (node2.Name.LocalName == "Panos")
                        {
                            IEnumerable<XElement> nodes3 = from c3 in node2.Elements()
                                                           select c3;
                            foreach (XElement node3 in nodes3)
                            {
                                if (node3.NodeType == XmlNodeType.Comment)
                                {
                                    continue;
                                }
                                // Each child of Panos becomes one DataPano, whatever its element
                                // name, and is added to the list in document order before the
                                // final sort.
                                DataPano p = new DataPano();
                                p.Load(node3);
                                PanoList.Add(p);
                            }
                        }
                        else if (node2.Name.LocalName == "Cats")
                        {
                            dataCats.Load(node2);
                        }
                    }
                }
            }
            // This runs after all sections are read, so the first category reaches the panoramas
            // even when Cats comes after Panos in the XML. With no categories the step is skipped,
            // and dataCats[0] is never read.
            if (dataCats.Count > 0)
            {
                PanoList.UpdateCat1(dataCats[0]);
            }
            // The sort runs on every call, even when the document had no Panos section.
            PanoList.Sort(new PanoComparer());
        }
        /// <summary>
        /// Adds named locations from an ExternalLinks document. Each Loc child yields one
        /// DataLocation holding its Name attribute and the text of each Img child, in document
        /// order, and the list is sorted once at the end.
        /// </summary>
        public void LoadLocations(string xmlAsString)
        {
            // Load the file into an XDocument.
            XDocument xDoc = XDocument.Parse(xmlAsString);
            // Iterate through all descendants of 
            // all child elements of the root element.
            IEnumerable<XElement> nodes = from c in xDoc.Elements()
                                          select c;
            IEnumerable<XElement> nodes2;
            foreach (XElement node in nodes)
            {
                if (node.NodeType == XmlNodeType.Element &&
                    node.Name.LocalName == "ExternalLinks")
                {
                    nodes2 = from c2 in node.Elements()
                             select c2;
                    foreach (XElement node2 in nodes2)
                    {
                        if (node2.NodeType == XmlNodeType.Element &&
                            node2.Name.LocalName == "Loc")
                        {
                            DataLocation location = new DataLocation();
                            // Attributes - XML does not use the Language name space
                            IEnumerable<XAttribute> attributes = node2.Attributes();
                            foreach (XAttribute attribute in attributes)
                            {
                                switch (attribute.Name.LocalName)
                                {
                                    // A Loc without a Name attribute is still added, keeping
                                    // whatever Name a new DataLocation starts with.
                                    case "Name":
                                        location.Name = attribute.Value;
                                        break;
                                }
                            }
                            IEnumerable<XElement> nodes3 = from c3 in node2.Elements()
                                         select c3;

                            foreach (XElement node3 in nodes3)
                            {
                                if (node3.NodeType == XmlNodeType.Element &&
                                    node3.Name.LocalName == "Img")
                                {
                                    // XElement.Value joins all descendant text, so an Img with
                                    // nested markup contributes its combined text.
                                    location.Images.Add( node3.Value);
                                }
                            }
                            
                            LocationList.Add(location);

                        }
                    }
                }
            }
            // The list is sorted once, after all locations are added, rather than on each Add, and
            // this also runs when no ExternalLinks root was found.
            LocationList.Sort(new LocationComparer());
        }
    }
}
