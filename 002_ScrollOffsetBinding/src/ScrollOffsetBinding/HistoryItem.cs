/*
 * One history entry: an image number, a scroller position and a title. It serializes to
 * '$'-separated fields that begin with a format version, and it parses the same layout back.
 */
using System;

namespace ScrollOffsetBinding
{    
    public class HistoryItem
    {
        private const int versionFormat = 1;
        private const char delimiter = '$';

        private string imageNr;
        private double scrollerPos;
        private string title;
        
        public HistoryItem(string imageNameCtor)
        {
            this.ImageNr = imageNameCtor;
            // Cuts the name at the first ".jpg", so "pic12.jpg" becomes "pic12". The match is
            // case-sensitive, and a name without ".jpg" is kept whole.
            int pos = this.ImageNr.IndexOf(".jpg");
            if (pos >=0)
            {
                this.ImageNr = this.ImageNr.Substring(0, pos);
            }

            this.ScrollerPos = 0;
            this.Title = string.Empty;
        }
        
        public string ImageNr
        {
            set { this.imageNr = value; }
            get { return this.imageNr; }
        }

        public double ScrollerPos
        {
            set { this.scrollerPos = value; }
            get { return this.scrollerPos; }
        }                

        public string Title
        {
            set { this.title = value; }
            get { return this.title; }
        }
        
        /// <summary>
        /// Writes the version, the image number twice, the position and the title, each followed by
        /// '$'. For example: "1$pic12$pic12$120.5$Tour$".
        /// </summary>
        public string GetAsString()
        {          
            string historyItemString = string.Empty;

            // access version
            historyItemString = versionFormat.ToString() + delimiter;
            
            // imageNr
            historyItemString = historyItemString + this.ImageNr + delimiter;           
            
            // imageNr
            historyItemString = historyItemString + this.ImageNr + delimiter;

            // scrollPos
            historyItemString = historyItemString + this.ScrollerPos.ToString() + delimiter;

            // title
            historyItemString = historyItemString + this.Title + delimiter;

            return historyItemString;            
        }

        /// <summary>
        /// Reads fields 1, 3 and 4, so the duplicate image number in field 2 is ignored. A string
        /// with fewer than five fields throws IndexOutOfRangeException. The position uses the
        /// current culture both when written and when parsed, and if parsing fails it falls back to
        /// 0.
        /// </summary>
        public void SetFromString(string historyItemString)
        {
            // split settings into single items
            string[] historyParam = historyItemString.Split(delimiter);

            // item 0 - only version
            
            // imageNr
            this.ImageNr = historyParam[1];

            // scrollPos
            double dVal = 0;
            double.TryParse(historyParam[3], out dVal);
            this.ScrollerPos = dVal;
            
            // title
            this.Title = historyParam[4];
        }

        /// <summary>
        /// The title is the display text, for example when the item is shown in a list.
        /// </summary>
        public override string ToString()
        {
            return this.Title;
        }
    }
}
