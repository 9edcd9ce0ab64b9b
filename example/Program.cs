// The Unity player's part: builds the three scenes, loads Menu, then takes one command a line
// from standard input and prints the state after each.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Menu is built and started before any input, so the first line printed is the menu's state.
Console.WriteLine(Host.Start());
string line;
// The loop stops at the end of input, or once a script has called Application.Quit, which only
// sets HasQuit. A quit is noticed after the command that caused it has printed its state.
while (!Application.HasQuit && (line = Console.ReadLine()) != null)
{
    try
    {
        Console.WriteLine(Host.Do(line));
    }
    catch (Exception e)
    {
        // Button commands run through reflection, which wraps a script's exception in a
        // TargetInvocationException, so the inner message is printed. Errors such as float.Parse
        // on a missing number come through unwrapped, and either way the loop goes on to the next
        // line.
        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
    }
}

public static class Host
{
    /// <summary>
    /// Index of the next chain link that the break command snaps.
    /// </summary>
    static int breaks;

    /// <summary>Sets the build list, loads Menu and runs its first frame.</summary>
    public static string Start()
    {
        // A scene's place in this list is its build index: Menu 0, Loading 1, GamePlay1 2. Each
        // entry builds that scene's objects when PlayerLoop loads it.
        PlayerLoop.Scenes = new() { ("Menu", Menu), ("Loading", Loading), ("GamePlay1", GamePlay1) };
        // LoadScene only marks the scene as pending. The Frame after it clears the old objects,
        // builds Menu and runs Awake, Start and Update. Calling Start again rebuilds Menu from
        // scratch while PlayerPrefs keep their values.
        SceneManager.LoadScene(0);
        PlayerLoop.Frame();
        return State();
    }

    /// <summary>Carries out one command, runs one frame and returns the state.</summary>
    public static string Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var arg = words.ElementAtOrDefault(1);
        // Null outside GamePlay1. Then the guarded finish and break cases are skipped, and the
        // word falls to the default case, which rejects it because it has no dot.
        var game = Object.FindObjectOfType<GameManager>();
        switch (words.FirstOrDefault())
        {
            case "wait":
                // Seconds are rounded to whole frames: wait 10.5 gives 10.5 / 0.1 = 105 frames,
                // plus the frame below, 106 in all. With time scale 0 these frames still call
                // Update but add no time.
                for (var i = (int)Math.Round(float.Parse(arg) / PlayerLoop.FrameLength); i > 0; i--)
                {
                    PlayerLoop.Frame();
                }
                break;
            case "volume":
                // Stands in for moving a volume slider; it sets the first AudioSource found.
                Object.FindObjectOfType<AudioSource>().volume = float.Parse(arg);
                break;
            case "finish" when game != null:
                // All three cars carry the Player tag, but FindWithTag skips inactive objects, so
                // this takes the first car still shown.
                var car = GameObject.FindWithTag("Player").GetComponent<Collider>();
                // Delivers the trigger message to every component on the finish object, as a
                // collision would, with the car's collider as the argument.
                Object.FindObjectOfType<FinishLine>().gameObject.SendMessage("OnTriggerEnter", car);
                break;
            // At most Chain.Length breaks are allowed per race. Any further break meets no guard
            // and ends as an unknown command.
            case "break" when game != null && breaks < game.Chain.Length:
                game.Chain[breaks++].SendMessage("OnJointBreak", float.PositiveInfinity);
                break;
            default:
                // A button press: Class.Method, with an int argument if given.
                var name = words.FirstOrDefault()?.Split('.') ?? new string[0];
                // For "Menu.BtnLevel 3", name is {"Menu", "BtnLevel"}, and the target is the first
                // component on an active object whose type is named Menu. The length check comes
                // first, so a word without exactly one dot never indexes name.
                var target = PlayerLoop.Active.FirstOrDefault(c => name.Length == 2 && c.GetType().Name == name[0]);
                // This GetMethod overload finds only public methods, so a non-public script method
                // is reported as an unknown command.
                var method = target?.GetType().GetMethod(name[1]);
                if (method == null)
                {
                    return "unknown command: " + line;
                }
                // A given argument must parse as an int; with none, the method is called with no
                // arguments.
                method.Invoke(target, arg == null ? null : new object[] { int.Parse(arg) });
                break;
        }
        // Every command that gets this far runs one more frame, so changes made in Update, or a
        // scene load it asked for, show in the state printed. An unknown command returns above
        // without running a frame.
        PlayerLoop.Frame();
        return State();
    }

    /// <summary>The scene, its active objects, the sound and the PlayerPrefs the scripts use.</summary>
    public static string State()
    {
        // Objects in creation order, without inactive ones, with an image's sprite name in
        // brackets, e.g. Buttons(ButtonsPressed).
        var objects = PlayerLoop.Objects.Where(o => o.activeSelf)
            .Select(o => o.GetComponent<Image>() is Image image ? $"{o.name}({image.sprite.name})" : o.name);
        var source = Object.FindObjectOfType<AudioSource>();
        // Only keys already saved are listed. SoundBar is read with GetFloat and the rest with
        // GetInt, since GetInt returns 0 for a key stored as a float.
        var prefs = new[] { "Sound", "Ctrl", "SoundBar", "LevelLock", "CarNum", "Level" }.Where(PlayerPrefs.HasKey)
            .Select(k => $"{k}={(k == "SoundBar" ? PlayerPrefs.GetFloat(k) : PlayerPrefs.GetInt(k))}");
        // Loading has no AudioSource, so its line has no volume part.
        return $"{SceneManager.GetActiveScene().name}: {string.Join(" ", objects)}"
            + (source == null ? "" : $" | volume {source.volume} mute {source.mute}")
            + " | " + string.Join(" ", prefs);
    }

    static GameObject Obj(string name, bool active = true)
    {
        // The GameObject constructor adds the object to PlayerLoop.Objects. Creation order here is
        // therefore the order that Active, FindObjectOfType and FindWithTag search.
        var gameObject = new GameObject(name);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Names count from 1: Objs("Lock", 10) makes Lock1 to Lock10, in that order.
    /// </summary>
    static GameObject[] Objs(string name, int count, bool active = true) =>
        Enumerable.Range(1, count).Select(i => Obj(name + i, active)).ToArray();

    static GameObject Tagged(string name, string tag)
    {
        var gameObject = Obj(name);
        gameObject.tag = tag;
        return gameObject;
    }

    static void SoundManager()
    {
        var sound = Obj("SoundManager");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<SoundMng>().BtnSound = new AudioClip { name = "BtnSound" };
    }

    public static void Menu()
    {
        SoundManager();
        var menu = Obj("Menu").AddComponent<Menu>();
        menu.MainButtons = Obj("MainButtons");
        menu.MenuObj = Obj("MenuObj");
        // Panels that open later are created inactive; of the cars, only Car1 starts shown.
        menu.ExitDialog = Obj("ExitDialog", false);
        menu.PrivacyPolicy = Obj("PrivacyPolicy", false);
        menu.LevelSelection = Obj("LevelSelection", false);
        menu.SettingDialog = Obj("SettingDialog", false);
        menu.SoundOn = Obj("SoundOn");
        menu.SoundOff = Obj("SoundOff");
        menu.Cars = new[] { Obj("Car1"), Obj("Car2", false), Obj("Car3", false) };
        menu.LevelLocks = Objs("Lock", 10);
        string[] controls = { "Tilt", "Buttons", "Wheel" };
        // Ctrl, CtrlNormal and CtrlPressed are parallel arrays in the order Tilt, Buttons, Wheel,
        // so one index picks an image and both of its sprites.
        menu.Ctrl = controls.Select(c => Obj(c).AddComponent<Image>()).ToArray();
        menu.CtrlNormal = controls.Select(c => new Sprite { name = c + "Normal" }).ToArray();
        menu.CtrlPressed = controls.Select(c => new Sprite { name = c + "Pressed" }).ToArray();
    }

    public static void Loading()
    {
        Obj("LoadingScript").AddComponent<LoadingScript>();
    }

    public static void GamePlay1()
    {
        SoundManager();
        var game = Obj("GameManager").AddComponent<GameManager>();
        game.FireWorks = new AudioClip { name = "FireWorks" };
        game.Car = new GameObject[3];
        for (var i = 0; i < 3; i++)
        {
            // Every car gets the same tag and parts, so whichever car the race keeps active can be
            // found as Player.
            game.Car[i] = Tagged("Car" + (i + 1), "Player");
            game.Car[i].AddComponent<Rigidbody>();
            game.Car[i].AddComponent<Collider>();
            game.Car[i].AddComponent<RCC_CarControllerV3>();
        }
        game.Levels = Objs("Level", 10);
        game.MissionDialog = Obj("MissionDialog");
        game.GamePlay = Obj("GamePlay", false);
        game.PauseDialog = Obj("PauseDialog", false);
        game.LCDialog = Obj("LCDialog", false);
        game.GODialog = Obj("GODialog", false);
        game.Neon = Obj("Neon", false);
        game.Flares = Objs("Flare", 2, false);
        game.Fire = Objs("Fire", 3, false);
        var ai = Tagged("AICar", "AI");
        ai.AddComponent<Rigidbody>();
        // The AI controller starts disabled; the tests expect test.StartCar to enable it.
        ai.AddComponent<RCC_AICarController>().enabled = false;
        Obj("StartCar").AddComponent<test>();
        var camera = Tagged("MainCamera", "MainCamera");
        camera.AddComponent<RCC_Camera>();
        camera.AddComponent<RCC_CameraOrbit>().enabled = false;
        camera.AddComponent<AudioListener>();
        var finish = Obj("FinishLine");
        finish.AddComponent<Collider>();
        finish.AddComponent<FinishLine>();
        game.Chain = Objs("Chain", 3);
        foreach (var link in game.Chain)
        {
            link.AddComponent<BreakRope>();
        }
        // Because this runs whenever GamePlay1 is built, a restart or the next level begins again
        // at the first link.
        breaks = 0;
    }
}
