/*
 * Awake saves the projectile's forward speed, sets it to zero and turns gravity off. FixedUpdate
 * then counts fireTimer down while the server keeps turning the projectile toward the nearest
 * living enemy. Release restores the saved speed and gravity, plays releaseSound if one is set,
 * and hands every later tick to the base ProjectileSimple update.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace StandaloneBellTower.Components {
  // Holds still for fireTimer seconds while turning toward the nearest enemy,
  // then launches at its stored speed.
  public class DelayedProjectileSimple : ProjectileSimple {
    public float fireTimer = 3f;
    public string releaseSound;  // played the instant the projectile is released
    public bool laserMode;
    /// <summary>
    /// Static, so the two limits are shared by every instance.
    /// </summary>
    public static float retargetInterval = 0.25f;
    public static float maxTargetDistance = 250f;

    Transform cachedTransform;
    Rigidbody body;
    TeamFilter teamFilter;
    HurtBox target;
    float retargetTimer;
    float storedSpeed;
    /// <summary>
    /// Once set, FixedUpdate defers entirely to the base class and never aims again.
    /// </summary>
    bool fired;

    new public void Awake() {
      base.Awake();
      cachedTransform = base.transform;
      body = GetComponent<Rigidbody>();
      teamFilter = GetComponent<TeamFilter>();
      storedSpeed = desiredForwardSpeed;
      // hold still while it aims toward its target; fires at release
      desiredForwardSpeed = 0f;
      if (body) body.useGravity = false;
    }

    new public void FixedUpdate() {
      if (fired) {
        base.FixedUpdate();
        return;
      }
      // Only aiming is limited to the server; the countdown and Release run on every peer.
      if (NetworkServer.active) AimAtTarget();
      fireTimer -= Time.fixedDeltaTime;
      if (fireTimer <= 0f) {
        Release();
      }
    }

    void AimAtTarget() {
      retargetTimer -= Time.fixedDeltaTime;
      // A new search happens only when the timer has run out and the current target is missing or
      // dead. A living target is tracked every tick without any rescan.
      if (retargetTimer <= 0f) {
        if (!target || !target.healthComponent || !target.healthComponent.alive) {
          retargetTimer = retargetInterval;
          target = FindNearestEnemy();
        }
      }
      if (target) cachedTransform.rotation = Util.QuaternionSafeLookRotation(target.transform.position - cachedTransform.position);
    }

    HurtBox FindNearestEnemy() {
      var teamIndex = teamFilter ? teamFilter.teamIndex : TeamIndex.None;
      var from = cachedTransform.position;
      // Starting from the squared cap means a hurt box at or beyond 250 units is never chosen: at
      // 300 units, 90000 is not less than 62500.
      var bestSqr = maxTargetDistance * maxTargetDistance;
      HurtBox best = null;
      foreach (var hurtBox in HurtBox.readOnlyBullseyesList) {
        // With no TeamFilter the team is None, so only hurt boxes whose team is also None are
        // skipped as allies.
        if (!hurtBox || hurtBox.teamIndex == teamIndex || !hurtBox.healthComponent || !hurtBox.healthComponent.alive) continue;
        var sqr = (hurtBox.transform.position - from).sqrMagnitude;
        if (sqr < bestSqr) {
          bestSqr = sqr;
          best = hurtBox;
        }
      }
      return best;
    }

    void Release() {
      fired = true;
      if (!string.IsNullOrEmpty(releaseSound)) {
        Util.PlaySound(releaseSound, gameObject);
      }
      desiredForwardSpeed = storedSpeed;
      // Applies the restored speed at once rather than leaving it to the next base update.
      SetForwardSpeed(desiredForwardSpeed);
      if (body) body.useGravity = true;
    }
  }
}
