// Stand-in for BepInEx, the plug-in loader, which cannot be had here: the plug-in base class
// with its Info, Logger and Config, the loader's attributes, a console log source and a .cfg
// settings file in BepInEx's layout. Only the members that the plug-in and its example call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags
        {
            HardDependency = 1
        }

        /// <summary>
        /// The flags argument is dropped here; BepInEx keeps it in the attribute's Flags property.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
        }

        public string DependencyGUID { get; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = new PluginInfo { Metadata = metadata, Location = Bootstrap.Chainloader.loadingLocation ?? GetType().Assembly.Location };
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", metadata.GUID + ".cfg"), true, metadata);
        }

        public PluginInfo Info { get; }
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        internal static string loadingLocation;

        /// <summary>The R2API modules that a game's plug-ins depend on, loaded anew with each game.</summary>
        private static readonly Dictionary<string, Action> modules = new Dictionary<string, Action>
        {
            ["com.bepis.r2api.director"] = R2API.DirectorAPI.Load,
            ["com.bepis.r2api.sound"] = R2API.SoundAPI.SoundBanks.Load,
        };

        /// <summary>
        /// Loads a plug-in as the loader does: its dependencies first, then the plug-in is added to
        /// the loader's manager object, where its Awake runs.
        /// </summary>
        public static BaseUnityPlugin LoadPlugin(Type pluginType, string location)
        {
            foreach (BepInDependency dependency in pluginType.GetCustomAttributes<BepInDependency>())
            {
                modules[dependency.DependencyGUID]();
            }
            loadingLocation = location;
            try
            {
                return (BaseUnityPlugin)new GameObject("BepInEx_Manager").AddComponent(pluginType);
            }
            finally
            {
                loadingLocation = null;
            }
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogError(object data) => Log("Error", data);
        public void LogWarning(object data) => Log("Warning", data);

        private void Log(string level, object data)
        {
            Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        internal ConfigEntry(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Setting Value here changes only this object; in BepInEx it raises SettingChanged and, by
        /// default, saves the file.
        /// </summary>
        public T Value { get; set; }
    }

    /// <summary>
    /// A settings file: the values a user wrote are read when a setting is bound, and each
    /// missing setting is written with its default and description.
    /// </summary>
    public class ConfigFile
    {
        private readonly string path;
        private readonly BepInPlugin owner;
        private readonly Dictionary<(string, string), string> written = new Dictionary<(string, string), string>();
        private readonly List<(string section, string key, string value, string description, object defaultValue)> bound = new List<(string, string, string, string, object)>();

        /// <summary>
        /// saveOnInit is ignored here: the file is first written when a missing setting is bound,
        /// whereas BepInEx writes a new file at once when saveOnInit is true.
        /// </summary>
        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata)
        {
            path = configPath;
            owner = ownerMetadata;
            string section = "";
            foreach (string raw in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    string[] parts = line.Split(new[] { '=' }, 2);
                    written[(section, parts[0].Trim())] = parts[1].Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            bool missing = !written.TryGetValue((section, key), out string text);
            // A written value that does not parse throws here; BepInEx logs a warning and keeps
            // the default.
            T value = missing ? defaultValue : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            bound.Add((section, key, Format(value), description, defaultValue));
            if (missing)
            {
                Save();
            }
            return new ConfigEntry<T>(value);
        }

        private static string Format(object value)
        {
            return value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private void Save()
        {
            var text = new StringBuilder();
            text.AppendLine($"## Settings file was created by plugin {owner.Name} v{owner.Version}");
            text.AppendLine($"## Plugin GUID: {owner.GUID}");
            // Only bound settings are written, so keys read from the file but never bound are
            // lost; BepInEx writes such orphaned entries back.
            foreach (var section in bound.GroupBy(b => b.section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.AppendLine().AppendLine($"[{section.Key}]");
                foreach (var entry in section)
                {
                    text.AppendLine().AppendLine("## " + entry.description);
                    text.AppendLine($"# Setting type: {entry.defaultValue.GetType().Name}");
                    text.AppendLine($"# Default value: {Format(entry.defaultValue)}");
                    text.AppendLine($"{entry.key} = {entry.value}");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }
}
