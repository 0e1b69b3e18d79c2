/*
 * Tests for plugin start-up and content loading: written settings, the sound bank, language, the
 * content pack's prefabs and skills, stage spawn cards and item displays. Each test calls
 * Game.Load, sometimes with settings text or a left-out file, and then checks the results through
 * Host, BellTowerContent and the pack Game.Load returns. Failure cases check that a missing sound
 * bank stops loading before content registers. A missing asset bundle logs an error and leaves the
 * pack empty, and a missing host equipment drops only its display group.
 */
using System;
using System.IO;
using System.Linq;
using EntityStates;
using Example;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using RoR2.Projectile;
using StandaloneBellTower;
using StandaloneBellTower.Components;
using StandaloneBellTower.States;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class LoadingTests
    {
        /// <summary>
        /// Path of the settings file the plugin writes; the tests read it back to count entries and
        /// to find values.
        /// </summary>
        private const string Settings = "BepInEx/config/Ixladex.StandaloneBellTower.cfg";

        [Fact]
        public void PluginStartWritesSettingsAddsTheBankAndRegistersLanguageAndContent()
        {
            ContentPack[] packs = Game.Load();

            // Counting lines that contain " = " counts the written entries, so a start with no
            // file must write all seven settings.
            Assert.Equal(7, File.ReadAllLines(Settings).Count(l => l.Contains(" = ")));
            Assert.Contains("Stages = goolake, ancientloft, wispgraveyard, skymeadow", File.ReadAllText(Settings));
            Assert.Single(SoundAPI.SoundBanks.loaded);
            Assert.Equal("Bell Tower", Language.GetString("STANDALONEBELLTOWER_BODY_NAME"));
            Assert.Single(packs);
        }

        [Fact]
        public void WithoutTheSoundBankAwakeStopsBeforeTheProviderIsRegistered()
        {
            // The plugin folder is built without the sound bank, so LoadPlugin fails with
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => Host.LoadPlugin(Game.PluginFolder(leaveOut: "BellTower.bnk")));

            // Since Awake stopped at the bank, LoadContent afterwards finds no registered provider
            // and yields no packs.
            Assert.Empty(Host.LoadContent());
        }

        [Fact]
        public void SettingsEditedInTheFileAreUsedOnTheNextStart()
        {
            // The stage list mixes an empty entry, padding and a repeat in another case.
            Game.Load("[Spawning]\nStages = GooLake,, goolake ,skymeadow\nDirector Cost = 300\nSpawn Weight = 4\n");

            // Worked example: "GooLake,, goolake ,skymeadow" gives GooLake and skymeadow, so the
            // empty entry is dropped, " goolake " is trimmed and dropped as a case-insensitive
            // repeat, and the first spelling is kept.
            Assert.Equal(new[] { "GooLake", "skymeadow" }, BellTowerConfig.GetStageNames());
            // Only three keys were supplied, yet seven entries are in the file afterwards.
            Assert.Equal(7, File.ReadAllLines(Settings).Count(l => l.Contains(" = ")));
            // The card is still found on "goolake", so stage matching ignores case, and the edited
            // cost and weight reach the card.
            DirectorCard card = Host.FindTowerCard(Host.EnterStage("goolake", 1));
            Assert.Equal(300, card.spawnCard.directorCreditCost);
            Assert.Equal(4, card.selectionWeight);

            // An empty Stages value turns spawning off everywhere: no names, and no card on a
            // stage that had one before.
            Game.Load("[Spawning]\nStages =\n");

            Assert.Empty(BellTowerConfig.GetStageNames());
            Assert.Null(Host.FindTowerCard(Host.EnterStage("goolake", 1)));
        }

        [Fact]
        public void ContentLoadingFillsThePackAndSetsUpThePrefabs()
        {
            ContentPack pack = Game.Load().Single();

            GameObject body = pack.bodyPrefabs.Single();
            // Both masters are expected in this order, the bell minion master after the tower's
            // own master.
            Assert.Equal(new[] { "BellTowerMonsterMaster", "StandaloneBellTower_BellMinionMonsterMaster" }, pack.masterPrefabs.Select(m => m.name));
            Assert.Equal("StandaloneBellTower_BellTowerBallSimple", pack.projectilePrefabs.Single().name);
            // The four skill defs must appear in slot order with these activation states, matching
            // the family order checked below.
            Assert.Equal(new[] { typeof(FireBalls), typeof(Stomp), typeof(SummonBells), typeof(SummonMonsters) }, pack.skillDefs.Select(s => s.activationState.stateType));
            Assert.All(pack.skillDefs, s => Assert.Equal(s.name, s.skillName));
            Assert.Equal(new[] { "StandaloneBellTower_famBTPrimary", "StandaloneBellTower_famBTSecondary", "StandaloneBellTower_famBTUtility", "StandaloneBellTower_famBTSpecial" }, pack.skillFamilies.Select(f => f.name));
            Assert.Equal("Logs.BodyBellTower.0", pack.unlockableDefs.Single().cachedName);
            // Seven entity state types are registered in the pack.
            Assert.Equal(7, pack.entityStateTypes.Count());

            Material[] materials = BellTowerContent.Bundle.LoadAllAssets<Material>();
            // The bundle's two materials must use these shader names in this order, and the second
            // must have all three keywords on.
            Assert.Equal(new[] { "HGStandard", "HGCloudRemap" }, materials.Select(m => m.shader.name));
            Assert.True(new[] { "USE_CLOUDS", "VERTEXCOLOR", "_EMISSION" }.All(materials[1].IsKeywordEnabled));

            // The body's idle AkEvent must point at the exact Wwise asset object the host holds,
            // not at a copy.
            Assert.Same(Addressables.hostContent["Wwise/Play_BellTower_Idle.asset"], body.GetComponent<AkEvent>().data.WwiseObjectReference);
            Assert.Null(body.GetComponent<SoundEventProvider>());
            Assert.Equal(typeof(SpawnState), Game.Body(body.transform).initialStateType.stateType);
            Assert.Equal(typeof(DeathState), body.GetComponent<CharacterDeathBehavior>().deathState.stateType);
            Assert.NotNull(body.GetComponent<BellTowerMinionTracker>());
            Transform model = body.GetComponent<ModelLocator>().modelTransform;
            Assert.True(model.Find("HurtBox").GetComponent<Rigidbody>().isKinematic);
            DynamicBone bone = model.GetComponentsInChildren<DynamicBone>().Single();
            // The single DynamicBone stops simulating beyond a distance of 150.
            Assert.Equal(150f, bone.m_DistanceToObject);
            Assert.True(bone.m_DistantDisable);
            Assert.Equal(LightShadows.None, model.GetComponentInChildren<Light>().shadows);

            GameObject minion = pack.masterPrefabs.Last();
            // The minion master spawns the host's stock bell body, and its BaseAI starts disabled.
            Assert.Same(Addressables.hostContent["RoR2/Base/Bell/BellBody.prefab"], minion.GetComponent<CharacterMaster>().bodyPrefab);
            Assert.False(minion.GetComponent<BaseAI>().enabled);

            GameObject ball = pack.projectilePrefabs.Single();
            // The ball's overlap attack fires 20 times per second and has no impact effect.
            Assert.Equal(20f, ball.GetComponent<ProjectileOverlapAttack>().fireFrequency);
            Assert.Null(ball.GetComponent<ProjectileOverlapAttack>().impactEffect);
            // The ball ghost must have no colliders, and the beam prefab no NetworkIdentity or
            // NetworkTransform.
            Assert.Empty(ball.GetComponent<ProjectileController>().ghostPrefab.GetComponentsInChildren<Collider>());
            Assert.Empty(BellTowerContent.BeamPrefab.GetComponentsInChildren<NetworkIdentity>());
            Assert.Empty(BellTowerContent.BeamPrefab.GetComponentsInChildren<NetworkTransform>());

            SkinnedMeshRenderer debris = BellTowerContent.DeathEffectPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
            Assert.Equal("MeshBellTowerDebris", debris.sharedMesh.name);
            // Both debris bind poses have m00 of 100; the second has m13 of -5, compared to 3
            // decimal places.
            Assert.Equal(new[] { 100f, 100f }, debris.sharedMesh.bindposes.Select(b => b.m00));
            Assert.Equal(-5f, debris.sharedMesh.bindposes[1].m13, 3);
            // The debris bounds' Y extent and the effect's DestroyOnTimer duration are both 12.
            Assert.Equal(12f, debris.localBounds.extents.y);
            Assert.Equal(12f, BellTowerContent.DeathEffectPrefab.GetComponent<DestroyOnTimer>().duration);
        }

        [Fact]
        public void WithoutTheBundleAnErrorIsLoggedAndThePackIsEmpty()
        {
            ContentPack pack = null;
            // Game.Output captures the log written while the action runs; leaving out the bundle
            // still yields exactly one pack.
            string output = Game.Output(() => pack = Game.Load(leaveOut: "belltowerassets").Single());

            // The error is logged rather than thrown, and the pack has no bodies or skill defs.
            Assert.Contains("[Error", output);
            Assert.Empty(pack.bodyPrefabs);
            Assert.Empty(pack.skillDefs);
        }

        [Fact]
        public void SpawnRegistrationAddsTheCardToConfiguredStagesOnly()
        {
            Game.Load();

            // Stage "goolake" is configured by default, so its director gets the tower card.
            DirectorCard card = Host.FindTowerCard(Host.EnterStage("goolake", 0));
            Assert.Equal("cscBellTower", card.spawnCard.name);
            Assert.Equal(750, card.spawnCard.directorCreditCost);
            Assert.Equal(1, card.selectionWeight);
            Assert.Equal(1, card.minimumStageCompletions);
            // The card needs one completed stage, and IsAvailable is false on this entry, which
            // was made with 0 as the second argument.
            Assert.False(card.IsAvailable());
            // Stage "frozenwall" is not in the default list, so no card is added there.
            Assert.Null(Host.FindTowerCard(Host.EnterStage("frozenwall", 1)));
        }

        [Fact]
        public void ItemDisplaysPutTheFiveEliteGroupsOnTheHead()
        {
            Game.Load();

            ItemDisplayRuleSet rules = BellTowerContent.BodyPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;
            Assert.Equal("idrsBellTower", rules.name);
            // Five elite groups with 2, 2, 1, 1 and 1 rules, every rule on the "Head" child.
            Assert.Equal(new[] { 2, 2, 1, 1, 1 }, rules.keyAssetRuleGroups.Select(g => g.displayRuleGroup.rules.Length));
            Assert.All(rules.keyAssetRuleGroups.SelectMany(g => g.displayRuleGroup.rules), r => Assert.Equal("Head", r.childName));
            Assert.Equal("DisplayEliteRhinoHorn", rules.keyAssetRuleGroups[1].displayRuleGroup.rules[1].followerPrefab.name);
        }

        [Fact]
        public void AnEquipmentTheHostLacksDropsOnlyItsGroupWithAWarning()
        {
            // Key of the ice elite equipment that the host content lookup is made to lack.
            const string ice = "RoR2/Base/EliteIce/EliteIceEquipment.asset";
            UnityEngine.Object equipment = Addressables.hostContent[ice];
            Addressables.hostContent.Remove(ice);
            try
            {
                // Loading must go on with a warning that names the missing key, not fail.
                string output = Game.Output(() => Game.Load());

                Assert.Contains("[Warning", output);
                Assert.Contains(ice, output);
                ItemDisplayRuleSet rules = BellTowerContent.BodyPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;
                // Only the ice group is dropped; the other four keep their order.
                Assert.Equal(new[] { "EliteFireEquipment", "EliteLightningEquipment", "ElitePoisonEquipment", "EliteHauntedEquipment" }, rules.keyAssetRuleGroups.Select(g => g.keyAsset.name));
            }
            finally
            {
                // Restoring the entry in finally keeps the shared host content whole for later
                // tests even if an assertion fails.
                Addressables.hostContent[ice] = equipment;
            }
        }
    }
}
