// Stand-in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass); not the real engine.
// Every call goes to the host stand-in, HostStandIn, instead of a Java VM.
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Stand-in only: the Java class this object stands for.</summary>
        public string javaClassName;
        /// <summary>Stand-in only: whatever the host keeps with the object.</summary>
        public object payload;

        public AndroidJavaObject(string className, params object[] args)
        {
            javaClassName = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Convert<T>(HostStandIn.Call(this, methodName, args));
        }

        public T GetStatic<T>(string fieldName)
        {
            return Convert<T>(HostStandIn.GetStatic(javaClassName, fieldName));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            HostStandIn.CallStatic(javaClassName, methodName, args);
        }

        private static T Convert<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T) return (T)value;
            if (typeof(T) == typeof(string)) return (T)(object)value.ToString();
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
