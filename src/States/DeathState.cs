/*
 * On death, the server kills the tower's bells through the tracker, since they are networked.
 * Every instance then spawns the death effect at the model's position and rotation and destroys
 * the model.
 */
using StandaloneBellTower.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace StandaloneBellTower.States
{
    /// <summary>The tower's death: kill all owned bells, then blow up the model.</summary>
    public class DeathState : EntityStates.GenericCharacterDeath
    {
        public override void OnEnter()
        {
            base.OnEnter();

            if (NetworkServer.active)
            {
                BellTowerMinionTracker tracker = GetComponent<BellTowerMinionTracker>();
                if (tracker)
                {
                    tracker.KillBells();
                }
            }

            // explode at the model and remove it
            Transform modelTransform = modelLocator ? modelLocator.modelTransform : null;
            if (modelTransform)
            {
                if (BellTowerContent.DeathEffectPrefab)
                {
                    Object.Instantiate(BellTowerContent.DeathEffectPrefab, modelTransform.position, modelTransform.rotation);
                }
                Object.Destroy(modelTransform.gameObject);
            }
        }
    }
}
