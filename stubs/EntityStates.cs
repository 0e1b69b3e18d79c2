// Stand-in for the game's entity states (EntityStates), which cannot be had here: the base
// state with the members that the plug-in's states use, and the generic main and death states.
// Animations are printed, as there is no animator.
using System;
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill,
        PrioritySkill,
        Pain,
        Stun,
        Frozen,
        Vehicle,
        Death
    }

    public struct SerializableEntityStateType
    {
        public Type stateType;

        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        public EntityState Instantiate()
        {
            return (EntityState)Activator.CreateInstance(stateType);
        }
    }

    public class EntityState
    {
        public EntityStateMachine outer;

        protected float fixedAge { get; set; }

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        /// <summary>
        /// True whenever the server is active here; the game instead checks authority over the
        /// machine's network identity.
        /// </summary>
        protected bool isAuthority => NetworkServer.active;
        protected CharacterBody characterBody => GetComponent<CharacterBody>();
        protected HealthComponent healthComponent => GetComponent<HealthComponent>();
        protected TeamComponent teamComponent => GetComponent<TeamComponent>();
        protected ModelLocator modelLocator => GetComponent<ModelLocator>();
        protected CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        protected RigidbodyMotor rigidbodyMotor => GetComponent<RigidbodyMotor>();

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }

        protected T GetComponent<T>()
        {
            return outer.GetComponent<T>();
        }

        protected Transform FindModelChild(string childName)
        {
            Transform model = modelLocator ? modelLocator.modelTransform : null;
            return model ? model.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == childName) : null;
        }

        protected void PlayAnimation(string layerName, string animationStateName)
        {
            Console.WriteLine($"animation {animationStateName} on {layerName}");
        }

        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            Console.WriteLine($"animation {animationStateName} on {layerName} for {duration:0.##} s");
        }

        /// <summary>
        /// Always the object's position and forward here; the game aims from the body's input bank
        /// when it has one.
        /// </summary>
        protected Ray GetAimRay()
        {
            return new Ray(transform.position, transform.forward);
        }
    }

    public class BaseState : EntityState
    {
        protected float attackSpeedStat = 1f;
        protected float damageStat;

        public override void OnEnter()
        {
            base.OnEnter();
            if (characterBody)
            {
                attackSpeedStat = characterBody.attackSpeed;
                damageStat = characterBody.damage;
            }
        }

        protected bool RollCrit()
        {
            return characterBody && UnityEngine.Random.value * 100f < characterBody.crit;
        }
    }

    /// <summary>
    /// Empty here, so the main state only ages each step; the game's version moves, jumps and reads
    /// skill input.
    /// </summary>
    public class GenericCharacterMain : BaseState
    {
    }

    public class GenericCharacterDeath : BaseState
    {
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
