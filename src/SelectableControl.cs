/*
 * A selectable UI element with an optional SelectGroup that makes selection mutually exclusive.
 * Select and Unselect change Selected through DoSelect, which informs the group and
 * OnSelectionChanged listeners, then fire the matching UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class SelectableControl : MonoBehaviour {
    public UnityEvent SelectEvent;
    public UnityEvent UnselectEvent;
    public delegate void SelectionChangedAction(bool value);
    public SelectionChangedAction OnSelectionChanged;

    public GameObject SelectGroupObject;
    public UnityEngine.Object SelectedValue;
    public bool Selected;

    private SelectGroup SelectGroup {
        get {if (SelectGroupObject == null) return null; else return SelectGroupObject.GetComponent<SelectGroup>(); }
    }

    private void OnEnable() {
        if (this.SelectGroup != null) {
            this.SelectGroup.OnSelectionChanged += new SelectGroup.SelectionChangedAction(OnSelectGroupSelectionChanged);
        }
    }

    private void OnDisable() {
        if (this.SelectGroup != null) {
            this.SelectGroup.OnSelectionChanged -= new SelectGroup.SelectionChangedAction(OnSelectGroupSelectionChanged);
        }
    }

    private void OnSelectGroupSelectionChanged(SelectableControl value) {
        // Skipping its own broadcast keeps the newly selected control from unselecting itself.
        if (value != this) {
            Unselect();
        }
    }

    private void DoSelect(bool value) {
        // The early return on an unchanged state ends the group round trip: an already unselected
        // member that receives the broadcast stops here.
        if (Selected == value) return;

        Selected = value;

        if (this.SelectGroup != null) {
            if (value) {
                this.SelectGroup.ChangeSelection(this);
            } else if (this.SelectGroup.CurrentSelection == this) {
                this.SelectGroup.ChangeSelection(null);
            }
        }

        if (OnSelectionChanged != null) {
            OnSelectionChanged(value);
        }
    }

    public void Select() {
        DoSelect(true);

        if (SelectEvent != null) {
            SelectEvent.Invoke();
        }
    }

    /// <summary>
    /// UnselectEvent fires even when the state was already false, for example on every group
    /// broadcast to an idle member.
    /// </summary>
    public void Unselect() {
        DoSelect(false);
        
        if (UnselectEvent != null) {
            UnselectEvent.Invoke();
        }
    }

    /// <summary>
    /// A control marked Selected in the inspector registers with its group at Start without firing
    /// its own events.
    /// </summary>
    private void Start() {
        if (Selected && SelectGroup != null) {
            this.SelectGroup.ChangeSelection(this);
        }
    }
}
