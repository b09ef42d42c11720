/*
 * Reads every StringLibrary resource the pages use and checks that each has visible text and that
 * the two link strings are well-formed absolute URIs.
 */
using System;
using ScrollOffsetBinding.Resources;
using Xunit;

namespace ImageScroller.Tests
{
    public class StringLibraryTests
    {
        [Fact]
        public void EveryStringThePagesRead_HasText()
        {
            // Only the properties listed here are checked, so a new string that the pages read is
            // covered only once it is added to this array.
            string[] texts =
            {
                StringLibrary.AboutControl, StringLibrary.AboutHelpUrl, StringLibrary.AboutPhotgrapherTxt,
                StringLibrary.AboutPhotgrapherUrl, StringLibrary.AboutPhotographer, StringLibrary.DelFavoriteTitle,
                StringLibrary.MainAddFavorite, StringLibrary.MainEditFavorites, StringLibrary.MainFavoriteAdded,
                StringLibrary.MainMyFavorites, StringLibrary.MainSelectHotspot, StringLibrary.MainSelectSummit,
                StringLibrary.MainStartPoint, StringLibrary.MapWindowTitle, StringLibrary.SelLocationTitle,
                StringLibrary.SelPanoAllRegions, StringLibrary.SelPanoColumnCat1, StringLibrary.SelPanoColumnHeight,
                StringLibrary.SelPanoColumnLocation, StringLibrary.SelPanoColumnOnlineDate, StringLibrary.SelPanoCount,
                StringLibrary.SelPanoMessage1, StringLibrary.SelPanoTitle, StringLibrary.ZenroViaUrl,
            };

            // IsNullOrWhiteSpace rejects null, empty and blank-only values alike, so a resource
            // whose value is left empty fails here.
            Assert.All(texts, text => Assert.False(string.IsNullOrWhiteSpace(text)));
            // UriKind.Absolute requires a scheme, so a relative value such as help.html would
            // fail.
            Assert.True(Uri.IsWellFormedUriString(StringLibrary.AboutHelpUrl, UriKind.Absolute));
            Assert.True(Uri.IsWellFormedUriString(StringLibrary.AboutPhotgrapherUrl, UriKind.Absolute));
        }
    }
}
