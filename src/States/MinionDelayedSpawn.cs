using StandaloneBellTower.Components;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace StandaloneBellTower.States
{
    /// <summary>The spawn delay of a summoned minion: regain health over the interval and stand still. Bells take longer than monsters.</summary>
    public class MinionDelayedSpawn : BaseState
    {
        public static float bellDuration = 10f;

        public static float monsterDuration = 5f;

        public static float pulverizeDuration = 4f;

        /// <summary>
        /// The lookup is cached across instances. If "BellBody" isn't found it stays None and is
        /// retried on the next entry.
        /// </summary>
        private static BodyIndex bellBodyIndex = BodyIndex.None;

        private bool isBell;

        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            if (bellBodyIndex == BodyIndex.None)
            {
                bellBodyIndex = BodyCatalog.FindBodyIndex("BellBody");
            }
            isBell = characterBody && characterBody.bodyIndex == bellBodyIndex;
            duration = isBell ? bellDuration : monsterDuration;

            if (NetworkServer.active)
            {
                if (healthComponent)
                {
                    if (isBell)
                    {
                        // Bells start at 1 health and heal 1/10 of full health per second for 10
                        // s, which brings them to full.
                        healthComponent.health = 1f;
                    }
                    else
                    {
                        // monsters spawn at half health; combined with the regen below they come out at full
                        healthComponent.health *= 0.5f;
                    }
                }

                // brief window to be popped apart before fully coalescing
                if (characterBody)
                {
                    // Server only, and it lasts 4 s of the spawn delay.
                    characterBody.AddTimedBuff(RoR2Content.Buffs.Pulverized, pulverizeDuration);
                }
            }

            // stand still while spawning
            if (characterBody)
            {
                // Movement is cleared once on entry only. Nothing re-applies it each tick.
                characterBody.isSprinting = false;
            }
            if (characterDirection)
            {
                // keep facing the current direction
                characterDirection.moveVector = characterDirection.forward;
            }
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
            }
            if (rigidbodyMotor)
            {
                rigidbodyMotor.moveVector = Vector3.zero;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // regenerate over the spawn duration while alive
            if (NetworkServer.active && healthComponent && healthComponent.alive)
            {
                // This is the fraction of full health healed per second. Monsters get 0.5 / 5 =
                // 0.1 per second for 5 s, which adds back the halved 50%. Bells get 1 / 10 per
                // second.
                float healthPerSecond = (isBell ? 1f : 0.5f) / duration;
                healthComponent.HealFraction(healthPerSecond * Time.fixedDeltaTime, default(ProcChainMask));
            }
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return (EntityStates.InterruptPriority)8;
        }
    }
}
