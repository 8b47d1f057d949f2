// The rules behind the menus, shown through the host.
using System;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test seeds a HostRun with stored key/value pairs (HostRun.Played plus extra pairs or
    /// Pieces lists), runs a semicolon-separated script of clicks, swipes, toggles and waits, then
    /// checks three things: the dumps from each "screen" command, the raw Output, and values read
    /// back with Stored. Screens() returns the dumps in script order, so adding or moving a
    /// "screen" command shifts every later index.
    /// </summary>
    public class ScreenRules
    {
        [Fact]
        public void ThemeSwipesActOnlyOnTheMainScreenAndWrapToTheLastReached()
        {
            // The stored pieces reach 1200, so DeepSea is the last theme reached.
            var g = new HostRun(HostRun.Played, HostRun.Pieces(false, "1000", "1001", "1002", "1100", "1101", "1102", "1200"));
            // The first swipe happens while the settings widget is open, so the screen still shows
            // Void. After Shield closes it, the swipe right from the first theme wraps round to
            // DeepSea.
            g.Run("click Canvas/MainWidget/Settings/Button; wait 1; swipe left; wait 1; screen; click Canvas/SettingWidget/Shield; wait 1;"
                + "swipe right; wait 1; screen");
            string[] s = g.Screens();
            Assert.Contains("theme Void, widget setting", s[0]);
            Assert.Contains("theme DeepSea, widget main", s[1]); // back from the first: the last theme reached

            // Every piece stored: the swipes go round the three themes, never into Immersion.
            var all = new HostRun(HostRun.Played, HostRun.Pieces(false, "1000", "1001", "1002", "1100", "1101", "1102", "1200", "1201", "1202", "1210", "1220"));
            // Six left swipes go round the cycle twice, and Immersion never shows even though 1210
            // and 1220 are stored.
            all.Run(string.Join(";", Enumerable.Repeat("swipe left; wait 1; screen", 6)));
            // Each dump is cut between "theme " and the next comma, so "theme DeepSea, widget
            // main" yields "DeepSea".
            Assert.Equal(new[] { "Tunnel", "DeepSea", "Void", "Tunnel", "DeepSea", "Void" }, all.Screens().Select(t => t.Split("theme ")[1].Split(',')[0]));
        }

        [Fact]
        public void TheLastColourCannotBeTurnedOff()
        {
            var g = new HostRun(HostRun.Played, "ColorEnable", 1);
            const string w = "Canvas/SettingWidget/ColorSettingWidget/";
            // The first Red-off toggle comes while Red is the only colour on. The second comes
            // after Blue has been switched on.
            g.Run("click Canvas/MainWidget/Settings/Button; wait 1; click Canvas/SettingWidget/ColorSetting; wait 1; screen; toggle " + w + "Red off; wait 1; screen;"
                + "toggle " + w + "Blue on; toggle " + w + "Red off; click " + w + "Close; click Canvas/SettingWidget/Shield; wait 1; click Canvas/MainWidget/Start; wait 2; screen");
            string[] s = g.Screens();
            // The dump still shows Red on after the refused toggle.
            Assert.Contains("toggle " + w + "Red on", s[0]);
            Assert.Contains("toggle " + w + "Blue off", s[0]);
            Assert.Contains("toggle " + w + "Red on", s[1]);
            Assert.Equal("32", g.Stored("ColorEnable")); // blue only, once a second colour was on
            Assert.Contains("status Gaming", s[2]); // a round runs on a single colour
        }

        [Fact]
        public void BookVideoCapHoldsForTheDayAndResetsOnAnother()
        {
            object[] book = { HostRun.Played, "1000_IsUnlocked", 1, "PieceVideoTime", 2 };
            const string watch = "click Canvas/MainWidget/Book/Button; wait 2; click Canvas/BookWidget/Video; wait 2; screen";
            // Today's tick count keeps the daily cap in force.
            var today = new HostRun(book, "PieceVideoTrick", DateTime.Now.Ticks.ToString());
            today.Run(watch);
            Assert.Contains("text Canvas/BookWidget/Video/Text: No more videos today", today.Screens()[0]);
            // No rewarded video runs at all.
            Assert.DoesNotContain("[ad]", today.Output);

            // A timestamp one day back counts as another day, so the cap no longer applies.
            var yesterday = new HostRun(book, "PieceVideoTrick", DateTime.Now.AddDays(-1).Ticks.ToString());
            yesterday.Run(watch);
            Assert.Contains("[ad] rewarded video played", yesterday.Output);
            // Watching on a new day leaves the stored count at 1, down from the seeded 2.
            Assert.Equal("1", yesterday.Stored("PieceVideoTime"));
        }

        [Fact]
        public void SkinNeedsTheWholePriceInDistance()
        {
            var g = new HostRun(HostRun.Played, "Voyage", 60f);
            // The left swipe moves to a skin that 60 of distance cannot pay for.
            g.Run("click Canvas/MainWidget/Skin; wait 1; swipe left; wait 2; click Canvas/SkinWidget/Buy; wait 1; screen");
            Assert.Contains("[sound] button off", g.Output);
            // Voyage still reads 60.x KM, so no distance was spent on the refused purchase.
            Assert.Matches(@"Canvas/Voyage: 60\.\dKM", g.Screens()[0]);
            Assert.Null(g.Stored("BP200"));
            Assert.Null(g.Stored("SelectedSkin"));
        }

        [Fact]
        public void MusicKeepsOneTrackOnAmongTheUnlockedOnes()
        {
            // Clicks the Toggle2 label of the cloned music item.
            const string item = "click Canvas/MainWidget/Music/Button; wait 1; click Canvas/MusicWidget/Content/MusicItem(Clone)/CG/Toggle2/Label";
            var voidOnly = new HostRun(HostRun.Played, "MusicEnableVoid1", 0);
            voidOnly.Run(item);
            Assert.Contains("[sound] button on", voidOnly.Output);
            // The click plays a sound but stores nothing when only Void is unlocked.
            Assert.Null(voidOnly.Stored("MusicEnableVoid2"));

            // Adding Tunnel's first piece lets the same click store a value.
            var tunnelToo = new HostRun(HostRun.Played, "MusicEnableVoid1", 0, HostRun.Pieces(false, "1000", "1001", "1002", "1100"));
            tunnelToo.Run(item);
            Assert.Equal("0", tunnelToo.Stored("MusicEnableVoid2"));
        }
    }
}
