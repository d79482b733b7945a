/*
 * Kills the object through its IDeathController Delay seconds after Start, or after a random
 * fraction of Delay when RandomDelay is set.
 */
using UnityEngine;
using System.Collections;

public class DieAfterDelay : MonoBehaviour {

	public bool RandomDelay = false;
	public float Delay = 2.0f;
	
	private IDeathController DeathController { get { return gameObject.GetComponent<IDeathController>(); } }
	
	private IEnumerator DoDieAfterDelay() {
		var delay = Delay;
		if (RandomDelay) {
			delay *= Random.Range(0.0f, 1.0f);
		}
		yield return new WaitForSeconds(delay);
		DeathController.Die();
	}
	
	// Use this for initialization
	void Start () {
		StartCoroutine(DoDieAfterDelay());
	}
}
