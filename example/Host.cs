using System;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using EntityStates;
using RoR2;
using RoR2.ContentManagement;
using StandaloneBellTower;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace Example
{
    /// <summary>
    /// The host's part around the plug-in: BepInEx loading it, the game loading content, entering
    /// a stage, spawning from its pool and stepping the engine. The example and the tests use it.
    /// </summary>
    public static class Host
    {
        public static Main LoadPlugin(string pluginDirectory)
        {
            NetworkServer.active = true;
            return (Main)Chainloader.LoadPlugin(typeof(Main), Path.Combine(pluginDirectory, "StandaloneBellTower.dll"));
        }

        public static ContentPack[] LoadContent()
        {
            return ContentManager.LoadContent();
        }

        public static ClassicStageInfo EnterStage(string stageName, int stagesCleared)
        {
            Engine.NewScene(stageName);
            new GameObject("Run").AddComponent<Run>().stageClearCount = stagesCleared;
            ClassicStageInfo stage = new GameObject("SceneInfo").AddComponent<ClassicStageInfo>();
            stage.monsterDccs = Addressables.LoadAssetAsync<DirectorCardCategorySelection>("RoR2/Base/Common/dccsMonsters.asset").WaitForCompletion();
            stage.RebuildCards();
            return stage;
        }

        /// <summary>The stage's card for the tower, in its Champions pool, or null.</summary>
        public static DirectorCard FindTowerCard(ClassicStageInfo stage)
        {
            return stage.monsterCategories.categories.Single(c => c.name == "Champions").cards.FirstOrDefault(c => c.spawnCard.name == "cscBellTower");
        }

        /// <summary>Spawns the card's master, which spawns its body.</summary>
        public static CharacterBody Spawn(DirectorCard card, Vector3 position)
        {
            GameObject master = UnityEngine.Object.Instantiate(card.spawnCard.prefab, position, Quaternion.identity);
            return master.GetComponent<CharacterMaster>().SpawnBody(position, Quaternion.identity);
        }

        public static CharacterBody SpawnSurvivor(Vector3 position)
        {
            GameObject prefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion();
            return UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity).GetComponent<CharacterBody>();
        }

        public static void Step(float seconds)
        {
            for (float time = 0f; time < seconds - 1e-4f; time += Time.fixedDeltaTime)
            {
                Engine.Step();
            }
        }

        /// <summary>Steps at least once, until the machine is back in its main state, a minute at most.</summary>
        public static void StepUntilMain(EntityStateMachine machine)
        {
            int steps = 0;
            do
            {
                Engine.Step();
            }
            while (++steps < 3000 && !(machine.state is GenericCharacterMain));
        }
    }
}
