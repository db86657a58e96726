using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Upgrade store window: every star earned is a point to spend on one level of health, sword, gun
/// or special attacks, up to level 5 each
/// </summary>

[AddComponentMenu("2D Toolkit UI Extensions/Demo/Windows/tk2dUIExtDemoWindowStore")]
public class tk2dUIExtDemoWindowStore : tk2dUIExtNavigationElement {
	
	const int MaxLevel = 5;
	
	public tk2dTextMesh pointsText;
	public tk2dTextMesh healthText;
	public tk2dTextMesh swordText;
	public tk2dTextMesh gunText;
	public tk2dTextMesh specialText;
	
	public override void OnNavigatedTo(Dictionary<string, object> args)
	{
		Refresh();
	}
	
	public override void OnNavigatedFrom()
	{
	}
	
	int PointsLeft()
	{
		return SavedData.Instance.GetTotalStars() - SavedData.Instance.GetUsedSkillPoints();
	}
	
	void Refresh()
	{
		pointsText.text = PointsLeft().ToString();
		pointsText.Commit();
		ShowLevel(healthText, "UpgradeHealth");
		ShowLevel(swordText, "UpgradeSword");
		ShowLevel(gunText, "UpgradeGun");
		ShowLevel(specialText, "UpgradeSpecial");
	}
	
	void ShowLevel(tk2dTextMesh text, string upgradeName)
	{
		text.text = SavedData.Instance.GetUpgradeStat(upgradeName) + "/" + MaxLevel;
		text.Commit();
	}
	
	/// <summary>
	/// One point buys one level; at level 5 or with no point left nothing changes.
	/// </summary>
	void Upgrade(string upgradeName)
	{
		int level = SavedData.Instance.GetUpgradeStat(upgradeName);
		if (level < MaxLevel && PointsLeft() > 0) {
			SavedData.Instance.UpgradeStat(upgradeName, level + 1);
			SavedData.Instance.SaveUsedSkillPoints(SavedData.Instance.GetUsedSkillPoints() + 1);
		}
		Refresh();
	}
	
	public void OnHealthClick()
	{
		Upgrade("UpgradeHealth");
	}
	
	public void OnSwordClick()
	{
		Upgrade("UpgradeSword");
	}
	
	public void OnGunClick()
	{
		Upgrade("UpgradeGun");
	}
	
	public void OnSpecialClick()
	{
		Upgrade("UpgradeSpecial");
	}
	
	public void OnBackClick()
	{
		GoBack();
	}
}
