/*
 * Asset for one placeable unit: its identifier, grid footprint in cells, cost, and display name,
 * description and color.
 */
using UnityEngine;

[CreateAssetMenu(fileName="SpawnMapBrush", menuName="Spawn map brush")]
public class SpawnMapBrush : ScriptableObject {
    public SpawnableUnitIdent UnitIdent;
    public string Name;
    public string Description;
    public int Width = 1;
    public int Height = 1;
    public int Cost = 100;
    public Color Color = Color.white;
}
