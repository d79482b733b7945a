/*
 * Mirrors another object's Text string into this object's Text. It runs in LateUpdate, after all
 * Update calls, so it picks up this frame's changes.
 */
using UnityEngine.UI;
using UnityEngine;

public class TextCopyFromOther : MonoBehaviour
{
	public GameObject CopySource;

	Text CopySourceText
	{
		get
		{
			return CopySource.GetComponent<Text>();
		}
	}

	Text Text
	{
		get
		{
			return gameObject.GetComponent<Text>();
		}
	}
	void UpdateText()
	{
		this.Text.text = this.CopySourceText.text;
	}

	void LateUpdate()
	{
		UpdateText();
	}
}
