/*
 * Plays stage 1 from the menu through the Game helper and checks ScoreManager's score, combo and
 * multiplier. Each value is checked against both the manager's fields and the text shown on
 * screen, and the combo achievement is checked as reported to GoogleGamesBinding.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Score, combo and multiplier; the combo achievement.</summary>
public class ScoreTests
{
    [Fact]
    public void KillsInALevelScoreAndBuildTheCombo()
    {
        var game = Game.AtMenu("1").Play();
        Assert.True(GameDirector.Instance.inPlay);
        // Two enemies are fought with an extra swipe; the score must reach 100 and the best combo
        // 5, and the on-screen total and combo must match the manager's fields.
        game.Fight(2, extra: "swipe 640 300 640 500");
        Assert.Equal(2, AIDirector.Instance.enemiesDefeated);
        var score = ScoreManager.Instance;
        Assert.True(score.score >= 100, "score " + score.score);
        Assert.True(score.maxCombo >= 5, "combo " + score.maxCombo);
        Assert.Contains("Text UICam/GameplayUI/TotalScore: " + score.score, game.Screen);
        Assert.Contains("Text UICam/GameplayUI/Combo: " + score.comboMeter, game.Screen);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void MultiplierRaisesScoreAndADamagingHitResetsIt()
    {
        var game = Game.AtMenu("1").Play();
        var score = ScoreManager.Instance;
        score.addMultiplier(0.5f);
        // One frame lets the UI show X1.5; at that multiplier a normal hit adds 15, a RANGED hit
        // adds only 1 more and leaves the multiplier at 1.53, and cancelBonus sets it back to 1
        // and clears the combo.
        game.Do("frames 1");
        Assert.Contains("Text UICam/GameplayUI/Multiplier: X1.5", game.Screen);
        int before = score.score;
        score.addNormal();
        Assert.Equal(before + 15, score.score);
        score.addNormal("RANGED");
        Assert.Equal(before + 16, score.score);
        Assert.Equal(1.53f, score.scoreMultiplier, 3);
        score.cancelBonus();
        Assert.Equal(1f, score.scoreMultiplier);
        Assert.Equal(0, score.comboMeter);
    }

    [Fact]
    public void ComboAchievementUnlocksAtTenNotBefore()
    {
        var game = Game.AtMenu("1").Play();
        // Nine normal hits leave ACHIEVEMENT_ID_01 unreported; the tenth reports it, while
        // ACHIEVEMENT_ID_02 stays unreported.
        for (int i = 0; i < 9; i++) ScoreManager.Instance.addNormal();
        Assert.DoesNotContain("ACHIEVEMENT_ID_01", GoogleGamesBinding.Achievements);
        ScoreManager.Instance.addNormal();
        Assert.Contains("ACHIEVEMENT_ID_01", GoogleGamesBinding.Achievements);
        Assert.DoesNotContain("ACHIEVEMENT_ID_02", GoogleGamesBinding.Achievements);
    }
}
