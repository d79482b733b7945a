/*
 * Serializable list of unit entries, each a unit ident at X, Z map coordinates, together with the
 * map's Width and Height.
 */
using System.Collections.Generic;

[System.Serializable]
public class SpawnMap
{
    public int UnitCount { get { return Units.Count; } }
    [System.Serializable]
    public class Entry
    {
        public SpawnableUnitIdent UnitIdent = new SpawnableUnitIdent();
        public float X;
        public float Z;
    }
    public List<Entry> Units;
    public float Width;
    public float Height;

    /// <summary>
    /// Sets the size and replaces Units with a new empty list, while the parameterless overload
    /// keeps the current size.
    /// </summary>
    public void Clear(float w, float h)
    {
        Width = w;
        Height = h;
        Units = new List<Entry>();
    }

    public void Clear()
    {
        Clear(Width, Height);
    }

    public Entry AddUnit(float x, float z, SpawnableUnitIdent ident)
    {
        Entry entry = new Entry();
        entry.X = x;
        entry.Z = z;
        entry.UnitIdent = ident;
        AddUnit(entry);
        return entry;
    }

    public void AddUnit(Entry entry)
    {
        Units.Add(entry);
    }

    /// <summary>
    /// List.Remove drops only the first matching reference and does nothing if the entry is absent.
    /// </summary>
    public void RemoveUnit(Entry entry)
    {
        Units.Remove(entry);
    }
}
