/*
 * Base state for the tower's summon skills. OnEnter plays the summon sound, finds the Portal child
 * and the minion tracker, and calls the subclass's Summon only on the server. FixedUpdate attaches
 * one beam to each minion owned by this body's master every beamRefreshInterval. A dictionary
 * prevents duplicate beams. The authority leaves the state once duration has passed, and OnExit
 * destroys every beam still alive.
 */
using System.Collections.Generic;
using StandaloneBellTower.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace StandaloneBellTower.States
{
    /// <summary>Shared behavior for the tower's two summons: spawn the minions, then keep portal beams between the portal and every owned minion.</summary>
    public abstract class BaseSummonState : EntityStates.BaseState
    {
        public static float duration = 10f;

        public static float beamRefreshInterval = 0.5f;

        protected BellTowerMinionTracker tracker;

        private Transform portal;

        private readonly Dictionary<CharacterMaster, GameObject> beams = new Dictionary<CharacterMaster, GameObject>();

        /// <summary>
        /// Starts at zero, so the first FixedUpdate refreshes beams at once.
        /// </summary>
        private float beamRefreshTimer;

        protected abstract void Summon();

        public override void OnEnter()
        {
            base.OnEnter();
            Util.PlaySound("BellTowerSummon", gameObject);
            portal = FindModelChild("Portal");
            tracker = GetComponent<BellTowerMinionTracker>();

            // the minions are networked entities, so only the server spawns them
            if (NetworkServer.active && tracker)
            {
                Summon();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            beamRefreshTimer -= Time.fixedDeltaTime;
            if (beamRefreshTimer <= 0f)
            {
                beamRefreshTimer = beamRefreshInterval;
                // Runs on every instance, not only the server, so each client draws beams for the
                // minions replicated to it.
                RefreshBeams();
            }
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        private void RefreshBeams()
        {
            // beam each new minion from its hurtbox to the portal; minions without a
            // hurtbox don't get one
            CharacterMaster master = characterBody ? characterBody.master : null;
            if (!master || !portal || !BellTowerContent.BeamPrefab)
            {
                return;
            }
            // Matches minions by owner master rather than body. Minions kept from earlier summons
            // also get a beam.
            foreach (CharacterMaster candidate in CharacterMaster.readOnlyInstancesList)
            {
                if (!candidate.minionOwnership || candidate.minionOwnership.ownerMaster != master || beams.ContainsKey(candidate))
                {
                    continue;
                }
                CharacterBody body = candidate.GetBody();
                if (!body || !body.mainHurtBox)
                {
                    continue;
                }
                // Parenting the beam to the hurtbox makes it follow the minion and disappear with
                // it. The end point is then pointed at the portal through its CopyTransform.
                GameObject beam = Object.Instantiate(BellTowerContent.BeamPrefab, body.mainHurtBox.transform);
                BeamController controller = beam.GetComponentInChildren<BeamController>();
                if (controller && controller.endPoint)
                {
                    CopyTransform copyTransform = controller.endPoint.GetComponent<CopyTransform>();
                    if (copyTransform)
                    {
                        copyTransform.target = portal.gameObject;
                    }
                }
                // Recorded even when no controller was found, so that minion is never retried.
                beams[candidate] = beam;
            }
        }

        public override void OnExit()
        {
            foreach (GameObject beam in beams.Values)
            {
                // Skips beams already destroyed together with their minion.
                if (beam)
                {
                    Object.Destroy(beam);
                }
            }
            beams.Clear();
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
