/*
 * Keyboard controls: Update reads the axes and Exit button, quits on Exit, and turns axis
 * directions into player moves at most once per 0.4 seconds; Z and C are polled as attacks.
 */
using UnityEngine;

public class Keyboard_Controller : MonoBehaviour 
{
	float horizontal, vertical;
	float timer;
	bool quit, moveRight, moveLeft, moveUp, moveDown;
	
	public static Keyboard_Controller Instance
	{
		get; private set;
	}
	
	void Awake()
	{
		Instance = this;
		// Starts at 1 so the first input is not held back.
		timer = 1;
	}
	
	void Update()
	{
		horizontal = Input.GetAxis("Horizontal");
		vertical = Input.GetAxis("Vertical");
		quit = Input.GetButton("Exit");
		
		if(quit)
			Application.Quit();
		
		// Runs only while no axis is at full ±1, as smoothed keyboard input ramps, e.g. horizontal
		// at 0.3 after pressing right triggers a right move; idle axes also reset the timer.
		if(horizontal != -1 && horizontal != 1 && vertical != -1 && vertical != 1 && timer > 0.4)
		{
			MovementManagement();
			timer = 0;
		}
		timer += Time.deltaTime;
	}
	
	void MovementManagement()
	{
		// Both axes can act in one call; right is handled before left and up before down, each
		// flag cleared after use.
		if(horizontal > 0)
			moveRight = true;
		if(horizontal < 0)
			moveLeft = true;
			
		if(vertical > 0)
			moveUp = true;
		if(vertical < 0)
			moveDown = true;
			
		if(moveRight)
		{
			Player.Instance.moveRight(Player.Instance.CalculateShortestDistanceToEnemy());
			moveRight = false;
		}
		if(moveLeft)
		{
			Player.Instance.moveLeft(Player.Instance.CalculateShortestDistanceToEnemy());
			moveLeft = false;
		}
		if(moveUp)
		{
			Player.Instance.moveUp(true);
			moveUp = false;
		}
		if(moveDown)
		{
			Player.Instance.moveDown(true);
			moveDown = false;
		}
	}
	
	public bool AttackLeft()
	{
		return Input.GetKey(KeyCode.Z);
	}
	
	public bool AttackRight()
	{
		return Input.GetKey(KeyCode.C);
	}
}
