/*
 * Each frame, makes the attached Selectable interactable exactly when the game manager reports
 * Level unlocked, so locked levels cannot be clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {
    public int Level;

    private Selectable Interactable {
        get { return gameObject.GetComponent<Selectable>(); }
    }

    private void UpdateInteractable() {
        bool unlocked = GameManager.Instance.LevelUnlocked(Level);

        Interactable.interactable = unlocked;
    }
    
    private void Update() {
        UpdateInteractable();
    }

}
