// Stand-in for Unity's engine types (UnityEngine), which cannot be had here: only the members that
// the library and its example call.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for UnityEngine.Object, the base of every engine object and asset.
    /// </summary>
    public class Object
    {
        public string name;
    }

    /// <summary>
    /// Stands in for UnityEngine.ScriptableObject, a data asset.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    /// <summary>
    /// Stands in for UnityEngine.Debug; messages go to the console.
    /// </summary>
    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>
    /// Stands in for UnityEngine.CreateAssetMenuAttribute, which adds an asset to the editor's Create menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    /// <summary>
    /// Stands in for UnityEngine.SerializeField, which makes the engine serialize a private field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
