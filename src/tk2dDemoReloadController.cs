using UnityEngine;

/// <summary>
/// Attach to button that should reload the current scene.
/// This script is specific to demo code.
/// </summary>
[AddComponentMenu("2D Toolkit/Demo/tk2dDemoReloadController")]
public class tk2dDemoReloadController : MonoBehaviour
{
    /// <summary>
    /// Reloading by index restarts the current scene, so every object in it starts over.
    /// </summary>
    void Reload()
    {
        // Reload this scene
        Application.LoadLevel(Application.loadedLevel);
    }
}
