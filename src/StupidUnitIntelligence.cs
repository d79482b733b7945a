/*
 * Gives a unit fixed orders at Start. It drives with an unlimited target speed and no turn, and it
 * fires continuously with a constant cannon turn of 1. Either part is skipped when its controller
 * component is absent.
 */
using UnityEngine;

public class StupidUnitIntelligence : MonoBehaviour {
	
	// Use this for initialization
	private void StartSteering () {
		var steerController = gameObject.GetComponent<ISteeringController>();
		if (steerController != null) {
			steerController.SetTargetSpeed(float.PositiveInfinity);
			steerController.SetConstantTurn(0.0f);
		}
	}
	
	private void StartCannon() {
		var cannonController = gameObject.GetComponent<ICannonSteeringController>();
		if (cannonController != null) {
			cannonController.SetFireMode(FireMode.ContinuoutFire);
			cannonController.SetConstantTurn(1.0f);
		}
	}
	
	// Use this for initialization
	void Start () {
		StartSteering();
		StartCannon();
	}
}
