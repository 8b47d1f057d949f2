// The story pieces' rules: the order rounds hand them out, unread pieces, the theme being
// collected, and the end of the story that unlocks Zen.
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test seeds collected or unread pieces, then either plays CrashRound or opens the book.
    /// It then checks the analytics log lines, achievement messages, screen dumps and stored keys
    /// for the piece that was handed out or read.
    /// </summary>
    public class StoryRules
    {
        /// <summary>
        /// Starts a round, holds fingers at one position for 12 seconds and at another for 3, then
        /// releases them and waits 6 seconds before the dump. By that time the status reads Idle.
        /// </summary>
        const string CrashRound = "click Canvas/MainWidget/Start; fingers 756 756; wait 12; fingers 1080 1080; wait 3; fingers off; wait 6; screen";

        [Fact]
        public void WithVoidCollectedTheRoundHandsOutTunnelsFirstPieceAndMovesToTunnel()
        {
            var g = new HostRun(HostRun.Played, HostRun.Pieces(true, "1000", "1001", "1002"));
            g.Run(CrashRound + "; wait 3; screen");
            Assert.Contains("[log] Analytics CollectAPiece 1100 False", g.Output);
            // This prefix would match any Void piece id, so none is handed out again.
            Assert.DoesNotContain("CollectAPiece 10", g.Output);
            Assert.Contains("[achievement] ACHIEVEMENT_ID_TUNNEL 1/3", g.Output);
            Assert.Contains("status Idle", g.Screens()[0]);
            Assert.Contains("theme Tunnel, widget main", g.Screens()[1]);
            // After 1100 is added, four of the nine pieces are collected.
            Assert.Contains("text Canvas/MainWidget/PieceCount: <size=40>4</size>/9", g.Screens()[1]);
        }

        [Fact]
        public void BookOpensOnTheUnreadPieceThenOnTheLastPageOfTheTheme()
        {
            // 1100 is seeded in a separate list from the collected Void pieces. After the book has
            // opened, its read flag is stored as 1.
            var g = new HostRun(HostRun.Played, HostRun.Pieces(true, "1000", "1001", "1002"), HostRun.Pieces(false, "1100"));
            g.Run("click Canvas/MainWidget/Book/Button; wait 2; screen; click Canvas/BookWidget/Shield; wait 1; click Canvas/MainWidget/Book/Button; wait 2; screen");
            string[] s = g.Screens();
            Assert.Contains("theme Void, widget postcard", s[0]);
            Assert.Contains("text Canvas/BookWidget/Book/BookBG/Text/Summary: Rings of light", s[0]);
            // The second opening no longer lands on the piece that has now been read.
            Assert.Contains("text Canvas/BookWidget/Book/BookBG/Text/Summary: Empty sky", s[1]);
            Assert.Equal("1", g.Stored("1100_IsRead"));
        }

        [Fact]
        public void LastDeepSeaPieceEndsTheStoryAndUnlocksZen()
        {
            // Eight pieces are stored, so the round hands out 1202, the ninth.
            var g = new HostRun(HostRun.Played, HostRun.Pieces(true, "1000", "1001", "1002", "1100", "1101", "1102", "1200", "1201"));
            g.Run(CrashRound);
            Assert.Contains("[log] Analytics CollectAPiece 1202 False", g.Output);
            Assert.Contains("[achievement] ACHIEVEMENT_ID_CURTAIN unlocked", g.Output);
            Assert.Contains("[achievement] ACHIEVEMENT_ID_PEACE unlocked", g.Output);
            Assert.Contains("text Canvas/MainWidget/PieceCount: <size=40>9</size>/9", g.Screens()[0]);
            Assert.Equal("1", g.Stored("ZenUnlockFlag"));
        }
    }
}
