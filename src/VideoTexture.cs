/*
 * Shows the assigned movie on this RawImage and plays it on a loop from Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoTexture : MonoBehaviour
{
	public MovieTexture Video;

	void Start()
	{
		var renderer = GetComponent<RawImage>();

		renderer.texture = Video;
		Video.loop = true;
		Video.Play();
	}
}
