/*
 * Sets up each test with a new temporary plug-in folder that holds the sound bank, the asset
 * bundle and the English language file, all copied from the test output folder. The temporary
 * folder becomes the current directory, and settings can be written into it as a config file. Load
 * hands that folder to Host and returns the loaded content packs, and Tower goes on to spawn a
 * tower and step it into main. Output redirects Console.Out while an action runs. The current
 * directory and Console.Out belong to the whole process, which is why the assembly attribute turns
 * off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts a game through the example's host steps, from a fresh plug-in folder that is also
    /// the current folder, so each test has its own settings file.
    /// </summary>
    internal static class Game
    {
        internal static string PluginFolder(string settings = null, string leaveOut = null)
        {
            // Format "N" gives 32 hex digits with no hyphens, so every call gets a folder name no
            // earlier run has used.
            string folder = Path.Combine(Path.GetTempPath(), "belltower-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Language", "en"));
            // leaveOut must match one of these relative strings exactly. For example,
            // "belltowerassets" leaves the bundle out, so a test can load the plug-in without it.
            foreach (string file in new[] { "BellTower.bnk", "belltowerassets", "Language/en/StandaloneBellTower.json" }.Where(f => f != leaveOut))
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(folder, file));
            }
            // From here on, relative paths such as the config folder below resolve inside the new
            // plug-in folder.
            Directory.SetCurrentDirectory(folder);
            if (settings != null)
            {
                Directory.CreateDirectory("BepInEx/config");
                File.WriteAllText("BepInEx/config/Ixladex.StandaloneBellTower.cfg", settings);
            }
            return folder;
        }

        internal static ContentPack[] Load(string settings = null, string leaveOut = null)
        {
            Host.LoadPlugin(PluginFolder(settings, leaveOut));
            return Host.LoadContent();
        }

        /// <summary>A tower on goolake, past its spawn state.</summary>
        internal static CharacterBody Tower(string settings = null)
        {
            Load(settings);
            CharacterBody tower = Host.Spawn(Host.FindTowerCard(Host.EnterStage("goolake", 1)), Vector3.zero);
            Host.StepUntilMain(Body(tower));
            return tower;
        }

        internal static EntityStateMachine Body(Component body)
        {
            return EntityStateMachine.FindByCustomName(body.gameObject, "Body");
        }

        internal static bool Near(Vector3 a, Vector3 b)
        {
            // Vectors count as equal when their difference is shorter than 0.001.
            return (a - b).magnitude < 1e-3f;
        }

        internal static string Output(Action action)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Console.Out is restored in finally, so a throwing action cannot leave the
                // console redirected. In that case the exception propagates and no text is
                // returned.
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
