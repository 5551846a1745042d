// Stand-in for the Unity engine: the JNI bridge. A Java class name resolves to the loaded .NET type with that
// FullName (nested "A$B" -> "A+B"); members are called by name through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// AndroidJavaObject resolves and caches the .NET type and unwraps AndroidJavaObject arguments
    /// to their objects. It calls the first reflected method whose name and arguments fit, and
    /// turns thrown exceptions into AndroidJavaException. GetRawObject and AndroidJNIHelper share a
    /// static handle table.
    /// </summary>
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        private const BindingFlags kAll = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        private static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
        private static readonly Dictionary<IntPtr, object> sHandles = new Dictionary<IntPtr, object>();
        private static long sNextHandle;

        protected string mClassName;
        protected Type mType;
        protected object mObject;
        private IntPtr mHandle;

        /// Creates an instance of the class with the given constructor arguments.
        public AndroidJavaObject(string className, params object[] args)
        {
            mClassName = className;
            mType = ResolveType(className);
            if (mType == null)
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            }
            mObject = Activator.CreateInstance(mType, BindingFlags.Instance | kAll, null, Unwrap(args ?? new object[0]), null);
        }

        protected AndroidJavaObject()
        {
        }

        internal AndroidJavaObject(object obj)
        {
            mObject = obj;
            mType = obj.GetType();
            mClassName = mType.FullName;
        }

        /// The .NET type with the Java class name's FullName, or null when no loaded assembly has it.
        public static Type ResolveType(string className)
        {
            string name = className.Replace('$', '+');
            lock (sTypes)
            {
                Type type;
                if (sTypes.TryGetValue(name, out type))
                {
                    return type;
                }
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(name, false);
                    if (type != null)
                    {
                        sTypes[name] = type;
                        return type;
                    }
                }
            }
            return null;
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(Invoke(methodName, false, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, true, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(Invoke(methodName, true, args)); }
        public FieldType Get<FieldType>(string fieldName) { return Convert<FieldType>(GetMember(fieldName, false)); }
        public FieldType GetStatic<FieldType>(string fieldName) { return Convert<FieldType>(GetMember(fieldName, true)); }

        /// A handle of the wrapped object; zero for none. AndroidJNIHelper turns array handles back.
        public IntPtr GetRawObject()
        {
            if (mObject == null)
            {
                return IntPtr.Zero;
            }
            lock (sHandles)
            {
                if (mHandle == IntPtr.Zero)
                {
                    // Unity returns a JNI reference here; this gives counter values instead, so
                    // the first call in a run yields 1, and each object keeps its handle until
                    // Dispose.
                    mHandle = new IntPtr(++sNextHandle);
                    sHandles[mHandle] = mObject;
                }
                return mHandle;
            }
        }

        internal static object FromHandle(IntPtr handle)
        {
            lock (sHandles)
            {
                object obj;
                return sHandles.TryGetValue(handle, out obj) ? obj : null;
            }
        }

        public void Dispose()
        {
            lock (sHandles)
            {
                sHandles.Remove(mHandle);
            }
            mHandle = IntPtr.Zero;
            mObject = null;
        }

        private object Invoke(string methodName, bool isStatic, object[] args)
        {
            CheckClass();
            if (mType == null)
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + mClassName);
            }
            object[] values = Unwrap(args ?? new object[0]);
            BindingFlags flags = kAll | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            // The first method in reflection order whose name and arguments fit is called, while
            // Unity picks the Java method by a signature built from the argument types, so with
            // overloads the choice can differ.
            foreach (MethodInfo method in mType.GetMethods(flags))
            {
                object[] converted;
                if (method.Name == methodName && TryConvertArgs(method.GetParameters(), values, out converted))
                {
                    try
                    {
                        return method.Invoke(isStatic ? null : mObject, converted);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw new AndroidJavaException(e.InnerException.GetType().FullName + ": " + e.InnerException.Message);
                    }
                }
            }
            // Every Java object answers getClass; a class answers getName / getCanonicalName.
            if (!isStatic && values.Length == 0)
            {
                if (methodName == "getClass")
                {
                    return mObject.GetType();
                }
                if ((methodName == "getName" || methodName == "getCanonicalName") && mObject is Type)
                {
                    return ((Type)mObject).FullName;
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + mClassName + "." + methodName);
        }

        private object GetMember(string name, bool isStatic)
        {
            CheckClass();
            if (mType == null)
            {
                // Off-device: nothing to read.
                return null;
            }
            BindingFlags flags = kAll | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object target = isStatic ? null : mObject;
            FieldInfo field = mType.GetField(name, flags);
            if (field != null)
            {
                return field.GetValue(target);
            }
            PropertyInfo property = mType.GetProperty(name, flags);
            if (property != null)
            {
                return property.GetValue(target);
            }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + mClassName + "." + name);
        }

        // A class that is not found off-device still allows field reads (they give nothing), calls throw.
        private void CheckClass()
        {
            if (mType == null)
            {
                mType = ResolveType(mClassName);
            }
        }

        private static object[] Unwrap(object[] args)
        {
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                AndroidJavaObject wrapped = args[i] as AndroidJavaObject;
                values[i] = wrapped != null ? wrapped.mObject : args[i];
            }
            return values;
        }

        private static bool TryConvertArgs(ParameterInfo[] parameters, object[] values, out object[] converted)
        {
            converted = null;
            if (parameters.Length != values.Length)
            {
                return false;
            }
            object[] result = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                object value = values[i];
                if (value == null ? type.IsValueType : !type.IsInstanceOfType(value))
                {
                    // Java widens numbers (int -> long, float -> double).
                    if (value == null || !type.IsPrimitive || !value.GetType().IsPrimitive)
                    {
                        return false;
                    }
                    // ChangeType also narrows, so a long 5 matches an int parameter, which a Java
                    // call by signature would not.
                    value = System.Convert.ChangeType(value, type);
                }
                result[i] = value;
            }
            converted = result;
            return true;
        }

        internal static T Convert<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(value);
            }
            return (T)System.Convert.ChangeType(value, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// Does not throw when the class is missing (off-device): reads give nothing, calls throw.
        public AndroidJavaClass(string className)
        {
            mClassName = className;
            mType = ResolveType(className);
        }
    }

    public static class AndroidJNIHelper
    {
        /// Turns the handle of an array (from GetRawObject) back into a .NET array; object elements are wrapped.
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
        {
            Array source = AndroidJavaObject.FromHandle(array) as Array;
            if (source == null)
            {
                return default(ArrayType);
            }
            if (source is ArrayType)
            {
                return (ArrayType)(object)source;
            }
            Type elementType = typeof(ArrayType).GetElementType();
            Array result = Array.CreateInstance(elementType, source.Length);
            for (int i = 0; i < source.Length; i++)
            {
                object element = source.GetValue(i);
                result.SetValue(elementType == typeof(AndroidJavaObject)
                    ? AndroidJavaObject.Convert<AndroidJavaObject>(element)
                    : System.Convert.ChangeType(element, elementType), i);
            }
            return (ArrayType)(object)result;
        }
    }
}
