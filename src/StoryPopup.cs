/*
 * Shows one dialogue entry with the speaker's name, text and icon. When the popup is created, all
 * child sprites and text meshes fade from transparent to opaque. Setup fills in each new entry and
 * repeats the fade only when the speaker icon changes.
 */
using UnityEngine;
using System.Collections;

public class StoryPopup : MonoBehaviour {
    private StoryData sData;
    public tk2dTextMesh nameText;
    public tk2dTextMesh dialogText;
    public tk2dSprite icon;

    // Use this for initialization
    void Start() {
        StartCoroutine(fadeIn());
        StartCoroutine(fadeText(0, 0.1f));
    }

    private IEnumerator fadeIn() {
        tk2dSprite[] renderers = gameObject.GetComponentsInChildren<tk2dSprite>();
        float alpha = 0;
        // Alpha rises by 0.1 per frame, about ten frames in all. The final pass sets it to exactly
        // 1 in case the float steps stop short, and every child's color is set to white, replacing
        // any tint.
        while (alpha < 1) {
            foreach (tk2dSprite renderer in renderers) {
                renderer.color = new Color(1, 1, 1, alpha);
            }

            alpha += .1f;

            yield return new WaitForEndOfFrame();
        }
        foreach (tk2dSprite renderer in renderers) {
            renderer.color = new Color(1, 1, 1, 1);
        }
    }

    private IEnumerator fadeText(float starting, float interpolator) {
        tk2dTextMesh[] renderers = gameObject.GetComponentsInChildren<tk2dTextMesh>();
        float alpha = starting;
        while (alpha < 1) {
            foreach (tk2dTextMesh renderer in renderers) {
                renderer.color = new Color(1, 1, 1, alpha);
            }

            alpha += interpolator;

            yield return new WaitForEndOfFrame();
        }
        foreach (tk2dTextMesh renderer in renderers) {
            renderer.color = new Color(1, 1, 1, 1);
        }
    }

    public void Setup(StoryData data) {

        gameObject.transform.localPosition = new Vector3(0, 0.7f, 0);

        // The first Setup skips this because Start already fades the popup in; later calls fade
        // only when the speaker changes.
        if (sData != null && sData.speakerIcon != data.speakerIcon) {
            StartCoroutine(fadeIn());
            StartCoroutine(fadeText(0, 0.1f));
        }
        sData = data;
        nameText.text = sData.displayName;
        dialogText.text = sData.dialog;

        icon.SetSprite(sData.speakerIcon);
        // tk2d text meshes show new text only after Commit.
        updateText();
    }

    private void updateText() {
        nameText.Commit();
        dialogText.Commit();
    }
}
