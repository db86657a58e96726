/*
 * On yes, erases all PlayerPrefs data and runs the GameDirector chapter outro for the tutorial
 * stage; on no, calls GoBack.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResetDialog : tk2dUIExtNavigationElement {

	public tk2dSprite fader;

	#region implemented abstract members of tk2dUIExtNavigationElement

	public override void OnNavigatedTo (Dictionary<string, object> args)
	{
		// Sets the fader to white at 40% opacity each time this dialog is navigated to.
		Color c = new Color(1f, 1f, 1f, 0.4f);
		fader.color = c;
	}
	
	public override void OnNavigatedFrom ()
	{

	}

	#endregion

	public void OnYesClick()
	{
		PlayerPrefs.DeleteAll();     // WARNING delete progress
		StartCoroutine( GameDirector.Instance.chapterOutro("0_Tutorial_Stage", 0.1f, false) );  // reloads the scene
	}

	public void OnNoClick()
	{
		GoBack();
	}
}
