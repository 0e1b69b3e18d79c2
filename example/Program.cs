/*
 * Runs the plug-in through one fight outside the game and prints each result. Host loads the
 * plug-in and its single content pack, then enters the named stage with one stage cleared. If the
 * Champions pool has no tower card, the run stops with exit code 0. Otherwise the tower spawns at
 * the origin and a survivor 10 units away. Each skill of the pack is then forced into the tower's
 * Body machine, stepping until that machine returns to its main state, and the tower's minions and
 * health are listed. Finally its health is zeroed and the death effect, model and bell count are
 * printed 0.1 s later and 12 s after that.
 */
using System;
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using StandaloneBellTower.Components;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Loads the plug-in and its content as the game does, then fights the Bell Tower on the stage
    /// named by the first argument (goolake if none), printing what happens.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string stageName = args.Length > 0 ? args[0] : "goolake";
            Host.LoadPlugin(AppContext.BaseDirectory);
            // Single throws unless exactly one pack was loaded, and the next line does the same
            // for that pack's body prefabs.
            ContentPack pack = Host.LoadContent().Single();
            CharacterBody bodyPrefab = pack.bodyPrefabs.Single().GetComponent<CharacterBody>();
            Console.WriteLine($"loaded {Language.GetString(bodyPrefab.baseNameToken)}: skills {string.Join(", ", pack.skillDefs.Select(s => s.skillName))}");

            ClassicStageInfo stage = Host.EnterStage(stageName, 1);
            DirectorCard card = Host.FindTowerCard(stage);
            if (card == null)
            {
                Console.WriteLine($"stage {stageName}: no Bell Tower in its Champions pool");
                return 0;
            }
            Console.WriteLine($"stage {stageName}: Bell Tower in its Champions pool, cost {card.spawnCard.directorCreditCost}, weight {card.selectionWeight}");

            CharacterBody tower = Host.Spawn(card, Vector3.zero);
            Host.SpawnSurvivor(new Vector3(0f, 0f, 10f));
            EntityStateMachine body = EntityStateMachine.FindByCustomName(tower.gameObject, "Body");
            Host.StepUntilMain(body);
            foreach (SkillDef skill in pack.skillDefs)
            {
                // SetNextState pays no heed to interrupt priority; the state is entered on the
                // machine's next step, which StepUntilMain provides.
                body.SetNextState(skill.activationState.Instantiate());
                Host.StepUntilMain(body);
            }
            Host.Step(3f);
            foreach (CharacterMaster minion in CharacterMaster.readOnlyInstancesList.Where(m => m.minionOwnership && m.minionOwnership.ownerMaster == tower.master))
            {
                CharacterBody minionBody = minion.GetBody();
                Console.WriteLine($"minion {minionBody.name}: {minionBody.healthComponent.health:0}/{minionBody.healthComponent.fullHealth:0} health, owner {minion.minionOwnership.ownerMaster.name}");
            }
            Console.WriteLine($"tower: {tower.healthComponent.health:0}/{tower.healthComponent.fullHealth:0} health, {tower.GetComponent<BellTowerMinionTracker>().AliveBellCount} bells");

            tower.healthComponent.health = 0f;
            for (int i = 0; i < 2; i++)
            {
                // The first pass steps 0.1 s and the second 12 s, so one print shows the moment
                // just after death and the other a much later one.
                Host.Step(i == 0 ? 0.1f : 12f);
                Transform effect = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "BellTowerDeathEffect(Clone)");
                Console.WriteLine($"{Time.time:0.#} s: death effect {(effect ? "at " + effect.position : "gone")}, model {(tower.GetComponent<ModelLocator>().modelTransform ? "kept" : "removed")}, {tower.GetComponent<BellTowerMinionTracker>().AliveBellCount} bells");
            }
            return 0;
        }
    }
}
