// The host's part: builds the menu (scene 0) and the game (scene 1) in code, as Unity would load them from
// the scene files, with the fields that the scenes set. No art: sprites and texts are blank placeholders.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Every ground box goes on this layer, and the player's ground mask is 1 &lt;&lt; 8 = 256, so
    /// the physics test (mask &amp; 1 &lt;&lt; layer) != 0 finds these boxes.
    /// </summary>
    const int GroundLayer = 8;

    // the project's mixer asset, which both scenes use
    static readonly AudioMixer mixer = new();

    /// <summary>
    /// The mixer is static, so one instance and its values outlast every scene load; this sets
    /// Volume to 0 only once, when Scenes is first used.
    /// </summary>
    static Scenes() => mixer.SetFloat("Volume", 0);

    /// <summary>
    /// New objects start at the active scene's root and are then moved under parent. x and y are
    /// local, so a child follows its parent: world position = parent position + local.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        gameObject.SetActive(active);
        return gameObject;
    }

    // sets fields as the scene file does, the private [SerializeField] ones too
    static T Set<T>(T target, params (string name, object value)[] fields)
    {
        // GetField looks on the runtime type; a name that type lacks gives null, so SetValue
        // throws and the scene build stops.
        foreach (var (name, value) in fields)
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    static void Box(GameObject gameObject, float width, float height, bool trigger = false)
    {
        // The size is in local units; the physics step multiplies it by localScale.
        var box = gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        // A trigger box only reports OnTriggerEnter2D and never pushes a body back.
        box.isTrigger = trigger;
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Both settings panels get the same three controls. Only the graphics dropdown gets options
    /// here; the resolution dropdown and the slider start empty, with value 0.
    /// </summary>
    static (TMP_Dropdown graphics, TMP_Dropdown resolution, Slider volume) Settings(GameObject panel)
    {
        var graphics = Make("GraphicsDropdown", panel.transform).AddComponent<TMP_Dropdown>();
        graphics.options.AddRange(new[] { "Low", "Medium", "High" });
        return (graphics, Make("ResolutionDropdown", panel.transform).AddComponent<TMP_Dropdown>(), Make("VolumeSlider", panel.transform).AddComponent<Slider>());
    }

    public static void Menu()
    {
        var canvas = Make("Canvas");
        canvas.AddComponent<Animator>().enabled = false;
        // Canvas is active, so Mainmenu gets Awake inside AddComponent, before the fields below
        // are set. The fields are in place by its Start, which runs at the end of the load frame.
        var menu = canvas.AddComponent<Mainmenu>();
        var mainMenuPanel = Make("MainMenuPanel", canvas.transform);
        var optionPanel = Make("OptionPanel", canvas.transform);
        var (graphics, resolution, volume) = Settings(optionPanel);
        // Public fields are assigned directly; the private serialized ones go through Set.
        menu.audioMixer = mixer;
        menu.resolutionDropdown = resolution;
        Set(menu, ("optionPanel", optionPanel), ("mainMenuPanel", mainMenuPanel), ("graphicsDropdown", graphics), ("volumeSlider", volume),
            ("bindPanel", Make("BindPanel", canvas.transform)), ("bindPanelMobile", Make("BindPanelMobile", canvas.transform)));
    }

    public static void Game()
    {
        var camera = Make("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>().Play();
        var cameraMovement = camera.AddComponent<CameraMovement>();
        // Children of the camera move with it: GroundPoint stays 20 ahead in x, DestroyPoint 30
        // behind, and DeathZone, a 100 by 2 trigger tagged Gameover, stays 10 below.
        var groundPoint = Make("GroundPoint", camera.transform, 20);
        Make("PowerUpEffect", camera.transform, active: false);
        Make("DestroyPoint", camera.transform, -30);
        var deathZone = Make("DeathZone", camera.transform, 0, -10);
        deathZone.tag = "Gameover";
        Box(deathZone, 100, 2, true);

        // The player's 1 by 1 box at y 0.5 has its bottom at 0. StartGround's 40 by 1 box at (10,
        // -0.5) spans x -10..30 and y -1..0, so the y overlap is (1 + 1) / 2 - 1 = 0, which the
        // ground test (> -0.05) counts as touching. Gravity then sinks the player about 0.004, and
        // the collision pushes it back to 0.5 and zeroes its fall.
        var player = Make("Player", null, 0, 0.5f);
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>();
        Box(player, 1, 1);
        player.AddComponent<Animator>();
        player.AddComponent<TrailRenderer>();
        var movement = player.AddComponent<PlayerMovment>();
        Set(cameraMovement, ("Player", player));

        var startGround = Make("StartGround", null, 10, -0.5f);
        startGround.layer = GroundLayer;
        Box(startGround, 40, 1);
        // The spawner sits 4 past StartGround's right edge at x 30.
        var spawner = Make("GroundSpawner", null, 34, -0.5f);

        var canvas = Make("Canvas").transform;
        movement.jump = 10;
        movement.ground = 1 << GroundLayer;
        movement.scoreUI = Text("ScoreText", canvas);
        movement.highScoreUI = Text("HighScoreText", canvas, "HighScore: ");
        movement.lastScore = Text("LastScoreText", canvas);
        movement.gameOver = Make("GameOver", canvas, active: false);
        // All four sounds are AudioSources on the player itself.
        Set(movement, ("particleHighScore", Make("HighScoreParticle", canvas, active: false)),
            ("jumpButton", Make("JumpButton", canvas).AddComponent<Button>()), ("dashButton", Make("DashButton", canvas).AddComponent<Button>()),
            ("jumpSound", player.AddComponent<AudioSource>()), ("highScoreSound", player.AddComponent<AudioSource>()),
            ("gameOverSound", player.AddComponent<AudioSource>()), ("dashSound", player.AddComponent<AudioSource>()));

        var pauseButton = Make("PauseButton", canvas);
        pauseButton.AddComponent<Button>();
        pauseButton.AddComponent<Image>();
        Text("PauseText", pauseButton.transform, "Pause");
        var pauseMenu = pauseButton.AddComponent<PauseMenu>();
        pauseMenu.pausePanal = Make("PausePanel", canvas, active: false);
        pauseMenu.settingPanal = Make("SettingPanel", canvas, active: false);
        (pauseMenu.graphicsDropdown, pauseMenu.resolutionDropdown, var volume) = Settings(pauseMenu.settingPanal);
        pauseMenu.audioMixer = mixer;
        // The pause panel reuses Settings; its slider is private, so it goes through Set.
        Set(pauseMenu, ("volumeSlider", volume), ("GameOverOptionPanel", Make("GameOverOptionPanel", canvas)));
        // The text component is added before TimerCounter because TimerCounter's Awake runs inside
        // AddComponent here and looks the text up with GetComponent.
        Text("TimerText", canvas).gameObject.AddComponent<TimerCounter>();

        var globalVolume = Make("Global Volume");
        // The profile holds one Vignette, switched off at the start.
        globalVolume.AddComponent<Volume>().profile = new VolumeProfile { components = { new Vignette { active = false } } };
        globalVolume.AddComponent<PostProcessingEffects>();
        Make("GameManager").AddComponent<PauseController>();

        // prefabs: kept under an inactive root, so that only their clones run
        var prefabs = Make("Prefabs", active: false).transform;
        ObjectPooler Pooler(string name, string ground, float width)
        {
            // The prefab sits under the inactive root, so its GroundDestroyer is neither awoken
            // nor updated. A clone made without a parent lands at the scene root and is active,
            // since the prefab's own activeSelf is true.
            var prefab = Make(ground, prefabs);
            prefab.layer = GroundLayer;
            Box(prefab, width, 1);
            prefab.AddComponent<GroundDestroyer>();
            var pooler = Make(name, spawner.transform).AddComponent<ObjectPooler>();
            pooler.pooledObject = prefab;
            pooler.numberOfObject = 3;
            return pooler;
        }
        var doorPanel = Make("DoorPanel", prefabs);
        for (int i = 0; i < 3; i++)
        {
            // The three doors are numbered 0, 1 and 2, and each uses its own Image as
            // backgroundDoor.
            var door = Make("Door" + (i + 1), doorPanel.transform);
            door.AddComponent<Animator>();
            door.AddComponent<Button>();
            Set(door.AddComponent<Door>(), ("doorNumber", i), ("backgroundDoor", door.AddComponent<Image>()));
        }
        var powerUp = Make("PowerUp", prefabs);
        powerUp.AddComponent<SpriteRenderer>();
        Box(powerUp, 1, 1, true);
        // DoorPanel lies outside the PowerUp tree, so a clone of PowerUp that copies these fields
        // still points at this prefab DoorPanel under the inactive root. The AudioSources on
        // PowerUp itself map to the clone's own.
        Set(powerUp.AddComponent<PowerUp>(), ("doorPanal", doorPanel), ("powerUpSound", powerUp.AddComponent<AudioSource>()),
            ("gravitySound", powerUp.AddComponent<AudioSource>()), ("powerOverSound", powerUp.AddComponent<AudioSource>()),
            ("correctDoor", powerUp.AddComponent<AudioSource>()), ("wrongDoor", powerUp.AddComponent<AudioSource>()));

        var groundSpawer = spawner.AddComponent<GroundSpawer>();
        groundSpawer.groundPoint = groundPoint.transform;
        // There are two ground widths, 20 and 50, and each has its own pooler under the spawner.
        groundSpawer.groundPooler = new[] { Pooler("PoolerA", "GroundA", 20), Pooler("PoolerB", "GroundB", 50) };
        groundSpawer.powerUps = powerUp;
        (groundSpawer.minGap, groundSpawer.maxGap, groundSpawer.minY, groundSpawer.maxY) = (4, 8, -1, 2);
        groundSpawer.powerUpCollection = new List<GameObject>();
    }
}
