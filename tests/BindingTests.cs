/*
 * Covers the loader components that copy a manager's member onto a member of another behaviour,
 * chosen either by type or by PropertyName. Also covers the small controllers that keep screen
 * texts and colours in step with their sources. Objects are built inactive and filled in before
 * activation, so nothing loads with empty fields. Reload is then called directly to check each
 * error message.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>J14: loaders that bind manager values to screen objects, and the small screen controllers.</summary>
public class BindingTests
{
    [Fact]
    public void ALoaderBindsTheNamedMemberOfTheValuesTypeAndNamesWhatIsWrong()
    {
        World.StartIn("Sandbox");
        GameObject go = new GameObject("Loader");
        // The object is inactive so that no load runs before the fields are set.
        go.SetActive(false);
        Text label = go.AddComponent<Text>();
        GameManagerLoader loader = go.AddComponent<GameManagerLoader>();
        loader.DependantBehaviour = label;
        loader.GameManagerPropertyName = "SandboxMainGameScene";
        // Text has several string members, so without PropertyName the match is ambiguous and
        // Reload throws.
        Assert.Equal("Multiple properties / fields of type 'String' were found on a specified behaviour. Specify PropertyName.",
            Assert.Throws<ArgumentException>(() => loader.Reload()).Message);
        loader.PropertyName = "text";
        loader.Reload();
        // The sandbox's default main scene is MainGame.
        Assert.Equal("MainGame", label.text);
        loader.PropertyName = "Missing";
        Assert.Equal("No field / property named 'Missing' of type 'String' was found on a specified behaviour.",
            Assert.Throws<ArgumentException>(() => loader.Reload()).Message);

        loader.PropertyName = "";
        // An Int32 value fits no member of Text until ConvertToString is set; then 0 is written as
        // "0".
        loader.GameManagerPropertyName = "CurrentSandboxPlay";
        Assert.Equal("No field / property of type 'Int32' was found on specified behaviour.",
            Assert.Throws<ArgumentException>(() => loader.Reload()).Message);
        loader.ConvertToString = true;
        loader.PropertyName = "text";
        loader.Reload();
        Assert.Equal("0", label.text);

        // An unknown GameManager member throws.
        loader.GameManagerPropertyName = "Nothing";
        Assert.Throws<ArgumentException>(() => loader.Reload());
        loader.DependantBehaviour = null;
        // A null DependantBehaviour has its own message.
        Assert.Equal("Dependant behaviour is missing.", Assert.Throws<ArgumentException>(() => loader.Reload()).Message);

        GameManager.Instance.GoToOptions();
        World.WaitFor("OptionsMenu");
        AudioManagerLoader audio = World.Find<AudioManagerLoader>("MusicVolume");
        // The audio loader on the music slider rejects both MusicEnabled and an unknown member
        // name.
        audio.ManagerPropertyName = "MusicEnabled";
        Assert.Throws<ArgumentException>(() => audio.Reload());
        audio.ManagerPropertyName = "Missing";
        Assert.Throws<ArgumentException>(() => audio.Reload());
    }

    [Fact]
    public void TheMapOptionShowsTheMapPlayLoadsAfterReenteringTheSandbox()
    {
        World.StartIn("Sandbox");
        Dropdown dropdown = World.Find<Dropdown>("MapOption");
        // Index 0 maps to MainGame. Index 2, picked last, survives leaving the sandbox and coming
        // back, and is shown as Map 3.
        dropdown.value = 2;
        dropdown.value = 0;
        Assert.Equal("MainGame", GameManager.Instance.SandboxMainGameScene);
        dropdown.value = 2;
        Program.Press("Back");
        World.WaitFor("MainMenu");
        Program.Press("Sandbox");
        World.WaitFor("Sandbox");
        dropdown = World.Find<Dropdown>("MapOption");
        Assert.Equal("Map 3", dropdown.options[dropdown.value].text);

        Program.ChooseBrush("RedLightTankBrush");
        Program.ClickCell("RedMap", 10, 10, PointerEventData.InputButton.Left);
        Program.ChooseBrush("BlueLightTankBrush");
        Program.ClickCell("BlueMap", 10, 10, PointerEventData.InputButton.Left);
        Program.Press("Play");
        // Playing with map index 2 loads MainGame3.
        World.WaitFor("MainGame3");
    }

    [Fact]
    public void ScreenTextsFollowTheirSources()
    {
        World.StartIn("Sandbox");
        GameObject source = new GameObject("Source");
        source.AddComponent<Text>().text = "copied";
        GameObject copy = new GameObject("Copy");
        copy.SetActive(false);
        copy.AddComponent<Text>();
        ByNameLoader byName = copy.AddComponent<ByNameLoader>();
        // ByNameLoader finds the object named Source and assigns it to the copier's CopySource
        // member; the copy then takes its text within a frame.
        byName.DependantBehaviour = copy.AddComponent<TextCopyFromOther>();
        byName.PropertyName = "CopySource";
        byName.ObjectName = "Source";
        copy.SetActive(true);
        GameObject campaign = new GameObject("Campaign");
        campaign.AddComponent<Text>();
        campaign.AddComponent<CampaignInfoController>();
        // The campaign label is refreshed within a frame of a change to the campaign state. The
        // default team gives German and red gives Soviet.
        GameManager.Instance.CampaignState.CurrentLevel = 3;
        Host.Frame();
        Assert.Equal("copied", copy.GetComponent<Text>().text);
        Assert.Equal("German campaign: Level 3", campaign.GetComponent<Text>().text);
        GameManager.Instance.CampaignState.Team = GameTeam.TeamRed;
        Host.Frame();
        Assert.Equal("Soviet campaign: Level 3", campaign.GetComponent<Text>().text);

        GameObject level = new GameObject("Level");
        level.SetActive(false);
        Button button = level.AddComponent<Button>();
        level.AddComponent<Text>();
        TextColorOnInteractable textColor = level.AddComponent<TextColorOnInteractable>();
        textColor.NormalColor = Color.white;
        textColor.DisabledColor = Color.gray;
        // The colour is applied as soon as the object is enabled, and it follows later
        // interactable changes after a frame.
        button.interactable = false;
        level.SetActive(true);
        Assert.Equal(Color.gray, level.GetComponent<Text>().color);
        button.interactable = true;
        Host.Frame();
        Assert.Equal(Color.white, level.GetComponent<Text>().color);
    }

    [Fact]
    public void ARandomQuoteFadesInHoldsAndFadesOut()
    {
        World.Setup();
        GameObject go = new GameObject("Quote");
        go.SetActive(false);
        RandomQuoteController quote = go.AddComponent<RandomQuoteController>();
        quote.Text = new GameObject("Text").AddComponent<Text>();
        quote.Shadow = new GameObject("Shadow").AddComponent<Text>();
        // Delay and DelayFade are one second each. After one frame the text has just begun to fade
        // in, at 1.5 s it is fully shown, and by 3.1 s the text and the shadow are both
        // transparent.
        quote.Delay = 1;
        quote.DelayFade = 1;
        go.SetActive(true);
        Host.Frame();
        Assert.Contains(quote.RandomQuote, RandomQuoteController.QuoteBase);
        // The text shows the quote in double quotes, then five spaces, then the author.
        Assert.Equal("\"" + quote.RandomQuote.Quote + "\"     " + quote.RandomQuote.Author, quote.Text.text);
        Assert.InRange(quote.Text.color.a, 0.01f, 0.05f);
        Host.RunFor(1.5f);
        Assert.Equal(1, quote.Text.color.a);
        Host.RunFor(1.6f);
        Assert.Equal(0, quote.Text.color.a);
        Assert.Equal(0, quote.Shadow.color.a);
    }
}
