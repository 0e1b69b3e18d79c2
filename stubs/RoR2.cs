// Stand-in for the game's own assemblies, which cannot be had here: content loading and its
// catalogs, bodies, masters and their summons, health and death, teams, entity state machines,
// the stage's monster pool, projectiles and blasts. Plain: only the members that the plug-in
// and its example call, fields for data, behaviour only where the plug-in needs a result.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EntityStates;
using Newtonsoft.Json.Linq;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RoR2
{
    public static class Language
    {
        public static event Action<List<string>> collectLanguageRootFolders;

        /// <summary>Looks the token up in the English JSON strings of the gathered folders.</summary>
        public static string GetString(string token)
        {
            // Reads and parses the files on every call, and only from the en folders; the game
            // loads the chosen language once and keeps its strings.
            var folders = new List<string>();
            collectLanguageRootFolders?.Invoke(folders);
            foreach (string file in folders.Select(f => Path.Combine(f, "en")).Where(Directory.Exists).SelectMany(Directory.GetFiles))
            {
                JToken text = JObject.Parse(File.ReadAllText(file))["strings"]?[token];
                if (text != null)
                {
                    return (string)text;
                }
            }
            return token;
        }
    }

    public static class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            // Only prints and returns 0; the game posts the Wwise event and returns its playing
            // ID.
            Console.WriteLine($"sound {soundString} on {gameObject.name}");
            return 0;
        }

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return forward.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(forward) : Quaternion.identity;
        }
    }

    public enum TeamIndex
    {
        None = -1,
        Neutral,
        Player,
        Monster
    }

    public enum BodyIndex
    {
        None = -1
    }

    public enum HullClassification
    {
        Human,
        Golem,
        BeetleQueen
    }

    public enum DamageType
    {
        Generic,
        Stun1s
    }

    public enum AttackerFiltering
    {
        NeverHitSelf,
        AlwaysHitSelf
    }

    public enum ItemDisplayRuleType
    {
        ParentedPrefab
    }

    [Flags]
    public enum LimbFlags
    {
        None = 0
    }

    public struct ProcChainMask
    {
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public class TeamFilter : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public class BuffDef : ScriptableObject
    {
    }

    public static class RoR2Content
    {
        public static class Buffs
        {
            public static readonly BuffDef Pulverized = new BuffDef { name = "bdPulverized" };
        }
    }

    public class EquipmentDef : ScriptableObject
    {
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
    }

    public struct ItemDisplayRule
    {
        public ItemDisplayRuleType ruleType;
        public GameObject followerPrefab;
        public string childName;
        public Vector3 localPos;
        public Vector3 localAngles;
        public Vector3 localScale;
        public LimbFlags limbMask;
    }

    public struct DisplayRuleGroup
    {
        public ItemDisplayRule[] rules;
    }

    public class ItemDisplayRuleSet : ScriptableObject
    {
        public struct KeyAssetRuleGroup
        {
            public UnityEngine.Object keyAsset;
            public DisplayRuleGroup displayRuleGroup;
        }

        public KeyAssetRuleGroup[] keyAssetRuleGroups = new KeyAssetRuleGroup[0];
    }

    public class GenericSkill : MonoBehaviour
    {
        public SkillFamily skillFamily;
    }

    public class CharacterModel : MonoBehaviour
    {
        public ItemDisplayRuleSet itemDisplayRuleSet;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class HurtBox : MonoBehaviour
    {
        private static readonly List<HurtBox> bullseyes = new List<HurtBox>();

        public HealthComponent healthComponent;
        public bool isBullseye;

        public static IReadOnlyList<HurtBox> readOnlyBullseyesList
        {
            get
            {
                bullseyes.RemoveAll(h => !h);
                return bullseyes;
            }
        }

        public TeamIndex teamIndex => healthComponent ? healthComponent.GetComponent<TeamComponent>().teamIndex : TeamIndex.None;

        /// <summary>
        /// Bullseyes join the list once, in Awake, and destroyed ones drop out only when the list
        /// is read; the game adds them on enable and removes them on disable.
        /// </summary>
        private void Awake()
        {
            if (isBullseye)
            {
                bullseyes.Add(this);
            }
        }
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
        public HurtBox mainHurtBox;

        /// <summary>Gathers the model's hurt boxes again.</summary>
        public void OnValidate()
        {
            hurtBoxes = GetComponentsInChildren<HurtBox>(true);
        }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;

        public Vector3 forward => transform.forward;
    }

    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 moveDirection;
    }

    public class RigidbodyMotor : MonoBehaviour
    {
        public Vector3 moveVector;
    }

    public class Inventory : MonoBehaviour
    {
        public int[] itemStacks = new int[0];

        public void CopyItemsFrom(Inventory other)
        {
            itemStacks = (int[])other.itemStacks.Clone();
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        public string baseNameToken;
        /// <summary>
        /// Stats are plain fields here; the game computes maxHealth, damage, attackSpeed and crit
        /// in RecalculateStats from base stats, level and items.
        /// </summary>
        public float maxHealth = 100f;
        public float damage = 12f;
        public float attackSpeed = 1f;
        public float crit;
        public bool isSprinting;
        public BodyIndex bodyIndex = BodyIndex.None;
        public SerializableEntityStateType preferredInitialStateType;
        private readonly List<(BuffDef buff, float timeLeft)> timedBuffs = new List<(BuffDef, float)>();

        public CharacterMaster master { get; internal set; }

        public Inventory inventory => master ? master.inventory : null;

        public HealthComponent healthComponent => GetComponent<HealthComponent>();

        public Vector3 corePosition => transform.position;

        public HurtBox mainHurtBox
        {
            get
            {
                ModelLocator locator = GetComponent<ModelLocator>();
                HurtBoxGroup group = locator && locator.modelTransform ? locator.modelTransform.GetComponent<HurtBoxGroup>() : null;
                return group ? group.mainHurtBox : null;
            }
        }

        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            timedBuffs.Add((buffDef, duration));
        }

        public bool HasBuff(BuffDef buffDef)
        {
            return timedBuffs.Any(b => b.buff == buffDef);
        }

        private void FixedUpdate()
        {
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                float timeLeft = timedBuffs[i].timeLeft - Time.fixedDeltaTime;
                if (timeLeft <= 0f)
                {
                    timedBuffs.RemoveAt(i);
                }
                else
                {
                    timedBuffs[i] = (timedBuffs[i].buff, timeLeft);
                }
            }
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        private float currentHealth;

        public float fullHealth => GetComponent<CharacterBody>().maxHealth;

        public bool alive => currentHealth > 0f;

        /// <summary>Falling to zero sends the body into its death state.</summary>
        public float health
        {
            get
            {
                return currentHealth;
            }
            set
            {
                bool wasAlive = alive;
                currentHealth = value;
                if (wasAlive && !alive)
                {
                    Console.WriteLine($"{name} dies");
                    GetComponent<CharacterDeathBehavior>()?.OnDeath();
                }
            }
        }

        private void Awake()
        {
            currentHealth = fullHealth;
        }

        public void HealFraction(float fraction, ProcChainMask procChainMask)
        {
            if (alive)
            {
                health = Mathf.Min(fullHealth, health + fraction * fullHealth);
            }
        }
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public SerializableEntityStateType deathState;

        internal void OnDeath()
        {
            EntityStateMachine.FindByCustomName(gameObject, "Body")?.SetNextState(deathState.Instantiate());
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;
        private EntityState nextState;

        public EntityState state { get; private set; }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            return gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);
        }

        private void Awake()
        {
            if (initialStateType.stateType != null)
            {
                SetState(initialStateType.Instantiate());
            }
        }

        private void FixedUpdate()
        {
            if (nextState != null)
            {
                EntityState entered = nextState;
                nextState = null;
                SetState(entered);
            }
            state?.FixedUpdate();
        }

        public void SetNextState(EntityState newNextState)
        {
            nextState = newNextState;
        }

        public void SetNextStateToMain()
        {
            SetNextState(mainStateType.Instantiate());
        }

        /// <summary>Taken when its priority is at least the current state's minimum.</summary>
        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if (state != null && interruptPriority < state.GetMinimumInterruptPriority())
            {
                return false;
            }
            SetNextState(newNextState);
            return true;
        }

        private void SetState(EntityState newState)
        {
            state?.OnExit();
            state = newState;
            state.outer = this;
            Console.WriteLine($"{name} {customName}: {state.GetType().Name}");
            state.OnEnter();
        }
    }

    public class MinionOwnership : MonoBehaviour
    {
        public CharacterMaster ownerMaster { get; private set; }

        public void SetOwner(CharacterMaster newOwner)
        {
            ownerMaster = newOwner;
        }
    }

    public class CharacterMaster : MonoBehaviour
    {
        private static readonly List<CharacterMaster> instances = new List<CharacterMaster>();

        public GameObject bodyPrefab;
        public TeamIndex teamIndex;
        private CharacterBody body;

        public static IReadOnlyList<CharacterMaster> readOnlyInstancesList
        {
            get
            {
                // Masters join in Awake and destroyed ones are pruned only when the list is read;
                // the game adds and removes them on enable and disable.
                instances.RemoveAll(m => !m);
                return instances;
            }
        }

        public MinionOwnership minionOwnership => GetComponent<MinionOwnership>();

        public Inventory inventory => GetComponent<Inventory>();

        private void Awake()
        {
            instances.Add(this);
        }

        public CharacterBody GetBody()
        {
            return body ? body : null;
        }

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            body = UnityEngine.Object.Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
            body.master = this;
            body.GetComponent<TeamComponent>().teamIndex = teamIndex;
            Console.WriteLine($"{name} spawns {body.name} at {position}, {body.healthComponent.health} health");
            return body;
        }

        /// <summary>The body dies and the master goes.</summary>
        public void TrueKill()
        {
            if (body && body.healthComponent)
            {
                body.healthComponent.health = 0f;
            }
            Destroy(gameObject);
        }

        public bool IsDeadAndOutOfLivesServer()
        {
            return !body || !body.healthComponent.alive;
        }
    }

    public class MasterSummon
    {
        public GameObject masterPrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject summonerBodyObject;
        public bool ignoreTeamMemberLimit;
        public Inventory inventoryToCopy;

        /// <summary>
        /// ignoreTeamMemberLimit is never read, so the summon always happens here; the game's
        /// Perform returns null when the team is at its member limit, unless that flag is set.
        /// </summary>
        public CharacterMaster Perform()
        {
            CharacterBody summoner = summonerBodyObject.GetComponent<CharacterBody>();
            CharacterMaster master = UnityEngine.Object.Instantiate(masterPrefab, position, rotation).GetComponent<CharacterMaster>();
            master.teamIndex = summonerBodyObject.GetComponent<TeamComponent>().teamIndex;
            if (inventoryToCopy && master.inventory)
            {
                master.inventory.CopyItemsFrom(inventoryToCopy);
            }
            if (summoner.master && master.minionOwnership)
            {
                master.minionOwnership.SetOwner(summoner.master);
            }
            master.SpawnBody(position, rotation);
            return master;
        }
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs = new GameObject[0];

        /// <summary>Numbers the bodies of the game and of the loaded packs, as the catalog does at start.</summary>
        internal static void SetBodyPrefabs(GameObject[] prefabs)
        {
            bodyPrefabs = prefabs;
            for (int i = 0; i < prefabs.Length; i++)
            {
                prefabs[i].GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i;
            }
        }

        public static BodyIndex FindBodyIndex(string bodyName)
        {
            return (BodyIndex)Array.FindIndex(bodyPrefabs, b => b.name == bodyName);
        }
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        private float age;

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age >= duration)
            {
                Destroy(gameObject);
            }
        }
    }

    public class ShakeEmitter : MonoBehaviour
    {
        public void StartShake()
        {
            // Only prints; the game shakes nearby cameras.
            Console.WriteLine($"shake {name}");
        }
    }

    public class BlastAttack
    {
        public enum FalloffModel
        {
            None
        }

        public enum LoSType
        {
            None
        }

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public Vector3 position;
        public float radius;
        public float baseDamage;
        public float baseForce;
        public float procCoefficient;
        public bool crit;
        public FalloffModel falloffModel;
        public DamageType damageType;
        public AttackerFiltering attackerFiltering;
        public LoSType losType;

        /// <summary>Damages the living bodies of other teams within the radius, and the attacker's own with AlwaysHitSelf.</summary>
        public void Fire()
        {
            // Targets are bullseye hurt boxes found by their position, not by colliders. Damage
            // comes straight off health, with no armor, falloff, force or procs, and a crit simply
            // doubles it; the game overlaps colliders and routes damage through
            // HealthComponent.TakeDamage.
            Console.WriteLine($"blast at {position}, radius {radius}, {baseDamage} damage");
            foreach (HurtBox hurtBox in HurtBox.readOnlyBullseyesList.ToArray())
            {
                bool self = attackerFiltering == AttackerFiltering.AlwaysHitSelf && hurtBox.healthComponent.gameObject == attacker;
                if ((hurtBox.teamIndex != teamIndex || self) && hurtBox.healthComponent.alive && (hurtBox.transform.position - position).sqrMagnitude <= radius * radius)
                {
                    float damage = crit ? baseDamage * 2f : baseDamage;
                    Console.WriteLine($"{hurtBox.healthComponent.name} takes {damage} damage");
                    hurtBox.healthComponent.health -= damage;
                }
            }
        }
    }

    public class SpawnCard : ScriptableObject
    {
        public GameObject prefab;
        public int directorCreditCost;
        public HullClassification hullSize;
    }

    public class CharacterSpawnCard : SpawnCard
    {
    }

    public class DirectorCore
    {
        public enum MonsterSpawnDistance
        {
            Standard
        }
    }

    public class DirectorCard
    {
        public SpawnCard spawnCard;
        public int selectionWeight;
        public int minimumStageCompletions;
        public DirectorCore.MonsterSpawnDistance spawnDistance;
        public bool preventOverhead;

        /// <summary>
        /// Checks only the stage count here; the game also checks the card's unlockables and
        /// expansions.
        /// </summary>
        public bool IsAvailable()
        {
            return Run.instance && Run.instance.stageClearCount >= minimumStageCompletions;
        }
    }

    public class DirectorCardCategorySelection : ScriptableObject
    {
        public struct Category
        {
            public string name;
            public float selectionWeight;
            public DirectorCard[] cards;
        }

        public Category[] categories = new Category[0];
    }

    public class WeightedSelection<T>
    {
        private readonly List<(T value, float weight)> choices = new List<(T, float)>();

        public int Count => choices.Count;

        public void AddChoice(T value, float weight)
        {
            choices.Add((value, weight));
        }

        /// <summary>Maps a number from 0 to 1 onto the choices by their weights.</summary>
        public T Evaluate(float normalizedIndex)
        {
            float target = normalizedIndex * choices.Sum(c => c.weight);
            foreach ((T value, float weight) in choices)
            {
                target -= weight;
                if (target < 0f)
                {
                    return value;
                }
            }
            return choices.Last().value;
        }
    }

    public class Run : MonoBehaviour
    {
        public static Run instance { get; private set; }

        public int stageClearCount;

        private void Awake()
        {
            instance = this;
        }
    }

    public class ClassicStageInfo : MonoBehaviour
    {
        public static ClassicStageInfo instance { get; private set; }

        /// <summary>The stage's own monster pool, as the game ships it.</summary>
        public DirectorCardCategorySelection monsterDccs;

        public DirectorCardCategorySelection monsterCategories { get; private set; }

        public WeightedSelection<DirectorCard> monsterSelection { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Builds the stage's pool from its own, with the cards that R2API adds: each card weighs
        /// its share of its category times the category's weight.
        /// </summary>
        public void RebuildCards()
        {
            // Cards enter the selection whether or not IsAvailable allows them, so a card that
            // needs more cleared stages still gets weight; the game's selection leaves out
            // unavailable cards.
            monsterCategories = Instantiate(monsterDccs);
            R2API.DirectorAPI.AddMonstersTo(Engine.sceneName, monsterCategories);
            monsterSelection = new WeightedSelection<DirectorCard>();
            foreach (DirectorCardCategorySelection.Category category in monsterCategories.categories)
            {
                float total = category.cards.Sum(c => c.selectionWeight);
                foreach (DirectorCard card in category.cards)
                {
                    monsterSelection.AddChoice(card, category.selectionWeight * card.selectionWeight / total);
                }
            }
        }
    }
}

namespace RoR2.CharacterAI
{
    public class BaseAI : MonoBehaviour
    {
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string skillName;
        public SerializableEntityStateType activationState;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants = new Variant[0];
    }
}

namespace RoR2.ContentManagement
{
    public class NamedAssetCollection<T> : IEnumerable<T>
    {
        private readonly List<T> assets = new List<T>();

        public void Add(T[] newAssets)
        {
            assets.AddRange(newAssets);
        }

        public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ContentPack
    {
        public readonly NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public readonly NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public readonly NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public readonly NamedAssetCollection<SkillDef> skillDefs = new NamedAssetCollection<SkillDef>();
        public readonly NamedAssetCollection<SkillFamily> skillFamilies = new NamedAssetCollection<SkillFamily>();
        public readonly NamedAssetCollection<UnlockableDef> unlockableDefs = new NamedAssetCollection<UnlockableDef>();
        public readonly NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();

        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.bodyPrefabs.Add(src.bodyPrefabs.ToArray());
            dest.masterPrefabs.Add(src.masterPrefabs.ToArray());
            dest.projectilePrefabs.Add(src.projectilePrefabs.ToArray());
            dest.skillDefs.Add(src.skillDefs.ToArray());
            dest.skillFamilies.Add(src.skillFamilies.ToArray());
            dest.unlockableDefs.Add(src.unlockableDefs.ToArray());
            dest.entityStateTypes.Add(src.entityStateTypes.ToArray());
        }
    }

    public class LoadStaticContentAsyncArgs
    {
        public float progress;

        public void ReportProgress(float value)
        {
            progress = value;
        }
    }

    public class GetContentPackAsyncArgs : LoadStaticContentAsyncArgs
    {
        public ContentPack output = new ContentPack();
    }

    public class FinalizeAsyncArgs : LoadStaticContentAsyncArgs
    {
    }

    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);

        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;

        /// <summary>
        /// The game's content load, once a game: gathers the providers, runs each one's three
        /// steps as coroutines to the end, then numbers the bodies of the game and of the packs.
        /// </summary>
        public static ContentPack[] LoadContent()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            collectContentPackProviders = null;
            var packs = new List<ContentPack>();
            // Each provider runs all three steps before the next provider starts; the game runs
            // each step for every provider before moving on to the next step.
            foreach (IContentPackProvider provider in providers)
            {
                var generate = new GetContentPackAsyncArgs();
                Run(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
                Run(provider.GenerateContentPackAsync(generate));
                Run(provider.FinalizeAsync(new FinalizeAsyncArgs()));
                Console.WriteLine($"content pack {provider.identifier} loaded");
                packs.Add(generate.output);
            }
            IEnumerable<GameObject> gameBodies = Addressables.hostContent.Values.OfType<GameObject>().Where(g => g.GetComponent<CharacterBody>());
            BodyCatalog.SetBodyPrefabs(gameBodies.Concat(packs.SelectMany(p => p.bodyPrefabs)).ToArray());
            return packs.ToArray();
        }

        /// <summary>Runs a coroutine to its end; a yielded IEnumerator runs nested.</summary>
        private static void Run(IEnumerator coroutine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(coroutine);
            while (stack.Count > 0)
            {
                if (!stack.Peek().MoveNext())
                {
                    stack.Pop();
                }
                else if (stack.Peek().Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
            }
        }
    }
}

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public GameObject owner;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public float force;
        public bool crit;
    }

    public class ProjectileOverlapAttack : MonoBehaviour
    {
        public float fireFrequency;
        public GameObject impactEffect;
    }

    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed;

        protected void Awake()
        {
        }

        /// <summary>Moves along its forward at the desired speed.</summary>
        protected void FixedUpdate()
        {
            // Moves the transform directly and never expires; the game's version drives its
            // rigidbody and destroys the projectile when its lifetime runs out.
            transform.position += transform.forward * (desiredForwardSpeed * Time.fixedDeltaTime);
        }

        public void SetForwardSpeed(float speed)
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body)
            {
                body.velocity = transform.forward * speed;
            }
        }
    }

    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public float damage;
        public float force;
        public bool crit;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        public void FireProjectile(FireProjectileInfo info)
        {
            GameObject projectile = UnityEngine.Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            projectile.GetComponent<ProjectileController>().owner = info.owner;
            projectile.GetComponent<TeamFilter>().teamIndex = info.owner.GetComponent<TeamComponent>().teamIndex;
            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            damage.damage = info.damage;
            damage.force = info.force;
            damage.crit = info.crit;
            Console.WriteLine($"projectile {projectile.name} fired at {info.position}, {info.damage} damage");
        }
    }
}
