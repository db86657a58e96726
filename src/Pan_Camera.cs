/*
 * Tilts the camera to follow the player's dashes: offsets given through the Set methods accumulate
 * in dashVector, each frame half the change since the previous frame is added to the yaw and pitch
 * targets, and the rotation eases toward them. Nothing happens until InitializeCam supplies the
 * player.
 */
using UnityEngine;

public class Pan_Camera : MonoBehaviour
{
	private GameObject player;
	
	private float smooth = 2f; 
	
	private Vector3 playerPosition;
		
	private Quaternion target;
	private float x_angle = 0;
	private float y_angle = 0;
	
	private Vector3 dashVector;

	private bool         startDash = false;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (player == null)
		{
			return;
		}
		
		
        // For example, SetXDashVector(4) adds 2 degrees of yaw on the next frame.
        y_angle += (dashVector.x - playerPosition.x) / 2f;
        x_angle -= (dashVector.y - playerPosition.y) / 2f;
        target = Quaternion.Euler(x_angle,y_angle,0);

        transform.rotation = Quaternion.Slerp(transform.rotation,target,smooth * Time.deltaTime);
        
        playerPosition = dashVector;
	}
	public void InitializeCam(){
		player = Player.Instance.gameObject;
		dashVector = player.transform.position;
		playerPosition = dashVector;
	}
	
	public void SetXDashVector(float numToSet){
		dashVector += new Vector3(numToSet,0,0);
	}
	public void SetYDashVector(float numToSet){
		dashVector += new Vector3(0,numToSet,0);	
	}
}
