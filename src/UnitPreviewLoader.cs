/*
 * Makes a display copy of a spawnable unit's prefab under this transform, replacing any earlier
 * copy. The copy keeps only its look: the animator and unit AI components are removed, and the
 * rigidbody is made kinematic so physics leaves it in place. It is left spinning. Loaded and
 * CurrentUnitIdent let callers skip reloading the same unit. UnloadPreview destroys the copy and
 * clears Loaded.
 */
using UnityEngine;

public class UnitPreviewLoader : MonoBehaviour
{
	public GameObject CurrentPreview;

	public bool Loaded;

	public SpawnableUnitIdent CurrentUnitIdent;

	public GameObject LoadPreview(SpawnableUnitIdent unitIdent)
	{
		if (CurrentPreview != null)
		{
			// Destroy is deferred, so the old and new copies coexist until the end of the frame.
			Destroy(CurrentPreview);
		}

		this.CurrentUnitIdent = unitIdent;
		var unit = SpawnableUnitRegistry.Instance.FindSpawnable(unitIdent);
		var unitPrefab = SpawnableUnitRegistry.Instance.GetSpawnablePrefab(unit);

		CurrentPreview = (GameObject)GameObject.Instantiate(unitPrefab, this.transform);
		CurrentPreview.transform.localPosition = new Vector3(0, 0, 0);
		CurrentPreview.transform.localRotation = Quaternion.identity;

		// 20 degrees per second about world up.
		var rotator = CurrentPreview.AddComponent<RotatePreview>();
		rotator.Axis = Vector3.up;
		rotator.Speed = 20.0f;

		var anim = CurrentPreview.GetComponent<Animator>();
		if (anim != null)
		{
			Destroy(anim);
		}
		var rigBody = CurrentPreview.GetComponent<Rigidbody>();
		if (rigBody != null)
		{
			rigBody.isKinematic = true;
		}
		var tank = CurrentPreview.GetComponent<TankIntelligence>();
		if (tank != null)
		{
			Destroy(tank);
		}
		var antiTank = CurrentPreview.GetComponent<AntiTankIntelligence>();
		if (antiTank != null)
		{
			Destroy(antiTank);
		}
		var artillery = CurrentPreview.GetComponent<ArtilleryIntelligence>();
		if (artillery != null)
		{
			Destroy(artillery);
		}

		this.Loaded = true;
		return CurrentPreview;
	}

	public void UnloadPreview()
	{
		if (CurrentPreview != null)
		{
			Destroy(CurrentPreview);
			CurrentPreview = null;
		}
		this.Loaded = false;
	}
}
