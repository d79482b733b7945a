using UnityEngine;
using Xunit;

public class SpawnMapEditorTests
{
    private static SpawnMapBrush Brush(int size, int cost)
    {
        SpawnMapBrush brush = ScriptableObject.CreateInstance<SpawnMapBrush>();
        brush.Width = size;
        brush.Height = size;
        brush.Cost = cost;
        return brush;
    }

    [Fact]
    public void DrawsUnitsUntilTheMoneyLimitAndErasesAWholeUnitFromAnyCell()
    {
        World.Setup();
        SpawnMapEditor editor = new GameObject("Map").AddComponent<SpawnMapEditor>();
        editor.Clear(50, 50);
        editor.MoneyLimit = 500;
        SpawnMapBrush tank = Brush(2, 200);

        Assert.NotNull(editor.Draw(tank, 4, 6));
        Assert.NotNull(editor.Draw(tank, 10, 10));
        Assert.Null(editor.Draw(tank, 20, 20));
        Assert.Equal(400, editor.MoneySpent);
        Assert.Equal(new Vector2(5, 7), new Vector2(editor.ToSpawnMap().Units[0].X, editor.ToSpawnMap().Units[0].Z));

        Assert.NotNull(editor.Erase(5, 7));
        Assert.Equal(1, editor.UnitCount);
        Assert.True(editor.AreaEmpty(4, 6, 2, 2));
    }
}
