/*
 * Summons monsters drawn from the stage's weighted monster selection. The config can disable this,
 * and nothing happens without stage info or an empty selection. The number spawned is the smaller
 * of two spawn points and the configured maximum minus monsters already alive. For example, a
 * maximum of 3 with 2 alive spawns one at SpawnPointFront. A negative difference spawns none.
 */
using StandaloneBellTower.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace StandaloneBellTower.States
{
    /// <summary>Summons up to two monsters rolled from the stage's monster selection, owned by the tower and limited by the configured maximum of living summoned monsters.</summary>
    public class SummonMonsters : BaseSummonState
    {
        public static int maxCreditCost = 400;

        public static int maxRolls = 10;

        private static readonly string[] spawnPoints = { "SpawnPointFront", "SpawnPointBack" };

        protected override void Summon()
        {
            if (!BellTowerConfig.SummonMonsters.Value || !ClassicStageInfo.instance)
            {
                return;
            }
            WeightedSelection<DirectorCard> monsterSelection = ClassicStageInfo.instance.monsterSelection;
            if (monsterSelection == null || monsterSelection.Count == 0)
            {
                return;
            }
            int count = Mathf.Min(spawnPoints.Length, BellTowerConfig.MaxSummonedMonsters.Value - tracker.AliveMonsterCount);
            for (int i = 0; i < count; i++)
            {
                SpawnCard spawnCard = RollSpawnCard(monsterSelection);
                if (!spawnCard)
                {
                    continue;
                }
                tracker.Summon(spawnCard.prefab, FindModelChild(spawnPoints[i]), countsAsBell: false);
            }
        }

        private static SpawnCard RollSpawnCard(WeightedSelection<DirectorCard> selection)
        {
            for (int i = 0; i < maxRolls; i++)
            {
                // A random value in [0, 1) picks a card by weight.
                DirectorCard choice = selection.Evaluate(Random.value);
                SpawnCard spawnCard = choice?.spawnCard;
                // A card qualifies only if it has a prefab, is currently available and costs
                // strictly under maxCreditCost.
                if (spawnCard && spawnCard.prefab && choice.IsAvailable() && spawnCard.directorCreditCost < maxCreditCost
                    // only human-sized hulls
                    && spawnCard.hullSize == HullClassification.Human)
                {
                    return spawnCard;
                }
            }
            // Reached after maxRolls failed picks. The caller then leaves that spawn point empty.
            return null;
        }
    }
}
