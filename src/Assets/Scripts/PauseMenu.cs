/*
 * Drives the in-game pause and settings panels. Escape or the pause button calls Pause, which
 * hides the pause button, shows the pause panel and freezes time through Time.timeScale = 0;
 * Unpause reverses this and raises Actions.OnUnpause. The static isPaused flag is read by player
 * movement to ignore input while paused. The static PlayerMovment.isGameOver flag replaces the
 * pause controls with the game-over panel. Volume is written to the mixer, to
 * CameraMovement._PlayerVolume and to PlayerPrefs together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using TMPro;

public class PauseMenu : MonoBehaviour
{
    public GameObject pausePanal;
    public GameObject settingPanal;
    public static bool isPaused;
    public AudioMixer audioMixer;
    private Resolution[] resolutions;
    public TMP_Dropdown resolutionDropdown;
    public TMP_Dropdown graphicsDropdown;
    private Button pauseButton;
    private bool isSetting;
    [SerializeField]
    private GameObject GameOverOptionPanel;
    [SerializeField]
    private Slider volumeSlider;

    private Image pauseImage;
    private TextMeshProUGUI pauseText;

    private void Awake()
    {
        pauseButton = GetComponent<Button>();
        pauseImage = pauseButton.gameObject.GetComponent<Image>();
        // The button, its image and its label all belong to the pause button on this object, and
        // Pause, Unpause and the game-over check switch them together.
        pauseText = pauseButton.gameObject.GetComponentInChildren<TextMeshProUGUI>();
    }

    // Start is called before the first frame update
    private void Start()
    {

        graphicsDropdown.value = QualitySettings.GetQualityLevel();
        GameOverOptionPanel.SetActive(false);
        // The mixer starts from CameraMovement._PlayerVolume rather than from PlayerPrefs;
        // SetVolume keeps both in step.
        audioMixer.SetFloat("Volume", CameraMovement._PlayerVolume);
        graphicsDropdown.SetValueWithoutNotify(QualitySettings.GetQualityLevel());

        // getting the resiolution
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();

        List<string> options = new List<string>();

        int currentResolutionIndex = 0;
        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width + " x " + resolutions[i].height;
            options.Add(option);

            if (resolutions[i].width == Screen.currentResolution.width && resolutions[i].height == Screen.currentResolution.height)
            {
                currentResolutionIndex = i;
            }
        }
        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)){
            
            // Moving the pause panel to the last sibling draws it above the other children of its
            // parent.
            pausePanal.transform.SetAsLastSibling();

            // Once the game is over, Escape falls through to Unpause unless the settings panel is
            // open. While settings are open and the game is paused, Escape does nothing, so Close
            // must be used first.
            if (!isPaused && !PlayerMovment.isGameOver){
                Pause();
            }
            else if (!isSetting){
                Unpause();
            }
        }
        
        // Checked every frame, so the pause controls stay hidden and the game-over options stay
        // shown for as long as isGameOver is set.
        if (PlayerMovment.isGameOver){
            pauseButton.enabled = false;
            pauseImage.enabled = false;
            pauseText.enabled = false;
            GameOverOptionPanel.SetActive(true);
        }
    }

    public void Pause()
    {
        pauseButton.enabled = false;
        pauseImage.enabled = false;
        pauseText.enabled = false;
        pausePanal.SetActive(true);
        isPaused = true;
        Time.timeScale = 0f;
    }

    public void Unpause()
    {
        pauseButton.enabled = true;
        pauseImage.enabled = true;
        pauseText.enabled = true;
        pausePanal.SetActive(false);
        isPaused = false;
        // Player movement answers this event by restoring its gravity scale to 1.
        Actions.OnUnpause();
        Time.timeScale = 1f;
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void Close()
    {
        settingPanal.SetActive(false);
        pausePanal.SetActive(true);
        isSetting = false;
    }

    public void Setting()
    {
        volumeSlider.value = PlayerPrefs.GetFloat("Volume");
        settingPanal.transform.SetAsLastSibling();
        isSetting = true;
        settingPanal.SetActive(true);
        pausePanal.SetActive(false);
    }

    public void SetVolume(float volume)
    {
        audioMixer.SetFloat("Volume", volume);
        CameraMovement._PlayerVolume = volume;
        PlayerPrefs.SetFloat("Volume", volume);
    }

    public void SetGraphic(int graphicIndex)
    {
        QualitySettings.SetQualityLevel(graphicIndex);
    }

    public void SetResolution(int resolutionIndex)
    {
        Resolution resolution = resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }

    public void MainMenu()
    {
        SceneManager.LoadScene(0);
        // Time.timeScale and the static isPaused both outlive the scene load, so they are reset
        // here; otherwise the menu and the next run would start frozen or paused.
        Time.timeScale = 1f;
        isPaused = false;
    }
}
