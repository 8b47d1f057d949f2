// The start issue's jobs on the menus: one run of the host each, as a player taps through them.
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test taps through the menus in its own host process and then checks the screens, the
    /// log lines and the stored values.
    /// </summary>
    public class ScreenJobs
    {
        [Fact]
        public void ThemeSwipeStepsThroughTheReachedThemes()
        {
            // Four pieces are stored as unlocked but not read.
            var g = new HostRun(HostRun.Played, HostRun.Pieces(false, "1000", "1001", "1002", "1100"));
            // The first left swipe reaches Tunnel, stored as Theme 1 as the "prefs" line shows.
            // The second left swipe shows Void again.
            g.Run("swipe left; wait 1; screen; prefs; swipe left; wait 1; screen");
            string[] s = g.Screens();
            Assert.Contains("theme Tunnel, widget main", s[0]);
            Assert.Contains("[prefs] Theme = 1", g.Output);
            Assert.Contains("theme Void, widget main", s[1]);
        }

        [Fact]
        public void BookTurnsPagesByBookmarkReadsInRussianAndUnlocksByVideoTwiceADay()
        {
            // The stored "I2 Language" value makes the host start in Russian.
            var g = new HostRun(HostRun.Played, "I2 Language", "ru", HostRun.Pieces(false, "1000", "1001", "1100"));
            // Screens: the book as opened, after a left swipe, in read mode after the Tunnel
            // bookmark and a double tap, and after three Video clicks.
            g.Run("click Canvas/MainWidget/Book/Button; wait 2; screen; swipe left; wait 2; screen;"
                + "click Canvas/BookWidget/Bookmarks/Tunnel/Button; wait 2; doubletap 960 540; wait 1; screen; click Canvas/BookWidget/ReadMode/Shield;"
                + "click Canvas/BookWidget/Video; wait 2; click Canvas/BookWidget/Video; wait 2; click Canvas/BookWidget/Video; wait 2; screen");
            string[] s = g.Screens();
            Assert.Contains("text Canvas/BookWidget/Book/BookBG/Text/Summary: Первый свет", s[0]);
            Assert.Contains("text Canvas/BookWidget/Video/Text: Видео за новый фрагмент", s[0]);
            Assert.Contains("text Canvas/BookWidget/Book/BookBG/Text/Summary: Тихий сигнал", s[1]);
            Assert.Contains("text Canvas/BookWidget/ReadMode/Content: Тоннель состоит из гудящих колец.", s[2]);
            // Of three video clicks only two play. They unlock pieces 1002 and 1101, and the third
            // click leaves the button's no-more-today text.
            Assert.Equal(2, g.Count("[ad] rewarded video played"));
            Assert.Contains("[log] Analytics CollectAPiece 1002 True", g.Output);
            Assert.Contains("[log] Analytics CollectAPiece 1101 True", g.Output);
            Assert.Contains("text Canvas/BookWidget/Book/BookBG/Text/Summary: Узкий путь", s[3]);
            Assert.Contains("text Canvas/BookWidget/Video/Text: Сегодня видео больше нет", s[3]);
            // PieceVideoTime counts the 2 videos watched.
            Assert.Equal("2", g.Stored("PieceVideoTime"));

            // Arabic: the two pages, split at the tenth line break, hold every letter of read mode.
            var ar = new HostRun(HostRun.Played, "I2 Language", "ar", "1000_IsUnlocked", 1);
            ar.Run("click Canvas/MainWidget/Book/Button; wait 2; doubletap 960 540; wait 1; screen");
            // The lines of the Arabic run's only screen.
            string[] page = ar.Screens()[0].Split('\n');
            // Finds the single line for a path and cuts off "text ", the path and ": ", which is
            // path.Length + 7 characters.
            Func<string, string> text = path => page.Single(l => l.StartsWith("text " + path + ": ")).Substring(path.Length + 7);
            // Drops literal "\n" escapes, keeps only letters and sorts them, so texts that differ
            // only in breaks, spaces or order compare equal.
            Func<string, string> letters = t => new string(t.Replace("\\n", "").Where(char.IsLetter).OrderBy(c => c).ToArray());
            const string book = "Canvas/BookWidget/Book/BookBG/Text/";
            // The two book pages together must hold exactly the letters of the read-mode text.
            Assert.Equal(letters(text("Canvas/BookWidget/ReadMode/Content")), letters(text(book + "Content1") + text(book + "Content2")));
        }

        [Fact]
        public void ZenLockedRefusesUnpaidPurchasesAndFliesAfterAVideo()
        {
            // Zen is locked here. Each of the three purchase routes is answered with failure code
            // 1, and the video starts a round instead.
            var g = new HostRun(HostRun.Played);
            g.Run("click Canvas/MainWidget/Zen/Button; wait 1; screen; click Canvas/ZenWidget/BuyMask/Button; wait 1;"
                + "click Canvas/ZenWidget/BuyMask/WXMask/Button; wait 10; click Canvas/ZenWidget/BuyMask/ZFBMask/Button; wait 10;"
                + "click Canvas/ZenWidget/VideoMask/Button; wait 2; fingers 1080 1080; wait 6; screen; click Canvas/GameWidget/Pause; click Canvas/GameWidget/PausePanel/End; wait 1");
            string[] s = g.Screens();
            Assert.Contains("text Canvas/ZenWidget/VideoMask/Button/Text: Watch a video to fly", s[0]);
            Assert.Contains("[pay] Purchase com.weltavex.fly.zen6", g.Output);
            Assert.Contains("[pay] PurchaseWX com.weltavex.fly.zen6", g.Output);
            Assert.Contains("[pay] PurchaseZFB com.weltavex.fly.zen6", g.Output);
            // One failure toast for each of the three purchase attempts, with ZenUnlockFlag never
            // written.
            Assert.Equal(3, g.Count("[toast] Payment failed, code: 1"));
            Assert.Null(g.Stored("ZenUnlockFlag"));
            // The video's round: walls do not end a Zen round; the pause panel's End does.
            Assert.Contains("status Gaming, game Zen", s[1]);
            // The round ends as Exit, from the pause panel's End, and ZenVideoTime records the one
            // video.
            Assert.Contains("[log] Analytics EndAGame Void Zen Exit 0", g.Output);
            Assert.Equal("1", g.Stored("ZenVideoTime"));
        }

        [Fact]
        public void ZenUnlockedByTheStoryOffersStartAndFlies()
        {
            // Piece 1220 alone opens Zen: no purchase is asked for and ZenUnlockFlag is stored.
            var g = new HostRun(HostRun.Played, "1220_IsUnlocked", 1);
            g.Run("click Canvas/MainWidget/Zen/Button; wait 1; screen; click Canvas/ZenWidget/Start; wait 2; screen");
            string[] s = g.Screens();
            Assert.Contains("widget zen", s[0]);
            Assert.Contains("button Canvas/ZenWidget/Start", s[0]);
            // None of the locked-state masks or the buy hint appear on the open Zen screen.
            foreach (string locked in new[] { "BuyMask", "WXMask", "ZFBMask", "BuyHint" })
                Assert.DoesNotContain(locked, s[0]);
            Assert.Contains("status Gaming, game Zen", s[1]);
            Assert.DoesNotContain("[pay]", g.Output);
            Assert.Equal("1", g.Stored("ZenUnlockFlag"));
        }

        [Fact]
        public void SettingsChangeLanguageAndQualityAndShowTheVersion()
        {
            var g = new HostRun(HostRun.Played);
            g.Run("click Canvas/MainWidget/Settings/Button; wait 1; toggle Canvas/SettingWidget/Languages/SimplifiedChinese on;"
                + "toggle Canvas/SettingWidget/Quality/Performance on; click Canvas/SettingWidget/Shield; wait 1; screen; click Canvas/MainWidget/Settings/Button; wait 1; screen;"
                + "click Canvas/SettingWidget/Shield; wait 1; click Canvas/MainWidget/Zen/Button; wait 1; screen");
            string[] s = g.Screens();
            // After the language switch the distance unit on the main menu is the Chinese text.
            Assert.Matches(@"Canvas/Voyage: [\d.]+公里", s[0]);
            Assert.Contains("toggle Canvas/SettingWidget/Languages/SimplifiedChinese on", s[1]);
            Assert.Contains("toggle Canvas/SettingWidget/Quality/Performance on", s[1]);
            Assert.Contains("text Canvas/SettingWidget/Version: v1.1.0", s[1]);
            Assert.Contains("text Canvas/ZenWidget/HintBg/Text: 自由飞行，墙壁不会阻挡你", s[2]);
            Assert.Contains("text Canvas/ZenWidget/BuyMask/BuyHint: 永久解锁禅模式", s[2]);
            Assert.Equal("zh-CN", g.Stored("I2 Language"));
            // The Performance quality is stored as "0".
            Assert.Equal("0", g.Stored("Quality"));
        }

        [Fact]
        public void ColourSettingsStoreTheMaskAndTheRanges()
        {
            var g = new HostRun(HostRun.Played);
            const string w = "Canvas/SettingWidget/ColorSettingWidget/";
            // Two colour toggles are turned off, and the Saturation low handle and the Brightness
            // high handle are dragged to x 960 before the widget is closed.
            g.Run("click Canvas/MainWidget/Settings/Button; wait 1; click Canvas/SettingWidget/ColorSetting; wait 1; toggle " + w + "Red off; toggle " + w + "Orange off;"
                + "drag " + w + "Saturation/MinHandle 960; drag " + w + "Brightness/MaxHandle 960; click " + w + "Close; wait 1; screen");
            // After Close the colour widget is gone from the screen.
            Assert.DoesNotContain("ColorSettingWidget/Red", g.Screens()[0]);
            Assert.Equal("252", g.Stored("ColorEnable"));
            // The stored ranges are compared to three decimal places.
            Assert.Equal(0.45f, float.Parse(g.Stored("SaturationLow"), CultureInfo.InvariantCulture), 3);
            Assert.Equal(0.8f, float.Parse(g.Stored("ValueHigh"), CultureInfo.InvariantCulture), 3);
        }

        [Fact]
        public void MusicPreviewsTurnsATrackOffAndLinksTheAlbum()
        {
            var g = new HostRun(HostRun.Played);
            const string v = "Canvas/MusicWidget/Content/MusicItem(Clone)/CG/";
            // The first MusicBG click previews the track and the second ends the preview. The
            // Label click turns the track off before a round is started.
            g.Run("click Canvas/MainWidget/Music/Button; wait 1; screen; click " + v + "Toggle1/MusicBG; wait 1; click " + v + "Toggle1/MusicBG; click " + v + "Toggle1/Label;"
                + "click Canvas/MusicWidget/Album; click Canvas/MusicWidget/Close; wait 1; click Canvas/MainWidget/Start; wait 2");
            string s = g.Screens()[0];
            Assert.Contains("text Canvas/MusicWidget/Content/MusicItem(Clone)/Text: Void", s);
            Assert.Contains("text Canvas/MusicWidget/Content/MusicItem(Clone)#2/Text: Locked", s);
            // The turned-off track plays once, from the preview. The round plays Void 2 instead.
            Assert.Equal(1, g.Count("[sound] Void 1 layer 1")); // the preview only
            Assert.Contains("[sound] button off", g.Output);
            Assert.Contains("[url] https://audio.example/sets/game-soundtrack", g.Output);
            Assert.Contains("[sound] Void 2 layer 1", g.Output); // the round plays the track left on
            Assert.Equal("0", g.Stored("MusicEnableVoid1"));
        }

        [Fact]
        public void SkinIsBoughtWithDistanceAndTheOldOneDrivenAgain()
        {
            // 150 km stored. The second skin costs 100 km, leaving 50.x, and going back to the
            // first skin's Buy selects it again.
            var g = new HostRun(HostRun.Played, "Voyage", 150f);
            g.Run("click Canvas/MainWidget/Skin; wait 1; swipe left; wait 2; screen; click Canvas/SkinWidget/Buy; wait 1; screen;"
                + "swipe right; wait 2; screen; click Canvas/SkinWidget/Buy; wait 1");
            string[] s = g.Screens();
            Assert.Contains("text Canvas/SkinWidget/Buy/Text: 100 KM Unlock", s[0]);
            Assert.Matches(@"Canvas/Voyage: 50\.\dKM", s[1]);
            Assert.Contains("text Canvas/SkinWidget/Buy/Text: Fly it", s[2]);
            Assert.Equal("1", g.Stored("BP200"));
            Assert.Equal("BP100", g.Stored("SelectedSkin"));
            Assert.InRange(float.Parse(g.Stored("Voyage"), CultureInfo.InvariantCulture), 50f, 51f);
        }

        [Fact]
        public void MemberSkinOnIqiyiIsAnsweredUnpaid()
        {
            var g = new HostRun(HostRun.Played);
            // The extra "--channel" arguments follow the default ones.
            g.Run("click Canvas/MainWidget/Skin; wait 1; swipe right; wait 2; screen; click Canvas/SkinWidget/Buy; wait 2; click Canvas/SkinWidget/Buy; wait 2; screen", "--channel", "IQIYI");
            string[] s = g.Screens();
            Assert.Contains("text Canvas/SkinWidget/Buy/Text: 会 员 专 属", s[0]);
            Assert.Contains("[pay] PurchaseVIP", g.Output);
            Assert.Contains("[pay] QueryVIP", g.Output);
            Assert.Contains("text Canvas/SkinWidget/Buy/Text: 会 员 专 属", s[1]);
            // The member skin stays locked: neither a flag nor a selected skin is stored.
            Assert.Null(g.Stored("IQIYI"));
            Assert.Null(g.Stored("SelectedSkin"));
        }

        [Fact]
        public void SignInAtLaunchAndAchievementsShowProgress()
        {
            // With piece 1000 unlocked, the Void achievement shows 1 of 3 steps while Curtain
            // stays hidden.
            var g = new HostRun(HostRun.Played, "1000_IsUnlocked", 1);
            g.Run("click Canvas/MainWidget/Google/Button; wait 1");
            Assert.Contains("[log] OnGooglePlayConnected: True;SUCCESS", g.Output);
            Assert.Contains("[achievement] ACHIEVEMENT_ID_VOID revealed 1/3", g.Output);
            Assert.Contains("[achievement] ACHIEVEMENT_ID_CURTAIN hidden", g.Output);
        }

        [Fact]
        public void BackKeyTwiceQuits()
        {
            var g = new HostRun(HostRun.Played);
            g.Run("key Escape; wait 1; key Escape; wait 1; screen");
            Assert.Contains("[toast] Press back again to quit", g.Output);
            // The first Escape only shows a toast. The second signs out and then quits, and
            // removing "\r" lets the check ignore line endings.
            Assert.Contains("[log] google play sign-out\n[quit]", g.Output.Replace("\r", ""));
            // The game exits before reading "screen", so no screen is printed.
            Assert.Empty(g.Screens()); // the game was gone before the look
        }

        [Fact]
        public void StoreLinkOpensTheDeveloperPage()
        {
            var g = new HostRun(HostRun.Played);
            g.Run("click Canvas/MainWidget/Exception");
            Assert.Contains("[url] https://store.example/developer/studio/id000000000", g.Output);
        }
    }
}
