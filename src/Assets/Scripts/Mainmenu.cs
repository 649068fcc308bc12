/*
 * Runs the title screen. It swaps between the main panel and the options panel, starts the game
 * through a one-second animated transition, and applies volume, quality, fullscreen and resolution
 * choices. Start restores the saved volume from PlayerPrefs and fills the resolution dropdown from
 * Screen.resolutions in the same order as the cached array, so SetResolution can use the
 * dropdown's value as an index into that array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Audio;
using UnityEngine.UI;

public class Mainmenu : MonoBehaviour{
    
    [SerializeField]
    private GameObject optionPanel;
    [SerializeField]
    private GameObject mainMenuPanel;
    [SerializeField]
    private GameObject bindPanel;
    [SerializeField]
    private GameObject bindPanelMobile;
    [SerializeField]
    private TMP_Dropdown graphicsDropdown;
    [SerializeField]
    private Animator animator;
    public AudioMixer audioMixer;
    private Resolution[] resolutions;
    public TMP_Dropdown resolutionDropdown;
    [SerializeField]
    private Slider volumeSlider;

    private void Awake()
    {
        // Cached in Awake, so it is ready before Start runs and before any button can call Play.
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        graphicsDropdown.value = QualitySettings.GetQualityLevel();
        // PlayerPrefs.GetFloat returns 0 when the key was never saved, so on a first run the mixer
        // starts at 0.
        audioMixer.SetFloat("Volume", PlayerPrefs.GetFloat("Volume"));
        graphicsDropdown.SetValueWithoutNotify(QualitySettings.GetQualityLevel());
        mainMenuPanel.SetActive(true);
        optionPanel.SetActive(false);

        // getting the resiolution
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();

        List<string> options = new List<string>();

        int currentResolutionIndex = 0;
        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width + " x " + resolutions[i].height;
            options.Add(option);

            // When several entries share the current width and height, for example the same size
            // at two refresh rates, the later index wins. With no match, the dropdown stays on
            // entry 0.
            if (resolutions[i].width == Screen.currentResolution.width && resolutions[i].height == Screen.currentResolution.height)
            {
                currentResolutionIndex = i;
            }
        }

        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();
        
    }

    public void Play()
    {
        StartCoroutine(Transition());
    }

    IEnumerator Transition()
    {
        // The animator stays off until Play enables it, so the transition animation runs only
        // then. The one-second wait lets it play before scene 1 replaces this one.
        animator.enabled = true;
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene(1);
    }

    public void Option()
    {
        volumeSlider.value = PlayerPrefs.GetFloat("Volume");
        optionPanel.SetActive(true);
        mainMenuPanel.SetActive(false);
        // The bind panels are hidden while options are open and shown again by Close.
        bindPanel.SetActive(false);
        bindPanelMobile.SetActive(false);
    }

    public void Close()
    {
        optionPanel.SetActive(false);
        mainMenuPanel.SetActive(true);
        bindPanel.SetActive(true);
        bindPanelMobile.SetActive(true);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void SetVolume(float volume)
    {
        PlayerPrefs.SetFloat("Volume", volume);
        audioMixer.SetFloat("Volume", volume);
    }

    public void SetGraphic(int graphicIndex)
    {
        QualitySettings.SetQualityLevel(graphicIndex);
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }

    public void SetResolution(int resolutionIndex)
    {

        Resolution resolution = resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }
}
