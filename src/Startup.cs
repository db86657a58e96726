/*
 * Locks landscape orientation, caps the frame rate at 30 with vSync every second refresh, keeps
 * the screen awake, then loads Intro.
 */
using UnityEngine;

public class Startup : MonoBehaviour {
    void Awake() {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    // Use this for initialization
    void Start() {
        Application.targetFrameRate = 30;
        QualitySettings.vSyncCount = 2;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.LoadLevel("Intro");
    }
}
