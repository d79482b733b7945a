/*
 * Base for components that react to a SelectableControl's selection changes, taken from
 * _SelectableObject, or from this object when that is unset. The handler is subscribed while the
 * component is enabled. The new delegate in OnDisable removes the earlier one because delegates
 * for the same method and target compare equal.
 */
using UnityEngine;

public abstract class OnSelectionBase : MonoBehaviour {
    public GameObject _SelectableObject;

    private GameObject SelectableObject {
        get { return _SelectableObject == null ? gameObject : _SelectableObject; }
    }

    private SelectableControl Selectable {
        get { return SelectableObject.GetComponent<SelectableControl>(); }
    }
    
    private void OnEnable() {
        Selectable.OnSelectionChanged += new SelectableControl.SelectionChangedAction(OnSelectionChanged);
    }

    private void OnDisable() {
        Selectable.OnSelectionChanged -= new SelectableControl.SelectionChangedAction(OnSelectionChanged);
    }

    protected abstract void OnSelectionChanged(bool value);
}
