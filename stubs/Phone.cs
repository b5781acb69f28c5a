// Stand-in for the phone behind Unity's Android bridge (AndroidJavaClass, AndroidJavaObject): the
// current activity, which runs code on its UI thread and shows Toasts (their text goes to the log),
// and the package manager, which knows an installed package only where the host says so.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject
    {
        /// <summary>The packages the phone has; the host fills it.</summary>
        public static readonly HashSet<string> installedPackages = new HashSet<string>();

        protected readonly string className;
        readonly object value;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            value = args.Length > 0 ? args[0] : null;
        }

        public void Call(string methodName, params object[] args)
        {
            // Runs the runnable at once on the calling thread, where Android posts it to the UI
            // thread's queue unless the caller is already on it.
            if (className == "android.app.Activity" && methodName == "runOnUiThread") ((AndroidJavaRunnable)args[0])();
            else if (className == "android.widget.Toast" && methodName == "show") HostLog.Write("toast: " + value);
            else throw new AndroidJavaException(className + "." + methodName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (className + "." + methodName)
            {
                // Gives the activity itself, where Android gives a separate application context
                // object.
                case "android.app.Activity.getApplicationContext": return (T)(object)this;
                case "android.app.Activity.getPackageManager": return (T)(object)new AndroidJavaObject("android.content.pm.PackageManager");
                case "android.content.pm.PackageManager.getLaunchIntentForPackage":
                    return installedPackages.Contains((string)args[0]) ? (T)(object)new AndroidJavaObject("android.content.Intent", args[0]) : default;
            }
            throw new AndroidJavaException(className + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            switch (className + "." + fieldName)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity": return (T)(object)new AndroidJavaObject("android.app.Activity");
                case "android.widget.Toast.LENGTH_SHORT": return (T)(object)0;
            }
            throw new AndroidJavaException(className + "." + fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "android.widget.Toast" && methodName == "makeText")
                return (T)(object)new AndroidJavaObject("android.widget.Toast", args[1] is AndroidJavaObject s ? s.value : args[1]);
            throw new AndroidJavaException(className + "." + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
