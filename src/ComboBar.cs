/*
 * Drives a combo meter. Refill fills it and, after 3 seconds, drains it every frame with a warning
 * beep that speeds up, then cancels the score bonus at zero; Pause, Resume and Deplete stop or
 * restart that drain.
 */
using UnityEngine;
using System.Collections;

public class ComboBar : MonoBehaviour {    
	public tk2dUIProgressBar comboBar;
    
	public void Refill()
    {
		StopAllCoroutines();
		comboBar.Value = 1f;
        StartCoroutine(startLosingComboMeter(3f));
	}

	public void PauseComboDepletion()
    {
		StopAllCoroutines();
	}
	
	public void ResumeComboDepletion()
    {
        StartCoroutine(startLosingComboMeter(0f));
	}
    
	public void Deplete()
    {
		StopAllCoroutines();
		comboBar.Value = 0f;
	}	
    
	IEnumerator startLosingComboMeter(float delay)
    {
		yield return new WaitForSeconds(delay);
        StartCoroutine(depleteSound());
		while(comboBar.Value > 0f)
        {
            if(Time.timeScale >= 1f)
            {
                // At 0.011 per frame, a full bar empties in about 91 frames; nothing drains while
                // timeScale is below 1.
                comboBar.Value -= 0.011f;
            }
			yield return null;
		}
        ScoreManager.Instance.cancelBonus();
	}
    
    IEnumerator depleteSound()
    {
        float playInterval = 0.5f;
        while(comboBar.Value > 0f && playInterval > 0f)
        {
            SoundManager.Instance.playSFX("comboBeep");
            yield return new WaitForSeconds(playInterval);
            playInterval -= 0.05f;
        }
    }
}
