/*
 * Builds an item display rule set that attaches elite-equipment visuals to a character model's
 * Head child. A static table pairs each elite equipment address with one or more placement rules.
 * Apply runs as a coroutine. It starts an asynchronous load for every equipment and for each
 * distinct display prefab, then yields frame by frame until every handle is done. After that it
 * turns the table into key asset rule groups and assigns them to the model. An equipment that
 * fails to load is logged and its group skipped. A rule whose prefab fails to load is dropped from
 * its group.
 */
using System.Collections;
using System.Collections.Generic;
using RoR2;
using RoR2BepInExPack.GameAssetPathsBetter;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace StandaloneBellTower
{
    internal static class BellTowerItemDisplays
    {
        /// <summary>
        /// One placement of a display prefab relative to the Head child. The three vectors are
        /// copied unchanged into an ItemDisplayRule.
        /// </summary>
        private struct Rule
        {
            public string displayPrefab;
            public Vector3 localPos;
            public Vector3 localAngles;
            /// <summary>
            /// A negative component mirrors the prefab along that axis. The first fire-elite rule
            /// uses this: its position is the second rule's with z negated, and its scale has x
            /// negated.
            /// </summary>
            public Vector3 localScale;
        }

        // One rule group per elite equipment. Missing equipments skip their rule
        // rather than failing the whole table.
        private static readonly (string, Rule[])[] ruleGroups =
        {
            (RoR2_Base_EliteFire.EliteFireEquipment_asset, new Rule[]
            {
                new Rule { displayPrefab = RoR2_Base_EliteFire.DisplayEliteHorn_prefab,
                           localPos = new Vector3(0.0014912f, 0.0033023f, -0.0020226f),
                           localAngles = new Vector3(39.00001f, 90f, 180f),
                           localScale = new Vector3(-0.0018772f, 0.0018772f, 0.0018772f) },
                new Rule { displayPrefab = RoR2_Base_EliteFire.DisplayEliteHorn_prefab,
                           localPos = new Vector3(0.0014912f, 0.0033023f, 0.0020226f),
                           localAngles = new Vector3(39f, 90f, 180f),
                           localScale = new Vector3(0.0018772f, 0.0018772f, 0.0018772f) },
            }),
            (RoR2_Base_EliteLightning.EliteLightningEquipment_asset, new Rule[]
            {
                new Rule { displayPrefab = RoR2_Base_EliteLightning.DisplayEliteRhinoHorn_prefab,
                           localPos = new Vector3(0.0040176f, 0.0038402f, 0f),
                           localAngles = new Vector3(63.39509f, 89.99995f, 179.9999f),
                           localScale = new Vector3(0.005f, 0.005f, 0.005f) },
                new Rule { displayPrefab = RoR2_Base_EliteLightning.DisplayEliteRhinoHorn_prefab,
                           localPos = new Vector3(0.0046917f, 0.0057269f, 0f),
                           localAngles = new Vector3(39.23663f, 90f, 180f),
                           localScale = new Vector3(0.005f, 0.005f, 0.005f) },
            }),
            (RoR2_Base_EliteIce.EliteIceEquipment_asset, new Rule[]
            {
                new Rule { displayPrefab = RoR2_Base_EliteIce.DisplayEliteIceCrown_prefab,
                           localPos = new Vector3(0f, 0.0021344f, 0f),
                           localAngles = new Vector3(90f, 270f, 0f),
                           localScale = new Vector3(0.0006854f, 0.0006854f, 0.0006854f) },
            }),
            (RoR2_Base_ElitePoison.ElitePoisonEquipment_asset, new Rule[]
            {
                new Rule { displayPrefab = RoR2_Base_ElitePoison.DisplayEliteUrchinCrown_prefab,
                           localPos = new Vector3(0f, 0.0033946f, 0f),
                           localAngles = new Vector3(90f, 270f, 0f),
                           localScale = new Vector3(0.0011159f, 0.0011159f, 0.0011159f) },
            }),
            (RoR2_Base_EliteHaunted.EliteHauntedEquipment_asset, new Rule[]
            {
                new Rule { displayPrefab = RoR2_Base_EliteHaunted.DisplayEliteStealthCrown_prefab,
                           localPos = new Vector3(0f, 0.0028796f, 0f),
                           localAngles = new Vector3(90f, 270f, 0f),
                           localScale = new Vector3(0.001309f, 0.001309f, 0.001309f) },
            }),
        };

        /// <summary>
        /// Has to be driven as a coroutine. The model's itemDisplayRuleSet is replaced only after
        /// every load has finished, so until then the model keeps whatever set it already had.
        /// </summary>
        internal static IEnumerator Apply(CharacterModel model)
        {
            // Load everything up-front so the items only appear once all
            // their assets are actually in memory.
            var equipmentLoads = new Dictionary<string, AsyncOperationHandle<EquipmentDef>>();
            // Keyed by prefab address, so a prefab shared by several rules, such as the two
            // fire-elite horns, is requested only once.
            var displayLoads = new Dictionary<string, AsyncOperationHandle<GameObject>>();
            foreach ((string asset, Rule[] rules) in ruleGroups)
            {
                equipmentLoads[asset] = Addressables.LoadAssetAsync<EquipmentDef>(asset);
                foreach (Rule rule in rules)
                {
                    if (!displayLoads.ContainsKey(rule.displayPrefab))
                    {
                        displayLoads[rule.displayPrefab] =
                            Addressables.LoadAssetAsync<GameObject>(rule.displayPrefab);
                    }
                }
            }
            // Every load was started above, so waiting on the handles one after another costs
            // about as long as the slowest one, not the sum.
            foreach (AsyncOperationHandle<EquipmentDef> handle in equipmentLoads.Values)
            {
                while (!handle.IsDone)
                {
                    // Returning null resumes the coroutine on the next frame.
                    yield return null;
                }
            }
            foreach (AsyncOperationHandle<GameObject> handle in displayLoads.Values)
            {
                while (!handle.IsDone)
                {
                    yield return null;
                }
            }

            var keyAssetRuleGroups = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();
            foreach ((string asset, Rule[] rules) in ruleGroups)
            {
                EquipmentDef equipmentDef = equipmentLoads[asset].Result;
                // The Unity bool check treats a null or destroyed result as false. The group is
                // skipped, and the other equipments still get their displays.
                if (!equipmentDef)
                {
                    Log.Warning($"Couldn't load equipment {asset} for item displays");
                    continue;
                }
                var itemRules = new List<ItemDisplayRule>();
                foreach (Rule rule in rules)
                {
                    GameObject display = displayLoads[rule.displayPrefab].Result;
                    if (!display)
                    {
                        // Only this rule is dropped. If every rule in a group is dropped, the
                        // group is still added with an empty rules array.
                        continue;
                    }
                    // ParentedPrefab attaches the follower prefab under the model child named
                    // Head. LimbFlags.None hides no limbs.
                    itemRules.Add(new ItemDisplayRule
                    {
                        ruleType = ItemDisplayRuleType.ParentedPrefab,
                        followerPrefab = display,
                        childName = "Head",
                        localPos = rule.localPos,
                        localAngles = rule.localAngles,
                        localScale = rule.localScale,
                        limbMask = LimbFlags.None,
                    });
                }
                keyAssetRuleGroups.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup
                {
                    keyAsset = equipmentDef,
                    displayRuleGroup = new DisplayRuleGroup { rules = itemRules.ToArray() },
                });
            }

            // Each call to Apply creates a fresh rule set instance rather than editing a shared
            // one.
            var ruleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            ruleSet.name = "idrsBellTower";
            ruleSet.keyAssetRuleGroups = keyAssetRuleGroups.ToArray();
            model.itemDisplayRuleSet = ruleSet;
        }
    }
}
