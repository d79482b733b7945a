/*
 * Keeps a lazily created singleton holding the objects registered as targets. Dead or destroyed
 * entries are pruned at most once per frame, on the first read of ValidTargets in that frame.
 * Registration skips objects already dead, and entries without an IDeathController are always
 * kept.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TargetManager: MonoBehaviour {
    List<GameObject> _ValidTargets;
    public static GameObject _Instance = null;

    public static GameObject InstanceObject {
        get {
            // AddComponent runs Awake immediately on the new active GameObject, so the list exists
            // before any caller reads it.
            if (_Instance == null) {
                _Instance = new GameObject();
                _Instance.AddComponent<TargetManager>();
            }
            return _Instance;
        }
    }
    
    public static TargetManager Instance {
        get {
            GameObject instance = InstanceObject;
            return instance.GetComponent<TargetManager>();
        }
    }

    private float LastTargetUpdate = -1;

    bool IsGeneralValidTarget(GameObject target) {
        if (target == null) {
            return false;
        }
        IDeathController deathController = target.GetComponent<IDeathController>();
        return deathController == null || !deathController.IsDead;
    }

    private void DoUpdateTargets() {
        _ValidTargets = _ValidTargets
            .Where((GameObject g) => { return IsGeneralValidTarget(g); })
            .ToList();
        // Stores the frame number rather than time, so further reads in the same frame reuse the
        // pruned list.
        LastTargetUpdate = Time.frameCount;
    }

    private void EnsureValidTargets() {
        if (LastTargetUpdate >= Time.frameCount) {
            return;
        }
        DoUpdateTargets();
    }

    public List<GameObject> ValidTargets {
        get {
            EnsureValidTargets();
            return _ValidTargets;
        }
    }

    public void RegisterTarget(GameObject newTarget) {
        if (IsGeneralValidTarget(newTarget)) {
            ValidTargets.Add(newTarget);
        }
    }

    void Awake() {
        _ValidTargets = new List<GameObject>();
    }
}
