/*
 * Shows the live score, star count and a progress bar measured against three star thresholds.
 * Setup must run first; until then every threshold is 0 and any score shows 3 stars. The first
 * time each threshold is reached, a sound plays and the lens flare fades.
 */
using UnityEngine;
using System.Collections;

public class ScoreBar : MonoBehaviour {

	public tk2dTextMesh scoreText;	
    public tk2dTextMesh starCount;
	public tk2dUIProgressBar progressBar;
	int totalScore;
	int starThreshold1;
	int starThreshold2;
	int starThreshold3;
	
	//GAME
	bool soundThreshold1;
	/// <summary>
	/// Each flag makes its threshold's sound and flare fire only once per instance.
	/// </summary>
	bool soundThreshold2;
	bool soundThreshold3;
	public LensFlare flare;
 	
	// Use this for initialization
	void Start () 
	{	
	}
	
	public void UpdateScore(int newScore)
	{
		scoreText.text = newScore.ToString();
		
        // Each star needs a score at or above its threshold, as the final scoring counts it.
        if(newScore >= starThreshold3)
        {
            starCount.text = 3+string.Empty;
            progressBar.Value = 1f;
			if(!soundThreshold3)
			{
				SoundManager.Instance.playSFX("sss");
				StartCoroutine(lensFlareFX());
				soundThreshold3 = true;
			}
        }
        else if(newScore >= starThreshold2)
        {
            starCount.text = 2 + string.Empty;
			// The bar fills from zero toward the next threshold. Example thresholds 100/200/300: a
			// score of 150 shows 1 star and a bar at 0.75.
			progressBar.Value = (float) newScore/(float) starThreshold3;
			if(!soundThreshold2)
			{
				SoundManager.Instance.playSFX("sss");
				StartCoroutine(lensFlareFX());
				soundThreshold2 = true;
			}
        }
        else if(newScore >= starThreshold1)
        {
            starCount.text = 1 +string.Empty;
			progressBar.Value = (float) newScore/(float) starThreshold2;
			if(!soundThreshold1)
			{
				SoundManager.Instance.playSFX("sss");	
				soundThreshold1 = true;
				StartCoroutine(lensFlareFX());
			}
        }
		else
		{
			progressBar.Value = (float) newScore/(float) starThreshold1;
		}
		scoreText.Commit();
        starCount.Commit();
	}
	
	public void Setup(string stageID)
	{
		starThreshold1 = GameDataManager.Instance.starData[stageID].star1;
		starThreshold2 = GameDataManager.Instance.starData[stageID].star2;
		// Throws if stageID has no entry in starData.
		starThreshold3 = GameDataManager.Instance.starData[stageID].star3;
	}
	
	IEnumerator lensFlareFX()
	{
		flare.gameObject.SetActive(true);
		flare.brightness = 0.5f;
		// Fades from 0.5 by 0.01 a frame, so about 50 frames, then hides the flare.
		while(flare.brightness > 0)
		{
			flare.brightness -= 0.01f;
			yield return new WaitForEndOfFrame();
		}
		flare.gameObject.SetActive(false);
	}
}
