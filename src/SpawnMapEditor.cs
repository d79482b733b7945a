/*
 * Grid editor for placing spawnable units. Units lists every placed Entry, and Grid marks each
 * cell an entry covers with a link back to it. Draw, Erase and AreaEmpty work on cells, while
 * counts and cost are computed from Units. Draw enforces positive money and unit limits and free
 * space, Erase removes a whole entry from any covered cell, and Clear resizes and empties both
 * collections. ToSpawnMap and FromSpawnMap convert between footprint corners and a SpawnMap's unit
 * centers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpawnMapEditor : MonoBehaviour {
    /// <summary>
    /// A value of zero or less means unlimited for both limits; Draw and the Left properties act on
    /// a limit only when it is above zero.
    /// </summary>
    public int MoneyLimit;
    public int UnitLimit;
    public UnityEvent OnUnitDrawn;
    public UnityEvent OnUnitErased;
    public UnityEvent OnUnitChanged;

    /// <summary>
    /// Units and Grid must stay in step: every cell of an entry's footprint points at that entry.
    /// Grid stays null until Clear runs, which Start does.
    /// </summary>
    public List<Entry> Units;
    private GridField[,] Grid;

    public int Width = 50;
    public int Height = 50;

    /// <summary>
    /// One cell: Used marks occupancy and MapEntry names the covering entry, which lets Erase
    /// recover the whole footprint from any single cell.
    /// </summary>
    private class GridField {
        public bool Used;
        public Entry MapEntry;

        public void Draw(Entry mapEntry) {
            Used = true;
            MapEntry = mapEntry;
        }

        public void Erase() {
            Used = false;
            MapEntry = null;
        }
    }

    /// <summary>
    /// A placed unit; X and Z are the footprint's lowest cell, and the footprint spans Brush.Width
    /// by Brush.Height cells.
    /// </summary>
    public class Entry {
        public SpawnMapBrush Brush;
        public int X;
        public int Z;
    }

    /// <summary>
    /// Returns null outside 0..Width-1 and 0..Height-1, so callers treat off-grid cells as blocked
    /// instead of indexing out of range.
    /// </summary>
    private GridField GetField(int x, int z) {
        if (x < 0 || x >= Width || z < 0 || z >= Height) {
            return null;
        }

        return Grid[x, z];
    }

    /// <summary>
    /// A footprint that is partly off the grid counts as not empty. Example: on a 50-wide grid, x
    /// 49 with w 2 reaches column 50, gets null, and returns false. A zero or negative w or h
    /// checks no cells and returns true.
    /// </summary>
    public bool AreaEmpty(int x, int z, int w, int h) {
        for (int i = x; i < x + w; ++i) {
            for (int j = z; j < z + h; ++j) {
                GridField field = GetField(i, j);

                if (field == null || field.Used) {
                    return false;
                }
            }
        }

        return true;
    }

    public bool FieldEmpty(int x, int z, SpawnMapBrush brush) {
        return AreaEmpty(x, z, brush.Width, brush.Height);
    }

    /// <summary>
    /// The checks run in order: money, unit count, then free area. Any failure returns null with no
    /// state change and no events. Example: limit 500, spent 450, cost 100 gives 550 &gt; 500, so
    /// the draw is rejected.
    /// </summary>
    public Entry Draw(SpawnMapBrush brush, int x, int z) {
        if (MoneyLimit > 0 && MoneySpent + brush.Cost > MoneyLimit) {
            return null;
        }

        if (UnitLimit > 0 && UnitCount + 1 > UnitLimit) {
            return null;
        }

        if (!FieldEmpty(x, z, brush)) {
            return null;
        }

        Entry entry = new Entry();
        entry.X = x;
        entry.Z = z;
        entry.Brush = brush;

        Units.Add(entry);

        // Marking cells needs no bounds check because FieldEmpty has just shown that every cell
        // exists and is free.
        for (int i = x; i < x + brush.Width; ++i) {
            for (int j = z; j < z + brush.Height; ++j) {
                GridField field = GetField(i, j);
                field.Draw(entry);
            }
        }

        // OnUnitDrawn fires before the shared OnUnitChanged; both fire only after the grid and
        // list are updated.
        OnUnitDrawn.Invoke();
        OnUnitChanged.Invoke();

        return entry;
    }

    /// <summary>
    /// Any cell of a footprint erases the whole entry, using the cell's MapEntry for the corner and
    /// brush size. Off-grid or empty cells return null and fire no events.
    /// </summary>
    public Entry Erase(int x, int z) {
        GridField field = GetField(x, z);

        if (field == null || !field.Used) {
            return null;
        }

        Entry entry = field.MapEntry;

        for (int i = entry.X; i < entry.X + entry.Brush.Width; ++i) {
            for (int j = entry.Z; j < entry.Z + entry.Brush.Height; ++j) {
                GridField g = GetField(i, j);
                g.Erase();
            }
        }

        // Entry does not override Equals, so Remove finds this exact instance by reference.
        Units.Remove(entry);

        OnUnitErased.Invoke();
        OnUnitChanged.Invoke();

        return entry;
    }

    public void Clear() {
        Clear(Width, Height);
    }

    /// <summary>
    /// Setting a limit to zero removes it, because Draw enforces only positive limits.
    /// </summary>
    public void NoUnitLimit() {
        UnitLimit = 0;
    }

    public void NoMoneyLimit() {
        MoneyLimit = 0;
    }

    /// <summary>
    /// Replaces both collections instead of emptying them, and raises OnUnitChanged but not
    /// OnUnitErased.
    /// </summary>
    public void Clear(int w, int h) {
        Width = w;
        Height = h;

        Units = new List<Entry>();
        Grid = new GridField[w, h];
        for (int x = 0; x < w; ++x) {
            for (int z = 0; z < h; ++z) {
                Grid[x, z] = new GridField();
            }
        }

        OnUnitChanged.Invoke();
    }

    public int UnitCount {
        get { return Units.Count; }
    }

    /// <summary>
    /// Recomputed from Units on every read, so each call walks the whole list.
    /// </summary>
    public int MoneySpent {
        get {
            int s = 0;

            foreach (Entry e in this.Units) {
                s += e.Brush.Cost;
            }

            return s;
        }
    }

    /// <summary>
    /// Returns -1 when no limit is set, otherwise the limit minus the units placed.
    /// </summary>
    public int UnitCountLeft {
        get {
            if (UnitLimit > 0) {
                return UnitLimit - UnitCount;
            }

            return -1;
        }
    }

    public int MoneyLeft {
        get {
            if (MoneyLimit > 0) {
                return MoneyLimit - MoneySpent;
            }

            return -1;
        }
    }

    /// <summary>
    /// SpawnMap positions are footprint centers: an entry at (4, 6) with a 2x3 brush becomes (5,
    /// 7.5).
    /// </summary>
    public SpawnMap ToSpawnMap() {
        SpawnMap map = new SpawnMap();
        map.Clear(Width, Height);

        foreach (Entry e in Units) {
            map.AddUnit(e.X + e.Brush.Width / 2.0f, e.Z + e.Brush.Height / 2.0f, e.Brush.UnitIdent);
        }

        return map;
    }

    /// <summary>
    /// Rebuilds the grid from a saved map. The size is rounded to whole cells, each unit is matched
    /// to a brush by team and type, and the unit is placed through Draw at its center turned back
    /// into a corner. Draw's limit and overlap checks still apply, so a unit that fails them is
    /// dropped without notice.
    /// </summary>
    public void FromSpawnMap(SpawnMap map, SpawnMapBrush[] brushes) {
        int w = Mathf.RoundToInt(map.Width);
        int h = Mathf.RoundToInt(map.Height);
        this.Clear(w, h);

        foreach (SpawnMap.Entry e in map.Units) {
            bool found = false;
            SpawnMapBrush target = null;

            // Let's find the appropriate brush
            foreach (SpawnMapBrush br in brushes) {
                // When more than one brush matches, the identifier compared without case decides
                // which one is used; without an identifier match the first one stays.
                if (e.UnitIdent.TeamIdent == br.UnitIdent.TeamIdent && e.UnitIdent.UnitType == br.UnitIdent.UnitType) {
                    if (!found) {
                        found = true;
                        target = br;
                    } else {
                        if (e.UnitIdent.UnitIdent.ToLower() == br.UnitIdent.UnitIdent.ToLower()) {
                            // It's this one! :D
                            found = true;
                            target = br;
                        }
                    }
                }
            }  

            // A unit without a brush of its team and type is skipped.
            if (target == null) {
                continue;
            }

            // Inverse of ToSpawnMap: center (5, 7.5) with a 2x3 brush gives (4, 6). RoundToInt
            // rounds halves to even, so center 5.5 with width 2 gives 4.5, which becomes 4.
            int mx = Mathf.RoundToInt(e.X - target.Width / 2.0f);
            int mz = Mathf.RoundToInt(e.Z - target.Height / 2.0f);

            this.Draw(target, mx, mz);
        }
    }

    private void StartMap() {
        Clear();
    }

    private void Start() {
        StartMap();
    }

    /// <summary>
    /// Creates any unassigned events before Start, so Clear and later Draw or Erase calls can
    /// invoke them without null checks.
    /// </summary>
    private void Awake() {
        if (OnUnitChanged == null) {
            OnUnitChanged = new UnityEvent();
        }
        if (OnUnitDrawn == null) {
            OnUnitDrawn = new UnityEvent();
        }
        if (OnUnitErased == null) {
            OnUnitErased = new UnityEvent();
        }
    }
}
