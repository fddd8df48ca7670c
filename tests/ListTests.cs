/*
 * Covers the watchlist, the type list and the emergency list by sending UI commands through the
 * Harness and reading the screen text and button components. Entries are added by typing a hex
 * into the watchlist input and pressing the add button. Before checks the order in which two
 * strings appear on the screen, and Fav fetches a watchlist button's component by its object name.
 * Saved lists are checked across Harness.Restart, and the saved watchlist shows on the screen as a
 * quoted string of entries, each ending in |.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Watchlist, type list, emergency list.
    public class ListTests
    {
        /// <summary>
        /// The commands the tests send most: the military-flag button, refresh, the watchlist panel
        /// button, add from input and the type list panel button.
        /// </summary>
        const string Civil = "UIController.AUXSetMilFlagButtonPress milFlagButtonImage", Refresh = "UIController.AUXRefreshButtonPressed",
            Watch = "UIController.WatchListAuxPanelButtonPress", Add = "UIController.AddToWatchlistFromHexInput watchlistAddFromInput",
            Types = "UIController.ShowTypeListPanelSwitch typeListPanelAuxButtonImage";

        static string Type(string hex) { return "UIController.watchlistAddFromInput = " + hex; }

        /// <summary>
        /// Passes only when first occurs no later than then; a missing first gives -1, and a
        /// missing then gives an upper bound of -1, so either fails the range.
        /// </summary>
        static void Before(string s, string first, string then) { Assert.InRange(s.IndexOf(first), 0, s.IndexOf(then)); }

        static FavAcButton Fav(string hex) { return GameObject.Find("favAcButton" + hex).GetComponent<FavAcButton>(); }

        // Traffic around the Duluth entry of the test world: two CRJ9 and one A321.
        static string Duluth(Harness h, params string[] more)
        {
            // Moves home to the Duluth entry and refreshes the traffic there, then runs the
            // caller's commands and returns their screen.
            h.Do("UIController.uiSearchLocInputField = Duluth", "GameController.UpdateNewLocationFromInput", Civil, Refresh);
            return h.Do(more);
        }

        [Fact]
        public void WatchlistPanel_LiveEntriesFirstAndColoured_OfflineGrey()
        {
            using var h = new Harness();
            // abcdef matches no traffic while a00001 does; after the refresh the live entry is
            // listed first with white text and a green pulse, and the offline one is grey.
            string s = h.Do(Civil, Watch, Type("abcdef"), Add, Type("a00001"), Add, Refresh);
            Before(s, "favAcButtona00001: a00001 : SWA100", "favAcButtonabcdef: abcdef : ");
            Assert.Equal(Color.white, Fav("a00001").buttonText.color);
            Assert.Equal(Color.green, Fav("a00001").pulseIcon.color);
            Assert.Equal(Color.grey, Fav("abcdef").buttonText.color);
            // Pressing the panel button again closes the panel.
            Assert.DoesNotContain("favAcButton", h.Do(Watch));
        }

        [Fact]
        public void AddFromInput_AddsClearsShowsAndKeepsTheHexAfterRestart()
        {
            using var h = new Harness();
            // An upper-case hex is stored in lower case, and the input is cleared after the add.
            string s = h.Do(Watch, Type("A00003"), Add);
            Assert.Contains("status: [ Hex code [a00003] added to Watchlist ]", s);
            Assert.Contains("watchlistAddFromInput: []", s);
            Assert.Contains("favAcButtona00003: a00003:", s);
            h.Restart();
            Assert.Contains("favAcButtona00003: a00003 : ", h.Player.Show());
        }

        [Fact]
        public void AddFromInput_EmptyOrDuplicateHexAddsNothing()
        {
            using var h = new Harness();
            Assert.Contains("status: [ Enter a hex code to add to the Watchlist ]", h.Do(Watch, Add));
            // The second add of the same hex is refused; the saved string holds one entry of five
            // fields, the hex followed by four empty ones.
            string s = h.Do(Type("a00003"), Add, Type("a00003"), Add);
            Assert.Contains("status: [ Hex code already in Watchlist ]", s);
            Assert.Contains("watchlist \"a00003,,,,|\"", s);
        }

        [Fact]
        public void HudAndStar_AddAndRemove_StarColourAndListFollow()
        {
            using var h = new Harness();
            // An add from the HUD stores the callsign with the hex and turns the HUD button green;
            // the watchlist star then removes the entry from the saved string while the
            // favAcButton object stays, greyed.
            string s = h.Do(Civil, Refresh, "hover a00001", "UIController.HudMfdAddToWatchList");
            Assert.Contains("watchlist \"a00001,SWA100,,,|\"", s);
            Assert.Contains("hudMfdMakeFavButtonImage: RGBA(0.200, 0.800, 0.200, 1.000)", s);
            s = h.Do(Watch, "press favAcButtona00001/Star");
            Assert.Contains("watchlist \"\"", s);
            Assert.DoesNotContain("FavAcButton(Clone)", s);
            Assert.Equal(Color.grey, Fav("a00001").favIcon.color);
            Assert.Contains("watchlist \"a00001,SWA100,,,|\"", h.Do("press favAcButtona00001/Star"));
            Assert.Equal(Color.green, Fav("a00001").favIcon.color);
            // A second HUD press removes the entry again and greys the HUD button.
            s = h.Do("UIController.HudMfdAddToWatchList");
            Assert.Contains("watchlist \"\"", s);
            Assert.Contains("hudMfdMakeFavButtonImage: RGBA(0.500, 0.500, 0.500, 1.000)", s);
        }

        [Fact]
        public void WatchlistButton_SearchLoadsTheHex_PressFliesToItAndShowsTheHud()
        {
            using var h = new Harness();
            // The Search button loads that hex onto the map; pressing the entry itself opens its
            // HUD and moves the camera container onto the marker.
            string s = h.Do(Watch, Type("a00003"), Add, "press favAcButtona00003/Search");
            Assert.Contains("marker a00003:", s);
            s = h.Do("press favAcButtona00003");
            Assert.Contains("acHudIcao: a00003", s);
            Assert.Contains("acHudCallsign: AAL300", s);
            Assert.Equal(GameObject.Find("a00003").transform.position, GameObject.Find("CameraContainer").transform.position);
        }

        [Fact]
        public void WatchlistAutoRefresh_LooksUpTheWatchlistEachRound_OffStopsTheRounds()
        {
            using var h = new Harness();
            // RefreshWatchlistButtonListPress turns lookup rounds on and off; while they run, a
            // written status is overwritten within 6 s, and once they are off it stays.
            string s = h.Do(Watch, Type("a00003"), Add, "UIController.RefreshWatchlistButtonListPress");
            Assert.Contains("marker a00003:", s);
            Assert.DoesNotContain("status: none", h.Do("GameController.debugText = none", "wait 6"));
            s = h.Do("UIController.RefreshWatchlistButtonListPress", "wait 6", "GameController.debugText = none", "wait 6");
            Assert.Contains("status: none", s);
            // On with the panel closed: the round builds the buttons before it marks them.
            Assert.Contains("favAcButtona00003: a00003 : AAL300", h.Do(Watch, "UIController.RefreshWatchlistButtonListPress"));
            // Off and on again within a round: the first loop stops, so the 30 s of the second give
            // six lookups, not twelve.
            int before = Lookups(h.Do("wait 2"));
            Assert.Equal(before + 6, Lookups(h.Do("UIController.RefreshWatchlistButtonListPress", "UIController.RefreshWatchlistButtonListPress")));
        }

        /// <summary>
        /// Reads the number after "TRACKING 1 :" in the status, the count of lookups so far.
        /// </summary>
        static int Lookups(string s) { return int.Parse(Regex.Match(s, "TRACKING 1 : (\\d+) Showing").Groups[1].Value); }

        [Fact]
        public void WatchlistSaveAndReset_SavedListSurvivesRestart_ResetEmptiesIt()
        {
            using var h = new Harness();
            // a00001 is starred off before the save, so only a00003 comes back after the restart.
            h.Do(Watch, Type("a00003"), Add, Type("a00001"), Add, "press favAcButtona00001/Star", "UIController.AUXSavePlayerFavpritesButtonPress");
            h.Restart();
            Assert.Contains("watchlist \"a00003,,,,|\"", h.Player.Show());
            // The database flag and registration of a loaded entry are written back by the next save.
            Object.FindObjectOfType<DataController.DataController>().playerSettings.favoritesAircraftListString = "a00004,LADD44,PC12,8,N44PC|";
            h.Do("DataController.LoadFavoriteAC", "UIController.AUXSavePlayerFavpritesButtonPress");
            h.Restart();
            Assert.Contains("watchlist \"a00004,LADD44,PC12,8,N44PC|\"", h.Player.Show());
            // Resetting from preferences and rebuilding empties both the saved string and the
            // buttons, and a restart keeps it empty.
            string s = h.Do("UIController.ResetWatchListFromPreferencesButtonPress", "UIController.RebuildWatchlistButtonListPress");
            Assert.Contains("watchlist \"\"", s);
            Assert.DoesNotContain("favAcButton", s);
            h.Restart();
            Assert.Contains("watchlist \"\"", h.Player.Show());
        }

        [Fact]
        public void TypeList_OneButtonPerTypeWithIconAndCount()
        {
            using var h = new Harness();
            // The count after the bar is the number of aircraft of that type around Duluth.
            string s = Duluth(h, Types);
            Assert.Contains("TypeButton_A321: A321 | 1\n", s);
            Assert.Contains("TypeButton_CRJ9: CRJ9 | 2\n", s);
            // The CRJ9 button shows the icon sprite assigned to that type.
            Assert.Equal("ADSBXspriteSheet1_5", GameObject.Find("TypeButton_CRJ9").GetComponent<TypeButton>().iconToHighlight.sprite.name);
        }

        [Fact]
        public void TypeList_DragOnTheResizeHandle_ResizesThePanelWithinItsLimits()
        {
            using var h = new Harness();
            // The panel opens at 300x400; a drag of +60 in x and -50 in y from the press point
            // gives 360x350, and a drag far to the left stops the width at 100.
            Assert.Contains("[TypeListPanel] size 300x400\n", h.Do(Types));
            Assert.Contains("[TypeListPanel] size 360x350\n", h.Do("ResizePanel.OnPointerDown 500,500", "ResizePanel.OnDrag 560,450"));
            Assert.Contains("[TypeListPanel] size 100x350\n", h.Do("ResizePanel.OnDrag 0,450"));
            // Two type buttons in a panel one and a half cells high: one row fits, so two columns.
            Assert.Contains("[TypeListPanel] size 100x150\n", Duluth(h, "ResizePanel.OnDrag 0,250"));
            Assert.Equal(new Vector2(200f, 150f), GameObject.Find("TypeButtons").GetComponent<RectTransform>().sizeDelta);
        }

        [Fact]
        public void TypeList_RefreshWithTheWatchlistOpen_KeepsEveryTypeAndCountsItsAircraftOnce()
        {
            using var h = new Harness();
            // c00001 is added while the watchlist panel is open; the following refresh still
            // counts A321 once.
            string s = Duluth(h, Watch, Type("c00001"), Add, Types, Refresh);
            Assert.Contains("TypeButton_A321: A321 | 1\n", s);
            // Closing and reopening the type list keeps both types with their counts.
            s = h.Do(Types, Types);
            Assert.Contains("TypeButton_A321: A321 | 1\n", s);
            Assert.Contains("TypeButton_CRJ9: CRJ9 | 2\n", s);
        }

        [Fact]
        public void TypeList_SelectListsAndMarks_IsolateHides_SortReorders_CloseClears()
        {
            using var h = new Harness();
            // Pressing a type button lists its aircraft, marks their markers and hides the rest.
            string s = Duluth(h, Types, "press TypeButton_CRJ9");
            Assert.Contains("AcButton_c00001: c00001 : SKW501", s);
            Assert.Contains("AcButton_c00002: c00002 : SKW502", s);
            Assert.Matches("marker c00001: .* \\[marked\\]\n", s);
            Assert.Matches("marker c00003: .* \\[hidden\\]\n", s);
            Before(s, "TypeButton_A321:", "TypeButton_CRJ9:");
            // Each sort press reverses the order of the rows.
            s = h.Do("press TypeButtonSort");
            Before(s, "TypeButton_CRJ9:", "TypeButton_A321:");
            s = h.Do("press TypeButtonSort");
            Before(s, "TypeButton_A321:", "TypeButton_CRJ9:");
            // Closing the type list clears every mark and every hidden marker and removes the
            // panel.
            s = h.Do(Types);
            Assert.DoesNotContain("[marked]", s);
            Assert.DoesNotContain("[hidden]", s);
            Assert.DoesNotContain("[TypeListPanel]", s);
            // In isolate mode, two presses on CRJ9 leave c00001 hidden.
            s = h.Do(Types, "UIController.IsolateModeToggleChange typePanelIsolateModeButton", "press TypeButton_CRJ9", "press TypeButton_CRJ9");
            Assert.Matches("marker c00001: .* \\[hidden\\]\n", s);
        }

        [Fact]
        public void EmergencyList_OneRowPerEmergency_ToggleShowsCloseClears()
        {
            using var h = new Harness();
            // Two refreshes still give a single emergency row for a00001, and its marker icon is
            // red.
            string s = h.Do(Civil, Refresh, Refresh);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(s, "EmerButton_a00001: SWA100 \\| General"));
            Assert.Equal(Color.red, GameObject.Find("a00001").GetComponent<TrafficCube>().iconSprite.color);
            // The first toggle closes the emergency panel; Close clears its rows, which the next
            // refresh refills, and with the emergency label flag switched off no row is drawn.
            Assert.DoesNotContain("[EmergencyPanel]", h.Do("UIController.EmergencyPanelToggle"));
            Assert.Contains("EmerButton_a00001", h.Do("UIController.EmergencyPanelToggle"));
            Assert.DoesNotContain("EmerButton_a00001", h.Do("UIController.EmergencyPanelClose", "UIController.EmergencyPanelToggle"));
            Assert.Contains("EmerButton_a00001", h.Do(Refresh));
            Assert.DoesNotContain("EmerButton_a00001", h.Do("UIController.ShowFlagEMERSwitch acLabelEmergencyImage", Refresh));
        }
    }
}
