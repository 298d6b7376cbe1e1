// Engine stand-in (not Unity): Java plugins reached through AndroidJavaClass are stand-in classes registered by
// their Java class's simple name (the part after the package); a plugin calls back to a named GameObject through the
// engine's message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, Type> plugins = new Dictionary<string, Type>();
        readonly Type type;
        readonly object instance;

        internal AndroidJavaObject(Type type, object instance) { this.type = type; this.instance = instance; }

        public static void Register(string simpleClassName, Type plugin) { plugins[simpleClassName] = plugin; }

        internal static Type Lookup(string javaClassName)
        {
            if (plugins.TryGetValue(javaClassName.Substring(javaClassName.LastIndexOf('.') + 1), out var type)) return type;
            // Unity throws AndroidJavaException here; this stub throws InvalidOperationException.
            throw new InvalidOperationException("java.lang.ClassNotFoundException: " + javaClassName);
        }

        /// <summary>UnityPlayer.UnitySendMessage: calls the method on the named object's scripts.</summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            var target = Host.Objects.FirstOrDefault(o => o.name == objectName && o.activeInHierarchy);
            if (target is null) Debug.LogError("UnitySendMessage: no object " + objectName);
            else target.SendMessage(methodName, message);
        }

        object Invoke(string methodName, object[] args, BindingFlags flags)
        {
            var method = type.GetMethod(methodName, flags | BindingFlags.Public)
                ?? throw new MissingMethodException(type.Name, methodName);
            return method.Invoke(instance, args.Length == 0 ? null : args);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args, BindingFlags.Instance); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            var result = Invoke(methodName, args, BindingFlags.Static);
            if (typeof(ReturnType) == typeof(AndroidJavaObject)) return (ReturnType)(object)new AndroidJavaObject(result.GetType(), result);
            return (ReturnType)result;
        }

        /// <summary>
        /// Releases nothing here; Unity's Dispose frees the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Lookup(className), null) { }
    }
}
