using UnityEngine;

/// <summary>
/// It has no fields and empty Start and Update, so it adds no behaviour.
/// </summary>
public class Weapon : MonoBehaviour
{
	
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
