/*
 * Each row starts a level straight from the menu, feeds MissionManager one kind of event, and
 * checks the bar's shown progress and then the pass result. Rows name the stage, the level, the
 * bar's anchor number, an action string, the expected result and the expected progress.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>A mission of each kind in the tables passes or fails by its rule, and its bar shows it.</summary>
public class MissionTests
{
    [Theory]
    [InlineData("1", "rain_1", 1, "kill 2", false, 0.67f)]
    [InlineData("1", "rain_7", 2, "counter", true, 1f)]
    [InlineData("1", "rain_3", 2, "health 40", false, 0f)]
    [InlineData("1", "rain_10", 2, "", true, 1f)]
    [InlineData("1", "rain_6", 2, "air 3", true, 1f)]
    [InlineData("2", "fire_4", 2, "airkill", true, 1f)]
    [InlineData("1", "rain_2", 2, "combo 10", true, 1f)]
    [InlineData("1", "rain_4", 2, "time 91", false, 0f)]
    [InlineData("3", "ice_2", 2, "freeze", false, 0f)]
    [InlineData("1", "rain_5", 2, "", true, 1f)]
    [InlineData("1", "rain_9", 2, "", true, 1f)]
    [InlineData("0", "tutorial_1", 1, "", true, 1f)]
    [InlineData("5", "survival_1", 1, "", false, 1f)]
    [InlineData("1", "rain_8", 2, "attacks 61", false, 0f)]
    public void EachMissionKindPassesOrFailsByItsRule(string stage, string level, int bar, string action, bool passed, float shown)
    {
        var game = Game.AtMenu(stage).Do("click UICam/MainMenu StartGame " + level).UntilPlay();
        var missions = MissionManager.Instance;
        // Appending " 1" gives every action a count: "" splits to ["", "1"] with n 1, and "kill 2"
        // to ["kill", "2", "1"] with n 2.
        var a = (action + " 1").Split(' ');
        int n = int.Parse(a[1]);
        // Kills and attacks are sent n times; every other event is sent once, with n as its
        // argument.
        for (int i = 0; i < (a[0] == "kill" || a[0] == "attacks" ? n : 1); i++)
            switch (a[0])
            {
                case "kill": missions.UpdateKillCount(); break;
                case "counter": missions.UpdateCounter(); break;
                case "health": missions.UpdateHealth(n); break;
                case "air": missions.UpdateAirTime(n); break;
                case "airkill": missions.UpdateAirKill(); break;
                case "combo": missions.UpdateCombo(n); break;
                case "time": missions.TimeAttack(n); break;
                case "freeze": missions.IsFreeze(); break;
                case "attacks": missions.LimitedAttacks(); break;
            }
        // Progress is printed with two decimals under the invariant culture; two kills in rain_1
        // show 0.67.
        Assert.Contains(string.Format(CultureInfo.InvariantCulture, "Bar UICam/GameplayUI/Anchor{0}/MissionBar(Clone)/Progress: {1:0.00}", bar, shown), game.Screen);
        // Other rows then get three kills, so the result depends on the mission being tested.
        if (a[0] != "kill") for (int i = 0; i < 3; i++) missions.UpdateKillCount();
        Assert.Equal(passed, missions.MissionPassed());

        if (level == "rain_10") Assert.False(missions.AirDamage(true));
        if (level == "rain_5") Assert.False(Player.Instance.enableSwitchWeapon);
        if (level == "rain_9") Assert.True(Player.Instance.gunMode);
        // rain_4 is checked again after a second of play.
        if (level == "rain_4") { game.Do("wait 1"); Assert.False(missions.MissionPassed()); }
    }
}
