using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part and plays one round as a user would. In the sandbox it picks brushes
/// and paints units on both maps with pointer clicks, presses play, lets the battle run until the
/// winning manager proclaims the result, and prints the banner and the stats screen.
/// </summary>
public static class Program
{
    /// <summary>A pointer at the middle of a cell of a painter's 500-pixel map.</summary>
    public static PointerEventData Pointer(string painter, int x, int z, PointerEventData.InputButton button)
    {
        Vector3 corner = GameObject.Find(painter).transform.position;
        PointerEventData pointer = new PointerEventData();
        pointer.position = new Vector2(corner.x + (x + 0.5f) * 10, corner.y + (z + 0.5f) * 10);
        pointer.button = button;
        return pointer;
    }

    /// <summary>A click at a cell of a painter's map.</summary>
    public static void ClickCell(string painter, int x, int z, PointerEventData.InputButton button)
    {
        GameObject.Find(painter).GetComponent<SpawnMapPainter>().Click(Pointer(painter, x, z, button));
    }

    public static void ChooseBrush(string brush)
    {
        GameObject.Find(brush).GetComponent<SelectableControl>().Select();
    }

    /// <summary>A click on a button, which the event system passes on only while the button is interactable.</summary>
    public static void Press(string button)
    {
        Button pressed = GameObject.Find(button).GetComponent<Button>();
        if (pressed.interactable && pressed.isActiveAndEnabled)
        {
            pressed.onClick.Invoke();
        }
    }

    /// <summary>Typing into an input field and ending the edit.</summary>
    public static void Type(string field, string text)
    {
        InputField input = GameObject.Find(field).GetComponent<InputField>();
        input.text = text;
        input.onEndEdit.Invoke(text);
    }

    public static int Main(string[] args)
    {
        Game.Setup(Game.AssetsFolder(), true);
        Game.Load("Init");
        Host.RunUntil(() => SceneManager.GetActiveScene().name == "Sandbox", 10);
        Host.Frames(2);

        ChooseBrush("RedMediumTankBrush");
        ClickCell("RedMap", 20, 30, PointerEventData.InputButton.Left);
        ChooseBrush("RedLightTankBrush");
        ClickCell("RedMap", 28, 30, PointerEventData.InputButton.Left);
        ChooseBrush("BlueHeavyTankBrush");
        ClickCell("BlueMap", 24, 18, PointerEventData.InputButton.Left);
        ChooseBrush("BlueAntiTankBrush");
        ClickCell("BlueMap", 30, 20, PointerEventData.InputButton.Left);
        Host.Frame();
        Console.WriteLine(GameObject.Find("RedInfo").GetComponent<Text>().text.Replace("\n", ", "));
        Console.WriteLine(GameObject.Find("BlueInfo").GetComponent<Text>().text.Replace("\n", ", "));

        Press("Play");
        Host.RunUntil(() => SceneManager.GetActiveScene().name.StartsWith("MainGame", StringComparison.Ordinal), 10);
        bool ended = Host.RunUntil(() => TrumpManager.Instance.AlreadyProclaimed, 600);
        Text banner = GameObject.Find("BannerText") == null ? null : GameObject.Find("BannerText").GetComponent<Text>();
        Console.WriteLine("Battle ended: " + ended + " after " + Time.time.ToString("F1") + " s; banner: " + (banner == null ? "" : banner.text));

        Host.RunUntil(() => SceneManager.GetActiveScene().name == "GamePlayStats", 30);
        Host.Frames(2);
        foreach (string name in new[] { "StatsHeader", "StatsRed", "StatsBlue", "SummaryRed", "SummaryBlue", "SummaryTie" })
        {
            GameObject text = GameObject.Find(name);
            Console.WriteLine(name + ":\n" + (text == null ? "(missing)" : text.GetComponent<Text>().text));
        }
        return SceneManager.GetActiveScene().name == "GamePlayStats" && Host.Exceptions.Count == 0 ? 0 : 1;
    }
}
