/*
 * Records the current selection for a group of SelectableControls and broadcasts each change;
 * every subscribed control other than the new selection unselects itself.
 */
using UnityEngine;

public class SelectGroup : MonoBehaviour {
    public delegate void SelectionChangedAction(SelectableControl value);

    public SelectionChangedAction OnSelectionChanged;
    public SelectableControl CurrentSelection;

    public void ChangeSelection(SelectableControl value) {
        CurrentSelection = value;

        if (OnSelectionChanged != null) {
            OnSelectionChanged(value);
        }
    }
}
