/*
 * Fetches Unity's current activity over JNI and posts a runnable to its UI thread, which builds a
 * short Toast from the message and shows it; the call returns before the toast appears.
 */
using UnityEngine;

/// <summary>
/// Shows an Android Toast on the activity's UI thread.
/// </summary>
public class ToastMessage : MonoBehaviour
{
    public void showToastOnUiThread(string message)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Android requires a toast to be made on a thread with a Looper, hence runOnUiThread.
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
            AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject text = new AndroidJavaObject("java.lang.String", message);
            AndroidJavaObject toast = toastClass.CallStatic<AndroidJavaObject>("makeText", context, text, toastClass.GetStatic<int>("LENGTH_SHORT"));
            toast.Call("show");
        }));
    }
}
