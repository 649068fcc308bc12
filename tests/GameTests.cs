/*
 * Plays the game end to end through the host, sending it key presses, waits and button clicks and
 * then checking objects by name. The tests share static state, including saved prefs, time scale,
 * 2D gravity, the quit flag and the pause flag, so parallel runs are turned off and the
 * constructor resets that state before each test. The helpers find objects and read their text or
 * components. Play steers the player over gaps with a simple look-ahead so a test can run until
 * some condition holds. ChooseDoor2 builds on Play to reach the door panel and pick the middle
 * door.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the host's scenes through its commands, as a player would: keys, waits and button clicks.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test and undoes
    /// what the last one left behind, such as a flipped gravity or a zero time scale.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Physics2D.gravity = new Vector2(0, -9.81f);
        Application.quitRequested = PauseMenu.isPaused = false;
        Host.Start();
    }

    /// <summary>
    /// Sends each command to the host in the given order, so a wait placed after a click sees that
    /// click's effects.
    /// </summary>
    static void Do(params string[] commands) => Array.ForEach(commands, Host.Do);
    static T Get<T>(string name) where T : Component => Host.Find(name).GetComponent<T>();
    /// <summary>
    /// Gives false when no object has the name, so a test can ask about objects that are gone
    /// without a null check.
    /// </summary>
    static bool Active(string name) => Host.Find(name)?.activeInHierarchy == true;
    static string Text(string name) => Get<TextMeshProUGUI>(name).text;
    static Transform Player => Host.Find("Player").transform;
    /// <summary>
    /// LoadScene only stores a pending index, so this value changes only after the host runs the
    /// pending load.
    /// </summary>
    static int Scene => SceneManager.GetActiveScene().buildIndex;

    /// <summary>
    /// Seeds the random generator before scene 1 builds, so ground and power-up placement repeat on
    /// every run. The seed decides which door outcome the later tests see: 3 grows the player, 21
    /// flips gravity and 1 is the wrong door.
    /// </summary>
    static void PlayGame(int seed)
    {
        UnityEngine.Random.InitState(seed);
        Host.Load(1);
    }

    // jumps at the end of each platform (and over power-ups, if asked) until the condition holds
    static void Play(Func<bool> until, bool jumpOverPowerUps = false)
    {
        // The 3000-frame cap makes an unreachable condition fail the assert below instead of
        // looping forever.
        for (int frame = 0; frame < 3000 && !until(); frame++)
        {
            // Looks 1.5 units ahead of the player. When no power-up exists, powerUp is 0.
            float ahead = Player.position.x + 1.5f, powerUp = Host.Find("PowerUp(Clone)")?.transform.position.x ?? 0;
            // The player counts as on ground when any active layer-8 root's collider spans the
            // look-ahead point. For example, a ground at x=10 with width 6 covers 7 to 13, so a
            // player at 6 (ahead 7.5) keeps running.
            bool onGround = SceneManager.GetActiveScene().GetRootGameObjects().Any(g => g.activeSelf && g.layer == 8
                && Math.Abs(g.transform.position.x - ahead) < g.GetComponent<BoxCollider2D>().size.x / 2);
            // The player jumps when there is no ground ahead, or, if asked, when a power-up lies 0
            // to 1.5 units past the look-ahead point. For example, with the player at 10 and a
            // power-up at 12.3, the gap is 0.8, so it jumps.
            Do(onGround && !(jumpOverPowerUps && powerUp - ahead is > 0 and < 1.5f) ? "wait 0.02" : "click Player.Jumping");
        }
        Assert.True(until());
    }

    static void ChooseDoor2(int seed)
    {
        PlayGame(seed);
        Play(() => Active("DoorPanel(Clone)"));
        // The 0.1 s wait lets the door panel become clickable, and the 2.5 s wait lets it close
        // before the assert.
        Do("wait 0.1", "click Door2.DoorChose", "wait 2.5");
        Assert.False(Active("DoorPanel(Clone)"));
    }

    [Fact]
    public void PlayFadesOutThenLoadsTheGame()
    {
        Do("click Canvas.Play");
        // An enabled Animator shows the fade has started. The scene changes only after 1.2 s.
        Assert.True(Get<Animator>("Canvas").enabled);
        Do("wait 1.2");
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void OptionPanelShowsTheSavedVolumeAndCloses()
    {
        // Saving a volume before opening the panel checks that the slider reads it back.
        PlayerPrefs.SetFloat("Volume", -7);
        Do("click Canvas.Option");
        Assert.Equal((true, false, false, false), (Active("OptionPanel"), Active("MainMenuPanel"), Active("BindPanel"), Active("BindPanelMobile")));
        Assert.Equal(-7, Get<Slider>("VolumeSlider").value);
        Do("click Canvas.Close");
        Assert.Equal((false, true, true, true), (Active("OptionPanel"), Active("MainMenuPanel"), Active("BindPanel"), Active("BindPanelMobile")));
    }

    [Fact]
    public void SettingsChangeVolumeQualityAndScreenFromTheMenuAndThePause()
    {
        foreach (var (scene, settings) in new[] { (0, "Canvas"), (1, "PauseButton") })
        {
            Host.Load(scene);
            // The scene index gives each pass its own values: the menu sets volume -20, quality 1,
            // resolution 0 and windowed; the pause sets -19, 2, 2 and fullscreen.
            Do($"click {settings}.SetVolume {scene - 20}", $"click {settings}.SetGraphic {scene + 1}", $"click {settings}.SetResolution {scene * 2}", $"click {settings}.SetFullscreen {scene == 1}");
            var mixer = scene == 0 ? Get<Mainmenu>("Canvas").audioMixer : Get<PauseMenu>("PauseButton").audioMixer;
            Assert.True(mixer.GetFloat("Volume", out var volume));
            Assert.Equal((scene - 20, scene - 20f), (volume, PlayerPrefs.GetFloat("Volume")));
            Assert.Equal((scene + 1, Screen.resolutions[scene * 2], scene == 1), (QualitySettings.GetQualityLevel(), Screen.currentResolution, Screen.fullScreen));
        }
        Host.Load(0);
        Do("click Canvas.Option");
        // Reopening the menu after the pause pass shows the values the pause saved, not the menu's
        // earlier ones.
        Assert.Equal((2, 2, 3), (Get<TMP_Dropdown>("GraphicsDropdown").value, Get<TMP_Dropdown>("ResolutionDropdown").value, Get<TMP_Dropdown>("ResolutionDropdown").options.Count));
        Assert.Equal(-19, Get<Slider>("VolumeSlider").value);
    }

    [Fact]
    public void QuitEndsTheHostFromTheMenuAndThePause()
    {
        Do("click Canvas.Quit");
        Assert.True(Application.quitRequested);
        // Clearing the flag ensures the next assert proves that the pause menu's Quit sets it
        // again.
        Application.quitRequested = false;
        Host.Load(1);
        Do("click PauseButton.Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void PlayerRunsAndScoresAndTheCameraFollows()
    {
        PlayGame(1);
        // The camera's offset from the player, which should stay the same while running.
        float behind = Host.Find("Main Camera").transform.position.x - Player.position.x;
        Do("wait 2");
        // Two seconds of running at about 10 units per second puts the player between 18 and 22.
        Assert.InRange(Player.position.x, 18, 22);
        Assert.Equal(((int)Player.position.x).ToString(), Text("ScoreText"));
        Assert.Equal(Player.position.x + behind, Host.Find("Main Camera").transform.position.x, 3);
        // the difficulty goes up once at 500, however many frames the score stays there
        Player.position = new Vector3(499.5f, 0.5f, 0);
        // The start ground moves under the teleported player so it does not fall.
        Host.Find("StartGround").transform.position = new Vector3(499.5f, -0.5f, 0);
        Do("wait 0.5");
        Assert.Equal(10.05f, Get<Rigidbody2D>("Player").velocity.x, 3);
    }

    [Fact]
    public void JumpsOnlyFromTheGround()
    {
        PlayGame(1);
        Do("wait 0.5");
        Assert.True(Get<Button>("JumpButton").interactable);
        Do("press Space");
        // A Space press while grounded launches the player above 9 units per second.
        Assert.True(Get<Rigidbody2D>("Player").velocity.y > 9);
        Assert.False(Get<Button>("JumpButton").interactable);
        Do("wait 0.5", "click Player.Jumping");
        // Half a second into the jump, the player is in the air, so the click must not relaunch
        // it.
        Assert.InRange(Get<Rigidbody2D>("Player").velocity.y, 0, 7);
    }

    [Fact]
    public void DashTrailsWithoutGravityThenCoolsDown()
    {
        PlayGame(1);
        (bool, float, bool) Dash() => (Get<TrailRenderer>("Player").emitting, Get<Rigidbody2D>("Player").gravityScale, Get<Button>("DashButton").interactable);
        Do("wait 0.5", "press LeftShift");
        Assert.Equal((true, 0f, false), Dash());
        Do("wait 0.5");
        Assert.Equal((false, 1f, false), Dash());
        Do("wait 1");
        Assert.Equal((false, 1f, true), Dash());
    }

    [Fact]
    public void HoldingSPullsDown()
    {
        PlayGame(1);
        Do("hold S", "wait 0.1");
        Assert.Equal(5, Get<Rigidbody2D>("Player").gravityScale);
        Do("release S", "wait 0.1");
        Assert.Equal(1, Get<Rigidbody2D>("Player").gravityScale);
    }

    [Fact]
    public void GroundIsPooledAheadAndReusedBehind()
    {
        PlayGame(1);
        Play(() => Player.position.x > 200);
        var clones = SceneManager.GetActiveScene().GetRootGameObjects().Where(g => g.name is "GroundA(Clone)" or "GroundB(Clone)").ToList();
        // Six ground clones exist at x 200, so the objects are reused rather than made anew for
        // each platform.
        Assert.Equal(6, clones.Count);
        Assert.Contains(clones, g => g.activeSelf && g.transform.position.x > Player.position.x);
        // No active ground is left behind the DestroyPoint.
        Assert.All(clones.Where(g => g.activeSelf), g => Assert.True(g.transform.position.x >= Host.Find("DestroyPoint").transform.position.x));
        Assert.True(clones.Select(g => g.transform.position.y).Distinct().Count() > 1);
    }

    [Fact]
    public void PoolGrowsWhenEveryGroundIsInUse()
    {
        PlayGame(1);
        var taken = new List<GameObject>();
        // Taking four objects and activating each one keeps them all in use, so four distinct
        // objects show that the pool adds new ones instead of handing one out twice.
        for (int i = 0; i < 4; i++)
        {
            taken.Add(Get<ObjectPooler>("PoolerA").GetPooledGameobject());
            taken[i].SetActive(true);
        }
        Assert.Equal(4, taken.Distinct().Count());
    }

    [Fact]
    public void ReachingAPowerUpShowsTheDoorsAndStopsThePlayer()
    {
        PlayGame(1);
        Play(() => Active("DoorPanel(Clone)"));
        float x = Player.position.x;
        Do("wait 0.1");
        // The colour is sampled early and compared a second later to show the door image changes.
        var colour = Get<Image>("Door2").color;
        Do("wait 1");
        Assert.True(Active("Door1") && Active("Door3"));
        Assert.NotEqual(colour, Get<Image>("Door2").color);
        // The player has not moved since the door panel appeared.
        Assert.Equal(x, Player.position.x, 3);
    }

    [Fact]
    public void RightDoorGrowsThePlayerForTenSecondsWithATimer()
    {
        ChooseDoor2(3);
        Assert.True(Active("PowerUpEffect"));
        Assert.Equal((3f, "10"), (Player.localScale.x, Text("TimerText")));
        // Eleven seconds is past the ten-second power, so the scale returns to 1 and the timer
        // text hides.
        Do("wait 11");
        Assert.Equal((1f, false, false), (Player.localScale.x, Get<TextMeshProUGUI>("TimerText").enabled, Active("PowerUp(Clone)")));
    }

    [Fact]
    public void GravityDoorTurnsGravityAndTheVignetteOnForTenSeconds()
    {
        ChooseDoor2(21);
        Assert.Equal((9.81f, true, "Vignette on"), (Physics2D.gravity.y, Get<Animator>("Player").GetBool("gravity"), Get<Volume>("Global Volume").profile.ToString()));
        Do("wait 10");
        Assert.Equal((-9.81f, false, "Vignette off"), (Physics2D.gravity.y, Get<Animator>("Player").GetBool("gravity"), Get<Volume>("Global Volume").profile.ToString()));
    }

    [Fact]
    public void GravityIsRestoredWhenTheSceneEndsDuringTheGravityPower()
    {
        ChooseDoor2(21);
        // Leaving the scene while gravity is flipped must still put gravity back to normal.
        Do("press Escape", "click PauseButton.MainMenu");
        Assert.Equal(-9.81f, Physics2D.gravity.y);
    }

    [Fact]
    public void WrongDoorGivesNoPowerAndThePlayerRunsOn()
    {
        ChooseDoor2(1);
        Assert.Equal((false, 1f), (Active("PowerUpEffect"), Player.localScale.x));
        Assert.True(Host.Find("PowerUp(Clone)").GetComponents<AudioSource>()[4].isPlaying); // its wrongDoor
        float x = Player.position.x;
        Do("wait 0.5");
        Assert.True(Player.position.x > x + 4);
    }

    [Fact]
    public void MissedPowerUpGoesAndANewOneCanSpawn()
    {
        PlayGame(2);
        GameObject seen = null;
        // The first power-up seen is kept, and the condition holds once that one has gone from the
        // scene.
        Play(() => (seen ??= Host.Find("PowerUp(Clone)")) != null && Host.Find("PowerUp(Clone)") == null, jumpOverPowerUps: true);
        // The missed power-up was left more than 20 units behind before it went.
        Assert.True(Player.position.x - seen.transform.position.x > 20);
        Assert.Empty(Get<GroundSpawer>("GroundSpawner").powerUpCollection);
        Play(() => Active("PowerUp(Clone)"), jumpOverPowerUps: true);
    }

    [Fact]
    public void FallingIntoTheDeathZoneEndsTheGameAndSavesTheHighScore()
    {
        PlayGame(1);
        // With seed 1 and no jumps, the player falls into the death zone within 6 s, and 2 more
        // seconds show it stopped.
        Do("wait 6");
        float x = Player.position.x;
        Do("wait 2");
        int score = PlayerMovment.score;
        Assert.True(PlayerMovment.isGameOver && Player.position.x == x);
        Assert.Equal((" Score:" + score, "HighScore: " + score, score), (Text("LastScoreText"), Text("HighScoreText"), PlayerPrefs.GetInt("HighScore")));
        Assert.True(Active("GameOver") && Active("HighScoreParticle") && Active("GameOverOptionPanel"));
        Assert.False(Get<AudioSource>("Main Camera").isPlaying || Get<Image>("PauseButton").enabled);
    }

    [Fact]
    public void RestartAfterGameOverPlaysAnewAndKeepsAnUnbeatenHighScore()
    {
        // A high score set above what 6 s can reach must stay and must not show the particle.
        PlayerPrefs.SetInt("HighScore", 1000);
        PlayGame(1);
        Do("wait 6");
        Assert.Equal((true, "HighScore: 1000", false), (PlayerMovment.isGameOver, Text("HighScoreText"), Active("HighScoreParticle")));
        Do("click Main Camera.Restart", "wait 0.1");
        Assert.True(Player.position.x < 2 && !PlayerMovment.isGameOver && !Active("GameOver"));
        Assert.Equal((1f, 1000), (Time.timeScale, PlayerPrefs.GetInt("HighScore")));
    }

    [Fact]
    public void EscapePausesAndASecondEscapeResumes()
    {
        PlayGame(1);
        Do("wait 0.5", "press Escape");
        float x = Player.position.x;
        Do("wait 1");
        Assert.Equal((true, 0f, false, x), (Active("PausePanel"), Time.timeScale, Get<AudioSource>("Main Camera").isPlaying, Player.position.x));
        Do("press Escape");
        Assert.Equal((false, 1f, true), (Active("PausePanel"), Time.timeScale, Get<AudioSource>("Main Camera").isPlaying));
    }

    [Fact]
    public void PauseSettingsShowTheSavedVolumeThenGoBack()
    {
        PlayerPrefs.SetFloat("Volume", -12);
        PlayGame(1);
        Do("click PauseButton.Pause", "click PauseButton.Setting");
        Assert.Equal((true, false, -12f), (Active("SettingPanel"), Active("PausePanel"), Get<Slider>("VolumeSlider").value));
        Do("click PauseButton.Close");
        Assert.Equal((false, true), (Active("SettingPanel"), Active("PausePanel")));
    }

    [Fact]
    public void MainMenuFromThePauseLoadsTheMenuThatPlaysAgain()
    {
        PlayGame(1);
        Do("press Escape", "click PauseButton.MainMenu");
        Assert.Equal(0, Scene);
        Do("click Canvas.Play", "wait 1.2");
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void EscapeTogglesTheGameStateAndRaisesEachChangeOnce()
    {
        PlayGame(1);
        // Setting Playing first means the first Escape reports Paused.
        GameStateManager.Instance.SetState(GameState.Playing);
        var states = new List<GameState>();
        GameStateManager.GameStateChangeHandler record = states.Add;
        GameStateManager.Instance.OnGameStateChanged += record;
        Do("press Escape", "press Escape");
        // Setting Playing when the state is already Playing adds nothing, so the list holds
        // exactly one entry for each Escape.
        GameStateManager.Instance.SetState(GameState.Playing);
        GameStateManager.Instance.OnGameStateChanged -= record;
        Assert.Equal(new[] { GameState.Paused, GameState.Playing }, states);
    }
}
