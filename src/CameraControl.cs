/*
 * Eases the camera toward a requested local position and orthographic size each frame. Instance is
 * set in Awake so other scripts can reach it. A new request is ignored while the same kind of move
 * is running, and the pan and the zoom advance the same interpolator.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {
	public Camera myCamera;
	public float cameraZoom;
	public float zoomSpeed;
	float interpolator = 0;
	public bool startZoom;

	Vector3 dashVector;

	public bool startDash;
	float dashSpeed = 0.8f;

	public static CameraControl Instance{get; private set;}

	void Awake(){
		Instance = this;
	}

	void Start () {

	}

	void Update () {
		if (startDash) {
			if (interpolator < 1) {
				interpolator += Time.deltaTime * dashSpeed;
			}
				// Covers the fraction interpolator of the remaining distance each frame. At
				// dashSpeed 0.8, interpolator reaches 1 after about 1.25 seconds and the camera
				// snaps to the target.
				transform.localPosition = Vector3.Lerp (transform.localPosition, dashVector, interpolator);
			// The pan ends once the camera has settled on the target in every axis.
			if (Vector3.Distance (transform.localPosition, dashVector) < 0.001f) {
				startDash = false;
			}
		}

		if(startZoom){
			if(interpolator < 1){
				interpolator += Time.deltaTime * zoomSpeed;
			}
			myCamera.orthographicSize = Mathf.Lerp(myCamera.orthographicSize, cameraZoom, interpolator );
			if(Mathf.Abs(myCamera.orthographicSize - cameraZoom) < 0.001f){
				startZoom = false;
			}
		}
	}

	public void zoomToPosition2D(int newZoom, Vector3 newPosition, Transform lookAtTransform, float speedZoom = 0.3f){
		if(!startZoom){
			interpolator = 0;
			cameraZoom = newZoom;
			startZoom = true;
			zoomSpeed = speedZoom;
		}
	}
		
	public void dashToPosition(Vector3 newPosition){
		if(!startDash){
			interpolator = 0;
			dashVector = newPosition;
			startDash = true;	
		}
	}

	/// <summary>
	/// Targets 100 units to the right of the camera's current world x.
	/// </summary>
	public void dashRight(){
		if(!startDash){
			interpolator = 0;
			dashVector = myCamera.transform.position;
			dashVector.x = myCamera.transform.position.x + 100;
			startDash = true;	
		}
	}

	public void dashLeft(){
		if(!startDash){
			interpolator = 0;
			dashVector = myCamera.transform.position;
			dashVector.x = myCamera.transform.position.x - 100;
			startDash = true;	
		}
	}

	public void dashUP(){
		if(!startDash){
			interpolator = 0;
			dashVector = myCamera.transform.position;
			dashVector.y = myCamera.transform.position.y - 100;
			startDash = true;	
		}
	}

}
