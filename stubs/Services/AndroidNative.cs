// Stand-in for the Android Native plug-in's settings and toast (not on this machine): a toast is printed.
using UnityEngine;

public class AndroidNativeSettings
{
    public static AndroidNativeSettings Instance { get; } = new AndroidNativeSettings();

    public string base64EncodedPublicKey = string.Empty;
}

public static class AndroidToast
{
    public const int LENGTH_SHORT = 0;
    public const int LENGTH_LONG = 1;

    public static void ShowToastNotification(string text, int duration)
    {
        Engine.Print("toast", text);
    }
}
