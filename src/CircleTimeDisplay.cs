/*
 * Shows a countdown to the next storm on two optional text labels and tints a background image by
 * whether the storm is waiting or active. Other code pushes the target time and the waiting flag
 * in through the setters, and Update redraws from them every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using TMPro;

public class CircleTimeDisplay : MonoBehaviour
{
    public TMP_Text circleTimerGameplayText;
    public TMP_Text circleTimerSpectatorText;
    public Image backgroundColor;
    float nextCircleTime;
    bool waiting;
    public Color waitingColor;
    public Color activeColor;

    // Start is called before the first frame update
    void Start()
    {
        // -1 means no target time has been set, so Update keeps the labels unchanged until
        // SetNextStormTime is called.
        nextCircleTime = -1;
        waiting = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (waiting) {
            backgroundColor.color = waitingColor;
        } else {
            backgroundColor.color = activeColor;
        }
        if (nextCircleTime != -1) {
            // When not connected the clock counts as 0, so the remaining time equals the stored
            // target time.
            float time = 0;
            if (PhotonNetwork.IsConnected) {
                time = (float)PhotonNetwork.Time;
            }
            float timeRemaining = nextCircleTime - time;
            if (timeRemaining < 0) {
                timeRemaining = 0;
            }
            // Example: 125.7 seconds left gives Floor(2.095) = 2 minutes and Floor(5.7) = 5
            // seconds, shown as "2:05".
            string minutes = Mathf.Floor(timeRemaining / 60).ToString("0");
            string seconds = Mathf.Floor(timeRemaining % 60).ToString("00");
            string displayTime =  minutes + ":" + seconds;
            if (circleTimerGameplayText) {
                circleTimerGameplayText.SetText(displayTime);
            }
            if (circleTimerSpectatorText) {
                circleTimerSpectatorText.SetText(displayTime);
            }
        }
    }

    public void SetNextStormTime(float nextStormTime) {
        this.nextCircleTime = nextStormTime;
    }

    public void SetStormWaiting(bool _waiting) {
        this.waiting = _waiting;
    }
}
