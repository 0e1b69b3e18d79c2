/*
 * Spawns minions on the server as summons owned by this body's master, each copying the body's
 * inventory, and tracks them in two lists: one for bells and one for other monsters. Dead entries
 * are pruned whenever a count or the bell list is read. Each new minion's "Body" state machine is
 * interrupted with MinionDelayedSpawn. KillBells kills every tracked bell and empties that list.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using StandaloneBellTower.States;
using EntityStates;

namespace StandaloneBellTower.Components {
  public class BellTowerMinionTracker : MonoBehaviour {
    readonly List<CharacterMaster> bells = new List<CharacterMaster>();
    readonly List<CharacterMaster> monsters = new List<CharacterMaster>();

    CharacterBody body;

    void Awake() {
      body = GetComponent<CharacterBody>();
    }

    public int AliveBellCount => Prune(bells);
    public int AliveMonsterCount => Prune(monsters);
    /// <summary>
    /// The living bells: dead entries are pruned from the list before it is returned.
    /// </summary>
    public List<CharacterMaster> Bells {
      get {
        Prune(bells);
        return bells;
      }
    }

    public CharacterMaster Summon(GameObject masterPrefab, Transform spawnPoint, bool countsAsBell) {
      // Returns null on clients or when the prefab or spawn point is missing, so the lists are
      // only ever filled on the server.
      if (!NetworkServer.active || !masterPrefab || !spawnPoint) return null;
      var summon = new MasterSummon {
        masterPrefab = masterPrefab,
        position = spawnPoint.position,
        rotation = spawnPoint.rotation,
        summonerBodyObject = gameObject,
        ignoreTeamMemberLimit = true,
        inventoryToCopy = body ? body.inventory : null
      };
      var master = summon.Perform();
      if (!master) return null;
      // Ownership is reassigned only when the summon's owner master differs from this body's
      // master.
      if (body && body.master && master.minionOwnership && master.minionOwnership.ownerMaster != body.master) {
        master.minionOwnership.SetOwner(body.master);
      }
      (countsAsBell ? bells : monsters).Add(master);

      var monsterBody = master.GetBody();
      if (monsterBody) {
        var bodyState = EntityStateMachine.FindByCustomName(monsterBody.gameObject, "Body");
        // Skipped when the minion has no body yet or no state machine named "Body".
        if (bodyState) bodyState.SetInterruptState(new MinionDelayedSpawn(), (InterruptPriority)8);
      }
      return master;
    }

    public void KillBells() {
      if (!NetworkServer.active) return;
      foreach (var bell in bells) {
        if (bell) bell.TrueKill();
      }
      // Cleared even for entries that were already dead, so AliveBellCount reads 0 afterwards.
      bells.Clear();
    }

    /// <summary>
    /// Removes masters that are destroyed, have no body or health component, or are dead, and
    /// returns what remains. Reading AliveBellCount or AliveMonsterCount therefore shrinks the
    /// lists.
    /// </summary>
    static int Prune(List<CharacterMaster> masters) {
      masters.RemoveAll(m => !m || !m.GetBody() || !m.GetBody().healthComponent || !m.GetBody().healthComponent.alive);
      return masters.Count;
    }
  }
}
