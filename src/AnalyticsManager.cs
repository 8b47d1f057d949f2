/*
 * Turns each game event into one line in the log. Every public method passes its event name and
 * its arguments to Log, which joins them with spaces after an "Analytics" prefix and hands the
 * line to KLog. No state is kept, so calls can come in any order.
 */
namespace Weltavex
{
    /// <summary>
    /// Game events for analytics; each is written to the log as one line.
    /// </summary>
    public static class AnalyticsManager
    {
        public static void StartAGame(GameManager.ThemeEnum theme, GameManager.GameTypeEnum type)
        {
            Log("StartAGame", theme, type);
        }

        public static void EndAGame(GameManager.ThemeEnum theme, GameManager.GameTypeEnum type, string reason, int score)
        {
            Log("EndAGame", theme, type, reason, score);
        }

        public static void CollectAPiece(string key, bool byAD)
        {
            Log("CollectAPiece", key, byAD);
        }

        public static void WatchAD(string place, bool success)
        {
            Log("WatchAD", place, success);
        }

        public static void Purchase(int code)
        {
            Log("Purchase", code);
        }

        public static void BusinessEvent(string currency, string id)
        {
            Log("BusinessEvent", currency, id);
        }

        public static void ClickException()
        {
            Log("ClickException");
        }

        private static void Log(string name, params object[] args)
        {
            // string.Join calls ToString on each argument, so Purchase(3) logs "Analytics Purchase
            // 3". With no arguments, as from ClickException, the line keeps a trailing space after
            // the event name.
            KLog.Log("Analytics " + name + " " + string.Join(" ", args));
        }
    }
}
