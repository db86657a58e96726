using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pause window, opened by the back button or when the app is paused during play: resume, restart
/// or back to the stage menu
/// </summary>

[AddComponentMenu("2D Toolkit UI Extensions/Demo/Windows/tk2dUIExtDemoWindowPaused")]
public class tk2dUIExtDemoWindowPaused : tk2dUIExtNavigationElement {
	
	public override void OnNavigatedTo(Dictionary<string, object> args)
	{
	}
	
	public override void OnNavigatedFrom()
	{
	}
	
	public void OnResumeClick()
	{
		Player.Instance.OnResumeGame();
		tk2dUIExtNavigationManager.Instance.Navigate("WindowGame", null, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);
	}
	
	public void OnRestartClick()
	{
		GameDirector.Instance.StartCoroutine(GameDirector.Instance.RestartLevel());
	}
	
	public void OnMenuClick()
	{
		PersistantObj.Instance.gotoMainMenu = true;
		GameDirector.Instance.StartCoroutine(GameDirector.Instance.chapterOutro(GameDirector.Instance.stageName, 0.1f, false));
	}
}
