/*
 * Shows a panel describing the unit a spawn brush places. ShowPreviewPanel stores the brush, then
 * either activates the panel, whose OnEnable loads a 3D preview through the UnitPreviewLoader on
 * UnitContainer, or reloads the preview directly. It then colours the text by team and fills the
 * title and two text columns from the preview's components. Disabling the panel, for example with
 * Escape, unloads the preview.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreviewPanelLoader : MonoBehaviour
{
	public GameObject UnitContainer;

	public SpawnMapBrush CurrentBrush;

	public GameObject CurrentPreview;

	public Color BlueTeamColor;

	public Color RedTeamColor;

	public Text TitleText
	{
		get
		{
			return this.Title.GetComponent<Text>();
		}
	}

	public GameObject Title;

	public Text DescriptionHeaderText
	{
		get
		{
			return this.DescriptionHeader.GetComponent<Text>();
		}
	}

	public GameObject DescriptionHeader;

	public Text DescriptionContentText
	{
		get
		{
			return this.DescriptionContent.GetComponent<Text>();
		}
	}

	public GameObject DescriptionContent;

	/// <summary>
	/// Example: a registry ident "X" on a HeavyTank gives "X Tank". An empty ident gives just
	/// "Tank". Types not listed become "Landmine".
	/// </summary>
	string GetTitle()
	{
		var unit = SpawnableUnitRegistry.Instance.FindSpawnable(CurrentBrush.UnitIdent);
		var result = unit.UnitIdent.UnitIdent;
		if (result.Length > 0)
		{
			result += " ";
		}

		var unitType = CurrentBrush.UnitIdent.UnitType;
		if (unitType == UnitType.HeavyTank || unitType == UnitType.MediumTank || unitType == UnitType.LightTank)
		{
			result += "Tank";
		}
		else if (unitType == UnitType.AntiTank)
		{
			result += "Anti-tank";
		}
		else if (unitType == UnitType.Artillery)
		{
			result += "Artillery";
		}
		else
		{
			result += "Landmine";
		}
		return result;
	}

	/// <summary>
	/// Builds two parallel columns. Every header line gets exactly one content line, so the rows
	/// line up when the two texts are shown side by side.
	/// </summary>
	void GetDescription(out string header, out string content)
	{
		header = string.Empty;
		content = string.Empty;
		if (CurrentPreview == null)
		{
			// An empty header line keeps the error message aligned with the header column.
			header += "\n";
			content += "Error during loading\n";
			return;
		}

		header += "Unit class:\n";
		var unitClass = CurrentPreview.GetComponent<UnitClass>();
		var unitType = unitClass.UnitType;
		if (unitType == UnitType.AntiTank)
		{
			content += "Anti-tank\n";
		}
		else if (unitType == UnitType.Artillery)
		{
			content += "Artillery\n";
		}
		else if (unitType == UnitType.HeavyTank)
		{
			content += "Heavy tank\n";
		}
		else if (unitType == UnitType.MediumTank)
		{
			content += "Medium tank\n";
		}
		else if (unitType == UnitType.LightTank)
		{
			content += "Light tank\n";
		}
		else
		{
			content += "Landmine\n";
		}

		// Each stat row appears only if the preview carries the matching component.
		var damageController = CurrentPreview.GetComponent<UnitDamageController>();
		if (damageController != null)
		{
			header += "Armour:\n";

			content += Mathf.RoundToInt(damageController.Armour) + "\n";
		}
		
		var fireController = CurrentPreview.GetComponent<CannonFireController>();
		if (fireController != null)
		{
			// The bullet prefab can carry both damage kinds, which gives two "Fire damage" rows.
			var bulletPrefab = fireController.BulletPrefab;
			var dmgBullet = bulletPrefab.GetComponent<AddDamageOnBulletCollision>();
			if (dmgBullet != null)
			{
				header += "Fire damage:\n";

				content += Mathf.RoundToInt(dmgBullet.DamageAmount) + "\n";
			}

			var dmgExplode = bulletPrefab.GetComponent<AddDamageOnExplosion>();
			if (dmgExplode != null)
			{
				header += "Fire damage:\n";

				// Example: DamageAmount 49.6 and Radius 5 give "50 over 5 meters".
				content += Mathf.RoundToInt(dmgExplode.DamageAmount) + 
					" over " + Mathf.RoundToInt(dmgExplode.Radius) + " meters\n";
			}

			header += "Fire RPM:\n";

			// convert seconds to RPM
			content += Mathf.RoundToInt(60.0f / fireController.ReloadTime) + "\n";
		}

		// This is damage from the unit itself exploding, not from its shots.
		var dmgExp = CurrentPreview.GetComponent<AddDamageOnExplosion>();
		if (dmgExp != null)
		{
			header += "Damage:\n";

			content += Mathf.RoundToInt(dmgExp.DamageAmount) +
				" over " + Mathf.RoundToInt(dmgExp.Radius) + " meters\n";
		}

		var aimCtrl = CurrentPreview.GetComponent<ICannonAimController>();
		if (aimCtrl != null)
		{
			header += "Fire range:\n";

			content += Mathf.RoundToInt(aimCtrl.StrikingDistance) + " meters\n";
		}

		var hingeTurn = CurrentPreview.GetComponent<HingeJointCannonTurnController>();
		if (hingeTurn != null)
		{
			header += "Turret speed:\n";

			content += hingeTurn.MaxSpinSpeed + " deg / sec\n";
		}

		var wheelTurn = CurrentPreview.GetComponent<WheelCannonTurnController>();
		if (wheelTurn != null)
		{
			header += "Turn speed:\n";

			content += wheelTurn.MaxSpeed + " deg / sec\n";
		}

		// The speed row comes only from the unit type; landmines get no speed row.
		if (unitType == UnitType.HeavyTank)
		{
			header += "Speed:\n";
			content += "Slow\n";
		}
		else if (unitType == UnitType.MediumTank)
		{
			header += "Speed:\n";
			content += "Average\n";
		}
		else if (unitType == UnitType.LightTank)
		{
			header += "Speed:\n";
			content += "Fast\n";
		}
		else if (unitType == UnitType.Artillery || unitType == UnitType.AntiTank)
		{
			header += "Speed:\n";
			content += "N/A (stationary)\n";
		}

		// Neither of these last lines ends with a newline, so no blank row follows them.
		header += "Cost:";
		content += CurrentBrush.Cost;
	}

	public void ShowPreviewPanel(SpawnMapBrush brush)
	{
		this.CurrentBrush = brush;

		// CurrentBrush is set first because OnEnable, run by SetActive, reads it to load the
		// preview.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		else
		{
			ReloadPreview();
		}

		// If the preview failed to load, the previous text is left on screen.
		if (this.CurrentPreview != null)
		{
			if (this.CurrentBrush.UnitIdent.TeamIdent == GameTeam.TeamBlue)
			{
				this.TitleText.color = this.BlueTeamColor;
				this.DescriptionContentText.color = this.BlueTeamColor;
			}
			else
			{
				this.TitleText.color = this.RedTeamColor;
				this.DescriptionContentText.color = this.RedTeamColor;
			}

			this.TitleText.text = GetTitle();

			string header;
			string content;
			GetDescription(out header, out content);
			this.DescriptionHeaderText.text = header;
			this.DescriptionContentText.text = content;
		}
	}

	void ReloadPreview()
	{
		if (UnitContainer != null)
		{
			var loader = UnitContainer.GetComponent<UnitPreviewLoader>();
			if (loader != null)
			{
				// Instantiates again only when nothing is loaded or the brush names a different
				// unit than the one loaded.
				if (!loader.Loaded || loader.CurrentUnitIdent != CurrentBrush.UnitIdent)
				{
					CurrentPreview = loader.LoadPreview(CurrentBrush.UnitIdent);
				}
			}
		}
	}

	/// <summary>
	/// Reads CurrentBrush, so the brush must be assigned before the panel becomes active.
	/// </summary>
	void OnEnable()
	{
		ReloadPreview();
	}

	void OnDisable()
	{
		if (UnitContainer != null)
		{
			var loader = UnitContainer.GetComponent<UnitPreviewLoader>();
			if (loader != null)
			{
				loader.UnloadPreview();
			}
		}
	}

	void Update()
	{
		if (Input.GetKeyDown("escape"))
		{
			gameObject.SetActive(false);
		}
	}
}
