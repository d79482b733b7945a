/*
 * Each frame, shows every object in AdminControls while the game manager reports admin mode, and
 * hides them otherwise.
 */
using UnityEngine;

public class AdminOnly : MonoBehaviour {
    public GameObject[] AdminControls;
	
    private void Update() {
        bool isAdmin = GameManager.Instance.IsAdmin;
        if (AdminControls != null) {
            foreach (GameObject ctrl in AdminControls) {
                ctrl.SetActive(isAdmin);
            }
        }
    }
}
