/*
 * Builds a category tree from XML. DataCats.Load turns each "Cat" child into a DataCat. Each
 * DataCat reads its "Nr" and "Name" attributes, turns each "Item" child into a DataCatItem, and
 * then links every item to the item whose Nr equals its Parent. IsMemberOf and GetItem search a
 * category's flat item list, and ToString uses the resolved parent to build display text. The file
 * also holds a plain location record with a name and image list, a comparer that orders locations
 * by name, and an empty list type for them.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace PanoControlsBaseData
{
    public class DataCat
    {
        private int nr;
        private string name;
        private List<DataCatItem> items;
        
        public DataCat()
		{
            this.items = new List<DataCatItem>();
		}

        public int Nr
        {
            get { return nr; }
            set { nr = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<DataCatItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// Attributes other than "Nr" and "Name" are ignored, and a "Nr" that does not parse as an
        /// int leaves the previous value. Items are appended to the existing list and not replaced,
        /// so loading twice into one instance holds both sets.
        /// </summary>
        public void Load(XElement rootElement)
        {
            // attributes
            IEnumerable<XAttribute> catAttributes = rootElement.Attributes();
            int valueInt = 0;
            foreach (XAttribute attr in catAttributes)
            {
                switch (attr.Name.LocalName)
                {
                    case "Nr":
                        if (!int.TryParse(attr.Value, out valueInt))
                        {
                            break;
                        }

                        this.Nr = valueInt;

                        break;
                    case "Name":
                        this.Name = attr.Value;

                        break;
                }
            }

            // element - Item
            IEnumerable<XElement> elements = rootElement.Elements();
            string elementName;
            foreach (XElement currElement in elements)
            {
                if (currElement.NodeType != System.Xml.XmlNodeType.Comment)
                {
                    elementName = currElement.Name.LocalName;
                    switch (elementName)
                    {
                        case "Item":
                            DataCatItem item = new DataCatItem();
                            item.Load(currElement);
                            this.items.Add(item);
                            break;
                    }
                }
            }

            // The parent link is resolved only after all items are loaded, so a child may appear
            // in the XML before its parent. If several items share a Nr, the last one in the list
            // wins. An item whose Parent matches no Nr, such as the default -1, keeps a null
            // ParentItem.
            foreach (DataCatItem currCatItem in this.Items)
            {
                foreach (DataCatItem currCatItem2 in this.Items)
                {
                    if (currCatItem.Parent == currCatItem2.Nr)
                    {
                        currCatItem.ParentItem = currCatItem2;
                    }
                }
            }
        }
       
        // iterates through all the items of the category and checks if catNrSelectedItem is child of baseItem
        public bool IsMemberOf(DataCatItem baseItem, int catNrSelectedItem)
        {
            if (catNrSelectedItem == baseItem.Nr)
            {
                return true;
            }

            foreach (DataCatItem currCatItem in this.Items)
            {
                if (currCatItem.Parent == baseItem.Nr && currCatItem.Nr == catNrSelectedItem)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Linear search that returns the first item with a matching Nr, or null when none matches.
        /// </summary>
        public DataCatItem GetItem(int catItemId)
        {
            foreach (DataCatItem currItem in this.Items)
            {
                if (currItem.Nr == catItemId)
                {
                    return currItem;
                }
            }

            return null;
        }
    }

    public class DataCatItem
    {
        private int nr;
        private string name;
        private int level;
        private int sortId;
        /// <summary>
        /// -1 marks "no parent" when the XML has no Parent attribute, so ParentItem stays null
        /// unless some item has Nr -1.
        /// </summary>
        private int parent = -1;
        private DataCatItem parentItem;

        public int Nr
        {
            get { return nr; }
            set { nr = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Level
        {
            get { return level; }
            set { level = value; }
        }
        
        public int SortId
        {
            get { return sortId; }
            set { sortId = value; }
        }

        public int Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public DataCatItem ParentItem
        {
            get { return this.parentItem; }
            set { this.parentItem = value; }
        }

        /// <summary>
        /// Missing or non-numeric attributes keep the defaults: Level 0, SortId 0 and Parent -1.
        /// Unknown attribute names are ignored.
        /// </summary>
        public void Load(XElement rootElement)
        {
            int valueInt = 0;
            IEnumerable<XAttribute> catAttributes = rootElement.Attributes();
            foreach (XAttribute attr in catAttributes)
            {
                switch (attr.Name.LocalName)
                {
                    case "Nr":
                        if (!int.TryParse(attr.Value, out valueInt))
                        {
                            break;
                        }

                        this.Nr = valueInt;

                        break;
                    case "Name":
                        this.Name = attr.Value;

                        break;
                    case "Level":
                        if (!int.TryParse(attr.Value, out valueInt))
                        {
                            break;
                        }

                        this.Level = valueInt;

                        break;
                    case "SortId":
                        if (!int.TryParse(attr.Value, out valueInt))
                        {
                            break;
                        }

                        this.SortId = valueInt;

                        break;
                    case "Parent":
                        if (int.TryParse(attr.Value, out valueInt))
                        {
                            this.Parent = valueInt;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Produces display text from the linked parent. A root item with Level 1 "North" gives
        /// "North", a root item with another level gives "- North", and a child "Lake" under
        /// "North" gives "North - Lake".
        /// </summary>
        public override string ToString()
        {
            if (this.parentItem == null)
            {
                if (this.Level == 1)
                {                    
                    return this.Name;
                }
                else
                {
                    return "- " + this.Name;
                }
            }
            else
            {
                return this.parentItem.Name + " - " + this.Name;
            }
        }        
    }

    public class DataCats : List<DataCat>
	{
    	/// <summary>
    	/// Only "Cat" elements create categories, and they are appended in document order, so index
    	/// 0 is the first "Cat" in the XML.
    	/// </summary>
    	public void Load(XElement rootElement)
        {
            DataCat currDataCat;

            // element - cat
            IEnumerable<XElement> elements = rootElement.Elements();
            string elementName;
            foreach (XElement currElement in elements)
            {
                if (currElement.NodeType != System.Xml.XmlNodeType.Comment)
                {
                    elementName = currElement.Name.LocalName;
                    switch (elementName)
                    {
                        case "Cat":
                            currDataCat = new DataCat();
                            currDataCat.Load(currElement);
                            this.Add(currDataCat);
                            break;
                    }
                }
            }
        }
	}
    
    public class DataLocation
    {
        public string Name { get; set; }

        public List<string> Images
        {
            get { return this.images; }
        }

        private List<string> images = new List<string>();
    }

    public class LocationComparer : IComparer<DataLocation>
    {
        /// <summary>
        /// Culture-sensitive comparison, in which a null Name sorts before any non-null Name.
        /// </summary>
        public int Compare(DataLocation x, DataLocation y)
        {           
            return string.Compare(x.Name, y.Name);
        }
    }
    
    public class DataLocationList : List<PanoControlsBaseData.DataLocation>
    {
    }
}
