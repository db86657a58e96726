using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Missions window: every level of the current stage with its missions and the stars saved for it
/// at this difficulty
/// </summary>

[AddComponentMenu("2D Toolkit UI Extensions/Demo/Windows/tk2dUIExtDemoWindowMissions")]
public class tk2dUIExtDemoWindowMissions : tk2dUIExtNavigationElement {
	
	public List<tk2dTextMesh> entries;
	
	public override void OnNavigatedTo(Dictionary<string, object> args)
	{
		List<string> levels = GameDataManager.Instance.GetLevelsForStage(GameDirector.Instance.stageName.Split('_')[1].ToLower());
		for (int i = 0; i < entries.Count; i++) {
			entries[i].gameObject.SetActive(i < levels.Count);
			if (i >= levels.Count) continue;
			
			MissionSelectorData selector = GameDataManager.Instance.missionSelector[levels[i]];
			List<string> descriptions = new List<string>();
			foreach (string missionID in new string[] { selector.mission1, selector.mission2, selector.mission3, selector.mission4 }) {
				if (string.IsNullOrEmpty(missionID)) continue;
				MissionData mission = GameDataManager.Instance.missionData[missionID];
				// KILL descriptions hold the enemy total, as the mission bar shows them.
				descriptions.Add(mission.missionType == Mission_Type.KILL ? string.Format(mission.description, MissionManager.Instance.TotalEnemies(selector)) : mission.description);
			}
			LevelSaveObject saved = SavedData.Instance.loadLevel(levels[i] + GameDirector.GetStageNameSuffix());
			entries[i].text = levels[i] + ": " + string.Join("; ", descriptions.ToArray()) + " - stars " + (saved == null ? 0 : saved.stars);
			entries[i].Commit();
		}
	}
	
	public override void OnNavigatedFrom()
	{
	}
	
	public void OnBackClick()
	{
		GoBack();
	}
}
