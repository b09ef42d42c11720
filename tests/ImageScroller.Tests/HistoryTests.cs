/*
 * Checks History both as a back-and-forward list of visited panoramas and as a favourites list
 * that is saved to a string and restored from it.
 */
using System.Linq;
using ScrollOffsetBinding;
using Xunit;

namespace ImageScroller.Tests
{
    public class HistoryTests
    {
        [Fact]
        public void AddItem_AfterGoingBack_DropsTheForwardPart()
        {
            // After three visits the current index is on the last item, so there is a previous
            // item but no next one.
            var history = new History();
            Assert.False(history.HasPrevItem());
            history.AddItem(new HistoryItem("1001"));
            history.AddItem(new HistoryItem("1002"));
            history.AddItem(new HistoryItem("1003"));
            Assert.True(history.HasPrevItem());
            Assert.False(history.HasNextItem());

            // Back twice, as the page's back button does it.
            history.CurrentItemIndex = 0;
            Assert.False(history.HasPrevItem());
            Assert.True(history.HasNextItem());
            // UpdateScrollPos stores the position in the item at the current index, here the
            // first.
            history.UpdateScrollPos(250);

            // Adding while not at the end drops 1002 and the old 1003, appends the new item and
            // makes it current; the new item starts at scroll position 0.
            history.AddItem(new HistoryItem("1003"));

            Assert.Equal(new[] { "1001", "1003" }, history.Select(i => i.ImageNr));
            Assert.Equal(1, history.CurrentItemIndex);
            Assert.Equal(250, history[0].ScrollerPos);
            Assert.Equal(0, history[1].ScrollerPos);
        }

        [Fact]
        public void Favourites_KeptAsString_ComeBackWithNumbersPositionsAndTitles()
        {
            var favourites = new History();
            favourites.Add(new HistoryItem("1001.jpg") { ScrollerPos = 412.5, Title = "Summit View" });
            favourites.Add(new HistoryItem("1003") { ScrollerPos = 0, Title = "Forest Pass" });

            var restored = new History();
            // GetAsString and SetFromString keep the number, the scroll position and the title;
            // the .jpg given with the first number does not come back, and ToString returns the
            // title.
            restored.SetFromString(favourites.GetAsString());

            Assert.Equal(new[] { "1001", "1003" }, restored.Select(i => i.ImageNr));
            Assert.Equal(new[] { 412.5, 0 }, restored.Select(i => i.ScrollerPos));
            Assert.Equal(new[] { "Summit View", "Forest Pass" }, restored.Select(i => i.ToString()));

            // Restoring from an empty history's string replaces the two items already there and
            // leaves none.
            restored.SetFromString(new History().GetAsString());
            Assert.Empty(restored);
        }
    }
}
