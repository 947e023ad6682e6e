// Stand-in for Unity's bridge to the phone: AndroidJavaObject and AndroidJavaClass reach the
// .NET class whose full name is the Java class name (the native libraries' stand-ins, in stubs/).
// A class that no stand-in provides fails as on a machine without it.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type type;
        internal readonly object instance;

        public AndroidJavaObject(string className, params object[] args) : this(Resolve(className), args) { }

        internal AndroidJavaObject(Type type, object[] args)
        {
            this.type = type;
            instance = args == null ? null : Activator.CreateInstance(type, args);
        }

        internal AndroidJavaObject(object instance) { this.instance = instance; type = instance.GetType(); }

        internal static Type Resolve(string className)
        {
            Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(x => x != null);
            // A missing class here, or a missing method below, throws a plain Exception whose
            // message names the Java error, where Unity throws AndroidJavaException.
            if (t == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
            return t;
        }

        static object Wrap(object value) { return value == null || value is string || value.GetType().IsPrimitive ? value : new AndroidJavaObject(value); }

        object Invoke(string methodName, object[] args, BindingFlags kind)
        {
            args = args ?? new object[0];
            // The method is matched only by name and argument count, taking the first match; Unity
            // builds a JNI signature from the arguments' types.
            MethodInfo m = type.GetMethods(BindingFlags.Public | kind).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
            try { return m.Invoke(instance, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args, BindingFlags.Instance); }
        public T Call<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args, BindingFlags.Instance)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, BindingFlags.Static); }
        public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args, BindingFlags.Static)); }

        public T GetStatic<T>(string fieldName)
        {
            MemberInfo member = type.GetMember(fieldName, BindingFlags.Public | BindingFlags.Static).FirstOrDefault();
            object value = member is FieldInfo ? ((FieldInfo)member).GetValue(null) : member is PropertyInfo ? ((PropertyInfo)member).GetValue(null) : null;
            return Convert<T>(value);
        }

        static T Convert<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)Wrap(value);
            return value == null ? default(T) : (T)value;
        }

        /// <summary>
        /// This does nothing here, while Unity's Dispose releases the reference held to the Java
        /// object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Resolve(className), null) { }
    }
}
