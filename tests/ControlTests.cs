/*
 * Each test starts a level in play, drives it with command strings such as tap, swipe, hold, two,
 * key, wait and frames, and checks Player.Instance fields, the text in game.Screen, the camera, or
 * the values Watch collects from a sampler such as Clip. Screen points are pixels on the stub's
 * 1280 by 720 screen, so x 1000 is right of centre and x 300 left of it, and a swipe whose y rises
 * from 300 to 500 goes upward.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Touch and key controls; the camera and the background.</summary>
public class ControlTests
{
    static Game InPlay() => Game.AtMenu("1").Play();
    static string Clip() => Game.Clip(Player.Instance.getGuyMan());

    [Fact]
    public void TapsBuildTheFiveHitSwordChainToEitherSide()
    {
        var game = InPlay();
        // Distinct keeps the order of first appearance, so the equality below also checks that
        // Light1 to Light5 came in that order.
        var seen = game.Watch(Clip, "tap 1000 300", 6);
        for (int i = 0; i < 6; i++) seen.AddRange(game.Watch(Clip, "tap 1000 300", 5));
        var lights = seen.Where(c => c.StartsWith("Light")).Distinct().ToList();
        Assert.Equal(new[] { "Light1", "Light2", "Light3", "Light4", "Light5" }, lights);
        Assert.True(Player.Instance.facingRight);
        // The tap after this pause is expected to open a new chain at Light1, this time facing
        // left.
        game.Do("wait 1.5");
        Assert.Contains("Light1", game.Watch(Clip, "tap 300 300", 4));
        Assert.False(Player.Instance.facingRight);
    }

    [Fact]
    public void SwipesDashJumpAttackDownAttackAndCounter()
    {
        var game = InPlay();
        // A downward swipe on the ground gives Counter here, while the upward swipe below gives
        // UP.
        Assert.Contains("Counter", game.Watch(Clip, "swipe 640 500 640 300", 3));
        Assert.True(Player.Instance.countered);
        game.Do("wait 0.7");
        float x = Player.Instance.transform.position.x;
        Assert.Contains("Roll", game.Watch(Clip, "swipe 640 300 900 300", 5));
        game.Do("wait 1");
        Assert.True(Player.Instance.transform.position.x > x + 3);

        var jump = game.Watch(Clip, "swipe 640 300 640 500", 10);
        Assert.Contains("UP", jump);
        Assert.True(Player.Instance.transform.position.y > 32.5f);
        // The same downward swipe in the air must give Down and then, within the 60 watched
        // samples, DownLand back on the ground.
        var down = game.Watch(Clip, "swipe 640 500 640 300", 60);
        Assert.Contains("Down", down);
        Assert.Contains("DownLand", down);
        Assert.True(Player.Instance.onGround);
    }

    [Fact]
    public void HoldingChargesASpecialThatTheReleaseLetsGoWithOneChargeUsed()
    {
        var game = InPlay();
        Assert.Contains("Text UICam/GameplayUI/Specials: 1", game.Screen);
        game.Do("hold 1000 300 1.5");
        Assert.True(Player.Instance.isDoingSpecial);
        Assert.Contains("Vortex2(Clone)", string.Join(",", Engine.AllSceneObjects().Select(g => g.name)));
        var release = game.Watch(Clip, "frames 1", 150);
        Assert.Contains("SpecialAttack", release);
        Assert.False(Player.Instance.isDoingSpecial);
        Assert.Contains("Text UICam/GameplayUI/Specials: 0", game.Screen);
        // With the one charge spent, a second hold starts no special and the count stays at 0.
        game.Do("wait 2\nhold 1000 300 1.5\nwait 3");
        Assert.False(Player.Instance.isDoingSpecial);
        Assert.Contains("Text UICam/GameplayUI/Specials: 0", game.Screen);
    }

    [Fact]
    public void TwoFingersSwitchToTheGunAndBackButACloseTouchDoesNot()
    {
        var game = InPlay();
        // Two touches 50 pixels apart leave the mode alone; touches 700 pixels apart toggle it.
        game.Do("two 600 300 650 300");
        Assert.False(Player.Instance.gunMode);
        game.Do("two 300 300 1000 300");
        Assert.True(Player.Instance.gunMode);
        Assert.Contains("Gun1", game.Watch(Clip, "tap 1000 300", 4));
        game.Do("wait 1.5\ntwo 300 300 1000 300");
        Assert.False(Player.Instance.gunMode);
    }

    [Fact]
    public void KeysAttackAndMoveAsTouchesDo()
    {
        var game = InPlay();
        // Z attacks facing left and C facing right, as left and right taps do.
        Assert.Contains("Light1", game.Watch(Clip, "key Z", 3));
        Assert.False(Player.Instance.facingRight);
        game.Do("wait 1.5");
        Assert.Contains("Light1", game.Watch(Clip, "key C", 3));
        Assert.True(Player.Instance.facingRight);
        game.Do("wait 1.5");
        float x = Player.Instance.transform.position.x;
        Assert.Contains("Roll", game.Watch(Clip, "key RightArrow 0.2", 5));
        game.Do("wait 1");
        Assert.True(Player.Instance.transform.position.x > x + 3);
        Assert.Contains("UP", game.Watch(Clip, "key UpArrow 0.2", 5));
    }

    [Fact]
    public void CrossingABoundaryWrapsThePlayerAndTheEnemies()
    {
        var game = InPlay().Do("wait 3");
        var enemy = AIDirector.Instance.enemySpawner.transform.GetChild(0);
        float me = 0, it = 0;
        // Each round swipes left, and health is refilled so the player survives the enemies; the
        // loop stops after 60 rounds or once x rises more than 30 above the previous round's x,
        // which a leftward dash alone does not give, so it marks the wrap.
        for (int i = 0; i < 60 && Player.Instance.transform.position.x <= me + 30; i++)
        {
            me = Player.Instance.transform.position.x; it = enemy.position.x;
            Player.Instance.setHealth(100);
            game.Do("swipe 640 300 400 300\nwait 0.4");
        }
        float jump = Player.Instance.transform.position.x - me;
        Assert.InRange(Player.Instance.transform.position.x, 30f, 60f);
        // The enemy's move over that same last round must be within 15 of the player's jump, so it
        // was wrapped along with the player.
        Assert.InRange(enemy.position.x - it, jump - 15f, jump + 15f);
    }

    [Fact]
    public void CameraShakesOnHitsZoomsForSpecialsAndPansWithDashes()
    {
        var game = InPlay();
        Assert.Matches("Sprite Background: (Skyline|Forest|Temple|Harbour)", game.Screen);
        var shakes = new System.Collections.Generic.List<string>();
        // Up to 20 watches of 30 samples each, stopping as soon as a hit has lowered health below
        // 100.
        for (int i = 0; i < 20 && Player.Instance.health == 100; i++)
            shakes.AddRange(game.Watch(() => Player.Instance.camShake.shake_intensity > 0 ? "shake" : "still", "frames 1", 30));
        Assert.True(Player.Instance.health < 100);
        Assert.Contains("shake", shakes);

        // Set off to one side at its height, the camera pans all the way back when it recentres.
        var follow = Player.Instance.my2DCamera.transform;
        game.Do("wait 4");
        follow.localPosition += new Vector3(2, 0, 0);
        game.Do("wait 2.5");
        Assert.Equal(0f, follow.localPosition.x, 1);

        game.Do("wait 2");
        var pan = GameObject.Find("Camera").transform;
        float yaw = pan.eulerAngles.y;
        game.Do("swipe 640 300 900 300\nwait 1");
        Assert.NotEqual(yaw, pan.eulerAngles.y, 1);

        var camera = Player.Instance.my2DCamera.myCamera;
        game.Do("wait 1\nhold 1000 300 1.5");
        // The hold of a special zooms to under 4, and five seconds later the size is back near 5.
        Assert.True(camera.orthographicSize < 4f, "zoom " + camera.orthographicSize);
        game.Do("wait 5");
        Assert.Equal(5f, camera.orthographicSize, 1);
    }
}
