// Stand-in for Unity 4's Android bridge (not Unity): AndroidJavaClass and AndroidJavaObject reach
// .NET classes named like the Java ones, and UnityPlayer.UnitySendMessage answers on the next frame.
using System;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A Java object: here the .NET object that stands in for it.</summary>
    public class AndroidJavaObject
    {
        readonly object _target;
        protected Type javaClass;

        internal AndroidJavaObject(object target)
        {
            _target = target;
            javaClass = target == null ? null : target.GetType();
        }

        /// <summary>Calls the object's method of that name with these arguments.</summary>
        public void Call(string methodName, params object[] args)
        {
            MethodInfo m = javaClass.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
            if (m == null)
            {
                throw new InvalidOperationException("java.lang.NoSuchMethodError: " + methodName);
            }
            m.Invoke(_target, args);
        }

        /// <summary>A static field of the object's class; a Java object comes wrapped.</summary>
        public T GetStatic<T>(string fieldName)
        {
            object value;
            FieldInfo f = javaClass.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (f != null)
            {
                value = f.GetValue(null);
            }
            else
            {
                value = javaClass.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null);
            }
            if (typeof(T) == typeof(AndroidJavaObject) && value != null && !(value is AndroidJavaObject))
            {
                value = new AndroidJavaObject(value);
            }
            return (T)value;
        }
    }

    /// <summary>A Java class, found by its full name among the loaded assemblies.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                javaClass = javaClass ?? a.GetType(className);
            }
            if (javaClass == null)
            {
                throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
            }
        }
    }
}

namespace com.unity3d.player
{
    /// <summary>Unity's Android player: the activity that runs the game, and its message bridge.</summary>
    public static class UnityPlayer
    {
        /// <summary>The running activity, which the host's part starts.</summary>
        public static object currentActivity;

        /// <summary>Sends a message to a script: delivered on the next frame by SendMessage.</summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            UnityEngine.PlayerLoopStandIn.queueAndroidMessage(objectName, methodName, message);
        }
    }
}
