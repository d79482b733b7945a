using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J14: loaders that bind manager values to screen objects, and the small screen controllers.</summary>
public class BindingTests
{
    public class Target : MonoBehaviour
    {
        public SpawnMap Map;
        public string Label;
        public string Other;
        public float Volume { get; set; }
    }

    private static T Loader<T>(Target target, string propertyName) where T : LoaderBase
    {
        GameObject go = new GameObject("Loader");
        go.SetActive(false);
        T loader = go.AddComponent<T>();
        loader.DependantBehaviour = target;
        loader.PropertyName = propertyName;
        return loader;
    }

    [Fact]
    public void ALoaderBindsTheOneMemberOfTheValuesTypeOrTheNamedOneAndNamesWhatIsWrong()
    {
        World.StartIn("Sandbox");
        Target target = new GameObject("Target").AddComponent<Target>();
        GameManagerLoader loader = Loader<GameManagerLoader>(target, "");
        loader.GameManagerPropertyName = "GetCurrentRedMap";
        loader.Reload();
        Assert.NotNull(target.Map);

        loader.GameManagerPropertyName = "SandboxMainGameScene";
        Assert.Equal("Multiple properties / fields of type 'String' were found on a specified behaviour. Specify PropertyName.",
            Assert.Throws<ArgumentException>(() => loader.Reload()).Message);
        loader.PropertyName = "Other";
        loader.Reload();
        Assert.Equal("MainGame", target.Other);
        loader.PropertyName = "Missing";
        Assert.Equal("No field / property named 'Missing' of type 'String' was found on a specified behaviour.",
            Assert.Throws<ArgumentException>(() => loader.Reload()).Message);

        loader.PropertyName = "";
        loader.GameManagerPropertyName = "CurrentSandboxPlay";
        Assert.Equal("No field / property of type 'Int32' was found on specified behaviour.",
            Assert.Throws<ArgumentException>(() => loader.Reload()).Message);
        loader.ConvertToString = true;
        loader.PropertyName = "Label";
        loader.Reload();
        Assert.Equal("0", target.Label);

        loader.GameManagerPropertyName = "Nothing";
        Assert.Throws<ArgumentException>(() => loader.Reload());
        loader.DependantBehaviour = null;
        Assert.Equal("Dependant behaviour is missing.", Assert.Throws<ArgumentException>(() => loader.Reload()).Message);
    }

    [Fact]
    public void TheAudioLoaderReadsAPropertyAndTheByNameLoaderFindsAnObject()
    {
        World.StartIn("Sandbox");
        Target target = new GameObject("Target").AddComponent<Target>();
        AudioManagerLoader audio = Loader<AudioManagerLoader>(target, "Volume");
        audio.ManagerPropertyName = "MusicVolume";
        audio.gameObject.SetActive(true);
        Assert.Equal(1, target.Volume, 3);
        audio.ManagerPropertyName = "MusicEnabled";
        Assert.Throws<ArgumentException>(() => audio.Reload());
        audio.ManagerPropertyName = "Missing";
        Assert.Throws<ArgumentException>(() => audio.Reload());

        BindingTarget holder = new GameObject("Holder").AddComponent<BindingTarget>();
        ByNameLoader byName = new GameObject("ByName").AddComponent<ByNameLoader>();
        byName.DependantBehaviour = holder;
        byName.PropertyName = "Found";
        byName.ObjectName = "Target";
        byName.Reload();
        Assert.Same(target.gameObject, holder.Found);
        byName.ObjectName = "Nobody";
        Assert.Throws<NullReferenceException>(() => byName.Reload());
    }

    [Fact]
    public void TheMapOptionSwitchesTheSandboxBattleSceneBothWays()
    {
        World.StartIn("Sandbox");
        Dropdown dropdown = World.Find<Dropdown>("MapOption");
        MapOptionSwitcher switcher = dropdown.GetComponent<MapOptionSwitcher>();
        dropdown.value = 2;
        Assert.Equal("MainGame3", GameManager.Instance.SandboxMainGameScene);
        dropdown.value = 0;
        Assert.Equal("MainGame", GameManager.Instance.SandboxMainGameScene);
        switcher.SceneName = "MainGame2";
        Assert.Equal(1, dropdown.value);
        switcher.SceneName = "MainGame";
        Assert.Equal("Map 1", dropdown.options[dropdown.value].text);
    }

    [Fact]
    public void ScreenTextsFollowTheirSources()
    {
        World.StartIn("Sandbox");
        GameObject source = new GameObject("Source");
        source.AddComponent<Text>().text = "copied";
        GameObject copy = new GameObject("Copy");
        copy.AddComponent<Text>();
        copy.AddComponent<TextCopyFromOther>().CopySource = source;
        GameObject campaign = new GameObject("Campaign");
        campaign.AddComponent<Text>();
        campaign.AddComponent<CampaignInfoController>();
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
        quote.Delay = 1;
        quote.DelayFade = 1;
        go.SetActive(true);
        Host.Frame();
        Assert.Contains(quote.RandomQuote, RandomQuoteController.QuoteBase);
        Assert.Equal("\"" + quote.RandomQuote.Quote + "\"     " + quote.RandomQuote.Author, quote.Text.text);
        Assert.InRange(quote.Text.color.a, 0.01f, 0.05f);
        Host.RunFor(1.5f);
        Assert.Equal(1, quote.Text.color.a);
        Host.RunFor(1.6f);
        Assert.Equal(0, quote.Text.color.a);
        Assert.Equal(0, quote.Shadow.color.a);
    }
}

public class BindingTarget : MonoBehaviour
{
    public GameObject Found;
}
