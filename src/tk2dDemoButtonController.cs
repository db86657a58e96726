using UnityEngine;

/// <summary>
/// The tk2dDemoButtonController is specific demo code and can be removed if the button is removed from the scene.
/// </summary>
[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
public class tk2dDemoButtonController : MonoBehaviour
{
    /// <summary>
    /// Degrees per second around the up axis; the Spin methods set its sign and StopSpinning zeroes
    /// it.
    /// </summary>
    float spinSpeed = 0.0f;
    void Update()
    {
        transform.Rotate(Vector3.up, spinSpeed * Time.deltaTime);        
    }

    void SpinLeft()
    {
        spinSpeed = 4.0f;
    }

    void SpinRight()
    {
        spinSpeed = -4.0f;
    }

    void StopSpinning()
    {
        spinSpeed = 0.0f;
    }
}
