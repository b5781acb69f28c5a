using UnityEngine;

public class GooglePlayGamesUtils
{
    /// <summary>
    /// Asks the phone's package manager whether the Play Games app can be launched.
    /// </summary>
    public static bool isGooglePlayGamesInstalled()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
        return packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.google.android.play.games") != null;
    }
}
