/*
 * Timed area attack. OnEnter scales the duration by attack speed and starts the animation. The
 * authority leaves after that duration. The blast itself happens in OnExit, so an early
 * interruption cancels it. DoStomp fires the damage only on the server, but every instance spawns
 * the visual effect.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace StandaloneBellTower.States
{
    /// <summary>A single area attack around the tower, fired when the stomp has run its full duration.</summary>
    public class Stomp : EntityStates.BaseState
    {
        public static float baseDuration = 5f;

        public static float damageCoefficient = 10f;

        public static float radius = 15f;

        public static float force = 1500f;

        public static float procCoefficient = 1.5f;

        private const float clientTimingSlack = 0.5f;

        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            PlayAnimation("Gesture", "Stomp", "attackspeed", duration * 1.16f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            // stomp on the way out once the full duration has passed; non-authority
            // instances allow a little slack since their timing lags behind.
            float stompTime = isAuthority ? duration : duration - clientTimingSlack;
            // The alive check keeps a tower that is exiting because it died from stomping.
            if (fixedAge >= stompTime && healthComponent && healthComponent.alive)
            {
                DoStomp();
            }
            base.OnExit();
        }

        private void DoStomp()
        {
            Transform centerTransform = FindModelChild("Stomp");
            if (!centerTransform)
            {
                return;
            }
            if (NetworkServer.active)
            {
                // Deals full damage, ten times the damage stat, across the whole 15-unit radius.
                // There is no falloff and no line-of-sight test, and anything hit is stunned for
                // one second.
                new BlastAttack
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = teamComponent.teamIndex,
                    position = centerTransform.position,
                    radius = radius,
                    baseDamage = damageStat * damageCoefficient,
                    baseForce = force,
                    procCoefficient = procCoefficient,
                    crit = RollCrit(),
                    falloffModel = BlastAttack.FalloffModel.None,
                    damageType = DamageType.Stun1s,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    losType = BlastAttack.LoSType.None,
                }.Fire();
            }
            if (BellTowerContent.StompEffectPrefab)
            {
                // Parented to the Stomp child, so the effect moves with the model.
                Object.Instantiate(BellTowerContent.StompEffectPrefab, centerTransform);
            }
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
