/*
 * Exercises the audio layer end to end: the options sliders drive the mixer levels and the saved
 * options file, effects duck the music, music themes switch clips, a unit's engine and wreck
 * sounds share one AudioSource, and explosion one-shots are rate-limited. Each test builds its
 * world through World, Host and Program, then advances simulated time with Host.RunFor or
 * Host.Frame(s) before asserting. The order of those calls fixes the timing that each assertion
 * checks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J13: music, effects and volumes, background sounds sharing a source, and rate-limited one-shots.</summary>
public class AudioTests
{
    [Fact]
    public void TheOptionsSlidersChangeAndSaveVolumesThatShowAgainAfterARestartAndEffectsDuckTheMusicUntilTheLastEnds()
    {
        World.StartIn("Sandbox");
        // The data path is read once so that the options file loads and the restart at the end
        // both use the same folder.
        string dataPath = Application.dataPath;
        GameManager.Instance.GoToOptions();
        World.WaitFor("OptionsMenu");
        AudioManager audio = AudioManager.Instance;
        Assert.Equal(MusicTheme.MainMenu, audio.MusicTheme);
        Assert.True(audio.MusicAudioSource.isPlaying);
        // Assigning a slider value fires its change handler, which updates the mixer and writes
        // the options file checked below.
        World.Find<Slider>("MusicVolume").value = 0.5f;
        World.Find<Slider>("EffectsVolume").value = 0.125f;
        float decibels;
        audio.AudioMixer.GetFloat("SoundEffectsVolume", out decibels);
        // A slider value of 0.125 must read back from the mixer's SoundEffectsVolume parameter as
        // -40 dB.
        Assert.Equal(-40, decibels, 3);
        OptionsSave saved = SaveManager.Instance.LoadOptions(dataPath + "/Options");
        Assert.Equal(0.5f, saved.MusicVolume, 3);
        Assert.Equal(0.125f, saved.EffectsVolume, 3);

        // After Reset the music reads -10 dB in the mixer while the file still holds 0.5, so the
        // restart below restores the saved value rather than the reset one.
        Program.Press("ResetVolume");
        audio.AudioMixer.GetFloat("MusicVolume", out decibels);
        Assert.Equal(-10, decibels, 3);
        Assert.Equal(0.5f, SaveManager.Instance.LoadOptions(dataPath + "/Options").MusicVolume, 3);

        Program.Press("PlayEffect");
        Assert.Equal("Effect", audio.EffectsAudioSource.clip.name);
        Assert.True(audio.EffectsAudioSource.isPlaying);
        // While an effect plays, the music is held at 0.08, a quarter of the 0.32 it returns to
        // afterwards.
        Assert.Equal(0.08f, audio.MusicAudioSource.volume, 3);
        Host.RunFor(0.5f);
        // The second effect starts 0.5 s into the first. At 1.6 s the music is still ducked and by
        // 1.8 s it is back, so the duck lasts until the later effect ends rather than the first.
        Program.Press("PlayEffect");
        Assert.Equal(0.08f, audio.MusicAudioSource.volume, 3);
        Host.RunFor(1.1f);
        Assert.Equal(0.08f, audio.MusicAudioSource.volume, 3);
        Host.RunFor(0.2f);
        Assert.Equal(0.32f, audio.MusicAudioSource.volume, 3);

        // Setting the game up again from the same data path and loading Init restarts it, and the
        // sliders must then show the saved 0.5 and 0.125.
        Game.Setup(dataPath, true);
        Game.Load("Init");
        World.WaitFor("Sandbox");
        GameManager.Instance.GoToOptions();
        World.WaitFor("OptionsMenu");
        Assert.Equal(0.5f, World.Find<Slider>("MusicVolume").value, 3);
        Assert.Equal(0.125f, World.Find<Slider>("EffectsVolume").value, 3);
    }

    [Fact]
    public void EachThemePlaysItsClipOnceAndDisabledMusicPlaysNothing()
    {
        World.StartIn("Sandbox");
        AudioManager audio = AudioManager.Instance;
        // Battle starts, plays for a second and is then requested again through PlayBattleMusic;
        // an unchanged playback time shows that asking for the current theme does not restart its
        // clip.
        audio.PlayMusicTheme(MusicTheme.Battle);
        Assert.Equal("Battle", audio.MusicAudioSource.clip.name);
        Host.RunFor(1);
        float time = audio.MusicAudioSource.time;
        audio.PlayBattleMusic();
        Assert.Equal(time, audio.MusicAudioSource.time);
        // NoMusic clears the clip and stops the source.
        audio.PlayMusicTheme(MusicTheme.NoMusic);
        Assert.Null(audio.MusicAudioSource.clip);
        Assert.False(audio.MusicAudioSource.isPlaying);

        // With music disabled the theme is still recorded as MainMenu, but no clip is assigned.
        audio.MusicEnabled = false;
        audio.PlayMenuMusic();
        Assert.Equal(MusicTheme.MainMenu, audio.MusicTheme);
        Assert.Null(audio.MusicAudioSource.clip);
    }

    [Fact]
    public void TheEngineSoundFollowsTheRpmUntilTheWreckSoundTakesTheSourceOver()
    {
        World.Setup();
        Scenes.Field();
        Scenes.Activate();
        // The tank's AI is switched off so that it does not drive during the checks.
        GameObject tank = EngineTests.Spawn(GameTeam.TeamRed, UnitType.LightTank, Vector3.zero);
        tank.GetComponent<TankIntelligence>().enabled = false;
        EngineAudioController engine = tank.GetComponent<EngineAudioController>();
        WreckAudioController wreck = tank.GetComponent<WreckAudioController>();
        UnitEngineController motor = tank.GetComponent<UnitEngineController>();
        // Two frames let the engine controller claim the source and set its pitch.
        Host.Frames(2);
        Assert.True(engine.OwnsAudioSource);
        // Pitch is the RPM fraction times 3, so full RPM gives pitch 3 and half RPM gives 1.5.
        Assert.Equal(motor.EngineRPM / motor.MaxEngineRPM * 3, engine.AudioSource.pitch, 3);
        Assert.True(engine.AudioSource.loop && engine.AudioSource.isPlaying);

        // After 50 damage the wreck controller takes the source, putting the Wreck clip at pitch 1
        // on the same source the engine uses.
        tank.GetComponent<UnitDamageController>().AddDamage(50);
        Host.Frame();
        Assert.True(wreck.OwnsAudioSource);
        Assert.False(engine.OwnsAudioSource);
        Assert.Equal("Wreck", engine.AudioSource.clip.name);
        Assert.Equal(1, engine.AudioSource.pitch);
        // Forcing the engine back gives pitch 90 / 675 × 3 = 0.4 on the next frame and clears the
        // wreck's claim.
        engine.TakeOverAudio();
        Host.Frame();
        Assert.Equal(90f / 675f * 3, engine.AudioSource.pitch, 3);
        Assert.False(wreck.OwnsAudioSource);

        // Death marks the engine dead and hands the source back to the wreck sound immediately,
        // without waiting a frame.
        tank.GetComponent<IDeathController>().Die();
        Assert.True(engine.EngineDead);
        Assert.True(wreck.OwnsAudioSource);
        Assert.Equal("Wreck", engine.AudioSource.clip.name);
    }

    [Fact]
    public void DebrisSoundsOnExplosionAndTreesRustleWhileUnitsAreInside()
    {
        World.Setup();
        GameObject debris = new GameObject("Debris");
        AudioSource source = debris.AddComponent<AudioSource>();
        debris.AddComponent<UnitExplosiveController>();
        DebrisAudioController sound = debris.AddComponent<DebrisAudioController>();
        // The controller is wired by hand because the object is built in code and not from a
        // prefab.
        sound._AudioSource = source;
        sound.AudioClip = Prefabs.Clip("Debris", 3);
        // Exploding must both assign the debris clip and start it.
        debris.GetComponent<UnitExplosiveController>().Explode();
        Assert.Equal("Debris", source.clip.name);
        Assert.True(source.isPlaying);

        GameObject tree = Object.Instantiate(Prefabs.Tree, new Vector3(20, 0, 0), Quaternion.identity);
        // A trigger sphere of radius 4 around x = 20 covers the tank at x = 23, which is 3 units
        // away, but not after the tank moves to x = 60.
        tree.AddComponent<SphereCollider>().isTrigger = true;
        tree.GetComponent<SphereCollider>().radius = 4;
        AudioSource leaves = tree.AddComponent<AudioSource>();
        TreeShakeAudioController shake = tree.AddComponent<TreeShakeAudioController>();
        shake._AudioSource = leaves;
        shake.AudioClip = Prefabs.Clip("Leaves", 2);
        shake.Layers = LayerMask.GetMask("Unit");
        GameObject first = EngineTests.Spawn(GameTeam.TeamRed, UnitType.LightTank, new Vector3(23, 0, 0));
        first.GetComponent<TankIntelligence>().enabled = false;
        // The tank is made kinematic so that physics cannot push it out of the trigger.
        first.GetComponent<Rigidbody>().isKinematic = true;
        Host.Frames(2);
        Assert.True(shake.OwnsAudioSource);
        // Each rustle gets a random pitch between 0.9 and 1.1.
        Assert.InRange(leaves.pitch, 0.9f, 1.1f);
        first.transform.position = new Vector3(60, 0, 0);
        Host.Frames(2);
        Assert.False(shake.OwnsAudioSource);
        Assert.False(leaves.isPlaying);
    }

    [Fact]
    public void OneShotsGetARandomPitchAndAreLimitedPerSecondUnlessNearTheCamera()
    {
        World.Setup();
        GameObject unit = new GameObject("Unit");
        AudioSource source = unit.AddComponent<AudioSource>();
        unit.AddComponent<UnitExplosiveController>();
        PlayOnExplosion play = unit.AddComponent<PlayOnExplosion>();
        play.AudioSource = source;
        play.AudioClip = Prefabs.Clip("Bang", 1);
        play.LimitFrequency = 2;
        play.AudioVolume = 0.5f;
        // The unit sits 100 units from the camera at the origin, so the frequency limit applies to
        // it.
        unit.transform.position = new Vector3(100, 0, 0);
        GameObject camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Host.Frame();
        IExplosionListener listener = play;
        // Three explosions within one second, with LimitFrequency 2, produce only two one-shots,
        // each at AudioVolume 0.5.
        for (int i = 0; i < 3; i++)
        {
            listener.OnExplosion(Vector3.zero);
        }
        Assert.Equal(2, Host.OneShots(source).Count);
        Assert.All(Host.OneShots(source), s => Assert.Equal(0.5f, s.Value));
        Assert.InRange(source.pitch, 0.8f, 1.2f);
        // With the camera 5 units away the limit is bypassed, so a third one-shot plays within the
        // same second.
        camera.transform.position = new Vector3(95, 0, 0);
        listener.OnExplosion(Vector3.zero);
        Assert.Equal(3, Host.OneShots(source).Count);
        camera.transform.position = Vector3.zero;
        // After 1.1 s the per-second count is free again, so the next explosion plays.
        Host.RunFor(1.1f);
        listener.OnExplosion(Vector3.zero);
        Assert.Equal(4, Host.OneShots(source).Count);
        // Mute suppresses the one-shot entirely.
        play.Mute = true;
        listener.OnExplosion(Vector3.zero);
        Assert.Equal(4, Host.OneShots(source).Count);
    }
}
