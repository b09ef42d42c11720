/*
 * Describes one panorama and fills it from an XML element. The constructor sets defaults, then
 * Load overwrites a field for each attribute it recognises, and any attribute that is missing
 * leaves its default in place. Numbers and the date are read with TryParse, so malformed text
 * never throws, but it can replace the default, as noted at each case.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

namespace PanoControlsBaseData
{
    public class DataPano
    {
        private string panoNr;
        private string title;
        private DateTime date;
        private int height;
        private bool newPano;
        private int cat1;
        private int cat2;
        private string cat1Name;
        private double longitude;
        private double latitude;

        /// <summary>
        /// Cat1 starts at 1, while Cat2, Height and the coordinates start at zero and Cat1Name
        /// stays null until DataPanoList.UpdateCat1 fills it.
        /// </summary>
        public DataPano()
        {
            panoNr = String.Empty;
            title = String.Empty;            
            newPano = false;
            date = new DateTime(2010, 11, 1);
            cat1 = 1;
        }

        #region Public members
        public string PanoNr
        {
            set { panoNr = value; }
            get { return panoNr; }
        }

        public string Title
        {
            set { title = value; }
            get { return title; }
        }

        public DateTime Date
        {
            set { date = value; }
            get { return date; }
        }

        public int Height
        {
            set { height = value; }
            get { return height; }
        }

        public bool NewPano
        {
            set { newPano = value; }
            get { return newPano; }
        }

        public int Cat1
        {
            set { cat1 = value; }
            get { return cat1; }
        }

        public int Cat2
        {
            set { cat2 = value; }
            get { return cat2; }
        }

        public string Cat1Name
        {
            set { cat1Name = value; }
            get { return cat1Name; }
        }

        public double Longitude
        {
            set { longitude = value; }
            get { return longitude; }
        }

        public double Latitude
        {
            set { latitude = value; }
            get { return latitude; }
        }                      
        #endregion

        public void Load(XElement panoElement)
        {
            IEnumerable<XAttribute> attributes = panoElement.Attributes();
            foreach (XAttribute attribute in attributes)
            {
                switch (attribute.Name.LocalName)
                {
                    case "Nr":
                        // PanoNr is matched by exact string equality in DataPanoList.GetPano.
                        this.PanoNr = attribute.Value;
                        break;
                    case "Title":
                        this.Title = attribute.Value;
                        break;
                    case "Date":
                        // A failed parse has already written a default value into date, so date is
                        // reset to the same fallback the constructor uses.
                        if (DateTime.TryParse(attribute.Value, out date) == false)
                        {
                            date = new DateTime(2010, 11, 1);
                        }
                        break;
                    case "Cat1":
                        // A failed parse sets cat1 to 0, not back to the constructor's 1; for
                        // example Cat1="x" leaves Cat1 at 0.
                        int.TryParse(attribute.Value, out cat1);
                        break;
                    case "Cat2":
                        int.TryParse(attribute.Value, out cat2);
                        break;
                    case "New":
                        // Only the exact lowercase text true counts; "True" or "1" gives false.
                        this.newPano = (attribute.Value == "true");
                        break;
                    case "H":
                        int.TryParse(attribute.Value, out height);
                        break;
                    case "Lo":
                        // double.TryParse uses the current culture's number format; text it cannot
                        // read leaves longitude at 0, and the same holds for latitude below.
                        double.TryParse(attribute.Value, out longitude);
                        break;
                    case "La":
                        double.TryParse(attribute.Value, out latitude);
                        break;
                }
            }
        }
    }
}
