/*
 * Drives the screen flow: button presses and the escape key move between MainMenu, CampaignMenu,
 * OptionsMenu and Sandbox, and GoBack picks its target from the manager's SceneState and
 * PlayState. Next is the shared step that gives each load two frames and then checks the active
 * scene. Other tests check that a second move is refused while a load is pending, that the splash
 * panel shows only in the wait before MainGame, and that admin controls and the FPS line appear
 * only after ActivateAdmin.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>J1: the start and the moves between screens.</summary>
public class NavigationTests
{
    private static string Scene { get { return SceneManager.GetActiveScene().name; } }

    private static void Next(string scene)
    {
        // Two frames are the whole budget each scene change gets; a slower load fails the
        // assertion.
        Host.Frames(2);
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void TheMenuButtonsAndTheEscapeKeyMoveBetweenScreensWithTheirMusic()
    {
        World.StartIn("MainMenu", false);
        // StartIn with false reaches MainMenu with the clock at about three seconds.
        Assert.InRange(Time.time, 3, 3.2f);
        Assert.Equal("Pre-alpha release 1.0.0.0", World.Find<Text>("Version").text);
        Assert.Equal(MusicTheme.MainMenu, AudioManager.Instance.MusicTheme);
        Assert.Equal("Menu", AudioManager.Instance.MusicAudioSource.clip.name);

        Program.Press("Campaign");
        Next("CampaignMenu");
        Host.PressKey("escape");
        Next("MainMenu");
        Program.Press("Options");
        Next("OptionsMenu");
        Host.PressKey("escape");
        Next("MainMenu");
        Program.Press("Sandbox");
        Next("Sandbox");
        Host.PressKey("escape");
        Next("MainMenu");
        Assert.False(Host.QuitRequested);
        // Escape on MainMenu, unlike on the other screens, asks the host to quit, and the flag is
        // set only once the next frame runs.
        Host.PressKey("escape");
        Host.Frame();
        Assert.True(Host.QuitRequested);
    }

    [Theory]
    [InlineData(SceneState.CampaignMenu, PlayState.Campaign, "MainMenu")]
    [InlineData(SceneState.InEditor, PlayState.Campaign, "CampaignMenu")]
    [InlineData(SceneState.InEditor, PlayState.Sandbox, "MainMenu")]
    [InlineData(SceneState.Stats, PlayState.Campaign, "CampaignMenu")]
    [InlineData(SceneState.Stats, PlayState.Sandbox, "Sandbox")]
    [InlineData(SceneState.Options, PlayState.Sandbox, "MainMenu")]
    [InlineData(SceneState.InGamePlay, PlayState.Sandbox, "Sandbox")]
    [InlineData(SceneState.InGamePlay, PlayState.Campaign, "CampaignEditor")]
    public void GoBackGoesWhereTheStateSays(SceneState sceneState, PlayState playState, string scene)
    {
        World.StartIn("Sandbox");
        GameManager manager = GameManager.Instance;
        manager.GoToOptions();
        Next("OptionsMenu");
        // Both states are overwritten by hand after entering OptionsMenu, so the target comes only
        // from the row: for example, Stats with Sandbox returns to Sandbox, and Stats with
        // Campaign to CampaignMenu.
        manager.SceneState = sceneState;
        manager.PlayState = playState;
        manager.GoBack();
        Next(scene);
    }

    [Fact]
    public void WhileASceneLoadsASecondMoveIsRefused()
    {
        World.StartIn("Sandbox");
        GameManager manager = GameManager.Instance;
        manager.GoToOptions();
        // Both calls come in the same frame as GoToOptions, before its load finishes; neither
        // changes the scene, and SceneState stays Options.
        manager.GoToCampaignMenu();
        manager.CloseStats();
        Next("OptionsMenu");
        Assert.Equal(SceneState.Options, manager.SceneState);
        Host.Frames(3);
        Assert.Equal("OptionsMenu", Scene);
    }

    [Fact]
    public void TheSplashPanelShowsOnlyDuringTheWaitBeforeABattle()
    {
        World.StartIn("MainMenu", false);
        GameObject panel = World.Find<SplashScreenController>("SplashSwitch").SplashScreen;
        Host.Frame();
        Assert.False(panel.activeSelf);
        // The panel turns on a frame after GoToGamePlay with the music stopped; MainGame must
        // arrive within two seconds, with Battle music and the manager's SplashScreen flag
        // cleared.
        GameManager.Instance.GoToGamePlay();
        Host.Frame();
        Assert.True(panel.activeSelf);
        Assert.Equal(MusicTheme.NoMusic, AudioManager.Instance.MusicTheme);
        Assert.True(Host.RunUntil(() => Scene == "MainGame", 2));
        Assert.False(GameManager.Instance.SplashScreen);
        Assert.Equal(MusicTheme.Battle, AudioManager.Instance.MusicTheme);
    }

    [Fact]
    public void AdminControlsAndTheFpsLineShowOnlyAfterActivateAdmin()
    {
        World.StartIn("Sandbox");
        GameObject control = new GameObject("Control");
        new GameObject("Admin").AddComponent<AdminOnly>().AdminControls = new[] { control };
        GameObject info = new GameObject("Info");
        info.AddComponent<Text>();
        info.AddComponent<BasicInfoController>();
        Host.Frames(5);
        Assert.False(control.activeSelf);
        Assert.Equal("", info.GetComponent<Text>().text);

        GameManager.Instance.ActivateAdmin();
        // Before ActivateAdmin, the control stays hidden and the text empty even after five
        // frames; 600 frames then give the FPS line time to read 60.
        Host.Frames(600);
        Assert.True(control.activeSelf);
        Assert.Equal("FPS: 60", info.GetComponent<Text>().text);
    }
}
