/*
 * Picks background sprite 0 to 3 at random on Start, since integer Random.Range excludes 4.
 */
using UnityEngine;

public class BGDirector : MonoBehaviour
{

    public tk2dTiledSprite BG;

    // Use this for initialization
    void Start()
    {
        createBackground();
    }

    void createBackground()
    {
        int bgNumToUse = Random.Range(0, 4);

        BG.SetSprite(bgNumToUse);
    }
}
