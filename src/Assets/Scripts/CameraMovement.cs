/*
 * Moves the camera sideways with the player by adding the player's per-frame change in x, while
 * its own y and z stay fixed. It also pauses and resumes its AudioSource to follow the pause menu,
 * and stops it when the game-over action fires.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraMovement : MonoBehaviour
{
    [SerializeField]
    private GameObject Player;

    private new Camera camera;
    private AudioSource audioSource;
    private Vector3 lastPosition;
    public static float _PlayerVolume;

    private Color cameraBackColor;

    private void OnEnable()
    {
        Actions.OnGameOver += GameOverMusic;
        // This runs on every enable and stores the volume in a static field. If the key was never
        // saved, GetFloat returns 0.
        _PlayerVolume = PlayerPrefs.GetFloat("Volume");
    }

    private void Awake()
    {
        camera = GetComponent<Camera>();
    }

    private void OnDisable()
    {
        Actions.OnGameOver -= GameOverMusic;
    }

    // Start is called before the first frame update
    private void Start()
    {
        cameraBackColor = camera.backgroundColor;
        audioSource = GetComponent<AudioSource>();
        lastPosition = Player.transform.position;
    }

    private void GameOverMusic()
    {
        audioSource.Stop();
    }

    // Update is called once per frame
    private void Update()
    {
        if (PauseMenu.isPaused)
        {
            audioSource.Pause();
        }
        else
        {
            audioSource.UnPause();
        }
        // Example: the player moves from x 3.0 to 3.4, so the camera also shifts by 0.4 and keeps
        // its horizontal offset from the player.
        float delta = Player.transform.position.x - lastPosition.x;
        transform.position = new Vector3(transform.position.x + delta, transform.position.y, transform.position.z);
        lastPosition = Player.transform.position;
    }

    public void Restart()
    {
        // Reloads build index 1 and sets the time scale back to normal speed, in case it had been
        // changed before the restart.
        SceneManager.LoadScene(1);
        Time.timeScale = 1;
    }

    public void Gravity()
    {
    }

    private void ResetColor()
    {
    }
}
