// Stand-in for the 2D Toolkit (tk2d) plug-in: sprites, text meshes, the sprite animator with a
// library of placeholder clips, and the UI widgets the game reads. Nothing is drawn: the host's
// screen command lists what these hold.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public List<string> spriteNames = new List<string>();
}

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
    public bool FlipX;
    public tk2dSpriteCollectionData Collection;
    public string spriteName = "";

    public void SetSprite(string name) { spriteName = name; }
    public void SetSprite(int spriteId) { spriteName = Collection != null && spriteId < Collection.spriteNames.Count ? Collection.spriteNames[spriteId] : "#" + spriteId; }
    public void SetSprite(tk2dSpriteCollectionData collection, string name) { Collection = collection; spriteName = name; }
}

public class tk2dSprite : tk2dBaseSprite { }
public class tk2dTiledSprite : tk2dBaseSprite { }

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    /// <summary>What is shown: the text as of the last Commit.</summary>
    public string shownText = "";
    public void Commit() { shownText = text; }
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    public string name;
    public float fps = 12f;
    public int frames = 6;
    public bool loop;
}

/// <summary>A clip library, shared by the animators that use it.</summary>
[Serializable]
public class tk2dSpriteAnimation
{
    public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
    public tk2dSpriteAnimationClip GetClipByName(string name) => clips.Find(c => c.name == name);
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimation Library;
    tk2dSpriteAnimationClip current;
    float frame, fpsOverride;
    bool playing, paused;

    public tk2dSpriteAnimationClip CurrentClip => current;
    public bool Playing => playing;
    public bool Paused { get => paused; set => paused = value; }
    public tk2dBaseSprite Sprite => GetComponent<tk2dBaseSprite>();
    /// <summary>Frames a second of the current clip; zero or less means the clip's own rate.</summary>
    public float ClipFps { get => fpsOverride > 0 ? fpsOverride : current != null ? current.fps : 0f; set => fpsOverride = value; }

    /// <summary>Starts a clip from its first frame; the clip already playing carries on.</summary>
    public void Play(string name)
    {
        var clip = Library?.GetClipByName(name);
        if (clip == null) { Debug.LogError("Unable to find clip named '" + name + "' in library"); return; }
        if (clip == current && playing) return;
        current = clip; frame = 0; fpsOverride = 0; playing = true; paused = false;
    }

    public bool IsPlaying(string name) => playing && current != null && current.name == name;
    public void Pause() { paused = true; }
    public void Resume() { paused = false; }
    public void Stop() { playing = false; }

    /// <summary>Advances after the frame's Update, so scripts see a clip's end before the next Update.</summary>
    void LateUpdate()
    {
        if (!playing || paused || current == null) return;
        frame += Time.deltaTime * ClipFps;
        if (!current.loop && frame >= current.frames) playing = false;
    }
}

public class tk2dUIProgressBar : MonoBehaviour
{
    float value;
    public float Value { get => value; set => this.value = Mathf.Clamp01(value); }
}

/// <summary>A toggle: a tap flips it and sends its message to the target, as the button does.</summary>
public class tk2dUIToggleButton : MonoBehaviour
{
    public bool IsOn;
    public GameObject sendMessageTarget;
    public string SendMessageOnToggleMethodName = "";

    public void ButtonToggle()
    {
        IsOn = !IsOn;
        if (sendMessageTarget && SendMessageOnToggleMethodName != "") sendMessageTarget.SendMessage(SendMessageOnToggleMethodName);
    }
}

/// <summary>A button cycling through states: a tap moves to the next and sends its message.</summary>
public class tk2dUIMultiStateToggleButton : MonoBehaviour
{
    public int Index;
    public List<string> states = new List<string>();
    public GameObject sendMessageTarget;
    public string SendMessageOnStateToggleMethodName = "";

    public void ButtonToggle()
    {
        Index = states.Count > 0 ? (Index + 1) % states.Count : 0;
        if (sendMessageTarget && SendMessageOnStateToggleMethodName != "") sendMessageTarget.SendMessage(SendMessageOnStateToggleMethodName);
    }
}
