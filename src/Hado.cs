/*
 * Component whose Start is empty, so attaching it adds nothing.
 */
using UnityEngine;

public class Hado : MonoBehaviour 
{
	void Start()
	{
	}
}
