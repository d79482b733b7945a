/*
 * Sets its Text once at Start to the version name with a capital first letter, then " release "
 * and the number. Example: "beta" and 3 give "Beta release 3". An empty name gives empty text.
 */
using UnityEngine.UI;
using System;

public class VersionText : UnityEngine.MonoBehaviour
{
	Text Text
	{
		get
		{
			return gameObject.GetComponent<Text>();
		}
	}

	string GetVersionText()
	{
		var result = string.Empty;

		if (GameVersion.VersionName.Length > 0)
		{
			result += GameVersion.VersionName.Substring(0, 1).ToUpper();
			result += GameVersion.VersionName.Substring(1);
			result += " release ";
			result += GameVersion.VersionNumber;
		}
		return result;
	}

	void StartText()
	{
		this.Text.text = this.GetVersionText();
	}

	void Start()
	{
		StartText();
	}
}
