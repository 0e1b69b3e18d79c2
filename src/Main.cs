/*
 * Plugin entry point. Awake stores the instance, starts logging and records the plugin's folder.
 * It then initializes the config, registers the BellTower.bnk sound bank from that folder, adds
 * the Language folder to the language roots, and registers the content pack provider.
 * PluginDirectory must be set first, because the file paths built here and in the later callbacks
 * depend on it.
 */
using System.Collections.Generic;
using System.IO;
using BepInEx;
using RoR2;

namespace StandaloneBellTower
{
    /// <summary>
    /// Hard dependencies on the R2API director and sound modules. BepInEx will not load this plugin
    /// without them.
    /// </summary>
    [BepInDependency("com.bepis.r2api.director", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.sound", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class Main : BaseUnityPlugin
    {
        public const string PluginGUID = PluginAuthor + "." + PluginName;
        public const string PluginAuthor = "Ixladex";
        public const string PluginName = "StandaloneBellTower";
        public const string PluginVersion = "1.0.0";

        internal static Main Instance { get; private set; }
        public static string PluginDirectory { get; private set; }

        public void Awake()
        {
            Instance = this;
            Log.Init(Logger);
            PluginDirectory = Path.GetDirectoryName(Info.Location);
            BellTowerConfig.Init(Config);
            // ReadAllBytes throws if the bank file is absent. The remaining registrations in Awake
            // would then not run.
            R2API.SoundAPI.SoundBanks.Add(File.ReadAllBytes(Path.Combine(PluginDirectory, "BellTower.bnk")));
            Language.collectLanguageRootFolders += (List<string> folders) => folders.Add(Path.Combine(PluginDirectory, "Language"));
            RoR2.ContentManagement.ContentManager.collectContentPackProviders += (addContentPackProvider) => addContentPackProvider(new BellTowerContent());
        }
    }
}
