/*
 * Each frame snaps this object to target's position and rotation, and does nothing while target is
 * unset.
 */
using UnityEngine;

namespace StandaloneBellTower.Components {
  public class CopyTransform : MonoBehaviour {
    public GameObject target;

    void Update() {
      if (target) transform.SetPositionAndRotation(target.transform.position, target.transform.rotation);
    }
  }
}
