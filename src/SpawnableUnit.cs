/*
 * Asset that pairs a unit ident with its prefab, or with a Resources path to load it from.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SpawnableUnit", menuName = "Spawnable unit")]
public class SpawnableUnit : ScriptableObject
{
    public SpawnableUnitIdent UnitIdent = new SpawnableUnitIdent();
    public GameObject Prefab;
    public string PrefabResourcePath;
}
