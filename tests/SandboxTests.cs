/*
 * Exercises the sandbox map editing chain. Brush buttons (SelectableControl) set the
 * SpawnMapPainter's brush; the painter turns pointer drags and clicks into Draw and Erase calls on
 * a SpawnMapEditor, which enforces the grid, cell occupancy and the unit and money limits, and
 * shows each unit as a child Image. Further tests cover the unit preview panel, saving and loading
 * both editors through GameManager, matching saved units back to brushes by ident, and reading the
 * older BinaryFormatter save format.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>J2 and J3: editing the sandbox maps with brushes and painters, and saving and loading them.</summary>
public class SandboxTests
{
    [Fact]
    public void BrushButtonsPickThePaintersBrushAndPaintingAndErasingChangeTheMap()
    {
        World.StartIn("Sandbox");
        SpawnMapPainter painter = World.Find<SpawnMapPainter>("RedMap");
        SelectableControl medium = World.Find<SelectableControl>("RedMediumTankBrush");
        SelectableControl light = World.Find<SelectableControl>("RedLightTankBrush");
        // Selecting one button unselects the other; the selected button, its image and its label
        // turn yellow, and its animator's Selected flag is set.
        medium.Select();
        Assert.Equal(UnitType.MediumTank, painter.CurrentBrush.UnitIdent.UnitType);
        light.Select();
        Assert.False(medium.Selected);
        Assert.Equal(UnitType.LightTank, painter.CurrentBrush.UnitIdent.UnitType);
        Assert.Equal(Color.yellow, light.GetComponent<Button>().colors.normalColor);
        Assert.Equal(Color.white, medium.GetComponent<Button>().colors.normalColor);
        Assert.Equal(Color.yellow, light.GetComponent<Image>().color);
        Assert.Equal(Color.yellow, light.transform.Find("Label").GetComponent<Text>().color);
        Assert.True(light.GetComponent<Animator>().GetBool("Selected"));
        Assert.False(medium.GetComponent<Animator>().GetBool("Selected"));

        // Three left drags with the light tank brush add only two units, so one of the three draws
        // adds nothing; the two units cost 200 together, and each appears as a child Image in the
        // brush's colour.
        painter.Drag(Program.Pointer("RedMap", 0, 0, PointerEventData.InputButton.Left));
        painter.Drag(Program.Pointer("RedMap", 1, 1, PointerEventData.InputButton.Left));
        painter.Drag(Program.Pointer("RedMap", 2, 0, PointerEventData.InputButton.Left));
        painter.EndDrag(Program.Pointer("RedMap", 2, 0, PointerEventData.InputButton.Left));
        Host.Frame();
        SpawnMapEditor editor = GameManager.Instance.RedSandboxMapEditor;
        Assert.Equal(2, editor.UnitCount);
        Assert.Equal(2, painter.transform.Cast<Transform>().Count());
        Assert.Equal(painter.CurrentBrush.Color, painter.transform.Cast<Transform>().First().GetComponent<Image>().color);
        Assert.Equal("UNITS ADDED: 2\nMONEY SPENT: 200", World.Find<Text>("RedInfo").text);

        // Right and middle buttons both erase: these two drags remove both units and their pixels.
        painter.Drag(Program.Pointer("RedMap", 3, 1, PointerEventData.InputButton.Right));
        painter.Drag(Program.Pointer("RedMap", 0, 0, PointerEventData.InputButton.Middle));
        Host.Frame();
        Assert.Equal(0, editor.UnitCount);
        Assert.Empty(painter.transform);

        // With no brush selected, a left click draws nothing.
        light.Unselect();
        painter.Click(Program.Pointer("RedMap", 5, 5, PointerEventData.InputButton.Left));
        Assert.Equal(0, editor.UnitCount);
        Assert.Null(painter.CurrentBrush);
    }

    [Fact]
    public void PlayCanBePressedOnlyWhileBothMapsHoldAUnit()
    {
        World.StartIn("Sandbox");
        Button play = World.Find<Button>("Play");
        // Play stays disabled while either map is empty, and pressing it loads nothing even after
        // two seconds.
        Assert.False(play.interactable);
        Program.Press("Play");
        Host.RunFor(2);
        Assert.Equal("Sandbox", SceneManager.GetActiveScene().name);

        Program.ChooseBrush("RedLightTankBrush");
        Program.ClickCell("RedMap", 10, 10, PointerEventData.InputButton.Left);
        Assert.False(play.interactable);
        Program.ChooseBrush("BlueLightTankBrush");
        Program.ClickCell("BlueMap", 10, 10, PointerEventData.InputButton.Left);
        Assert.True(play.interactable);
        // Erasing the only blue unit disables Play again; after redrawing it, Play leads to
        // MainGame.
        Program.ClickCell("BlueMap", 10, 10, PointerEventData.InputButton.Right);
        Assert.False(play.interactable);
        Program.ClickCell("BlueMap", 10, 10, PointerEventData.InputButton.Left);
        Program.Press("Play");
        World.WaitFor("MainGame");
    }

    [Fact]
    public void TheEditorRefusesCellsOutsideTheGridTakenCellsAndUnitsPastItsLimits()
    {
        // Each refused Draw returns null. On the 10 by 10 grid the 3 by 2 brush at x = 8 would
        // reach x = 10, past the last column, and x = -1 is off the grid; the unit at 0,0 takes x
        // 0 to 2 and y 0 to 1, so a draw at 2,1 overlaps it.
        World.Setup();
        SpawnMapEditor editor = new GameObject("Map").AddComponent<SpawnMapEditor>();
        editor.Clear(10, 10);
        SpawnMapBrush brush = ScriptableObject.CreateInstance<SpawnMapBrush>();
        brush.Width = 3;
        brush.Height = 2;
        brush.Cost = 200;
        Assert.Null(editor.Draw(brush, 8, 0));
        Assert.Null(editor.Draw(brush, -1, 0));
        Assert.NotNull(editor.Draw(brush, 0, 0));
        Assert.Null(editor.Draw(brush, 2, 1));
        Assert.False(editor.AreaEmpty(2, 1, 1, 1));
        Assert.True(editor.AreaEmpty(3, 0, 1, 1));
        // With UnitLimit 2, the unit at x 3 to 5 is the last one allowed and UnitCountLeft reads
        // 0; NoUnitLimit makes it read -1, and drawing works again.
        editor.UnitLimit = 2;
        Assert.NotNull(editor.Draw(brush, 3, 0));
        Assert.Null(editor.Draw(brush, 6, 0));
        Assert.Equal(0, editor.UnitCountLeft);
        editor.NoUnitLimit();
        Assert.Equal(-1, editor.UnitCountLeft);
        Assert.NotNull(editor.Draw(brush, 6, 0));
        // Erase accepts any cell of a unit: 9,9 is empty, while 5,1 lies in the unit at 3,0, which
        // is returned and its whole area freed.
        Assert.Null(editor.Erase(9, 9));
        Assert.Same(editor.Units[1], editor.Erase(5, 1));
        Assert.True(editor.AreaEmpty(3, 0, 3, 2));
        // Two units remain at 200 each, so 400 is spent; a third would make 600, over the 500
        // limit, so it is refused.
        editor.MoneyLimit = 500;
        Assert.Null(editor.Draw(brush, 3, 0));
        Assert.Equal(400, editor.MoneySpent);
    }

    [Fact]
    public void PainterClearEmptiesTheMapAndRefreshShowsTheEditorsUnits()
    {
        World.StartIn("Sandbox");
        SpawnMapPainter painter = World.Find<SpawnMapPainter>("BlueMap");
        SpawnMapEditor editor = GameManager.Instance.BlueSandboxMapEditor;
        SpawnMapBrush brush = GameManager.Instance.Brushes[7].Brush;
        // Units drawn straight into the editor appear on the painter after RefreshEditor and a
        // frame.
        editor.Draw(brush, 10, 10);
        editor.Draw(brush, 20, 20);
        painter.RefreshEditor();
        Host.Frame();
        Assert.Equal(2, painter.transform.Cast<Transform>().Count());
        RectTransform pixel = (RectTransform)painter.transform.Cast<Transform>().First();
        // Anchors are cell positions as fractions of the map: cell 10 of 50 gives 0.2, and the far
        // corner at 0.24 is cell 12, two cells further on.
        Assert.Equal(new Vector2(0.2f, 0.2f), pixel.anchorMin);
        Assert.Equal(new Vector2(0.24f, 0.24f), pixel.anchorMax);

        painter.Clear();
        Host.Frame();
        Assert.Equal(0, editor.UnitCount);
        Assert.Empty(painter.transform);
    }

    [Fact]
    public void ThePreviewPanelShowsTheBrushesUnitFrozenAndSpinningUntilEscape()
    {
        World.StartIn("Sandbox");
        // Selecting a tank brush loads a copy of the unit under the loader: kinematic, without
        // TankIntelligence, and turning about 10 degrees over 30 frames.
        World.Find<SelectableControl>("BlueHeavyTankBrush").Select();
        Host.Frame();
        PreviewPanelLoader panel = World.Find<PreviewPanelLoader>("PreviewPanel");
        UnitPreviewLoader loader = panel.UnitContainer.GetComponent<UnitPreviewLoader>();
        GameObject preview = loader.CurrentPreview;
        Assert.True(preview.transform.parent == loader.transform);
        Assert.True(preview.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(preview.GetComponent<TankIntelligence>());
        Quaternion before = preview.transform.rotation;
        Host.Frames(30);
        Assert.Equal(10, Quaternion.Angle(before, preview.transform.rotation), 1);

        // Header and content lines pair up one to one, eight for a tank, and the text is coloured
        // by team.
        Assert.Equal("Tiger Tank", panel.TitleText.text);
        Assert.Equal(Color.blue, panel.TitleText.color);
        Assert.Equal("Unit class:\nArmour:\nFire damage:\nFire RPM:\nFire range:\nTurret speed:\nSpeed:\nCost:", panel.DescriptionHeaderText.text);
        Assert.Equal("Heavy tank\n400\n100\n20\n65 meters\n30 deg / sec\nSlow\n400", panel.DescriptionContentText.text);

        // Switching to a landmine brush destroys the tank preview and shows a three-line
        // description in red.
        World.Find<SelectableControl>("RedLandMineBrush").Select();
        Host.Frame();
        Assert.True(preview == null);
        Assert.Equal("TM-41 Landmine", panel.TitleText.text);
        Assert.Equal(Color.red, panel.DescriptionContentText.color);
        Assert.Equal("Unit class:\nDamage:\nCost:", panel.DescriptionHeaderText.text);
        Assert.Equal("Landmine\n300 over 4 meters\n25", panel.DescriptionContentText.text);

        // Escape hides the panel after two frames, and the loader unloads and has no children
        // left.
        Host.PressKey("escape");
        Host.Frame();
        Host.Frame();
        Assert.False(panel.gameObject.activeSelf);
        Assert.False(loader.Loaded);
        Assert.Empty(loader.transform);
    }

    [Fact]
    public void SavedSandboxesLoadBackIntoBothEditorsAndThePainters()
    {
        World.StartIn("Sandbox");
        GameManager manager = GameManager.Instance;
        // IsReadyToPlay needs a unit on both maps; red alone is not enough.
        Assert.False(manager.IsReadyToPlay);
        manager.RedSandboxMapEditor.Draw(manager.Brushes[2].Brush, 5, 5);
        Assert.False(manager.IsReadyToPlay);
        manager.BlueSandboxMapEditor.Draw(manager.Brushes[9].Brush, 40, 40);
        manager.BlueSandboxMapEditor.Draw(manager.Brushes[11].Brush, 1, 1);
        Assert.True(manager.IsReadyToPlay);
        // A path writes that file; an empty name writes Sandbox.save relative to the working
        // directory, which the test then deletes.
        string file = Path.Combine(Application.dataPath, "Mine");
        manager.SaveSandboxWithName(file);
        manager.SaveSandboxWithName("");
        Assert.True(File.Exists("Sandbox.save"));
        File.Delete("Sandbox.save");

        World.Find<SpawnMapPainter>("RedMap").Clear();
        World.Find<SpawnMapPainter>("BlueMap").Clear();
        // With the maps cleared first, SetupSaveGame picks the file and the Load button restores
        // it into both editors and refills both painters.
        manager.SetupSaveGame(file);
        Program.Press("Load");
        Host.Frame();
        Assert.Equal(UnitType.HeavyTank, manager.RedSandboxMapEditor.Units.Single().Brush.UnitIdent.UnitType);
        Assert.Equal(5, manager.RedSandboxMapEditor.Units.Single().X);
        Assert.Equal(new[] { UnitType.AntiTank, UnitType.LandMine }, manager.BlueSandboxMapEditor.Units.Select(u => u.Brush.UnitIdent.UnitType));
        Assert.Single(World.Find<SpawnMapPainter>("RedMap").transform);
        Assert.Equal(2, World.Find<SpawnMapPainter>("BlueMap").transform.Cast<Transform>().Count());

        SpawnMapBrush heavy = manager.Brushes[2].Brush;
        // FromSpawnMap matches each saved unit to a brush by its full ident: a brush with the same
        // team and type but another ident string is passed over, and with no brushes the unit is
        // dropped.
        SpawnMapBrush other = ScriptableObject.CreateInstance<SpawnMapBrush>();
        other.UnitIdent = new SpawnableUnitIdent { TeamIdent = GameTeam.TeamRed, UnitType = UnitType.HeavyTank, UnitIdent = "Other" };
        SpawnMap map = manager.RedSandboxMapEditor.ToSpawnMap();
        manager.RedSandboxMapEditor.FromSpawnMap(map, new[] { other, heavy, other });
        Assert.Same(heavy, manager.RedSandboxMapEditor.Units.Single().Brush);
        manager.RedSandboxMapEditor.FromSpawnMap(map, new SpawnMapBrush[0]);
        Assert.Empty(manager.RedSandboxMapEditor.Units);
        SpawnableUnit otherUnit = ScriptableObject.CreateInstance<SpawnableUnit>();
        otherUnit.UnitIdent = other.UnitIdent;
        // A second spawnable of the same team and type under another ident does not change what
        // FindSpawnable returns for the heavy tank's ident.
        SpawnableUnitRegistry.Instance.RegisterSpawnable(otherUnit);
        Assert.Same(manager.Brushes[2].Unit, SpawnableUnitRegistry.Instance.FindSpawnable(heavy.UnitIdent));
    }

    [Fact]
    public void AnOldFormatSaveLoadsWithEachUnitsTypeTeamAndCentre()
    {
        World.Setup();
        SaveGame legacy = new SaveGame();
        legacy.Teams = new[]
        {
            new SaveGameTeam { TeamName = "Blue", Units = new[] { new SaveGameUnit { X = 4, Y = 6, Width = 2, Height = 2, PrefabAssetName = "Prefabs/Blue/Artillery/Gun" } } },
            new SaveGameTeam { TeamName = "Red", Units = new[]
            {
                new SaveGameUnit { X = 10, Y = 0, Width = 3, Height = 1, PrefabAssetName = "Prefabs/Red/HeavyTank/KV" },
                new SaveGameUnit { X = 0, Y = 0, Width = 1, Height = 1, PrefabAssetName = "Prefabs/Red/Mine/Mine" },
            } },
        };
        string file = Path.Combine(Application.dataPath, "Old");
        using (FileStream stream = File.Create(file + ".save"))
        {
#pragma warning disable SYSLIB0011
            new BinaryFormatter().Serialize(stream, legacy);
#pragma warning restore SYSLIB0011
        }

        // Old units store a corner and a size, and the loaded entries hold the centre: X 4 with
        // width 2 gives 5, Y 6 with height 2 gives 7, and the red tank's X 10 with width 3 gives
        // 11.5. Team follows the team name, and type follows the prefab path.
        SandboxSave save = SaveManager.Instance.LoadSandbox(file);
        SpawnMap.Entry artillery = save.BlueMap.Units.Single();
        Assert.Equal(GameTeam.TeamBlue, artillery.UnitIdent.TeamIdent);
        Assert.Equal(UnitType.Artillery, artillery.UnitIdent.UnitType);
        Assert.Equal(new Vector2(5, 7), new Vector2(artillery.X, artillery.Z));
        Assert.Equal(new[] { UnitType.HeavyTank, UnitType.LandMine }, save.RedMap.Units.Select(u => u.UnitIdent.UnitType));
        Assert.Equal(11.5f, save.RedMap.Units[0].X);
        Assert.All(save.RedMap.Units, u => Assert.Equal(GameTeam.TeamRed, u.UnitIdent.TeamIdent));
        Assert.Equal(50, save.RedMap.Width);

        using (FileStream stream = File.Create(file + "List.save"))
        {
#pragma warning disable SYSLIB0011
            // A serialised List<string> is not a SaveGame, and loading it throws
            // SerializationException.
            new BinaryFormatter().Serialize(stream, new System.Collections.Generic.List<string> { "not a save" });
#pragma warning restore SYSLIB0011
        }
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => SaveManager.Instance.LoadSandbox(file + "List"));
    }
}
