/*
 * Binds the BepInEx settings that control where and how often the Bell Tower spawns and how many
 * bells and monsters each one keeps alive. Init has to run before anything reads an entry, because
 * every property stays null until then. GetStageNames turns the comma-separated stage list into a
 * set, which spawn registration uses to pick stages.
 */
using BepInEx.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandaloneBellTower
{
    internal static class BellTowerConfig
    {
        internal static ConfigEntry<string> Stages { get; private set; }
        internal static ConfigEntry<int> SpawnWeight { get; private set; }
        internal static ConfigEntry<int> DirectorCost { get; private set; }
        internal static ConfigEntry<int> MinimumStageCompletions { get; private set; }

        internal static ConfigEntry<int> MaxBells { get; private set; }
        internal static ConfigEntry<bool> SummonMonsters { get; private set; }
        internal static ConfigEntry<int> MaxSummonedMonsters { get; private set; }

        /// <summary>
        /// Bind creates each entry with its default if it is missing and otherwise reads the saved
        /// value; callers read the live value later through .Value.
        /// </summary>
        internal static void Init(ConfigFile config)
        {
            Stages = config.Bind("Spawning", "Stages",
                "goolake, ancientloft, wispgraveyard, skymeadow",
                "Comma separated internal stage names the Bell Tower can spawn on (as a champion, so also as a teleporter boss). Modded stages work too.");
            SpawnWeight = config.Bind("Spawning", "Spawn Weight", 1, "Director selection weight within the Champions category.");
            DirectorCost = config.Bind("Spawning", "Director Cost", 750, "Credits the director has to spend to spawn a Bell Tower.");
            MinimumStageCompletions = config.Bind("Spawning", "Minimum Stage Completions", 1,
                "How many stages have to be cleared before the Bell Tower can appear.");

            MaxBells = config.Bind("Summons", "Max Bells", 4,
                "Maximum Brass Contraptions a single Bell Tower keeps alive. They act as extra launch points for its barrage.");
            SummonMonsters = config.Bind("Summons", "Summon Monsters", true,
                "Whether the Bell Tower can call in monsters from the current stage's spawn pool.");
            MaxSummonedMonsters = config.Bind("Summons", "Max Summoned Monsters", 4,
                "Maximum monsters a single Bell Tower keeps alive through its summon. The original mod had no limit, which piled up enemies during long fights.");
        }

        /// <summary>
        /// For example, " goolake,,SkyMeadow, " is split into "goolake" and "SkyMeadow" after the
        /// empty piece between the commas is dropped. Entries made only of spaces trim to empty and
        /// are filtered out, and names that differ only by case collapse into one because the set
        /// ignores case.
        /// </summary>
        internal static HashSet<string> GetStageNames()
        {
            return new HashSet<string>(Stages.Value
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .Where(s => s.Length > 0),
                StringComparer.OrdinalIgnoreCase);
        }
    }
}
