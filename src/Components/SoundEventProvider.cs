using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using System.Runtime.CompilerServices;
using UnityEngine.AddressableAssets;

namespace StandaloneBellTower.Components {
  // Editor-time stand-in for AkEvent's WwiseObjectReference, which is NonSerialized and so
  // lost in a manually-built prefab. Points at an Addressables path and resolves it onto
  // `target` at runtime, then destroys itself.
  public class SoundEventProvider : MonoBehaviour {
    public AkEvent target;
    public string path;

    void Awake() {
      Resolve();
      // One resolve per instance; the component removes itself right after Awake.
      Destroy(this);
    }

    internal void Resolve() {
      // Fills the reference only when it is empty, so an assigned event is never overwritten.
      if (target && target.data != null && !target.data.WwiseObjectReference && !string.IsNullOrEmpty(path)) {
        // Blocks until the asset has loaded, so the event is set before Awake returns.
        target.data.WwiseObjectReference = Addressables.LoadAssetAsync<WwiseEventReference>(path).WaitForCompletion();
      }
    }
  }
}
