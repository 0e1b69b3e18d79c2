/*
 * Loads the Bell Tower asset bundle alongside a few base-game assets, patches the bundle's prefabs
 * so they work in the game, and gathers them into a content pack. LoadStaticContentAsync does all
 * the loading and patching: it fills the static prefab properties and the private pack, then
 * registers the spawn card on the configured stages. GenerateContentPackAsync only copies out what
 * that step built. If the bundle fails to load, loading stops early, so the pack stays empty and
 * every prefab property stays null. Each Setup helper reads Bundle or the static prefabs, so it
 * can only run after those are assigned.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using RoR2.Projectile;
using RoR2.Skills;
using StandaloneBellTower.Components;
using StandaloneBellTower.States;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using Path = System.IO.Path;

namespace StandaloneBellTower
{
    internal class BellTowerContent : IContentPackProvider
    {
        /// <summary>
        /// Filled by LoadStaticContentAsync and handed out by GenerateContentPackAsync.
        /// </summary>
        private readonly ContentPack contentPack = new ContentPack();

        public static AssetBundle Bundle { get; private set; }

        public static GameObject BodyPrefab { get; private set; }
        public static GameObject MasterPrefab { get; private set; }
        public static GameObject BellMinionMasterPrefab { get; private set; }
        public static GameObject ProjectilePrefab { get; private set; }
        public static GameObject BeamPrefab { get; private set; }
        public static GameObject StompEffectPrefab { get; private set; }
        public static GameObject DeathEffectPrefab { get; private set; }
        public static CharacterSpawnCard SpawnCard { get; private set; }

        /// <summary>
        /// Multiplies every bindpose of the copied debris mesh in SetupDeathEffect.
        /// </summary>
        private const float deathSkeletonScaleFix = 100f;
        /// <summary>
        /// Seconds until DestroyOnTimer removes a spawned death effect.
        /// </summary>
        private const float deathEffectLifetime = 12f;

        public string identifier => "Ixladex.StandaloneBellTower";

        /// <summary>
        /// The three Addressables loads start before the bundle wait so they run in parallel with
        /// it. Reported progress runs 0 to 0.5 for the bundle file and 0.5 to 0.8 for its assets,
        /// then jumps to 1 at the end.
        /// </summary>
        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            var bundleCreate = AssetBundle.LoadFromFileAsync(Path.Combine(Main.PluginDirectory, "belltowerassets"));
            var loadShaders = Addressables.LoadAssetAsync<Shader>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Shaders.HGStandard_shader);
            var loadCloudRemap = Addressables.LoadAssetAsync<Shader>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Shaders.HGCloudRemap_shader);
            var loadBell = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Bell.BellBody_prefab);

            while (!bundleCreate.isDone)
            {
                args.ReportProgress(bundleCreate.progress * 0.5f);
                yield return null;
            }
            Bundle = bundleCreate.assetBundle;
            // When this exits early, RegisterSpawns and all later setup are skipped.
            if (!Bundle)
            {
                Log.Error("Failed to load the belltowerassets bundle, the Bell Tower will not be available");
                yield break;
            }

            AssetBundleRequest loadAssets = Bundle.LoadAllAssetsAsync();
            while (!loadAssets.isDone)
            {
                args.ReportProgress(0.5f + loadAssets.progress * 0.3f);
                yield return null;
            }

            // These loads don't report progress; the loop waits until all three have finished.
            while (!loadShaders.IsDone || !loadCloudRemap.IsDone || !loadBell.IsDone)
            {
                yield return null;
            }
            // Runs after LoadAllAssetsAsync has finished, so every bundle material is available to
            // patch.
            FixShaders(loadShaders.Result, loadCloudRemap.Result);

            BodyPrefab = Bundle.LoadAsset<GameObject>("BodyBellTower");
            MasterPrefab = Bundle.LoadAsset<GameObject>("BellTowerMonsterMaster");
            BellMinionMasterPrefab = Bundle.LoadAsset<GameObject>("BellMinionMonsterMaster");
            ProjectilePrefab = Bundle.LoadAsset<GameObject>("BellTowerBallSimple");
            BeamPrefab = Bundle.LoadAsset<GameObject>("BellBeam");
            StompEffectPrefab = Bundle.LoadAsset<GameObject>("StompParticles");
            DeathEffectPrefab = Bundle.LoadAsset<GameObject>("BellTowerDeathEffect");
            SpawnCard = Bundle.LoadAsset<CharacterSpawnCard>("cscBellTower");
            UnlockableDef unlockable = Bundle.LoadAsset<UnlockableDef>("Logs.BodyBellTower.0");

            // The model transform is shared by sound resolution, item displays, body setup and the
            // death effect.
            Transform model = BodyPrefab.GetComponent<ModelLocator>().modelTransform;
            yield return ResolveSoundEvents(BodyPrefab);
            yield return BellTowerItemDisplays.Apply(model.GetComponent<CharacterModel>());
            SetupBody(model);
            SetupMinionMaster(loadBell.Result);
            SetupProjectile();
            SetupBeam();
            SetupDeathEffect(model);
            SkillDef[] skills = SetupSkills();
            // GetFamily throws if any of these skills is missing from a GenericSkill family on the
            // body.
            SkillFamily[] families = skills.Select(GetFamily).ToArray();

            unlockable.cachedName = "Logs.BodyBellTower.0";

            // Renaming happens after SetupSkills and GetFamily have looked assets up by their
            // bundle names. For example, "skdfBTSlam" becomes "StandaloneBellTower_skdfBTSlam",
            // and skillName then copies that prefixed name.
            BellMinionMasterPrefab.name = UniqueName(BellMinionMasterPrefab.name);
            ProjectilePrefab.name = UniqueName(ProjectilePrefab.name);
            foreach (SkillDef skillDef in skills)
            {
                skillDef.name = UniqueName(skillDef.name);
                skillDef.skillName = skillDef.name;
            }
            foreach (SkillFamily family in families)
            {
                family.name = UniqueName(family.name);
            }

            contentPack.bodyPrefabs.Add(new[] { BodyPrefab });
            contentPack.masterPrefabs.Add(new[] { MasterPrefab, BellMinionMasterPrefab });
            contentPack.projectilePrefabs.Add(new[] { ProjectilePrefab });
            contentPack.skillDefs.Add(skills);
            contentPack.skillFamilies.Add(families);
            contentPack.unlockableDefs.Add(new[] { unlockable });
            // Covers the states assigned in SetupBody and SetupSkills, plus MinionDelayedSpawn.
            contentPack.entityStateTypes.Add(new[]
            {
                typeof(SpawnState), typeof(FireBalls), typeof(Stomp), typeof(SummonBells),
                typeof(SummonMonsters), typeof(MinionDelayedSpawn), typeof(DeathState)
            });

            // Reads BellTowerConfig, so BellTowerConfig.Init must already have run.
            RegisterSpawns();

            args.ReportProgress(1f);
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }

        private static string UniqueName(string name)
        {
            return "StandaloneBellTower_" + name;
        }

        /// <summary>
        /// Swaps stub shaders for the real ones by exact shader name and leaves any other material
        /// untouched. Cloud-remap materials also get three keywords turned on.
        /// </summary>
        private static void FixShaders(Shader standard, Shader cloudRemap)
        {
            foreach (Material material in Bundle.LoadAllAssets<Material>())
            {
                switch (material.shader.name)
                {
                    case "StubbedShader/deferred/standard":
                        material.shader = standard;
                        break;

                    case "StubbedShader/fx/hgcloudremap":
                        material.shader = cloudRemap;
                        material.EnableKeyword("USE_CLOUDS");
                        material.EnableKeyword("VERTEXCOLOR");
                        material.EnableKeyword("_EMISSION");
                        break;
                }
            }
        }

        /// <summary>
        /// When a provider's target has data and a non-empty path, the Wwise event is loaded from
        /// that path and assigned before moving on. Each provider is destroyed either way, so none
        /// remain on the prefab. The true argument allows destroying components on an asset.
        /// </summary>
        private static IEnumerator ResolveSoundEvents(GameObject prefab)
        {
            foreach (SoundEventProvider provider in prefab.GetComponentsInChildren<SoundEventProvider>(true))
            {
                if (provider.target && provider.target.data != null && !string.IsNullOrEmpty(provider.path))
                {
                    AsyncOperationHandle<WwiseEventReference> handle = Addressables.LoadAssetAsync<WwiseEventReference>(provider.path);
                    while (!handle.IsDone)
                    {
                        yield return null;
                    }
                    provider.target.data.WwiseObjectReference = handle.Result;
                }
                UnityEngine.Object.DestroyImmediate(provider, true);
            }
        }

        /// <summary>
        /// The body's preferred state and its "Body" state machine both start in SpawnState and
        /// then fall back to GenericCharacterMain. Death is routed to DeathState.
        /// </summary>
        private static void SetupBody(Transform model)
        {
            BodyPrefab.GetComponent<CharacterBody>().preferredInitialStateType = new SerializableEntityStateType(typeof(SpawnState));

            foreach (EntityStateMachine esm in BodyPrefab.GetComponents<EntityStateMachine>())
            {
                if (esm.customName == "Body")
                {
                    esm.initialStateType = new SerializableEntityStateType(typeof(SpawnState));
                    esm.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
                }
            }

            BodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(DeathState));
            BodyPrefab.AddComponent<BellTowerMinionTracker>();

            model.GetComponent<HurtBoxGroup>().OnValidate();

            PruneDynamicBones(model);
            AddKinematicRigidbodies(model);

            // Turns off shadow casting for every light on the model, including inactive ones.
            foreach (Light light in model.GetComponentsInChildren<Light>(true))
            {
                light.shadows = LightShadows.None;
            }
        }

        /// <summary>
        /// Bell minions use the base game's Bell body. Every BaseAI on the minion master is
        /// disabled.
        /// </summary>
        private static void SetupMinionMaster(GameObject bellBody)
        {
            BellMinionMasterPrefab.GetComponent<CharacterMaster>().bodyPrefab = bellBody;
            foreach (BaseAI ai in BellMinionMasterPrefab.GetComponents<BaseAI>())
            {
                ai.enabled = false;
            }
        }

        /// <summary>
        /// fireFrequency sets how many overlap checks the projectile makes per second (20 here).
        /// Clearing impactEffect removes the hit effect, and colliders are stripped from the ghost.
        /// </summary>
        private static void SetupProjectile()
        {
            ProjectileOverlapAttack overlapAttack = ProjectilePrefab.GetComponent<ProjectileOverlapAttack>();
            overlapAttack.fireFrequency = 20f;
            overlapAttack.impactEffect = null;

            GameObject ghost = ProjectilePrefab.GetComponent<ProjectileController>().ghostPrefab;
            if (ghost)
            {
                foreach (Collider collider in ghost.GetComponentsInChildren<Collider>(true))
                {
                    UnityEngine.Object.DestroyImmediate(collider, true);
                }
            }
        }

        /// <summary>
        /// Removes every NetworkTransform and NetworkIdentity from the beam and its children,
        /// including inactive ones.
        /// </summary>
        private static void SetupBeam()
        {
            foreach (NetworkTransform networkTransform in BeamPrefab.GetComponentsInChildren<NetworkTransform>(true))
            {
                UnityEngine.Object.DestroyImmediate(networkTransform, true);
            }
            foreach (NetworkIdentity networkIdentity in BeamPrefab.GetComponentsInChildren<NetworkIdentity>(true))
            {
                UnityEngine.Object.DestroyImmediate(networkIdentity, true);
            }
        }

        /// <summary>
        /// The mesh is only rebuilt when the debris renderer has no mesh of its own and its bone
        /// count matches the body's bindposes. When that holds, the body mesh is copied and each
        /// bindpose is multiplied by a uniform 100x scale. Pruning and the lifetime timer are
        /// applied in either case.
        /// </summary>
        private static void SetupDeathEffect(Transform model)
        {
            SkinnedMeshRenderer debris = DeathEffectPrefab.GetComponentInChildren<SkinnedMeshRenderer>(true);
            SkinnedMeshRenderer body = model.GetComponentInChildren<SkinnedMeshRenderer>(true);
            if (debris && !debris.sharedMesh && body && body.sharedMesh && debris.bones.Length == body.sharedMesh.bindposes.Length)
            {
                Mesh mesh = UnityEngine.Object.Instantiate(body.sharedMesh);
                mesh.name = "MeshBellTowerDebris";

                Matrix4x4 scale = Matrix4x4.Scale(Vector3.one * deathSkeletonScaleFix);
                Matrix4x4[] bindposes = mesh.bindposes;
                for (int i = 0; i < bindposes.Length; i++)
                {
                    bindposes[i] = scale * bindposes[i];
                }
                mesh.bindposes = bindposes;
                // Passing true frees the mesh's CPU-side copy after upload, so it can no longer be
                // read from script.
                mesh.UploadMeshData(true);

                debris.sharedMesh = mesh;

                // Expand adds the full size, so for example a size of (2,4,2) becomes (4,8,4)
                // around the same center.
                Bounds bounds = body.localBounds;
                bounds.Expand(bounds.size);
                debris.localBounds = bounds;
            }

            PruneDynamicBones(DeathEffectPrefab.transform);
            DeathEffectPrefab.AddComponent<DestroyOnTimer>().duration = deathEffectLifetime;
        }

        /// <summary>
        /// Pairs each bundle skill asset with the entity state it activates. The returned array
        /// keeps this order, and the families array built from it follows the same order.
        /// </summary>
        private static SkillDef[] SetupSkills()
        {
            return new[]
            {
                ("skdfBTBallSimple", typeof(FireBalls)),
                ("skdfBTSlam", typeof(Stomp)),
                ("skdfBTSummon", typeof(SummonBells)),
                ("skdfBTSummonAll", typeof(SummonMonsters))
            }.Select(skill =>
            {
                SkillDef skillDef = Bundle.LoadAsset<SkillDef>(skill.Item1);
                skillDef.activationState = new SerializableEntityStateType(skill.Item2);
                return skillDef;
            }).ToArray();
        }

        /// <summary>
        /// Returns the first GenericSkill family on the body that lists this skill as a variant.
        /// </summary>
        private static SkillFamily GetFamily(SkillDef skillDef)
        {
            foreach (GenericSkill generic in BodyPrefab.GetComponents<GenericSkill>())
            {
                if (generic.skillFamily &&
                    generic.skillFamily.variants.Any(v => v.skillDef == skillDef))
                {
                    return generic.skillFamily;
                }
            }
            throw new InvalidOperationException("No skill family on the body uses " + skillDef.name);
        }

        /// <summary>
        /// The credit cost comes from config and is written onto the shared spawn card. The card
        /// goes into the Champions category.
        /// </summary>
        private static void RegisterSpawns()
        {
            SpawnCard.directorCreditCost = BellTowerConfig.DirectorCost.Value;

            var cardHolder = new R2API.DirectorAPI.DirectorCardHolder();
            cardHolder.Card = new DirectorCard
            {
                spawnCard = SpawnCard,
                selectionWeight = BellTowerConfig.SpawnWeight.Value,
                minimumStageCompletions = BellTowerConfig.MinimumStageCompletions.Value,
                spawnDistance = DirectorCore.MonsterSpawnDistance.Standard,
                preventOverhead = false
            };
            cardHolder.MonsterCategory = R2API.DirectorAPI.MonsterCategory.Champions;

            var stages = BellTowerConfig.GetStageNames();
            // Stages match by internal name, ignoring case, because the set was built with
            // OrdinalIgnoreCase.
            R2API.DirectorAPI.Helpers.AddNewMonsterToStagesWhere(cardHolder, false,
                (R2API.DirectorAPI.StageInfo stage) => stages.Contains(stage.ToInternalStageName()));
        }

        /// <summary>
        /// A DynamicBone is destroyed if any ancestor of its transform also carries one. For
        /// example, with bones on A and on A's child B, B's bone is destroyed. Each bone that
        /// survives is set to disable itself beyond a distance of 150.
        /// </summary>
        private static void PruneDynamicBones(Transform root)
        {
            foreach (DynamicBone dynamicBone in root.GetComponentsInChildren<DynamicBone>(true))
            {
                Transform parent = dynamicBone.transform.parent;
                if (parent && parent.GetComponentInParent<DynamicBone>(true))
                {
                    UnityEngine.Object.DestroyImmediate(dynamicBone, true);
                    continue;
                }

                dynamicBone.m_DistantDisable = true;
                dynamicBone.m_DistanceToObject = 150f;
            }
        }

        /// <summary>
        /// GetComponentInParent also checks the collider's own object. So only colliders with no
        /// Rigidbody on themselves or on any ancestor get a new kinematic, gravity-free one.
        /// </summary>
        private static void AddKinematicRigidbodies(Transform model)
        {
            foreach (Collider collider in model.GetComponentsInChildren<Collider>(true))
            {
                if (!collider.GetComponentInParent<Rigidbody>(true))
                {
                    Rigidbody rigidbody = collider.gameObject.AddComponent<Rigidbody>();
                    rigidbody.isKinematic = true;
                    rigidbody.useGravity = false;
                    rigidbody.interpolation = RigidbodyInterpolation.None;
                    rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
                }
            }
        }
    }
}
