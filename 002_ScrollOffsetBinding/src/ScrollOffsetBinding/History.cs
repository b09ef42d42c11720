/*
 * Keeps a back/forward list of HistoryItem entries with a cursor, CurrentItemIndex. Adding an
 * entry while the cursor is not at the end drops every entry after the cursor. GetAsString joins a
 * format version and each item's own string with '#'. SetFromString parses that string back and
 * skips entries that fail to parse or have no image number. It leaves CurrentItemIndex unchanged,
 * so the caller sets the cursor after restoring.
 */
using System;
using System.Collections.Generic;

namespace ScrollOffsetBinding
{
    // collection of history items
    public class History : List<HistoryItem>
    {
        public int CurrentItemIndex
        {
            set { this.currentItemIndex = value; }
            get { return this.currentItemIndex; }
        }

        /// <summary>
        /// -1 means there is no current entry, which is the state of an empty list.
        /// </summary>
        private int currentItemIndex = -1;
        private const int versionFormat = 1;
        private const char delimiter = '#';

        public History()
        {

        }

        // add history item
        public void AddItem(HistoryItem newHistoryItem)
        {
            // new history
            if (this.Count == 0)
            {
                this.Add(newHistoryItem);
                this.CurrentItemIndex = 0;

                return;
            }

            // current history item is last history item            
            if (this.Count - 1 == this.CurrentItemIndex)
            {
                this.Add(newHistoryItem);
                this.CurrentItemIndex = this.Count - 1;

                return;
            }
            
            // current history item is not last history item -> delete items in list after current history item
            if (this.Count - 1 > this.CurrentItemIndex)
            {
                // With 5 entries and the cursor at 1, RemoveRange(2, 3) leaves 2 entries. The new
                // item then becomes entry 2 and the cursor moves to it.
                this.RemoveRange(this.CurrentItemIndex + 1, this.Count - this.CurrentItemIndex - 1);
            }
            this.Add(newHistoryItem);
            this.CurrentItemIndex = this.Count - 1;
        }

        public bool HasNextItem()
        {            
            // With an empty list and the cursor at -1 this gives 0 > 0, which is false.
            return (this.Count > this.CurrentItemIndex + 1);
        }

        public bool HasPrevItem()
        {
            // True only when the cursor is past the first entry. The Count check is always true
            // for a list.
            return (this.Count >= 0 && this.CurrentItemIndex > 0);
        }

        public void UpdateScrollPos(double scrollPos)
        {
            // Ignores the call when there is no valid current entry, so an empty history is left
            // untouched.
            if (this.CurrentItemIndex >= 0 && this.Count > this.CurrentItemIndex)
            {
                this[this.CurrentItemIndex].ScrollerPos = scrollPos;
            }
        }

        /// <summary>
        /// The version is followed by '#', and every item adds another '#' in front of itself,
        /// because the string is never empty at that point. Two items A and B give "1##A#B", so the
        /// parser meets an empty field after the version.
        /// </summary>
        public string GetAsString()
        {
            string historyString = string.Empty;

            // access version
            historyString = History.versionFormat.ToString() + History.delimiter;

            foreach (HistoryItem currHistoryItem in this)
            {
                if (!string.IsNullOrEmpty(historyString))
                {
                    historyString = historyString + History.delimiter;
                }
                
                historyString += currHistoryItem.GetAsString();
            }

            return historyString;
        }

        public void SetFromString(string historyString)
        {
            // split settings into single items
            string[] historyItemStrings = historyString.Split(delimiter);

            this.Clear();

            // item 0 - only version

            // iterate through settings and restor them
            for (int i = 1; i < historyItemStrings.Length; i++)
            {
                // restore single access and parse ignore errors
                try
                {                    
                    HistoryItem setHistory = new HistoryItem(string.Empty);                    
                    setHistory.SetFromString(historyItemStrings[i]);

                    // Entries with an empty image number are discarded instead of being added.
                    if (!string.IsNullOrEmpty(setHistory.ImageNr))
                    {
                        this.Add(setHistory);
                    }
                    else
                    {
                        setHistory = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
