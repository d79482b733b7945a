/*
 * Links a painted pixel to the editor entry it shows, so erasing can find and destroy it.
 */
using UnityEngine;

public class SpawnMapPainterPixel : MonoBehaviour
{
	public SpawnMapEditor.Entry MapEntry;
}
