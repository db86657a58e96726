/*
 * Plays background music and sound effects from Resources folders and keeps the mute preferences.
 * Music runs on baseTrack, an AudioSource added to this object for each track. playOST adds and
 * starts a source for the menu or for a named song. loadOST prepares a random gameplay track,
 * playGameOST later swaps it into baseTrack, and stopOST stops and destroys the current source.
 * Fades, pitch changes and volume restores all act on whatever baseTrack holds at the time, and
 * the sound and music toggles are saved through SavedData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
    public static SoundManager Instance { get; private set; }

    public List<string> clips;
    public List<string> tracks;
    private AudioSource baseTrack;
    private AudioSource gameplayTrack;

    public bool soundEnabled;
    public bool musicEnabled;

    void Awake() {
        Instance = this;
    }

    void Start() {
	
    }

    public void playOST(string songName = "") {
        
        // Each call adds another AudioSource; the previous one is only removed through stopOST.
        baseTrack = gameObject.AddComponent<AudioSource>();

        //Play tutorial track if in Training Level
        if (TutorialManager.Instance && string.IsNullOrEmpty(songName)) {
            baseTrack.clip = Resources.Load("_Sound/Music/Track1", typeof(AudioClip)) as AudioClip;
        } else if (string.IsNullOrEmpty(songName)) {
            // Range with int arguments excludes the upper bound, so the index always stays inside
            // tracks.
            baseTrack.clip = Resources.Load("_Sound/Music/" + tracks[UnityEngine.Random.Range(0, tracks.Count)], typeof(AudioClip)) as AudioClip;
        } else {
            baseTrack.clip = Resources.Load("_Sound/Music/" + songName, typeof(AudioClip)) as AudioClip;
        }

        
        

        baseTrack.Play();
        baseTrack.loop = true;
        
        //Set volume according to music preference
        if (musicEnabled) {
            // Default and random tracks play at 0.7, while a named track such as BossTrack plays
            // at full volume. When music is disabled the track still plays, only silently, so
            // enableMusic can raise it later.
            baseTrack.volume = string.IsNullOrEmpty(songName) ? 0.7f : 1f;
        } else {
            baseTrack.volume = 0.0f;
        }



    }

    /// <summary>
    /// Loads a random track and persists it for the level
    /// </summary>
    public void loadOST() {

        // The clip is only loaded here; nothing plays until playGameOST.
        gameplayTrack = gameObject.AddComponent<AudioSource>();
        gameplayTrack.clip = Resources.Load("_Sound/Music/" + tracks[UnityEngine.Random.Range(0, tracks.Count)], typeof(AudioClip)) as AudioClip;

    }

    public void playGameOST() {
        // stopOST destroys the menu track's source at the end of the frame, so the gameplay clip
        // plays on the source that loadOST made for the level.
        stopOST();
        baseTrack = gameplayTrack;

        // If loadOST was never called, gameplayTrack is null and no music starts.
        if (baseTrack) {
            baseTrack.clip = gameplayTrack.clip;
            baseTrack.Play();
            baseTrack.loop = true;

            if (musicEnabled) {
                baseTrack.volume = 0.7f;
            } else {
                baseTrack.volume = 0.0f;
            }
        }
    }

    public void stopOST() {
        if (baseTrack) {
            baseTrack.Stop();
            // Destroys the source itself, not only the clip, so the next playOST has to add a new
            // source.
            Destroy(baseTrack);
        }
    }

    public void playSFX(string name) {
        //Set volume according to sound preference
        if (soundEnabled) {
            AudioSource.PlayClipAtPoint(Resources.Load("_Sound/FX/" + name) as AudioClip, transform.position);
        }
    }

    /// <summary>
    /// Plays the clip count times, one second apart. When sound is disabled the loop never yields
    /// and finishes at once.
    /// </summary>
    public IEnumerator playOverlappingSFX(string name, int count) {

        for (int i = 0; i < count; i++) {
            //Set volume according to sound preference
            if (soundEnabled) {
                AudioSource.PlayClipAtPoint(Resources.Load("_Sound/FX/" + name) as AudioClip, transform.position);
                yield return new WaitForSeconds(1);
            }
        }
    }

    /// <summary>
    /// endTime is the volume removed each frame, not a duration. Starting from 0.7, a step of 0.1
    /// empties it in 7 frames and a step of 0.007 in about 100. When music is disabled the volume
    /// is already 0, so the fade goes straight to stopOST.
    /// </summary>
    public IEnumerator fadeOutMusic(float endTime = .1f, bool stopMusic = true) {

        if (baseTrack) {
            while (baseTrack.volume > 0) {
                baseTrack.volume = baseTrack.volume - endTime;
                yield return new WaitForEndOfFrame();
            }

            if (stopMusic) {
                stopOST();
            }
        }
    }


    /// <summary>
    /// Stops defeat music
    /// </summary>
    public void StopFadeoutAndMaxVolume() {
        // Halts every coroutine started on this SoundManager, including any fade run here, then
        // restores the volume a tenth of a second later.
        StopAllCoroutines();
        StartCoroutine(_StopFadeoutAndMaxVolume());
    }

    private IEnumerator _StopFadeoutAndMaxVolume() {
        yield return new WaitForSeconds(.1f);
        // Does nothing if a finished fade has already destroyed baseTrack.
        maxVolume();
    }

    public IEnumerator lostHiComboSFX() {

        // Stops a startHiComboSFX only if it was started by its string name on this component.
        StopCoroutine("startHiComboSFX");

        playSFX("timeStop");
        // The pitch dips to 0.7 for 1.5 seconds and then returns to normal. The pitch methods
        // expect baseTrack to exist.
        baseTrack.pitch = .7f;
        yield return new WaitForSeconds(1.5f);
        slowDownTrack();
    }


    public IEnumerator startHiComboSFX() {
        playSFX("timeStart");
        // Dips to 0.7 for one second, then plays faster at 1.2 until slowDownTrack restores it.
        baseTrack.pitch = .7f;
        yield return new WaitForSeconds(1f);
        speedUpTrack();
    }

    public void speedUpTrack() {
        baseTrack.pitch = 1.2f;
    }

    public void slowDownTrack() {
        // A pitch of 1 is normal speed.
        baseTrack.pitch = 1f;
    }

    public void maxVolume() {
        if (baseTrack && musicEnabled) {
            baseTrack.volume = 0.7f;
        }
    }


    public void enableSound() {
        soundEnabled = true;
        // Only later playSFX calls check this flag; clips already playing carry on.
        SavedData.Instance.saveSound(soundEnabled);
    }

    public void disableSound() {
        soundEnabled = false;
        SavedData.Instance.saveSound(soundEnabled);
    }

    public void enableMusic() {
        // Music is muted through volume, so the running track keeps its place and is heard again
        // when re-enabled.
        if (baseTrack) {
            baseTrack.volume = 0.7f;
        }
        musicEnabled = true;
        SavedData.Instance.saveMusic(musicEnabled);
    }

    public void disableMusic() {
        if (baseTrack) {
            baseTrack.volume = 0.0f;
        }
        musicEnabled = false;
        SavedData.Instance.saveMusic(musicEnabled);
    }

    public void randomEffects() {
    }
}
