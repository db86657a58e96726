using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Result window, shown when a level ends or after a death: the score and stars, with next, retry
/// and menu buttons
/// </summary>

[AddComponentMenu("2D Toolkit UI Extensions/Demo/Windows/tk2dUIExtDemoWindowCompleted")]
public class tk2dUIExtDemoWindowCompleted : tk2dUIExtNavigationElement {
	
	public tk2dTextMesh scoreText;
	public tk2dTextMesh starsText;
	
	public override void OnNavigatedTo(Dictionary<string, object> args)
	{
		scoreText.text = args["score"].ToString();
		scoreText.Commit();
		starsText.text = args["numStars"].ToString();
		starsText.Commit();
	}
	
	public override void OnNavigatedFrom()
	{
	}
	
	/// <summary>
	/// Only after a finished level (after a death the outro would show the hint again), and only to
	/// a level that the level window would open; the last level leads on to the next stage.
	/// </summary>
	public void OnNextClick()
	{
		string next = PersistantObj.Instance.nextLevelName;
		if (!Player.Instance.iDied && (string.IsNullOrEmpty(next) || tk2dUIExtDemoWindowLevels.IsUnlocked(next))) {
			GameDirector.Instance.StartCoroutine(GameDirector.Instance.NextLevel());
		}
	}
	
	public void OnRetryClick()
	{
		GameDirector.Instance.StartCoroutine(GameDirector.Instance.RestartLevel());
	}
	
	public void OnMenuClick()
	{
		PersistantObj.Instance.gotoMainMenu = true;
		GameDirector.Instance.StartCoroutine(GameDirector.Instance.chapterOutro(GameDirector.Instance.stageName, 0.1f, false));
	}
}
