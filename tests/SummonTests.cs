/*
 * Tests for the tower's summon states: bells and stage monsters spawned as minions, the beams
 * drawn during a summon, the delayed spawn of minions and the minion tracker. Each test makes a
 * tower with Game.Tower, optionally with settings text, and sets a summon state on its body state
 * machine. It then advances time with Host.Step and checks minions, positions, health, buffs and
 * states.
 */
using System.Linq;
using EntityStates;
using Example;
using RoR2;
using StandaloneBellTower.Components;
using StandaloneBellTower.States;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class SummonTests
    {
        /// <summary>
        /// Finds minions by ownership: every live CharacterMaster whose owner master is the tower's
        /// master.
        /// </summary>
        private static CharacterMaster[] Minions(CharacterBody tower)
        {
            return CharacterMaster.readOnlyInstancesList.Where(m => m.minionOwnership.ownerMaster == tower.master).ToArray();
        }

        [Fact]
        public void SummonBellsBringsTwoOwnedBellsUpToMaxBellsThenGoesBackToMain()
        {
            // Max Bells is set to 3, so a summon that would bring two bells has to stop at the
            // cap.
            CharacterBody tower = Game.Tower("[Summons]\nMax Bells = 3\n");
            EntityStateMachine body = Game.Body(tower);
            body.SetNextState(new SummonBells());
            string output = Game.Output(() => Host.Step(0.02f));

            Assert.Contains("sound BellTowerSummon on BodyBellTower(Clone)", output);
            CharacterBody[] bells = Minions(tower).Select(m => m.GetBody()).ToArray();
            Assert.Equal(new[] { "BellBody(Clone)", "BellBody(Clone)" }, bells.Select(b => b.name));
            // The two bells are placed 6 units either side of the tower along X.
            Assert.True(Game.Near(new Vector3(-6f, 0f, 0f), bells[0].transform.position));
            Assert.True(Game.Near(new Vector3(6f, 0f, 0f), bells[1].transform.position));
            // The summon lasts about ten seconds: it is still SummonBells at 9.92 s and back in
            // GenericCharacterMain at 10.12 s.
            Host.Step(9.9f);
            Assert.IsType<SummonBells>(body.state);
            Host.Step(0.2f);
            Assert.IsType<GenericCharacterMain>(body.state);

            // Two more summons leave three minions, not six, so the count stops at Max Bells.
            body.SetNextState(new SummonBells());
            Host.Step(0.02f);
            body.SetNextState(new SummonBells());
            Host.Step(0.02f);
            Assert.Equal(3, Minions(tower).Length);
        }

        [Fact]
        public void SummonMonstersBringsQualifyingStageMonstersUpToTheirMaximum()
        {
            CharacterBody tower = Game.Tower("[Summons]\nMax Summoned Monsters = 3\n");
            EntityStateMachine body = Game.Body(tower);
            body.SetNextState(new SummonMonsters());
            Host.Step(0.02f);

            CharacterMaster[] monsters = Minions(tower);
            Assert.Equal(new[] { "LemurianMaster(Clone)", "LemurianMaster(Clone)" }, monsters.Select(m => m.name));
            // Monsters are placed 6 units either side along Z, not along X as bells are.
            Assert.True(Game.Near(new Vector3(0f, 0f, 6f), monsters[0].GetBody().transform.position));
            Assert.True(Game.Near(new Vector3(0f, 0f, -6f), monsters[1].GetBody().transform.position));
            body.SetNextState(new SummonMonsters());
            Host.Step(0.02f);
            Assert.Equal(3, Minions(tower).Length);

            tower = Game.Tower();
            ClassicStageInfo stage = ClassicStageInfo.instance;
            // The stage's category asset is copied before editing, so zeroing category 2's weight
            // only changes this stage's rebuilt cards.
            stage.monsterDccs = Object.Instantiate(stage.monsterDccs);
            stage.monsterDccs.categories[2].selectionWeight = 0f;
            stage.RebuildCards();
            Game.Body(tower).SetNextState(new SummonMonsters());
            Host.Step(0.02f);
            // With that category given no weight, no stage monster qualifies and the summon adds
            // nothing.
            Assert.Empty(Minions(tower));

            tower = Game.Tower("[Summons]\nSummon Monsters = false\n");
            Game.Body(tower).SetNextState(new SummonMonsters());
            Host.Step(0.02f);
            // Setting Summon Monsters to false also leaves the summon with no minions.
            Assert.Empty(Minions(tower));
        }

        [Fact]
        public void EachMinionGetsOneBeamToThePortalUntilTheSummonEnds()
        {
            CharacterBody tower = Game.Tower();
            Game.Body(tower).SetNextState(new SummonBells());
            Host.Step(1f);
            CharacterBody bell = Minions(tower)[0].GetBody();
            // Moving the bell and the tower before the next step shows that the beams follow both
            // ends.
            bell.transform.position = new Vector3(-6f, 3f, 0f);
            tower.transform.position = new Vector3(1f, 0f, 0f);
            Host.Step(0.02f);

            // Two beams, one for each of the two bells.
            Assert.Equal(2, Object.FindObjectsOfType<BeamController>().Length);
            BeamController beam = bell.mainHurtBox.GetComponentsInChildren<BeamController>().Single();
            Assert.True(Game.Near(bell.mainHurtBox.transform.position, beam.lineRenderer.GetPosition(0)));
            // The beam runs from the bell's main hurtbox to 14 units above the tower, which is (1,
            // 14, 0) with the tower at (1, 0, 0).
            Assert.True(Game.Near(new Vector3(1f, 14f, 0f), beam.lineRenderer.GetPosition(1)));
            // By about 10.12 s the summon has ended and every beam is gone.
            Host.Step(9.1f);
            Assert.Empty(Object.FindObjectsOfType<BeamController>());
        }

        [Fact]
        public void MinionsRegainHealthPulverizedAndStillThroughTheirSpawnDelay()
        {
            CharacterBody tower = Game.Tower();
            EntityStateMachine body = Game.Body(tower);
            body.SetNextState(new SummonBells());
            Host.Step(0.04f);
            CharacterBody bell = Minions(tower)[0].GetBody();
            body.SetNextState(new SummonMonsters());
            Host.Step(0.04f);
            CharacterBody monster = Minions(tower).Last().GetBody();

            Assert.IsType<MinionDelayedSpawn>(Game.Body(bell).state);
            // Just after spawning, minions start at low health and Pulverized: the bell at 1 to 5,
            // the monster at 40 to 42.
            Assert.InRange(bell.healthComponent.health, 1f, 5f);
            Assert.InRange(monster.healthComponent.health, 40f, 42f);
            Assert.True(bell.HasBuff(RoR2Content.Buffs.Pulverized));
            // The monster is still Pulverized about 3.9 s later.
            Host.Step(3.9f);
            Assert.True(monster.HasBuff(RoR2Content.Buffs.Pulverized));
            // About 5 s in, the bell has lost Pulverized, the monster has reached 80 health and
            // its main state, and the bell is still in its delayed spawn.
            Host.Step(1.2f);
            Assert.False(bell.HasBuff(RoR2Content.Buffs.Pulverized));
            Assert.Equal(80f, monster.healthComponent.health, 1);
            Assert.IsType<GenericCharacterMain>(Game.Body(monster).state);
            Assert.IsType<MinionDelayedSpawn>(Game.Body(bell).state);
            // The bell ends its delay only about 10 s after spawning, at 480 health.
            Host.Step(5f);
            Assert.Equal(480f, bell.healthComponent.health, 1);
            Assert.IsType<GenericCharacterMain>(Game.Body(bell).state);
        }

        [Fact]
        public void BellsOfAGoneOwnerDieAfterTheGraceAndTheTrackerCountsOnlyTheLiving()
        {
            CharacterBody tower = Game.Tower();
            Game.Body(tower).SetNextState(new SummonBells());
            Host.Step(0.02f);
            BellTowerMinionTracker tracker = tower.GetComponent<BellTowerMinionTracker>();
            CharacterMaster[] bells = Minions(tower);

            // Zeroing one bell's health drops it from AliveBellCount without destroying it, and
            // monsters count separately.
            bells[0].GetBody().healthComponent.health = 0f;
            Assert.Equal(1, tracker.AliveBellCount);
            Assert.Equal(0, tracker.AliveMonsterCount);
            // With the owner's master destroyed, the other bell survives 1.92 s but is dead by
            // 2.12 s.
            Object.Destroy(tower.master.gameObject);
            Host.Step(1.9f);
            Assert.True(bells[1].GetBody().healthComponent.alive);
            Host.Step(0.2f);
            Assert.False(bells[1].GetBody().healthComponent.alive);
            // Unity's bool conversion is false for a destroyed object, so the bell's master itself
            // has been removed as well.
            Assert.False(bells[1]);

            tower = Game.Tower();
            Game.Body(tower).SetNextState(new SummonBells());
            Host.Step(0.02f);
            bells = Minions(tower);
            // KillBells destroys every bell master at once and leaves the tracker counting zero.
            tower.GetComponent<BellTowerMinionTracker>().KillBells();
            Assert.All(bells, b => Assert.False(b));
            Assert.Equal(0, tower.GetComponent<BellTowerMinionTracker>().AliveBellCount);
        }
    }
}
