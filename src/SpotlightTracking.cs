using UnityEngine;

public class SpotlightTracking : MonoBehaviour {

    public GameObject target;
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // Holds a fixed height 21 units above the target and aims 20 units below itself, so the
        // beam points down at the target's x.
        this.transform.position = new Vector3(this.transform.position.x, target.transform.position.y + 21f, this.transform.position.z);
        this.transform.LookAt(new Vector3(target.transform.position.x, this.transform.position.y - 20f, this.transform.position.z));
    }
}
