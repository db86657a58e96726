/*
 * Turns touch input into player actions each frame. One finger can do three things. A tap is
 * stored for touchLeft and touchRight to consume, a 20-frame hold on the ground starts a special
 * move that fires on release, and a swipe past a dpi-based distance moves the player in one of
 * four directions. Releasing two fingers held apart switches weapon mode, and frame counters limit
 * how often this can happen. While story dialogue or the missions display is up, a single-finger
 * release only fires the Touched event, which StoryManager uses to advance dialogue.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchController : MonoBehaviour {
    private bool isTouchingLeft;
    private bool isTouchingRight;
    /// <summary>
    /// Swipe threshold in screen pixels. Start sets it to 30 below 200 dpi and to 50 otherwise.
    /// </summary>
    private int swipeDistance = 30;
    private bool canSwipe;
    private bool justSwiped;

    private Vector2 touchPosition;
    private List<Vector3> mousePositions;

    public static System.Action Touched;

    private Vector3 initPosition;
    private Vector3 finalPosition;

    /// <summary>
    /// Frames a single finger has been held on the ground; reaching specialMoveTimerMax starts a
    /// special move.
    /// </summary>
    private int specialMoveTimer;
    private int specialMoveTimerMax = 20;

    /// <summary>
    /// Cooldown in frames after a weapon switch, counted down in Update.
    /// </summary>
    private int weaponSwitchTimer = 30;
    /// <summary>
    /// Frames two fingers must be down before a release counts. It is reset to 4 whenever the touch
    /// count is not two.
    /// </summary>
    private int weaponSwitchDelay = 4;
    /// <summary>
    /// The finger that began the current swipe, or -1 when there is none.
    /// </summary>
    private int fingerID = -1;
    // Use this for initialization
    void Start() {
        if (Screen.dpi < 200) {
            swipeDistance = 30;
        } else {
            swipeDistance = 50;
        }
    }

    // Update is called once per frame
    void Update() {
        // Runs only during play and outside story mode. The window shown and the player's pause
        // state change together.
        if (Application.platform == RuntimePlatform.Android && Player.Instance.enabled && !StoryManager.Instance.inStoryMode && Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.inPlay) {
            if (!Player.Instance.isPaused()) {
                //Navigate pause and update state
                tk2dUIExtNavigationManager.Instance.Navigate("WindowPaused", null, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);
                Player.Instance.OnPauseGame();
            } else {
                //Navigate pause and update state
                tk2dUIExtNavigationManager.Instance.Navigate("WindowGame", null, tk2dUIExtNavigationManager.SlideDirection.Left, tk2dUIExtNavigationManager.SlideDirection.Right);
                Player.Instance.OnResumeGame();
            }
        }

        // Input is ignored while paused, except during a special move.
        if ((!Player.Instance.isPaused() || (Player.Instance.isPaused() && Player.Instance.isDoingSpecial))) {
            touch();
            swipeCondition();
        }
        if (weaponSwitchTimer > 0) {
            weaponSwitchTimer--;
        }


    }

    public void touch() {

        if (StoryManager.Instance.inStoryMode || GameplayUI.Instance.displayingMissions) {
            // Story dialogue still advances on a single-finger release.
            if (Touched != null && Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended) {
                Touched();
            }
            return;
        }
        if (Input.touchCount == 1) {
            //If touch ends
            if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                //If this is the end of a special move, perform
                if (specialMoveTimer == specialMoveTimerMax) {
                    Player.Instance.specialMoveRelease();
                } else if (justSwiped) {
                    //If just swiped, disregard movement
                    justSwiped = false;
                } else {
                    //Register touch coordinate
                    touchPosition = Input.GetTouch(0).position;
                }

                //Restart timer
                specialMoveTimer = 0;

                // Also fires on every single-finger release outside story mode.
                if (Touched != null) {
                    Touched();
                }
            }
        }

        if (Input.touchCount == 2) {
            if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended) {
                // Needs four earlier frames of two-finger hold, 30 frames since the last switch,
                // and fingers more than 100 pixels apart.
                if (weaponSwitchDelay < 1 && weaponSwitchTimer < 1) {

                    if (Vector3.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position) > 100) {

                        Player.Instance.OnSwitchMode();
                        weaponSwitchTimer = 30;
                        weaponSwitchDelay = 4;

                    }
                }
            }
        }

        //SpecialMove condition (State on Player)
        if (Input.touchCount == 1 && Player.Instance.onGround && !Player.Instance.isRolling) {
            if (specialMoveTimer < specialMoveTimerMax) {
                specialMoveTimer++;
            } else if (!Player.Instance.isDoingSpecial) {
                // The argument is true when the finger is on the right half of the screen.
                Player.Instance.specialMove((Input.GetTouch(0).position.x > Screen.width / 2));
            }
        }

        if (Input.touchCount == 2) {
            if (weaponSwitchDelay > 0) {
                weaponSwitchDelay--;
            }
        } else {
            weaponSwitchDelay = 4;
        }


        // Leaving the ground cancels a hold in progress.
        if (!Player.Instance.onGround) {
            specialMoveTimer = 0;
        }
    }

    public void swipeCondition() {
        if (StoryManager.Instance.inStoryMode || GameplayUI.Instance.displayingMissions) {
            return;
        }
        //Swipe condition (State on Player)
        if (!Player.Instance.isDoingSpecial && Input.touchCount == 1) {
            // Only the first touch is read. canSwipe and fingerID are set when it begins and are
            // checked or cleared later.
            Touch info = Input.GetTouch(0);

            if (info.phase == TouchPhase.Began) {
                canSwipe = true;
                initPosition = info.position;
                fingerID = info.fingerId;
            } else if (info.phase == TouchPhase.Moved) {
                // Checked on every move until the threshold is crossed.
                swipeControl();
            }

            if (info.phase == TouchPhase.Ended) {
                fingerID = -1;
            }
        }
    }

    public void swipeControl() {
        if (StoryManager.Instance.inStoryMode || GameplayUI.Instance.displayingMissions) {
            return;
        }
        if (canSwipe) {
            Touch info = Input.GetTouch(0);
            finalPosition = info.position;
            // A different finger from the one that began the swipe is ignored.
            if (info.fingerId != fingerID) {
                return;
            }

            float horizontalMv = finalPosition.x - initPosition.x;
            float verticalMv = finalPosition.y - initPosition.y;

            // Either axis alone can cross the threshold. canSwipe then blocks a second swipe for
            // the same touch, and justSwiped stops its release from being stored as a tap.
            if (Mathf.Abs(horizontalMv) > swipeDistance || Mathf.Abs(verticalMv) > swipeDistance) {
                canSwipe = false;
                justSwiped = true;
                // Atan2 gives degrees from -180 to 180, with 0 pointing right and 90 pointing up.
                // For example, a move of 10 right and 60 up gives about 80.5 degrees, which counts
                // as an up swipe.
                float angle = Mathf.Atan2(verticalMv, horizontalMv) * Mathf.Rad2Deg;

                if (inBetween(angle, -45, 45)) {
                    //MOVE FRONT
                    Player.Instance.moveRight(Player.Instance.CalculateShortestDistanceToEnemy());
                }

                if (inBetween(angle, 45, 135)) {
                    //MOVE UP
                    if (finalPosition.x < Screen.width / 2) {
                        Player.Instance.moveUp(false);
                    } else {
                        Player.Instance.moveUp(true);
                    }

                }


                if (angle > 135 || angle < -135) {
                    //MOVE BACK

                    Player.Instance.moveLeft(Player.Instance.CalculateShortestDistanceToEnemy());
                }


                if (inBetween(angle, -135, -45)) {
                    //MOVE DOWN

                    if (finalPosition.x < Screen.width / 2) {
                        Player.Instance.moveDown(false);
                    } else {
                        Player.Instance.moveDown(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The lower bound is excluded and the upper one included, so 45 counts as a right swipe and
    /// 135 as an up swipe.
    /// </summary>
    public bool inBetween(float initial, float lower, float upper) {
        if (initial > lower && initial <= upper) {
            return true;
        }
        return false;
    }

    public bool touchLeft(int screenMiddle) {
        // An x of zero means no tap is stored, because consuming a tap resets the position to
        // zero. A true result consumes the tap, so each tap is reported once.
        if (touchPosition.x > 0 && touchPosition.x < screenMiddle && !justSwiped) {
            touchPosition = Vector2.zero;
            return true;
        }
        return false;
    }

    public bool touchRight(int screenMiddle) {
        // Uses the same consumption rule for the right half; a tap exactly on the middle matches
        // neither side.
        if (touchPosition.x > screenMiddle && !justSwiped) {
            touchPosition = Vector2.zero;
            return true;
        }
        return false;
    }

}
