/*
 * Scene-wide registry of SpawnableUnit assets, found by object name or created on first access,
 * and kept across scene loads when it is a root object. Awake creates the list that
 * RegisterSpawnable and FindSpawnable use. GetSpawnablePrefab loads a missing prefab from
 * Resources and caches it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnableUnitRegistry : MonoBehaviour
{
    static GameObject Instance_;

    static GameObject CreateSpawnUnitRegistry()
    {
        GameObject gameObject = new GameObject();
        gameObject.name = "SpawnableUnitRegistry";
        gameObject.AddComponent<SpawnableUnitRegistry>();
        return gameObject;
    }


    public static GameObject InstanceObject
    {
        get
        {
            // Unity's null check also treats a destroyed object as null, so a destroyed registry
            // is looked up again or recreated.
            if (Instance_ == null)
            {
                Instance_ = GameObject.Find("SpawnableUnitRegistry");
                if (Instance_ == null)
                {
                    Instance_ = CreateSpawnUnitRegistry();
                }
            }

            return Instance_;
        }
    }
    public static SpawnableUnitRegistry Instance
    {
        get
        {
            return InstanceObject.GetComponent<SpawnableUnitRegistry>();
        }
    }
    

    List<SpawnableUnit> RegisteredUnits;

    public void RegisterSpawnable(SpawnableUnit spawnable)
    {
        RegisteredUnits.Add(spawnable);
    }

    public SpawnableUnit FindSpawnable(SpawnableUnitIdent ident)
    {
        bool alreadyFound = false;
        SpawnableUnit spawnable = null;
        foreach (SpawnableUnit el in RegisteredUnits)
        {
            // The first team and type match is kept, and a later match replaces it only when its
            // UnitIdent string equals the requested one ignoring case. So the last exact match
            // wins, otherwise the first type match is returned, and no match returns null.
            if (el.UnitIdent.TeamIdent == ident.TeamIdent && el.UnitIdent.UnitType == ident.UnitType)
            {
                if (!alreadyFound)
                {
                    alreadyFound = true;
                    spawnable = el;
                }else if(el.UnitIdent.UnitIdent.ToLower() == ident.UnitIdent.ToLower())
                {
                    alreadyFound = true;
                    spawnable = el;
                }
            }
        }
        return spawnable;
    }

    public GameObject GetSpawnablePrefab(SpawnableUnit spawnable)
    {
        if (spawnable.Prefab == null)
        {
            // Stored on the asset so later calls skip the load.
            spawnable.Prefab = (GameObject)Resources.Load(spawnable.PrefabResourcePath);
        }
        return spawnable.Prefab;
    }


    void StartUnits()
    {
        RegisteredUnits = new List<SpawnableUnit>();
    }

    void StartDontDestroy()
    {
        if (this.gameObject.transform.parent == null)
        {
            //because of that if check, this is our root object
            DontDestroyOnLoad(this.gameObject);
        }
    }

    void Awake()
    {
        StartDontDestroy();
        StartUnits();
    }
}
