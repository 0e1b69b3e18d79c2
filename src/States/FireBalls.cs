/*
 * Cannonball attack. OnEnter scales the duration and the shot interval by attack speed. On the
 * server it queues every tracked bell whose core lies within maxBellRange. Each volley fires at
 * most two projectiles: one above the next queued living bell and one from the next of the six
 * muzzles. Once the queue is empty and the muzzles are used up, later volleys fire nothing. The
 * shots are fired on the server, while the authority ends the state after duration.
 */
using System.Collections.Generic;
using StandaloneBellTower.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace StandaloneBellTower.States
{
    /// <summary>Fires cannonballs: six staggered shots at muzzles around the tower, interleaved with one shot above each in-range bell.</summary>
    public class FireBalls : EntityStates.BaseState
    {
        public static float baseDuration = 5f;

        public static float baseFireInterval = 0.3f;

        public static float damageCoefficient = 4.5f;

        public static float force = 450f;

        public static float maxBellRange = 60f;

        public static float bellLaunchHeight = 5f;

        private static readonly string[] muzzles = { "MuzzleN", "MuzzleNW", "MuzzleSW", "MuzzleS", "MuzzleSE", "MuzzleNE" };

        private readonly Queue<CharacterMaster> bellQueue = new Queue<CharacterMaster>();

        private float duration;

        private float fireInterval;

        private float fireTimer;

        private int muzzleIndex;

        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 2 this gives a 2.5 s state and a 0.15 s interval. At speed 1,
            // volleys come at 0.3 s, 0.6 s and so on, about sixteen within the 5 s duration.
            duration = baseDuration / attackSpeedStat;
            fireInterval = baseFireInterval / attackSpeedStat;
            fireTimer = fireInterval;
            PlayAnimation("Gesture", "FireBalls", "attackspeed", 4.8f / attackSpeedStat);

            if (NetworkServer.active)
            {
                BellTowerMinionTracker tracker = GetComponent<BellTowerMinionTracker>();
                if (tracker)
                {
                    // Compares squared distances to avoid a square root: 60 becomes 3600.
                    float rangeSqr = maxBellRange * maxBellRange;
                    foreach (CharacterMaster bell in tracker.Bells)
                    {
                        CharacterBody body = bell.GetBody();
                        if (body && (body.corePosition - transform.position).sqrMagnitude <= rangeSqr)
                        {
                            bellQueue.Enqueue(bell);
                        }
                    }
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (NetworkServer.active)
            {
                fireTimer -= Time.fixedDeltaTime;
                if (fireTimer <= 0f)
                {
                    // Adding the interval rather than resetting carries any overshoot into the
                    // next wait. Only one volley fires per FixedUpdate, even if the interval is
                    // shorter than the fixed step.
                    fireTimer += fireInterval;
                    FireVolley();
                }
            }
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        private void FireVolley()
        {
            // bells in range get priority: one shot per volley until the queue is empty...
            while (bellQueue.Count > 0)
            {
                // Bells that died since OnEnter are discarded without using up this volley's bell
                // shot.
                CharacterMaster bell = bellQueue.Dequeue();
                CharacterBody body = bell ? bell.GetBody() : null;
                if (body)
                {
                    Fire(body.corePosition + Vector3.up * bellLaunchHeight);
                    break;
                }
            }

            // ...then the regular rotation around the tower
            if (muzzleIndex < muzzles.Length)
            {
                // The index advances even when the child is missing, so a missing muzzle just
                // loses its slot in the rotation.
                Transform muzzle = FindModelChild(muzzles[muzzleIndex++]);
                if (muzzle)
                {
                    Fire(muzzle.position);
                }
            }
        }

        private void Fire(Vector3 position)
        {
            if (!BellTowerContent.ProjectilePrefab)
            {
                return;
            }
            // Every shot faces along the tower's aim ray, whatever its spawn point.
            FireProjectileInfo fireProjectileInfo = new FireProjectileInfo
            {
                projectilePrefab = BellTowerContent.ProjectilePrefab,
                position = position,
                rotation = Util.QuaternionSafeLookRotation(GetAimRay().direction),
                owner = gameObject,
                damage = damageStat * damageCoefficient,
                force = force,
                crit = RollCrit(),
            };
            ProjectileManager.instance.FireProjectile(fireProjectileInfo);
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
