/*
 * Scales base stats by the upgrade levels read from SavedData, one key per stat. Levels 1 to 5
 * multiply health, sword power and gun power by 1.2, 1.4, 1.6, 1.8 and 2. Any other level returns
 * the base value.
 */
using UnityEngine;

public class UpgradeManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static UpgradeManager Instance;
	
	private int health;
	private int swordMultiplier;
	private int gunMultiplier;
	private int specialMoves;
	
	void Awake()
	{
		Instance = this;
	}
	// Use this for initialization
	void Start () 
	{
	}
	
	/// <summary>
	/// The product is truncated toward zero: base 75 at level 1 gives 90, and base 7 at level 2
	/// gives 9.8, returned as 9.
	/// </summary>
	public int GetHealth(float originalHealth)
	{
		switch(SavedData.Instance.GetUpgradeStat("UpgradeHealth"))
		{
			case 1: return (int) (originalHealth * 1.2); 
			case 2: return (int) (originalHealth * 1.4); 
			case 3: return (int) (originalHealth * 1.6); 
			case 4: return (int) (originalHealth * 1.8); 
			case 5: return (int) (originalHealth *   2f); 
		}
		return (int) originalHealth; 
	}
	public int GetSwordPower(float originalSwordPower)
	{
		switch(SavedData.Instance.GetUpgradeStat("UpgradeSword"))
		{
			case 1: return (int) (originalSwordPower * 1.2); 
			case 2: return (int) (originalSwordPower * 1.4);
			case 3: return (int) (originalSwordPower * 1.6);
			case 4: return (int) (originalSwordPower * 1.8);
			case 5: return (int) (originalSwordPower *   2f);
		}
		return (int) originalSwordPower; 
	}
	public int GetGunPower(float originalGunPower)
	{
		switch(SavedData.Instance.GetUpgradeStat("UpgradeGun"))
		{
			case 1: return (int) (originalGunPower  * 1.2); 
			case 2: return (int) (originalGunPower  * 1.4);
			case 3: return (int) (originalGunPower  * 1.6);
			case 4: return (int) (originalGunPower  * 1.8);
			case 5: return (int) (originalGunPower  *   2f);
		}
		return (int) originalGunPower; 
	}
	/// <summary>
	/// Returns the level plus one for levels 1 to 5, and 1 for any other level, such as 0.
	/// </summary>
	public int GetSpecialAttack()
	{
		switch(SavedData.Instance.GetUpgradeStat("UpgradeSpecial"))
		{
			case 1: return 2;
			case 2: return 3;
			case 3: return 4;
			case 4: return 5;
			case 5: return 6;
		}
		return 1;
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
}
