// Stand-in for R2API's sound and director modules, which cannot be had here: sound banks are
// kept, and monster cards are added to the pools of the stages that their predicate picks.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;

namespace R2API
{
    public static class SoundAPI
    {
        public static class SoundBanks
        {
            public static readonly List<byte[]> loaded = new List<byte[]>();

            internal static void Load()
            {
                loaded.Clear();
            }

            /// <summary>
            /// Returns the running count as the bank ID and loads nothing; R2API returns the ID
            /// that the sound engine gives the loaded bank.
            /// </summary>
            public static uint Add(byte[] bank)
            {
                loaded.Add(bank);
                return (uint)loaded.Count;
            }
        }
    }

    public static class DirectorAPI
    {
        private static readonly List<(DirectorCardHolder holder, Predicate<StageInfo> predicate)> monsters = new List<(DirectorCardHolder, Predicate<StageInfo>)>();

        internal static void Load()
        {
            monsters.Clear();
        }

        public enum MonsterCategory
        {
            Champions,
            Minibosses,
            BasicMonsters
        }

        public class DirectorCardHolder
        {
            public DirectorCard Card;
            public MonsterCategory MonsterCategory;
        }

        public struct StageInfo
        {
            internal string internalName;

            public string ToInternalStageName()
            {
                return internalName;
            }
        }

        public static class Helpers
        {
            /// <summary>
            /// addToFamilies is ignored here; R2API also adds the card to monster family pools when
            /// it is true.
            /// </summary>
            public static void AddNewMonsterToStagesWhere(DirectorCardHolder monsterCardHolder, bool addToFamilies, Predicate<StageInfo> predicate)
            {
                monsters.Add((monsterCardHolder, predicate));
            }
        }

        /// <summary>Runs as a stage builds its monster pool, where R2API hooks the game.</summary>
        internal static void AddMonstersTo(string stageName, DirectorCardCategorySelection pool)
        {
            var stage = new StageInfo { internalName = stageName };
            foreach ((DirectorCardHolder holder, Predicate<StageInfo> predicate) in monsters.Where(m => m.predicate(stage)))
            {
                int index = Array.FindIndex(pool.categories, c => c.name == holder.MonsterCategory.ToString());
                pool.categories[index].cards = pool.categories[index].cards.Append(holder.Card).ToArray();
            }
        }
    }
}
