/*
 * Data for one hit: damage, world position, effect object, status-effect flag and damage type
 * text.
 */
using UnityEngine;

public class HitEvent
{
	public int damage;
	public Vector3 position;
	public bool statusEffect;
	public GameObject hitFX;
	public string damageType;
	public bool specialAttack;
	
	/// <summary>
	/// damageType defaults to "MELEE"; specialAttack is not set here and stays false.
	/// </summary>
	public HitEvent(int newDamage, Vector3 newPosition, GameObject fx, bool newStatusEffect = false, string dmgType = "MELEE")
	{
		damage = newDamage;
		position = newPosition;
		statusEffect = newStatusEffect;
		hitFX = fx;
		damageType = dmgType;
	}
	
	public void setDamageType(string newDmg)
	{
		damageType = newDmg;
	}
}
