/*
 * The tower's entry state. It plays the spawn animation and sound, starts the dust particles and
 * camera shake on the SpawnDust child when present, and lets the authority return to the main
 * state after seven seconds.
 */
using RoR2;
using UnityEngine;

namespace StandaloneBellTower.States
{
    public class SpawnState : EntityStates.BaseState
    {
        public static float duration = 7f;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Main", "Spawn");
            Util.PlaySound("BellTowerSpawn", gameObject);
            // Each effect is optional. A missing child or component just skips that part.
            Transform spawnDust = FindModelChild("SpawnDust");
            if (spawnDust)
            {
                ParticleSystem particleSystem = spawnDust.GetComponent<ParticleSystem>();
                if (particleSystem)
                {
                    particleSystem.Play(withChildren: true);
                }
                ShakeEmitter shakeEmitter = spawnDust.GetComponent<ShakeEmitter>();
                if (shakeEmitter)
                {
                    shakeEmitter.StartShake();
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return (EntityStates.InterruptPriority)9;
        }
    }
}
