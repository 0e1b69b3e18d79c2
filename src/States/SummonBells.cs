using StandaloneBellTower.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace StandaloneBellTower.States
{
    /// <summary>Summons up to two bells owned by the tower, limited by the configured maximum of living bells.</summary>
    public class SummonBells : BaseSummonState
    {
        private static readonly string[] spawnPoints = { "SpawnPointLeft", "SpawnPointRight" };

        protected override void Summon()
        {
            // Capped at the two spawn points. If the living bells already meet or exceed the
            // configured maximum, count is zero or negative and nothing spawns.
            int count = Mathf.Min(spawnPoints.Length, BellTowerConfig.MaxBells.Value - tracker.AliveBellCount);
            for (int i = 0; i < count; i++)
            {
                tracker.Summon(BellTowerContent.BellMinionMasterPrefab, FindModelChild(spawnPoints[i]), countsAsBell: true);
            }
        }
    }
}
