// A plain stand-in for the BepInEx mod loader, not the loader itself: only what the plug-in
// calls, so that it builds and runs here.
using System;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    /// <summary>Names a plug-in for the loader; its name also names the plug-in's log.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) => Name = name;

        public string Name { get; }
    }

    /// <summary>The base of every plug-in: a component with a log named after the plug-in.</summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    /// <summary>Writes each line to the console with its level and source.</summary>
    public class ManualLogSource
    {
        private readonly string source;

        public ManualLogSource(string source) => this.source = source;

        public void LogInfo(object data) => Write("Info", data);
        public void LogWarning(object data) => Write("Warning", data);
        public void LogError(object data) => Write("Error", data);

        private void Write(string level, object data) => Console.WriteLine($"[{level,-7}:{source}] {data}");
    }
}
