// Stand-in for the Java side of the phone, reached through AndroidJavaClass: the game's activity
// com.misatra.jbxpg.MainActivity (its store always answers unpaid; its other calls are logged) and
// java.util.Locale (the machine's country).
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            if (className == "java.util.Locale" && methodName == "getCountry") return (T)(object)Country();
            throw new NotSupportedException(className + "." + methodName);
        }

        static string Country()
        {
            try { return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName; }
            catch (ArgumentException) { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
        }

        /// <summary>Who asked for a purchase: the object that the store's answer goes to.</summary>
        static readonly string[] buyers = { "TitleManager", "ClassicManager", "OneShotManager", "GameManager", "NativeManager" };

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("[java] " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
            if (className == "com.misatra.jbxpg.MainActivity" && methodName == "doBuyPro")
            {
                string from = ((string)args[0]).Split('-').Last();
                GameObject buyer = GameObject.Find(buyers[int.Parse(from)]);
                Debug.Log("[java] store: not paid");
                buyer?.SendMessage("puchaseFailed");
            }
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "java.util.Locale" && methodName == "getDefault") return (T)(object)new AndroidJavaObject(className);
            throw new NotSupportedException(className + "." + methodName);
        }
    }
}
