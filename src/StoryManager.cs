/*
 * Shows dialogue sequences taken from GameDataManager.storyData. TriggerStoryEvent sets
 * inStoryMode, which the gameplay input code checks, and after two seconds a StoryPopup shows each
 * StoryData entry in turn. An entry advances when moveNextDialog runs. That call comes from
 * TouchController.Touched when a TouchController object exists, and otherwise from a mouse or
 * single-touch release polled in Update. At the end the popup is destroyed and both flags are
 * cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryManager : MonoBehaviour {
    public static StoryManager Instance { get; private set; }

    public bool inStoryMode;
    private bool continueStory;
    private bool isTouchController;

    void Awake() {
        Instance = this;
    }

    void StartStorySequence(string id) {
        StartCoroutine(_StartStorySequence(id));
    }

    private IEnumerator _StartStorySequence(string id) {
        yield return new WaitForSeconds(2f);
        List<StoryData> sData = GameDataManager.Instance.storyData[id];

        GameObject entryPopup = Instantiate(Resources.Load("UI/StoryPopup", typeof(GameObject))) as GameObject;

        StoryPopup entry = entryPopup.GetComponent<StoryPopup>();

        foreach (StoryData s in sData) {
            // Reset for each entry, so a release that happens before the entry appears, including
            // during the two-second wait, does not skip it.
            continueStory = false;
            entry.Setup(s);
            // Subscribed again for each entry because moveNextDialog clears the whole event.
            TouchController.Touched += moveNextDialog;
            while (!continueStory) {
                yield return null;
            }
        }

        Destroy(entryPopup);
        inStoryMode = false;
        isTouchController = false;
    }

    private void moveNextDialog() {
        continueStory = true;
        TouchController.Touched = null;
    }

    public void TriggerStoryEvent(string storyID) {

        // Chooses which input path advances dialogue; the flag stays set until the sequence ends.
        if (GameObject.Find("TouchController") != null) {
            isTouchController = true;
        }

        //Search Dictionary if StoryID == key, trigger dictionary value
        foreach (string key in GameDataManager.Instance.storyData.Keys) {
            // Story IDs are dictionary keys, so at most one sequence starts per call.
            if (key == storyID) {
                //Stop updating progress and gameplay input if in StoryMode
                inStoryMode = true;
                StartStorySequence(key);
            }
        }
    }

    // Update is called once per frame
    void Update() {

        if (isTouchController) {
            return;
        }
        //If not touch controller layout, use mouse or single touch input for story dialog advancement
        if (Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
            moveNextDialog();
        }
    }

    void OnDestroy() {
        Instance = null;
    }
}
