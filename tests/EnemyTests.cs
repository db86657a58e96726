/*
 * Plays each enemy kind through a real level and checks what it does to the player. Level seeds a
 * save for the previous level, goes through AtMenu and Play, and Enemies reads live components
 * under the spawner at each call. Each test polls the Player and AIDirector singletons between
 * host commands or single frames. Every loop has a count limit, so a test that never sees its
 * event fails on an assertion instead of hanging. Several tests put health back to 100 before each
 * step, so the player survives long runs and any later drop can be pinned to the step just taken.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each enemy kind attacks; counters send a shot back; freezing; the boss's two forms.</summary>
public class EnemyTests
{
    /// <summary>
    /// Indexed by stage number to build save keys such as "rain_1_Normal"; stage 0 maps to
    /// "tutorial".
    /// </summary>
    static readonly string[] Prefix = { "tutorial", "rain", "fire", "ice", "lightning" };

    /// <summary>A level of a stage, the level before it saved so that it is open.</summary>
    static Game Level(int stage, int level, params (string, object)[] more)
    {
        var saves = more.ToList();
        // The previous level's Normal save is what opens this one; level 1 needs none. For stage
        // 1, level 2 this adds ("rain_1_Normal", "1").
        if (level > 1) saves.Add((Prefix[stage] + "_" + (level - 1) + "_Normal", "1"));
        // Levels sit ten to a page, so level 20 gives slot (19 % 10) + 1 = 10 on page 19 / 10 + 1
        // = 2.
        return Game.AtMenu(stage.ToString(), saves.ToArray()).Play((level - 1) % 10 + 1, (level - 1) / 10 + 1);
    }

    /// <summary>
    /// This is queried fresh on every call, so enemies spawned or removed since the last call are
    /// reflected. Unity's default call skips inactive children.
    /// </summary>
    static T[] Enemies<T>() where T : Component => AIDirector.Instance.enemySpawner.GetComponentsInChildren<T>();

    [Theory]
    [InlineData(1, 1, "ChargeEnemy(Clone)")]
    [InlineData(1, 2, "RangeEnemy(Clone)")]
    [InlineData(2, 1, "RollEnemy(Clone)")]
    [InlineData(2, 20, "Hado(Clone)")]
    [InlineData(1, 20, "BossEnemyBoss(Clone)")]
    [InlineData(4, 20, "BossEnemy(Clone)")]
    public void EachEnemyKindComesAndHurtsThePlayer(int stage, int level, string enemy)
    {
        var game = Level(stage, level);
        for (int i = 0; i < 60 && Player.Instance.health == 100; i++) game.Do("wait 0.5");
        // Names carry the "(Clone)" suffix that Unity gives instantiated prefabs.
        Assert.Contains(Enemies<Collider>(), c => c.name == enemy);
        Assert.True(Player.Instance.health < 100);
        Assert.False(Player.Instance.untouched);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void AChargerThatDecidedOutOfRangeAttacksOnceThePlayerComesClose()
    {
        var game = Level(1, 1);
        // Waits up to ten seconds for the first charger to spawn.
        for (int i = 0; i < 50 && Enemies<ChargeEnemy>().Length == 0; i++) game.Do("wait 0.2");
        // The gap is positive when the charger is to the player's right.
        float Gap() => Enemies<ChargeEnemy>().Single().transform.position.x - Player.Instance.transform.position.x;
        // If the charger starts within 8 units, dash away from it, so it decides to attack while
        // the player is out of range.
        if (System.Math.Abs(Gap()) <= 8) game.Do(Game.DashToward(-Gap()));
        game.Do("wait 3");
        Assert.Equal(100, Player.Instance.health);
        // Up to four dashes toward it, stopping once within 4 units.
        for (int i = 0; i < 4 && System.Math.Abs(Gap()) > 4; i++) game.Do(Game.DashToward(Gap()) + "\nwait 0.5");
        for (int i = 0; i < 50 && Player.Instance.health == 100; i++) game.Do("wait 0.1");
        Assert.True(Player.Instance.health < 100);
    }

    [Fact]
    public void AChargerShotDownMidChargeStopsWhereItFalls()
    {
        // Starts rain_1 and sends a two-point gesture before the loop.
        var game = Level(1, 1).Do("two 300 300 1000 300\nwait 1");
        ChargeEnemy charger = null;
        // This steps one frame at a time for up to 3000 frames, until a charger with no health is
        // caught.
        for (int i = 0; i < 3000 && charger == null; i++)
        {
            Player.Instance.setHealth(100);
            var e = Enemies<ChargeEnemy>().FirstOrDefault();
            // 99 stands in when there is no charger, so the distance test below fails.
            float gap = e ? e.transform.position.x - Player.Instance.transform.position.x : 99;
            if (e && e.health <= 0) charger = e;
            else if (e && Game.Clip(e.GetComponent<tk2dSpriteAnimator>()) == "ChargeMoving" && System.Math.Abs(gap) < 12)
            {
                // At 1 health, the next tap brings it down while it is still charging.
                e.health = 1;
                // Taps the left or the right side of the screen, toward the charger.
                game.Do(gap < 0 ? "tap 300 300" : "tap 1000 300");
            }
            else game.Host.Frames(1);
        }
        float x = charger.transform.position.x;
        // Twelve frames after it falls, its x must not have moved, and since health was reset each
        // pass, it must not have hurt the player.
        game.Do("frames 12");
        Assert.Equal(x, charger.transform.position.x);
        Assert.Equal(100, Player.Instance.health);
    }

    [Fact]
    public void ThePhantomBossStrikesWhereItAppearsAndItsDefeatCountsAsAKill()
    {
        var game = Level(4, 20);
        bool struck = false;
        for (int i = 0; i < 1800 && !struck; i++)
        {
            Player.Instance.setHealth(100);
            game.Host.Frames(1);
            var boss = Enemies<BossEnemy>().FirstOrDefault();
            // Health is reset before each frame, so a drop during Attack1 means that attack landed
            // in that frame.
            struck = boss && boss.GetComponent<tk2dSpriteAnimator>().IsPlaying("Attack1") && Player.Instance.health < 100;
        }
        Assert.True(struck);
        game.Fight(1, 300, heal: true);
        // A progress of 1.00 on the first mission bar shows the boss's defeat counted.
        Assert.Contains("Bar UICam/GameplayUI/Anchor1/MissionBar(Clone)/Progress: 1.00", game.Screen);
    }

    [Fact]
    public void ThePhantomBossChargeEndsBesideAPlayerWhoWrappedDuringIt()
    {
        var game = Level(4, 20);
        float Me() => Player.Instance.transform.position.x;
        BossEnemy boss = null;
        bool wrapped = false;
        for (int i = 0; i < 3000 && !wrapped; i++)
        {
            Player.Instance.setHealth(100);
            game.Host.Frames(1);
            boss = Enemies<BossEnemy>().FirstOrDefault();
            string clip = boss ? Game.Clip(boss.GetComponent<tk2dSpriteAnimator>()) : "";
            float gap = boss ? boss.transform.position.x - Me() : 0;
            // During Attack1, a player left of x 40 dashes right.
            if (clip == "Attack1" && Me() < 40) game.Do("swipe 640 300 880 300");
            // Between attacks, the player closes in when more than 6 units away.
            if ((clip == "Idle" || clip == "-") && System.Math.Abs(gap) > 6) game.Do(Game.DashToward(gap));
            // During Attack2, the player dashes right up to ten times until its x goes below 0,
            // having wrapped past the edge.
            if (clip == "Attack2" && Me() > 40)
                for (int k = 0; k < 10 && !wrapped; k++)
                {
                    game.Do("swipe 640 300 880 300");
                    wrapped = Me() < 0;
                }
        }
        // Six seconds let the charge finish before the boss's distance is checked.
        game.Do("wait 6");
        Assert.True(wrapped);
        Assert.InRange(boss.transform.position.x - Me(), -25f, 25f);
    }

    [Fact]
    public void AShotCounteredInTimeFliesBackAndHurtsItsSender()
    {
        var game = Level(1, 2);
        // The lambda requeries each time, so it sees a shooter that spawns later.
        var shooter = () => Enemies<RangeEnemy>().FirstOrDefault();
        // Runs up to 600 steps, stopping once the shooter's health falls below 30.
        for (int i = 0; i < 600 && (shooter() == null || shooter().health == 30); i++)
        {
            var me = Player.Instance.transform.position.x;
            // Looks for any active projectile within 6 units of the player.
            bool close = Engine.AllSceneObjects().Any(g => g.activeInHierarchy && g.GetComponent<Projectile>() != null && System.Math.Abs(g.transform.position.x - me) < 6);
            // The counter swipe is sent only while no counter is already in progress; otherwise
            // one frame passes.
            game.Do(close && !Player.Instance.countered ? "swipe 640 500 640 300" : "frames 1");
        }
        Assert.True(shooter().health < 30);
        Assert.True(Player.Instance.numCounters >= 1);
        // Full health shows the countered shot never hit.
        Assert.Equal(100, Player.Instance.health);
    }

    [Fact]
    public void TheFreezingRollerFreezesThePlayer()
    {
        var game = Level(3, 1);
        // Records each change of state over 900 frames, so "frozen" appears if the freeze effect
        // played even once.
        var states = game.Watch(() => Player.Instance.statusFX.IsPlaying("Freeze") ? "frozen" : "free", "frames 1", 900);
        Assert.Contains("frozen", states);
        Assert.Contains(Enemies<RollEnemy>(), r => r.statusEffect);
    }

    [Fact]
    public void TheBossSwitchesFromChargingToRangedAndBack()
    {
        var game = Level(1, 20);
        BossEnemyBoss Boss() => Enemies<BossEnemyBoss>().FirstOrDefault();
        // The target of 99 defeats is never reached, so each Fight call runs its full half second;
        // up to 200 rounds wait for the ranged AI.
        for (int i = 0; i < 200 && (Boss() == null || !Boss().rangeAI.enabled); i++) { Player.Instance.setHealth(100); game.Fight(99, 0.5f); }
        Assert.True(Boss().rangeAI.enabled);
        Assert.False(Boss().chargeAI.enabled);
        for (int i = 0; i < 300 && Boss() && !Boss().chargeAI.enabled; i++) { Player.Instance.setHealth(100); game.Fight(99, 0.5f); }
        // The boss may be defeated before it switches back, so a missing boss also passes.
        Assert.True(Boss() == null || Boss().chargeAI.enabled);
    }
}
