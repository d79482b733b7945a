/*
 * Makes a unit flash DamageMaterial when hit and then puts its own materials back. Start records
 * the current material of every Renderer below this transform, its children downward and not the
 * transform itself. Each damage call runs a coroutine that swaps all recorded renderers to
 * DamageMaterial and back BlinkCount times. Death restores the recorded materials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChangeColorOnDamage : MonoBehaviour, IDamageListener, IDeathListener {

	/// <summary>
	/// Filled once in Start. Renderers added to the hierarchy later are not in it, so both swapping
	/// and restoring skip them.
	/// </summary>
	private Dictionary<Renderer, Material> OriginalMaterial;
	public Material DamageMaterial;
	public float BlinkTime = 0.1f;
	public int BlinkCount = 3;
	
	void IDamageListener.OnDamage(float amount) {
		if (DeathController.IsDead) return;
		StartCoroutine(BlinkOnDamage());
	}
	
	void IDeathListener.OnDeath() {
		RestoreMaterial();
	}

	private Renderer Renderer { get { return gameObject.GetComponent<Renderer>();} }
	
	private IDeathController DeathController { get { return gameObject.GetComponent<IDeathController>(); } }
	
	/// <summary>
	/// Walks every descendant depth-first. A null material means restore the recorded one; any
	/// other material is applied as given.
	/// </summary>
	private void RecursiveChangeMaterial(Transform rootTransform, Material material) {
		foreach(Transform child in rootTransform) {
			var childObject = child.gameObject;
			var childRenderer = childObject.GetComponent<Renderer>();
			if (childRenderer != null && OriginalMaterial.ContainsKey(childRenderer)) {
				if (material == null) {
					childRenderer.material = OriginalMaterial[childRenderer];
				}
				else {
					childRenderer.material = material;
				}
			}
			RecursiveChangeMaterial(child, material);
		}
	}
	
	private void ChangeMaterial(Material material) {
		// Once the unit is dead no swap happens, so a blink coroutine that is still running cannot
		// put the damage look back after OnDeath restored the materials.
		if (DeathController.IsDead) return;
		
		RecursiveChangeMaterial(transform, material);
	}
	
	private void RestoreMaterial() {
		RecursiveChangeMaterial(transform, null);
	}
	
	private void RecursiveBackupMaterial(Transform rootTransform) {
		foreach(Transform child in rootTransform) {
			var childObject = child.gameObject;
			var childRenderer = childObject.GetComponent<Renderer>();
			if (childRenderer != null) {
				OriginalMaterial[childRenderer] = childRenderer.material;
			}
			RecursiveBackupMaterial(child);
		}
	}
	
	private void BackupMaterial() {
		RecursiveBackupMaterial(transform);
	}
	
	/// <summary>
	/// With BlinkCount 3 and BlinkTime 0.1, the damage material shows three times for 0.1 s each,
	/// with 0.1 s gaps between them, about 0.5 s in all. No wait follows the last restore.
	/// </summary>
	private IEnumerator BlinkOnDamage() {
		for(int i = 0; i < BlinkCount; i++) {
			ChangeMaterial(DamageMaterial);
			yield return new WaitForSeconds(BlinkTime);
			ChangeMaterial(null);
			if(i+1 < BlinkCount)
				yield return new WaitForSeconds(BlinkTime);
		}
	}
	
	private void StartColor() {
		OriginalMaterial = new Dictionary<Renderer, Material>();
		BackupMaterial();
	}
	
	// Use this for initialization
	void Start () {
		StartColor();
	}
}
