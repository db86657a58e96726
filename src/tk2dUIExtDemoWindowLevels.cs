using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level window: shows a page of the current stage's levels with their saved stars, and starts the
/// level the player taps when it is unlocked
/// </summary>

[AddComponentMenu("2D Toolkit UI Extensions/Demo/Windows/tk2dUIExtDemoWindowLevels")]
public class tk2dUIExtDemoWindowLevels : tk2dUIExtNavigationElement {
	
	public const string NavigationArgKeyPage = "page";
	
	public List<tk2dTextMesh> levelTexts;
	public List<tk2dTextMesh> starTexts;
	
	private List<string> levels = new List<string>();
	private int page;
	
	public override void OnNavigatedTo(Dictionary<string, object> args)
	{
		if (args != null && args.ContainsKey(NavigationArgKeyPage)) {
			page = (int)args[NavigationArgKeyPage];
		}
		// The stage key is the stage name's second part in lower case, as chapterOutro derives it.
		levels = GameDataManager.Instance.GetLevelsForStage(GameDirector.Instance.stageName.Split('_')[1].ToLower());
		ShowPage();
	}
	
	public override void OnNavigatedFrom()
	{
	}
	
	void ShowPage()
	{
		for (int i = 0; i < levelTexts.Count; i++) {
			int index = page * levelTexts.Count + i;
			levelTexts[i].gameObject.SetActive(index < levels.Count);
			if (index >= levels.Count) continue;
			
			LevelSaveObject saved = SavedData.Instance.loadLevel(levels[index] + GameDirector.GetStageNameSuffix());
			levelTexts[i].text = levels[index] + (IsUnlocked(levels[index]) ? string.Empty : " (locked)");
			levelTexts[i].Commit();
			starTexts[i].text = (saved == null ? 0 : saved.stars).ToString();
			starTexts[i].Commit();
		}
	}
	
	/// <summary>
	/// A level is open when its row says so, or when the level before it has a saved record at this
	/// difficulty.
	/// </summary>
	public static bool IsUnlocked(string levelID)
	{
		string previous;
		if (GameDataManager.Instance.missionSelector[levelID].unlocked) return true;
		return PersistantObj.Instance.previousLevels.TryGetValue(levelID, out previous) && previous != null
			&& SavedData.Instance.loadLevel(previous + GameDirector.GetStageNameSuffix()) != null;
	}
	
	/// <summary>
	/// Slots are numbered from 1 on each page. A locked level or an empty slot does nothing.
	/// </summary>
	public void OnLevelClick(int slot)
	{
		int index = page * levelTexts.Count + slot - 1;
		if (index < 0 || index >= levels.Count || !IsUnlocked(levels[index])) return;
		
		string levelID = levels[index];
		PersistantObj.Instance.levelName = levelID;
		PersistantObj.Instance.nextLevelName = PersistantObj.Instance.nextLevels[levelID];
		GameDirector.Instance.mainMenu.StartGame(levelID);
	}
	
	public void OnNextPageClick()
	{
		if ((page + 1) * levelTexts.Count < levels.Count) {
			page++;
			ShowPage();
		}
	}
	
	public void OnPreviousPageClick()
	{
		if (page > 0) {
			page--;
			ShowPage();
		}
	}
	
	public void OnBackClick()
	{
		GoBack();
	}
}
