/*
 * Base for components that react to a Selectable's interactable flag, read from
 * _InteractableObject, or from this object when that is unset. Awake reports the starting state
 * once. After that, Update polls each frame and calls OnInteractableChanged only when the flag
 * differs from the last reported value.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class OnInteractableBase : MonoBehaviour {
    public GameObject _InteractableObject;

    private bool LastInteractable;

    protected GameObject InteractableObject {
        get { return _InteractableObject == null ? gameObject : _InteractableObject; }
    }

    protected Selectable Interactable {
        get { return InteractableObject.GetComponent<Selectable>(); }
    }

    private void Update() {
        Selectable selectable = Interactable;

        if (LastInteractable != selectable.interactable) {
            LastInteractable = selectable.interactable;
            OnInteractableChanged(selectable.interactable);
        }
    }

    protected abstract void OnInteractableChanged(bool value);

    private void Awake() {
        Selectable selectable = Interactable;

        LastInteractable = selectable.interactable;
        OnInteractableChanged(selectable.interactable);
    }
}
