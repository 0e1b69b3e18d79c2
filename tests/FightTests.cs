/*
 * Drives the tower fight end to end and checks the expected behaviour of each attack and phase.
 * Each test starts its own game through Game.Load or Game.Tower, then advances time with
 * Host.Step. Results are checked three ways: on console text captured by Game.Output, on the state
 * held by the "Body" state machine, and on objects found in the scene. Timing checks bracket each
 * expected switch with two steps on either side of it. Tests never run in parallel, so one test
 * may change process-wide statics such as NetworkServer.active, but it must restore them.
 */
using System.Linq;
using EntityStates;
using Example;
using RoR2;
using RoR2.Projectile;
using StandaloneBellTower;
using StandaloneBellTower.Components;
using StandaloneBellTower.States;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class FightTests
    {
        [Fact]
        public void SpawnStatePlaysItsEffectsThenGoesToMainAfterSevenSeconds()
        {
            Game.Load();
            CharacterBody tower = null;
            // Output is captured around the spawn because the spawn effects show up only as
            // console lines; the ParticleSystem stub's "particles SpawnDust play" is one of them.
            string output = Game.Output(() => tower = Host.Spawn(Host.FindTowerCard(Host.EnterStage("goolake", 1)), Vector3.zero));

            Assert.Contains("animation Spawn on Main", output);
            Assert.Contains("sound BellTowerSpawn", output);
            Assert.Contains("particles SpawnDust play", output);
            Assert.Contains("shake SpawnDust", output);
            // Stepping 6.9 s and then 0.2 s more brackets the switch to main at 7 s to within 0.1
            // s either way.
            Host.Step(6.9f);
            Assert.IsType<SpawnState>(Game.Body(tower).state);
            Host.Step(0.2f);
            Assert.IsType<GenericCharacterMain>(Game.Body(tower).state);
        }

        [Fact]
        public void FireBallsShootsAboveBellsInRangeAndFromTheSixMuzzles()
        {
            CharacterBody tower = Game.Tower();
            EntityStateMachine body = Game.Body(tower);
            body.SetNextState(new SummonBells());
            Host.StepUntilMain(body);
            // Bell 1 is moved to x = 61 before FireBalls starts, so the counts checked below are
            // taken with one bell far from the tower.
            tower.GetComponent<BellTowerMinionTracker>().Bells[1].GetBody().transform.position = new Vector3(61f, 0f, 0f);
            body.SetNextState(new FireBalls());

            string output = Game.Output(() => Host.Step(0.7f));
            // Splitting on "projectile" gives one more piece than there are occurrences, so three
            // projectile lines give four pieces, and 4 − 1 = 3.
            Assert.Equal(3, output.Split("projectile").Length - 1);
            Assert.Contains("fired at (-6, 5, 0), 90 damage", output);
            Assert.Contains("fired at (0, 10, 3), 90 damage", output);
            // The state is still FireBalls at 0.7 + 4.2 = 4.9 s and is main at 5.1 s, which pins
            // its length to that window.
            Host.Step(4.2f);
            Assert.IsType<FireBalls>(body.state);
            Host.Step(0.2f);
            Assert.IsType<GenericCharacterMain>(body.state);
            ProjectileDamage[] balls = Object.FindObjectsOfType<ProjectileDamage>();
            Assert.Equal(7, balls.Length);
            // Every ball left in the scene must face world forward within Game.Near's 1e-3
            // tolerance.
            Assert.All(balls, b => Assert.True(Game.Near(Vector3.forward, b.transform.forward)));
        }

        [Fact]
        public void FireBallsOnAClientFiresNothing()
        {
            EntityStateMachine body = Game.Body(Game.Tower());
            // NetworkServer.active is a static that every later test depends on. The finally block
            // puts it back even when the assertion throws.
            NetworkServer.active = false;
            try
            {
                body.SetNextState(new FireBalls());
                // 5.5 s is longer than the 5.1 s by which FireBalls has been shown to end, so the
                // state runs its whole course.
                Host.Step(5.5f);
                Assert.Empty(Object.FindObjectsOfType<ProjectileDamage>());
            }
            finally
            {
                NetworkServer.active = true;
            }
        }

        [Fact]
        public void DelayedBallHoldsAimsAtTheNearestEnemyInRangeThenReleasesOnce()
        {
            CharacterBody tower = Game.Tower();
            // This survivor is 300 units away. The ball still facing forward at 0.5 s is what
            // shows that an enemy this far off is not chosen.
            Host.SpawnSurvivor(new Vector3(300f, 10f, 3f));
            GameObject ally = Object.Instantiate((GameObject)Addressables.hostContent["RoR2/Base/Lemurian/LemurianBody.prefab"], new Vector3(0f, 10f, 5f), Quaternion.identity);
            // The Lemurian is put on the Monster team 2 units from the ball, closer than either
            // survivor. The expected aim is still the survivor at x = 20, so the test requires
            // this body to be passed over as a target.
            ally.GetComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = BellTowerContent.ProjectilePrefab,
                position = new Vector3(0f, 10f, 3f),
                rotation = Quaternion.identity,
                owner = tower.gameObject,
            });
            // Single() also fails the test unless exactly one delayed projectile exists.
            Transform ball = Object.FindObjectsOfType<DelayedProjectileSimple>().Single().transform;
            Rigidbody rigidbody = ball.GetComponent<Rigidbody>();

            Host.Step(0.5f);
            Assert.True(Game.Near(Vector3.forward, ball.forward));
            // This survivor has the same y and z as the ball at (0, 10, 3), so the direction to it
            // is exactly (1, 0, 0), which is what the next check compares against.
            Host.SpawnSurvivor(new Vector3(20f, 10f, 3f));
            Host.Step(0.5f);
            Assert.True(Game.Near(new Vector3(1f, 0f, 0f), ball.forward));
            Assert.True(Game.Near(new Vector3(0f, 10f, 3f), ball.position));
            Assert.False(rigidbody.useGravity);

            // At 2 s in total, the release sound must appear exactly once. Gravity must then be
            // on, and the velocity must equal 40 along the aimed x axis.
            string output = Game.Output(() => Host.Step(1f));
            Assert.Equal(1, output.Split("Play_BellTower_BallRelease").Length - 1);
            Assert.True(rigidbody.useGravity);
            Assert.True(Game.Near(new Vector3(40f, 0f, 0f), rigidbody.velocity));
            Assert.True(ball.position.x > 0f);
        }

        [Fact]
        public void StompBlastsOnlyAfterItsFullDurationWithTheTowerAlive()
        {
            CharacterBody tower = Game.Tower();
            EntityStateMachine body = Game.Body(tower);
            CharacterBody survivor = Host.SpawnSurvivor(new Vector3(0f, 0f, 10f));
            body.SetNextState(new Stomp());
            // Stomp is cut off at 2 s by switching to main. The survivor still at 110 health shows
            // that no blast fires before the full duration.
            Host.Step(2f);
            body.SetNextStateToMain();
            Host.Step(0.1f);
            Assert.Equal(110f, survivor.healthComponent.health);

            body.SetNextState(new Stomp());
            Host.Step(5.1f);
            Assert.False(survivor.healthComponent.alive);
            Assert.Equal(tower.healthComponent.fullHealth, tower.healthComponent.health);
            // Exactly one particle system must match: the StompParticles clone, parented under the
            // "Stomp" object.
            Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "StompParticles(Clone)" && p.transform.parent.name == "Stomp");

            survivor = Host.SpawnSurvivor(new Vector3(0f, 0f, 10f));
            // The death test below shows that zero health moves the body to DeathState. Removing
            // CharacterDeathBehavior first leaves Stomp running with the tower at zero health, so
            // the unchanged 110 tests the alive check and not an interrupted state.
            Object.DestroyImmediate(tower.GetComponent<CharacterDeathBehavior>());
            body.SetNextState(new Stomp());
            Host.Step(0.1f);
            tower.healthComponent.health = 0f;
            Host.Step(5.1f);
            Assert.Equal(110f, survivor.healthComponent.health);
        }

        [Fact]
        public void DeathKillsTheBellsAndSwapsTheModelForAnEffectThatGoesAfterTwelveSeconds()
        {
            CharacterBody tower = Game.Tower();
            EntityStateMachine body = Game.Body(tower);
            body.SetNextState(new SummonBells());
            Host.Step(0.1f);
            CharacterBody[] bells = tower.GetComponent<BellTowerMinionTracker>().Bells.Select(b => b.GetBody()).ToArray();
            Transform model = tower.GetComponent<ModelLocator>().modelTransform;
            // The tower is moved to (5, 0, 5) so the death effect's position check can tell the
            // tower's position apart from the origin.
            tower.transform.position = new Vector3(5f, 0f, 5f);

            tower.healthComponent.health = 0f;
            Host.Step(0.1f);
            Assert.IsType<DeathState>(body.state);
            Assert.Equal(2, bells.Length);
            Assert.All(bells, b => Assert.False(b.healthComponent.alive));
            // This relies on the Object bool conversion, which is false once an object has been
            // destroyed.
            Assert.False(model);
            Transform effect = Object.FindObjectsOfType<Transform>().Single(t => t.name == "BellTowerDeathEffect(Clone)");
            Assert.True(Game.Near(new Vector3(5f, 0f, 5f), effect.position));
            // The effect exists at 0.1 + 11.8 = 11.9 s and is gone at 12.1 s, which brackets its
            // twelve-second lifetime.
            Host.Step(11.8f);
            Assert.True(effect);
            Host.Step(0.2f);
            Assert.False(effect);
        }

        [Fact]
        public void SoundEventProviderFillsOnlyAnEmptyReferenceAndRemovesItself()
        {
            Game.Load();
            GameObject prefab = BellTowerContent.StompEffectPrefab;

            GameObject stomp = Object.Instantiate(prefab);
            Assert.Same(Addressables.hostContent["Wwise/Play_BellTower_Stomp.asset"], stomp.GetComponent<AkEvent>().data.WwiseObjectReference);
            // The clone's reference is filled from the host's Wwise asset and the provider
            // component is gone. The lines after this set the prefab's own reference and check
            // that a reference already present is left as it is.
            Assert.Null(stomp.GetComponent<SoundEventProvider>());
            WwiseEventReference other = ScriptableObject.CreateInstance<WwiseEventReference>();
            prefab.GetComponent<AkEvent>().data.WwiseObjectReference = other;
            Assert.Same(other, Object.Instantiate(prefab).GetComponent<AkEvent>().data.WwiseObjectReference);
        }
    }
}
