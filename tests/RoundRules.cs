// The rules the rounds rest on, shown through the host.
using System.Linq;
using Xunit;

namespace Tests
{
    public class RoundRules
    {
        /// <summary>
        /// The credits run is ended from the pause panel just before its own end timer fires: that
        /// second End comes while the round is Ending and is ignored. The round's 0 does not lower
        /// the best score and is folded into the running average: (10*4 + 0)/5 = 8.
        /// </summary>
        [Fact]
        public void RoundGoesIdleGamingEndingIdleOnceWithBestAndAverage()
        {
            var g = new HostRun(HostRun.Played, "HighestScore", 5, "AverageScore", 10f, "RoundNum", 4);
            g.Run("screen; click Canvas/MainWidget/Settings/Button; wait 1; click Canvas/SettingWidget/About; wait 45; screen;"
                + "click Canvas/GameWidget/Pause; click Canvas/GameWidget/PausePanel/End; wait 1; screen; wait 10; screen");
            string[] s = g.Screens();
            Assert.Equal(new[] { "Idle", "Gaming", "Ending", "Idle" }, s.Select(x => x.Split(',')[0].Substring(7)));
            Assert.Contains("[log] Analytics EndAGame Void About Exit 0", g.Output);
            Assert.Contains("[log] About", g.Output.Substring(g.Output.IndexOf("[log] Exit")));
            Assert.Equal(1, g.Count("Analytics EndAGame"));
            Assert.Equal("5", g.Stored("HighestScore"));
            Assert.Equal("8", g.Stored("AverageScore"));
            Assert.Equal("5", g.Stored("RoundNum"));
        }
    }
}
