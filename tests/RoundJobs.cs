// The start issue's jobs that fly: one run of the host each, as a player plays it.
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test starts its own host process through HostRun and then reads the "screen" commands
    /// in order, so s[i] is the i-th screen in the command string.
    /// </summary>
    public class RoundJobs
    {
        [Fact]
        public void LaunchShowsTheMainMenuAndTheFirstLaunchHint()
        {
            // With no stored values at all, the first-launch hint is up. Closing it stores
            // HintShowFlag as 1.
            var g = new HostRun();
            g.Run("screen; click Canvas/HintWidget/Close; wait 1; screen");
            string[] s = g.Screens();
            Assert.Contains("status Idle, game Normal, score 0, best 0, theme Void, widget main", s[0]);
            Assert.Contains("button Canvas/MainWidget/Start", s[0]);
            Assert.Contains("text Canvas/MainWidget/PieceCount: <size=40>0</size>/9", s[0]);
            Assert.Contains("text Canvas/HintWidget/Text: Hold the phone sideways", s[0]);
            Assert.DoesNotContain("HintWidget", s[1]);
            Assert.Equal("1", g.Stored("HintShowFlag"));
        }

        [Fact]
        public void NormalRoundScoresCollectsCrashesRewindsAndSavesTheBest()
        {
            // Played marks the hint and the touch guide as done, so Start goes straight into a
            // round.
            var g = new HostRun(HostRun.Played);
            // Screens are taken after 20 s at the 756 height, 3 s after moving both fingers to
            // 1080, and 6 s after lifting them, once the rewind is over.
            g.Run("click Canvas/MainWidget/Start; fingers 756 756; wait 20; screen; fingers 1080 1080; wait 3; screen; fingers off; wait 6; screen");
            string[] s = g.Screens();
            Assert.Contains("status Gaming, game Normal", s[0]);
            Assert.Contains("[sound] checkpoint", g.Output);
            Assert.Contains("[log] Analytics CollectAPiece 1000 False", g.Output);
            // Steering up, the plane meets a wall or an obstacle within three seconds.
            Match end = Regex.Match(g.Output, @"\[log\] Analytics EndAGame Void Normal \S+ (\d+)");
            Assert.True(end.Success, g.Output);
            // The score is the last number of the EndAGame line. It must reappear as the best on
            // the Idle screen, where score is back to 0, and as HighestScore.
            string score = end.Groups[1].Value;
            Assert.True(int.Parse(score) > 0);
            Assert.Contains("[sound] crash", g.Output);
            Assert.Contains("status Ending", s[1]);
            Assert.Contains("[sound] through", g.Output); // the rewind flies back through the gaps
            Assert.Contains("status Idle, game Normal, score 0, best " + score + ", theme Void, widget main", s[2]);
            Assert.Equal(score, g.Stored("HighestScore"));
            // Piece 1000, logged as collected during the round, is stored as unlocked.
            Assert.Equal("1", g.Stored("1000_IsUnlocked"));
        }

        [Fact]
        public void PauseFreezesTheRoundAndResumeGoesOn()
        {
            var g = new HostRun(HostRun.Played);
            // The two paused screens are 3 s apart, so equal distances show the round stood still.
            // "pause on" and "pause off" stand for leaving and returning to the app.
            g.Run("click Canvas/MainWidget/Start; wait 3; click Canvas/GameWidget/Pause; screen; wait 3; screen;"
                + "click Canvas/GameWidget/PausePanel/Resume; wait 2; screen; pause on; pause off; wait 1; screen");
            string[] s = g.Screens();
            Assert.Contains("status Gaming, game Normal, score 0, best 0, theme Void, widget game, paused", s[0]);
            Assert.Contains("button Canvas/GameWidget/PausePanel/Resume", s[0]);
            Assert.Equal(Voyage(s[0]), Voyage(s[1]));
            Assert.DoesNotContain("paused", s[2]);
            Assert.True(Voyage(s[2]) > Voyage(s[1]));
            Assert.Contains("paused", s[3]); // going to the background pauses too
        }

        [Fact]
        public void InputSettingsAreStoredAndTiltSteers()
        {
            var g = new HostRun(HostRun.Played);
            // The first screen is taken with touch input, the second after gyro, y-inverse and
            // sensitivity 1, and the third after a round steered by tilt for 4 s.
            g.Run("click Canvas/MainWidget/Settings/Button; wait 1; toggle Canvas/SettingWidget/Input/Touch on; wait 1; screen;"
                + "toggle Canvas/SettingWidget/Input/Gyro on; toggle Canvas/SettingWidget/YInverse on; slide Canvas/SettingWidget/Sensitivity 1; wait 1; screen;"
                + "click Canvas/SettingWidget/Shield; wait 1; click Canvas/MainWidget/Start; wait 3; tilt 30 0 0; wait 4; screen");
            string[] s = g.Screens();
            Assert.Contains("toggle Canvas/SettingWidget/Input/SecureTouch off", s[0]);
            Assert.Contains("button Canvas/SettingWidget/Help", s[0]);
            Assert.DoesNotContain("Canvas/SettingWidget/Help", s[1]); // the touch guide is for touch only
            // Choosing gyro is stored as "2", the same value the in-process tilt test gets from
            // the Gyro enum.
            Assert.Equal("2", g.Stored("InputType"));
            Assert.Equal("0", g.Stored("SecureTouchFlag"));
            Assert.Equal("1", g.Stored("YInverse"));
            Assert.Equal("1", g.Stored("Sensitivity"));
            Assert.Contains("[log] Analytics EndAGame Void Normal", g.Output);
            // By the last screen the tilted round has already ended, so the status is no longer
            // Gaming.
            Assert.DoesNotContain("status Gaming", s[2]);
        }

        [Fact]
        public void ImmersionRoundFliesInItsThemeAndReturns()
        {
            // Piece 1000 is given as both unlocked and read.
            var g = new HostRun(HostRun.Played, HostRun.Pieces(true, "1000"));
            g.Run("click Canvas/MainWidget/Immersion/Button; wait 1; click Canvas/ImmersionWidget/Start; fingers 756 756; wait 5; screen;"
                + "fingers 1080 1080; wait 4; fingers off; wait 6; screen");
            string[] s = g.Screens();
            Assert.Contains("status Gaming, game Immersion, score 0, best 0, theme Immersion", s[0]);
            Assert.Contains("[sound] Immersion 1 layer 1", g.Output);
            Assert.Contains("[log] Analytics EndAGame Immersion Immersion", g.Output);
            // After the Immersion round the theme is back to Void while the game mode stays
            // Immersion.
            Assert.Contains("status Idle, game Immersion, score 0, best 0, theme Void, widget main", s[1]);
        }

        [Fact]
        public void CreditsRunShowsTheCreditsAndEndsByItself()
        {
            var g = new HostRun(HostRun.Played);
            // The credits are checked at 10 s and again 50 s later, with no input between, so
            // reaching Idle shows the run ends by itself.
            g.Run("click Canvas/MainWidget/Settings/Button; wait 1; click Canvas/SettingWidget/About; wait 10; screen; wait 50; screen");
            string[] s = g.Screens();
            Assert.Contains("status Gaming, game About", s[0]);
            Assert.Contains("world text FlowText(Clone): UI Design: Weltavex Studio", s[0]);
            Assert.Contains("[log] Analytics EndAGame Void About About 0", g.Output);
            Assert.Contains("status Idle, game About", s[1]);
            // The credits run collects no story piece.
            Assert.DoesNotContain("CollectAPiece", g.Output);
        }

        [Fact]
        public void TouchGuideRoundPausesForItsHintsThenSteersWithTwoFingers()
        {
            var g = new HostRun(HostRun.Played);
            // The guide round is paused with its first hint, shows the second hint 4 s later, and
            // plays on 12 s after that.
            g.Run("click Canvas/MainWidget/Settings/Button; wait 1; click Canvas/SettingWidget/Help; wait 1; screen; wait 4; screen; wait 12; screen;"
                + "fingers 1080 1080; wait 5");
            string[] s = g.Screens();
            Assert.Contains("status Gaming, game Normal, score 0, best 0, theme Void, widget game, paused", s[0]);
            Assert.Contains("text Canvas/GuideWidget/Hint: Let's learn to fly", s[0]);
            Assert.Contains("text Canvas/GuideWidget/Hint: Move both fingers up to climb", s[1]);
            Assert.DoesNotContain("paused", s[2]);
            Assert.Contains("[log] Analytics EndAGame Void Normal", g.Output);
        }

        [Fact]
        public void DistanceIsKeptAcrossTwoRuns()
        {
            var g = new HostRun(HostRun.Played);
            // Run is called twice on the same HostRun, so the second launch reads the prefs file
            // the first one wrote, Voyage included.
            g.Run("click Canvas/MainWidget/Start; fingers 756 756; wait 10");
            float first = float.Parse(g.Stored("Voyage"), CultureInfo.InvariantCulture);
            Assert.True(first > 2, "distance after a 10 s round: " + first);
            g.Run("screen");
            // The distance shown at the next launch may be up to 0.05 below the stored value.
            Assert.True(Voyage(g.Screens()[0]) >= first - 0.05f);
        }

        static float Voyage(string screen)
        {
            // Reads the digits before "KM" on the Voyage line. With no such line the group is
            // empty and float.Parse throws.
            return float.Parse(Regex.Match(screen, @"Canvas/Voyage: ([\d.]+)KM").Groups[1].Value, CultureInfo.InvariantCulture);
        }
    }
}
