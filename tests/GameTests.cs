/*
 * Plays the game through the same text commands as the example host and checks the scenes, active
 * objects, sprites, sound and saved PlayerPrefs that result. The constructor puts every shared
 * value back to its start, sends console output into a buffer and builds the Menu, so each test
 * begins on a fresh menu. Small helpers then look objects up by name and read the state, and Race
 * walks from the menu through Loading into a started race. Ads and sounds show only as printed
 * lines, so the tests count those lines to check how often each happened.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// One test for each thing the game does, through the example's scenes and commands, then the
/// rules those rest on. The scripts keep static state, reset here; the tests of one class run one
/// at a time.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Holds everything written to the console during one test, including the ad and sound lines
    /// that Lines counts.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1f;
        FinishLine.Finished = false;
        Application.HasQuit = false;
        // Console.SetOut is process-wide, so output from the Host.Start below is already captured.
        Console.SetOut(output);
        // The first Menu Start also writes the default PlayerPrefs that the first test checks.
        Host.Start();
    }

    /// <summary>
    /// The state string that each command returns is dropped; tests read the objects directly
    /// instead.
    /// </summary>
    static void Run(params string[] lines) => lines.ToList().ForEach(line => Host.Do(line));
    /// <summary>
    /// BtnLevel's own frame loads Loading, which switches to GamePlay1 between 9.7 and 10 s of
    /// waiting (see the Loading test). Waiting 10.5 s leaves GamePlay1 built and started before
    /// BtnOk is pressed.
    /// </summary>
    static void Race(int level) => Run("Menu.BtnStart", "Menu.BtnLevel " + level, "wait 10.5", "GameManager.BtnOk");
    /// <summary>
    /// Unlike FindWithTag, this also finds inactive objects; First throws if no object has the
    /// name.
    /// </summary>
    static GameObject Find(string name) => PlayerLoop.Objects.First(o => o.name == name);
    static bool Active(params string[] names) => names.All(n => Find(n).activeSelf);
    static string Sprite(string image) => Find(image).GetComponent<UnityEngine.UI.Image>().sprite.name;
    static float Volume => Object.FindObjectOfType<AudioSource>().volume;
    static bool Mute => Object.FindObjectOfType<AudioSource>().mute;
    static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    static GameManager Game => Object.FindObjectOfType<GameManager>();
    /// <summary>
    /// TrimEnd drops a trailing carriage return, so a line matches on either kind of line ending.
    /// </summary>
    int Lines(string line) => output.ToString().Split('\n').Count(l => l.TrimEnd() == line);

    [Fact]
    public void MenuStartWritesDefaultsThenShowsSavedValues()
    {
        // Defaults written by the first Menu start: Sound 1, Ctrl 1, SoundBar 1f and LevelLock 1.
        Assert.Equal((1, 1, 1f, 1), (PlayerPrefs.GetInt("Sound"), PlayerPrefs.GetInt("Ctrl"), PlayerPrefs.GetFloat("SoundBar"), PlayerPrefs.GetInt("LevelLock")));
        // With LevelLock 1, Lock1 is hidden and Lock2 still shows, so level 1 alone is open.
        Assert.True(Active("SoundOn", "Lock2") && !Active("SoundOff") && !Active("Lock1") && !Mute);
        Assert.Equal("ButtonsPressed TiltNormal", Sprite("Buttons") + " " + Sprite("Tilt"));

        PlayerPrefs.SetInt("Ctrl", 3);
        PlayerPrefs.SetFloat("SoundBar", 0.4f);
        PlayerPrefs.SetInt("LevelLock", 3);
        // Rebuilding the menu keeps the saved values instead of writing defaults: Ctrl 3 selects
        // Wheel, and LevelLock 3 hides Lock1 to Lock3 while Lock4 stays.
        Host.Start();
        Assert.Equal("WheelPressed ButtonsNormal", Sprite("Wheel") + " " + Sprite("Buttons"));
        Assert.True(!Active("Lock3") && Active("Lock4") && Volume == 0.4f);
    }

    [Fact]
    public void MenuPanelsOpenAndClose()
    {
        Run("Menu.BtnPlay");
        Assert.False(Active("MenuObj"));
        Run("Menu.BtnMenuBack");
        Assert.True(Active("MenuObj"));
        // MainButtons is hidden by hand so the test can see BtnBack bring it back.
        Find("MainButtons").SetActive(false);
        Run("Menu.BtnBack", "Menu.BtnStart");
        Assert.True(Active("MainButtons", "LevelSelection"));
        Run("Menu.BtnLvlBack");
        Assert.False(Active("LevelSelection"));
    }

    [Fact]
    public void CarChoiceWrapsWithinOneToThree()
    {
        // From Car1, one step left wraps to Car3; two steps right then go 3 → 1 → 2.
        Run("Menu.BtnLeft");
        Assert.True(Active("Car3") && !Active("Car1") && !Active("Car2"));
        Run("Menu.BtnRight", "Menu.BtnRight");
        Assert.True(Active("Car2") && !Active("Car1") && !Active("Car3"));
    }

    [Fact]
    public void StartSavesCarAndLevelLoadsLoading()
    {
        // Car2 is chosen, so BtnStart saves CarNum 2; after a fresh menu build, BtnStart saves 1
        // again, because the car choice starts back at Car1.
        Run("Menu.BtnRight", "Menu.BtnStart");
        Assert.True(PlayerPrefs.GetInt("CarNum") == 2 && Active("LevelSelection"));
        Run("Menu.BtnLevel 3");
        Assert.Equal((3, "Loading"), (PlayerPrefs.GetInt("Level"), Scene));
        Host.Start();
        Run("Menu.BtnStart");
        Assert.True(PlayerPrefs.GetInt("CarNum") == 1 && Active("Car1"));
    }

    [Fact]
    public void ExitShowsAdAndDialogThenQuitsOnYes()
    {
        Run("Menu.BtnExit");
        // A count of exactly 1 shows the exit ad was asked for once, not on every frame.
        Assert.True(Active("ExitDialog") && Lines("ad: " + MoPubAds._interstitialOnExit) == 1);
        Run("Menu.BtnNo");
        Assert.False(Active("ExitDialog") || Application.HasQuit);
        Run("Menu.BtnYes");
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void PrivacyPolicyOpensAndCloses()
    {
        Run("Menu.BtnPrivcy");
        Assert.True(Active("PrivacyPolicy"));
        Run("Menu.BtnClose");
        Assert.False(Active("PrivacyPolicy"));
    }

    [Fact]
    public void SoundTogglesAreSavedAndRestored()
    {
        // Pressing the shown SoundOn icon mutes. The check comes after a rebuild, so the muted
        // state comes from the saved Sound 0.
        Run("Menu.BtnSoundOn");
        Host.Start();
        Assert.True(Mute && Active("SoundOff") && !Active("SoundOn") && PlayerPrefs.GetInt("Sound") == 0);
        Run("Menu.BtnSoundOff");
        Assert.True(!Mute && Active("SoundOn") && !Active("SoundOff") && PlayerPrefs.GetInt("Sound") == 1);
    }

    [Fact]
    public void SettingsSaveTheVolumeForTheNextStart()
    {
        // The volume command plays the role of the slider, and BtnSoundBar saves it. Setting
        // volume 1 before the rebuild shows that Start restores 0.4 from the saved SoundBar.
        Run("Menu.BtnSettings", "volume 0.4", "Menu.BtnSoundBar");
        Assert.True(Active("SettingDialog") && PlayerPrefs.GetFloat("SoundBar") == 0.4f);
        Run("Menu.BtnSettingBack", "volume 1");
        Assert.False(Active("SettingDialog"));
        Host.Start();
        Assert.Equal(0.4f, Volume);
    }

    [Fact]
    public void ControlsSetSteeringImagesAndCtrl()
    {
        var settings = RCC_Settings.Instance;
        Run("Menu.BtnSteering");
        // The mapping checked: wheel gives Ctrl 3, tilt gives 2 and buttons give 1, each with its
        // own pair of steering flags.
        Assert.Equal((true, false, 3, "WheelPressed"), (settings.useSteeringWheelForSteering, settings.useAccelerometerForSteering, PlayerPrefs.GetInt("Ctrl"), Sprite("Wheel")));
        Run("Menu.BtnTilting");
        Assert.Equal((false, true, 2, "WheelNormal"), (settings.useSteeringWheelForSteering, settings.useAccelerometerForSteering, PlayerPrefs.GetInt("Ctrl"), Sprite("Wheel")));
        // Rebuilding shows that the saved Ctrl 2 selects the Tilt image when the menu starts.
        Host.Start();
        Assert.Equal("TiltPressed ButtonsNormal", Sprite("Tilt") + " " + Sprite("Buttons"));
        Run("Menu.BtnButtons");
        Assert.Equal((false, false, 1, "TiltNormal"), (settings.useSteeringWheelForSteering, settings.useAccelerometerForSteering, PlayerPrefs.GetInt("Ctrl"), Sprite("Tilt")));
    }

    [Fact]
    public void MoreSetsTheVolume()
    {
        // BtnMore gives 0.7 whatever volume was set before.
        Run("volume 0.4", "Menu.BtnMore");
        Assert.Equal(0.7f, Volume);
    }

    [Fact]
    public void LoadingLoadsTheRaceAfterTenSeconds()
    {
        // 9.7 s is 97 frames plus one, and 0.3 s adds 4 more; the scene switch falls in between.
        Run("Menu.BtnLevel 1", "wait 9.7");
        Assert.Equal("Loading", Scene);
        Run("wait 0.3");
        Assert.Equal("GamePlay1", Scene);
    }

    [Fact]
    public void RaceShowsTheSavedCarAndLevel()
    {
        Run("Menu.BtnRight");
        Race(4);
        Assert.True(Active("Car2", "Level4") && !Active("Car1") && !Active("Car3") && !Active("Level1"));
    }

    [Fact]
    public void MissionOkShowsControlsAndStartCarStartsTheAI()
    {
        Race(1);
        Assert.True(Active("GamePlay") && !Active("MissionDialog"));
        Assert.False(Find("AICar").GetComponent<RCC_AICarController>().enabled);
        Run("test.StartCar");
        Assert.True(Find("AICar").GetComponent<RCC_AICarController>().enabled);
    }

    [Fact]
    public void FinishRunsOnceAndUnlocksTheNextLevel()
    {
        Race(1);
        // Finished stays true over many frames, yet the fireworks and the end ad each print once,
        // and LevelLock goes from 1 to 2.
        Run("finish", "wait 1");
        Assert.True(Active("LCDialog", "Flare1", "Flare2", "Neon") && !Active("GamePlay"));
        Assert.False(Find("MainCamera").GetComponent<RCC_Camera>().enabled);
        Assert.All(new[] { "Car1", "AICar" }, car => Assert.Equal(RigidbodyConstraints.FreezeAll, Find(car).GetComponent<Rigidbody>().constraints));
        Assert.Equal((1, 1, 2), (Lines("sound: FireWorks"), Lines("ad: " + MoPubAds._interstitialOnGpEndId), PlayerPrefs.GetInt("LevelLock")));
        Assert.True(Game.AltAd);
    }

    [Fact]
    public void FinishingALowerLevelLeavesTheLockAlone()
    {
        PlayerPrefs.SetInt("LevelLock", 3);
        Race(2);
        // The lock only rises: finishing level 2 with LevelLock 3 keeps 3.
        Run("finish");
        Assert.Equal(3, PlayerPrefs.GetInt("LevelLock"));
    }

    [Fact]
    public void TwoRopeBreaksEndTheRace()
    {
        Race(1);
        // One broken link is not a loss; the second one ends the race.
        Run("break");
        Assert.False(Game.GameOver);
        Run("break");
        var camera = Find("MainCamera");
        Assert.False(Find("Car1").GetComponent<RCC_CarControllerV3>().enabled || camera.GetComponent<RCC_Camera>().enabled);
        Assert.True(camera.GetComponent<RCC_CameraOrbit>().enabled && !Active("Fire1"));
        // The fire appears after 0.5 s and the game-over dialog after about 2 s more, each as a
        // delayed step.
        Run("wait 0.5");
        Assert.True(Active("Fire1") && !Active("GODialog"));
        Run("wait 2");
        Assert.True(Active("GODialog") && !Active("GamePlay") && !Active("Fire2") && Game.AltAd);
        Assert.Equal(1, Lines("ad: " + MoPubAds._interstitialOnGpEndId));
    }

    [Fact]
    public void BreaksAfterTheFinishAreNoLoss()
    {
        Race(1);
        // Once the race is finished, later breaks start no game over and leave car control on.
        Run("finish", "break", "break", "wait 2");
        Assert.False(Game.GameOver || Active("GODialog") || Active("Fire1"));
        Assert.True(Active("LCDialog") && Find("Car1").GetComponent<RCC_CarControllerV3>().enabled);
    }

    [Fact]
    public void PauseStopsTimeAndResumeRestartsIt()
    {
        Race(1);
        Run("GameManager.BtnPause");
        // With time scale 0, frames still run but PlayerLoop time stops, so delayed steps are held
        // back.
        Assert.True(Active("PauseDialog") && !Active("GamePlay") && Time.timeScale == 0f);
        Assert.False(Find("MainCamera").GetComponent<AudioListener>().enabled);
        Assert.Equal(1, Lines("ad: " + MoPubAds._interstitialOnSelectionId));
        Run("GameManager.BtnResume");
        Assert.True(Active("GamePlay") && !Active("PauseDialog") && Time.timeScale == 1f);
        Assert.True(Find("MainCamera").GetComponent<AudioListener>().enabled);
    }

    [Fact]
    public void PauseStallsTheGameOver()
    {
        Race(1);
        // Waiting 5 s at time scale 0 is 50 frames that advance no time, so the game-over steps
        // run only after Resume.
        Run("break", "break", "GameManager.BtnPause", "wait 5");
        Assert.False(Active("Fire1") || Active("GODialog"));
        Run("GameManager.BtnResume", "wait 2");
        Assert.True(Active("Fire1", "GODialog"));
    }

    [Theory]
    [InlineData("BtnMenu", "Menu", 1)]
    [InlineData("BtnRestart", "GamePlay1", 1)]
    [InlineData("BtnNext", "GamePlay1", 2)]
    public void AfterARaceButtonsLeaveAndClearFinished(string button, string scene, int level)
    {
        Race(1);
        // Pausing first shows that each exit button sets time scale back to 1; BtnNext also raises
        // Level from 1 to 2.
        Run("finish", "GameManager.BtnPause", "GameManager." + button);
        Assert.Equal((scene, level, false, 1f), (Scene, PlayerPrefs.GetInt("Level"), FinishLine.Finished, Time.timeScale));
        Assert.True(scene == "Menu" || Active("Level" + level));
    }
}
