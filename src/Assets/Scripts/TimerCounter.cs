/*
 * Counts down in whole seconds through the static Instance: ResetTimer sets timer to duration, and
 * each Update subtracts the frame time, shows the truncated value plus one (9.99 shows 10) and
 * hides the text at zero or below.
 */
using TMPro;
using UnityEngine;

public class TimerCounter : MonoBehaviour
{
    public static TimerCounter Instance;
    public float duration = 10f;
    private float timer;
    private TextMeshProUGUI timerText;

    private void Awake()
    {
        Instance = this;
        timerText = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (timer > 0){
            timer -= Time.deltaTime;
            timerText.text = ((int)timer + 1).ToString();
        }
        timerText.enabled = timer > 0;
    }

    // counts down a power's duration
    public void ResetTimer()
    {
        timer = duration;
    }
}
