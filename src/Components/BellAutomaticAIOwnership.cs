using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace StandaloneBellTower.Components
{
    /// <summary>Kills a minion once its owner is gone or dead and out of lives. Checks periodically, starting after a short grace period.</summary>
    public class BellAutomaticAIOwnership : MonoBehaviour
    {
        public static float checkInterval = 1f;

        public CharacterMaster ownerMaster;

        private CharacterMaster master;

        /// <summary>
        /// Grace period before the first check, 2 s. After that, checks run every checkInterval.
        /// </summary>
        private float checkTimer = 2f;

        private void Awake()
        {
            master = GetComponent<CharacterMaster>();
        }

        private void FixedUpdate()
        {
            // Only the server kills masters. Clients never run the check.
            if (!NetworkServer.active || !master)
            {
                return;
            }

            checkTimer -= Time.fixedDeltaTime;
            if (checkTimer > 0f)
            {
                return;
            }
            checkTimer = checkInterval;

            // pick up the owner from the minion ownership if none was assigned
            if (!ownerMaster && master.minionOwnership)
            {
                ownerMaster = master.minionOwnership.ownerMaster;
            }

            // die along with the owner
            if (!ownerMaster || ownerMaster.IsDeadAndOutOfLivesServer())
            {
                master.TrueKill();
                // Disabling keeps TrueKill from running more than once.
                enabled = false;
            }
        }
    }
}
