/*
 * Makes a tree fall at most once. The first TreeFall call sets AlreadyFallen and notifies every
 * ITreeFallListener on the same object, and later calls return at once.
 */
using UnityEngine;

public class TreeFallController : MonoBehaviour, ITreeFallController {

    public bool _AlreadyFallen = false;

    public bool AlreadyFallen {
        get {
            return _AlreadyFallen;
        }
        private set {
            _AlreadyFallen = value;
        }
    }

    public void TreeFall() {
        if (AlreadyFallen)
            return;

        AlreadyFallen = true;
            
        var listeners = gameObject.GetComponents<ITreeFallListener>();
        foreach (var listener in listeners) {
            listener.OnTreeFall();
        }
    }
}
