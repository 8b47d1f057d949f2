// Stand-in for the Google Play Games services plug-in (not on this machine): sign-in connects, and
// achievements keep their state and steps in memory. Answers come on the next frame.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }
public enum GP_ConnectionResultCode { SUCCESS, SIGN_IN_FAILED }
public enum GP_GamesStatusCodes { STATUS_OK, STATUS_CLIENT_RECONNECT_REQUIRED, STATUS_ACHIEVEMENT_UNKNOWN }
public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED, STATE_HIDDEN }
public enum GPAchievementType { TYPE_STANDARD, TYPE_INCREMENTAL }

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;
    public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayResult
{
    public GP_GamesStatusCodes Response;
    public string Message;
    public bool IsSucceeded { get { return Response == GP_GamesStatusCodes.STATUS_OK; } }

    public GooglePlayResult(GP_GamesStatusCodes response, string message)
    {
        Response = response;
        Message = message;
    }
}

public class GP_AchievementResult : GooglePlayResult
{
    public string achievementId;

    public GP_AchievementResult(string id, GP_GamesStatusCodes response, string message) : base(response, message)
    {
        achievementId = id;
    }
}

/// <summary>
/// One achievement as the Play console defines it; the host registers the game's achievements by
/// adding them to GooglePlayManager.Instance.Achievements.
/// </summary>
public class GPAchievement
{
    public string Id;
    public string Name;
    public GPAchievementType Type;
    public GPAchievementState State;
    public int CurrentSteps;
    public int TotalSteps;

    public GPAchievement(string id, string name, GPAchievementType type, int totalSteps = 0, GPAchievementState state = GPAchievementState.STATE_HIDDEN)
    {
        Id = id;
        Name = name;
        Type = type;
        TotalSteps = totalSteps;
        State = state;
    }
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    public static GPConnectionState State = GPConnectionState.STATE_DISCONNECTED;
    public static event Action<GPConnectionState> ActionConnectionStateChanged;
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    /// <summary>
    /// Sign-in here always succeeds on the next frame with no prompt, whereas the real plug-in goes
    /// through Google Play services and can report a failure.
    /// </summary>
    public void Connect()
    {
        Engine.Print("log", "google play sign-in");
        Engine.Post(() =>
        {
            SetState(GPConnectionState.STATE_CONNECTED);
            if (ActionConnectionResultReceived != null)
                ActionConnectionResultReceived(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SUCCESS });
        });
    }

    public void Disconnect()
    {
        Engine.Print("log", "google play sign-out");
        Engine.Post(() => SetState(GPConnectionState.STATE_DISCONNECTED));
    }

    static void SetState(GPConnectionState state)
    {
        State = state;
        if (ActionConnectionStateChanged != null)
            ActionConnectionStateChanged(state);
    }
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;
    public static event Action<GP_AchievementResult> ActionAchievementUpdated;

    public List<GPAchievement> Achievements = new List<GPAchievement>();

    /// <summary>
    /// Null for an id that is not registered.
    /// </summary>
    public GPAchievement GetAchievement(string id)
    {
        return Achievements.Find(a => a.Id == id);
    }

    /// <summary>
    /// Nothing is fetched here: the Achievements list stays as the host registered it, and only the
    /// result is reported, whereas the real plug-in loads the player's achievements from Google
    /// Play.
    /// </summary>
    public void LoadAchievements()
    {
        bool connected = GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
        Engine.Post(() =>
        {
            GooglePlayResult result = connected ? new GooglePlayResult(GP_GamesStatusCodes.STATUS_OK, "loaded")
                : new GooglePlayResult(GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED, "not signed in");
            if (ActionAchievementsLoaded != null)
                ActionAchievementsLoaded(result);
        });
    }

    public void UnlockAchievementById(string id)
    {
        Change(id, a =>
        {
            if (a.State == GPAchievementState.STATE_UNLOCKED)
                return false;
            a.State = GPAchievementState.STATE_UNLOCKED;
            if (a.Type == GPAchievementType.TYPE_INCREMENTAL)
                a.CurrentSteps = a.TotalSteps;
            Engine.Print("achievement", id + " unlocked");
            return true;
        });
    }

    /// <summary>
    /// Reaching the total unlocks; an unlocked achievement takes no more steps.
    /// </summary>
    public void IncrementAchievementById(string id, int numsteps)
    {
        Change(id, a =>
        {
            if (a.State == GPAchievementState.STATE_UNLOCKED || numsteps <= 0)
                return false;
            a.CurrentSteps = Math.Min(a.CurrentSteps + numsteps, a.TotalSteps);
            if (a.State == GPAchievementState.STATE_HIDDEN)
                a.State = GPAchievementState.STATE_REVEALED;
            Engine.Print("achievement", id + " " + a.CurrentSteps + "/" + a.TotalSteps);
            if (a.CurrentSteps >= a.TotalSteps)
            {
                a.State = GPAchievementState.STATE_UNLOCKED;
                Engine.Print("achievement", id + " unlocked");
            }
            return true;
        });
    }

    public void RevealAchievementById(string id)
    {
        Change(id, a =>
        {
            if (a.State != GPAchievementState.STATE_HIDDEN)
                return false;
            a.State = GPAchievementState.STATE_REVEALED;
            Engine.Print("achievement", id + " revealed");
            return true;
        });
    }

    /// <summary>
    /// This stub only prints one line per registered achievement, whereas the real call opens
    /// Google Play's achievements screen.
    /// </summary>
    public void ShowAchievementsUI()
    {
        foreach (GPAchievement a in Achievements)
        {
            string line = a.Id + " " + StateName(a.State);
            if (a.Type == GPAchievementType.TYPE_INCREMENTAL)
                line += " " + a.CurrentSteps + "/" + a.TotalSteps;
            Engine.Print("achievement", line);
        }
    }

    static string StateName(GPAchievementState state)
    {
        return state == GPAchievementState.STATE_UNLOCKED ? "unlocked" : state == GPAchievementState.STATE_REVEALED ? "revealed" : "hidden";
    }

    // Applies change to the achievement (it returns whether anything changed) and reports the update
    // on the next frame.
    void Change(string id, Func<GPAchievement, bool> change)
    {
        GPAchievement a = GetAchievement(id);
        GP_AchievementResult result;
        if (a == null)
            result = new GP_AchievementResult(id, GP_GamesStatusCodes.STATUS_ACHIEVEMENT_UNKNOWN, "unknown achievement");
        else
            result = new GP_AchievementResult(id, GP_GamesStatusCodes.STATUS_OK, change(a) ? "updated" : "unchanged");
        Engine.Post(() =>
        {
            if (ActionAchievementUpdated != null)
                ActionAchievementUpdated(result);
        });
    }
}
