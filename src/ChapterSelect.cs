/*
 * If this object's name is an unlocked stage, starts that chapter's outro. Otherwise it shows a
 * tip for two seconds, and showingTextTip prevents overlapping tips.
 */
using UnityEngine;
using System.Collections;

public class ChapterSelect : MonoBehaviour {
	public GameObject textTip;
	 bool showingTextTip;
	void Start () {

	}

	void OnChapterSelect(){
		if(GameDirector.Instance.unlockedStages.Contains(name)){
			StartCoroutine(GameDirector.Instance.chapterOutro(name,0.1f, true));
		}else{
			if(!showingTextTip){
				StartCoroutine(startTextTip());
			}
		}
	}

	IEnumerator startTextTip(){
		showingTextTip = true;
		textTip.SetActive(true);
		yield return new WaitForSeconds(2f);
		textTip.SetActive(false);
		showingTextTip = false;
	}
}
