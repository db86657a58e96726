using UnityEngine;

public class CameraShake : MonoBehaviour {
	Vector3 originPosition;
	float shake_decay;
	public float shake_intensity;

	public CameraControl myCam;
	
	void Start () {
		Shake ();
	}

	void Update () {
		if(shake_intensity > 0){
			// Offset is intensity times a whole number in -100..99: intensity 0.005 gives up to
			// 0.5 units; decay 0.001 per frame ends it after 5 frames.
			myCam.transform.localPosition = new Vector3(
				originPosition.x + shake_intensity * Random.Range(-100,100), 
				originPosition.y + shake_intensity * Random.Range(-100,100),
				originPosition.z);
			shake_intensity -= shake_decay;
			// The shake ends with the camera back where it started.
			if(shake_intensity <= 0) myCam.transform.localPosition = originPosition;

		}
	}

	void Shake(){
		originPosition = myCam.transform.localPosition;
	}

	public void camShake(float intensity, float decay){
		// Zeroing first makes each call restart the shake from its origin, replacing any shake in
		// progress.
		if(shake_intensity > 0) myCam.transform.localPosition = originPosition;
		shake_intensity = 0;
		if(shake_intensity <=0 ){
			Shake ();
			shake_intensity = intensity;
			shake_decay = decay;
		}

	}

	public void centerCam(){

		myCam.dashToPosition(new Vector3(0,3.5f,-160));
	}
}
