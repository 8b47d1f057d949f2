// Stand-in for Unity's Android Java bridge (no Android device here): the game's Java class
// com.weltavex.fly.KPlatform answers its pay calls unpaid, on the next frame, through
// KPlatformNew.Callback(json); the license check always refuses; the activity tells the package
// name and version code. Raw JNI calls find nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal const string PackageName = "com.weltavex.fly";
        internal const int VersionCode = 110;

        protected readonly string className;
        readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        /// <summary>
        /// The constructor here only stores the class name and ignores args, whereas Unity's
        /// AndroidJavaObject creates a Java instance through JNI with those arguments.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getPackageManager":
                    return (T)(object)new AndroidJavaObject("android.content.pm.PackageManager");
                case "getPackageName":
                    return (T)(object)PackageName;
                case "getPackageInfo":
                    AndroidJavaObject info = new AndroidJavaObject("android.content.pm.PackageInfo");
                    info._fields["packageName"] = args[0];
                    info._fields["versionCode"] = VersionCode;
                    return (T)(object)info;
            }
            Engine.Print("log", "java " + methodName);
            return default(T);
        }

        public T Get<T>(string fieldName)
        {
            object value;
            return _fields.TryGetValue(fieldName, out value) ? (T)value : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            return Get<T>(fieldName);
        }

        /// <summary>
        /// KPlatform's pay calls are printed and answered unpaid (paid only when a test set
        /// AndroidInAppPurchaseManager.SetPaidForTest); CheckLicense is always refused.
        /// </summary>
        public void CallStatic(string methodName, params object[] args)
        {
            if (className != "com.weltavex.fly.KPlatform")
            {
                Engine.Print("log", "java " + methodName);
                return;
            }
            int failed = AndroidInAppPurchaseManager.Paid ? 0 : 1;
            string reply;
            switch (methodName)
            {
                case "PurchaseWX":
                case "PurchaseZFB":
                    reply = Reply(21, failed, "{}");
                    break;
                case "PurchaseVIP":
                    reply = Reply(13, failed, "{}");
                    break;
                case "QueryVIP":
                    reply = Reply(12, 0, "{\"is_game_vip\":" + (1 - failed) + ",\"type\":\"" + (1 - failed) + "\"}");
                    break;
                case "CheckLicense":
                    reply = Reply(23, 1, "{}");
                    break;
                case "TryPlayEnd":
                    reply = null;
                    break;
                default:
                    Engine.Print("log", "java " + methodName);
                    return;
            }
            Engine.Print("pay", methodName + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
            if (reply != null)
            {
                Engine.Post(() =>
                {
                    GameObject platform = GameObject.Find("KPlatformNew");
                    if (platform != null)
                        platform.SendMessage("Callback", reply);
                });
            }
        }

        static string Reply(int protocol, int result, string data)
        {
            return "{\"protocol\":" + protocol + ",\"result\":" + result + ",\"data\":" + data + "}";
        }

        /// <summary>
        /// Always IntPtr.Zero in this stub, whereas Unity returns the JNI reference to the wrapped
        /// Java object.
        /// </summary>
        public IntPtr GetRawObject()
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Empty in this stub, whereas Unity's Dispose releases the Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public struct jvalue
    {
        public IntPtr l;
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// Always IntPtr.Zero in this stub, whereas Unity's AndroidJNI.FindClass looks the class up
        /// in the Java VM.
        /// </summary>
        public static IntPtr FindClass(string name)
        {
            return IntPtr.Zero;
        }

        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return string.Empty;
        }

        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            return IntPtr.Zero;
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "", bool isStatic = false)
        {
            return IntPtr.Zero;
        }
    }
}
