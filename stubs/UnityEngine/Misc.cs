// Stand-in for the Unity engine (ScriptableObject, inspector attributes, AndroidJavaObject/Class, SocialPlatforms and Rendering namespaces): records Java calls, no Android.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public sealed class HideInInspector : Attribute { }

    public sealed class SerializeField : Attribute { }

    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public class AndroidJavaObject : IDisposable
    {
        public static List<string> Calls { get; } = new List<string>();

        readonly string _name;

        internal AndroidJavaObject(string name) { _name = name; }

        public void Call(string methodName, params object[] args) =>
            Calls.Add($"{_name}.{methodName}({string.Join(", ", args)})");

        /// <summary>
        /// Always builds a new recording object named after the field and casts it to T, so only
        /// object types work; Unity reads the Java static field's actual value.
        /// </summary>
        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(_name + "." + fieldName);

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class Placeholder { }
}

namespace UnityEngine.Rendering
{
    internal static class Placeholder { }
}
