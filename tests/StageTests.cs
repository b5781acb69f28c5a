/*
 * Plays single levels through a Session and reads the text board, in which each row starts with
 * its number and P marks the player. The tests check the layout, walking by swipe and by tap, how
 * blocks slide and stop, counters, colour mode and holes. They also cover the end-of-level save
 * and the Play Games posts, the pause menu, heart costs, tips and the star thresholds. Kick
 * replays a level's stored solution step by step, so several tests depend on those stored kick
 * positions.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;
using GoogleMobileAds.Common;
using Xunit;

public class StageTests
{
    /// <summary>
    /// Reads the sprite name of the tile at (x, y, 0) on the named tilemap. An empty cell casts to
    /// a null Tile, and reading its sprite then throws.
    /// </summary>
    static string Sprite(string tilemap, int x, int y) => ((Tile)GameObject.Find(tilemap).GetComponent<Tilemap>().GetTile(new Vector3Int(x, y, 0))).sprite.name;

    [Fact]
    public void SetupLaysTheLevelAndTheControlsHelpOpensAndCloses()
    {
        var session = new Session();
        var screen = session.Open("TRUDY", 1);
        // A fresh level starts at 0 kicks, 0 moves and 1000 points.
        Assert.Contains("TextDepth: TRUDY - depth 1\nTextKick: Kicks: 0\nTextMove: Moves: 0\nTextScore: Score: 1000", screen);
        Assert.Contains(" 0  P  .  .  .  .  .  .\n 1  .  .  .  .  .  .  .\n 2  .  .  B  .  .  S  W", screen);
        Assert.Contains("[ControlsPanel: Swipe to walk", screen);
        Assert.Contains("sound: 421026__soundmaker12__visions", screen);
        Assert.DoesNotContain("TipButton", screen);
        Assert.StartsWith("floor-style0-", Sprite("Tilemap1", -5, 3));
        Assert.Equal("wall-style0-0", Sprite("Tilemap2", -5, 4));
        Assert.Equal("over-tile-0", Sprite("Tilemap4", -5, 3));
        Assert.DoesNotContain("ControlsPanel", session.Do("click ControlsPanel"));
        Assert.Contains("[ControlsPanel: Swipe to walk", session.Do("click ControlsButton"));
    }

    [Fact]
    public void SwipeStepsOneCellUnlessTheEdgeOrAWallIsThere()
    {
        var session = new Session();
        session.Open("TRUDY", 1);
        // A swipe up from the top row is blocked, so it counts no move.
        Assert.Contains("Moves: 0", session.Do("click ControlsPanel", "swipe up"));
        // A swipe down moves one row: 1 move, and the score drops by 5 (1000 → 995).
        Assert.Contains("Moves: 1\nTextScore: Score: 995", session.Do("swipe down"));
        Assert.Contains(" 1  P  .", session.screen);
        // Tap targets are given as column then row, as Kick also uses. From (0, 1), the walk to
        // (6, 1) takes 6 steps, so moves reach 1 + 6 = 7.
        session.Do("tap 6 1");
        // The swipe down into the wall at (6, 2) adds no move, so the count stays at 7.
        Assert.Contains("Moves: 7", session.Do("swipe down"));
        Assert.Contains(" 1  .  .  .  .  .  .  P", session.screen);
    }

    [Fact]
    public void TapWalksTheShortestPathAroundBlocksAndNotIntoThem()
    {
        var session = new Session();
        session.Open("TRUDY", 1);
        session.Do("click ControlsPanel", "tap 1 2");
        // The walk from (1, 2) to (3, 2) must go around the block at (2, 2) through row 1: (1,1),
        // (2,1), (3,1), (3,2). That is 4 steps, on top of the 3 already taken, for 7.
        Assert.Contains("Moves: 7", session.Do("tap 3 2"));
        Assert.Contains(" 2  .  .  B  P", session.screen);
        // A tap on the block, or on the wall at the end of row 2, moves nothing: the count stays 7
        // and the player stays put.
        Assert.Contains("Moves: 7", session.Do("tap 2 2", "tap 6 2"));
        Assert.Contains(" 2  .  .  B  P", session.screen);
    }

    [Fact]
    public void AKickedBlockSlidesToTheEdgeStopsOnMudAndBeforeAWall()
    {
        var session = new Session();
        session.Open("TRUDY", 3);
        var level = Session.Current(3);
        // The first kick of level 3 slides the counter block to the right edge and counts one
        // kick.
        Assert.Contains(" 1  .  .  P  .  .  .  B1", session.Kick(level, 0));
        Assert.Contains("Kicks: 1", session.screen);
        Assert.Contains(" 3  .  B  .  .  .  S  W", session.Kick(level, 1));
        // The block that stopped on the mud at column 1 is kicked on, revealing M, and it stops at
        // column 5, just before the wall.
        Assert.Contains(" 3  P  M  .  .  .  B  W", session.Kick(level, 2));
    }

    [Fact]
    public void ACounterCountsDownAndABlockAtZeroStaysLocked()
    {
        var session = new Session();
        session.Open("TRUDY", 2);
        var level = Session.Current(2);
        // After kick 1 the counter shows 0. A swipe into it from the left counts no kick (still 1)
        // and leaves the block where it is.
        Assert.Contains(" 5  .  .  .  B0", session.Kick(level, 1));
        session.Do("tap 2 5");
        Assert.Contains("Kicks: 1", session.Do("swipe right"));
        Assert.Contains(" 5  .  .  P  B0", session.screen);
    }

    [Fact]
    public void InRgbModeEachKickTurnsTheColourAndABlockOnTheEdgeStaysFixed()
    {
        var session = new Session();
        session.Open("ADROS", 1);
        // In the ADROS levels a kicked block changes colour; here it turns blue, and its sprite
        // follows.
        Assert.Contains(" 2  Bb .  .  P", session.Kick(Session.Current(1), 0));
        Assert.Equal("block-glow-blue", GameObject.FindGameObjectsWithTag("Block")[0].GetComponent<SpriteRenderer>().sprite.name);
        // The blue block lies on the left edge. A swipe left into it counts no kick and does not
        // move it.
        Assert.Contains("Kicks: 1", session.Do("tap 1 2", "swipe left"));
        Assert.Contains(" 2  Bb P", session.screen);
        Assert.Contains(" 6  .  .  .  Bg .", session.Do("tap 3 4", "swipe down"));
        Assert.Contains(" 6  .  .  .  Bg P", session.Do("tap 4 6", "swipe left"));
        // The swipe left against the green block in row 6 counts no kick either, so the count
        // stays at 2.
        Assert.Contains("Kicks: 2", session.screen);
    }

    [Fact]
    public void ABlockKickedIntoAHoleFallsAndLeavesTheBoard()
    {
        var session = new Session();
        session.Open("TRUDY", 4);
        session.Kick(Session.Current(4), 0);
        Assert.Contains(" 2  .  B1 .  .  .  .  S\n 3  .  .  .  .  O", session.screen);
        // Only one object tagged Block is left once the kicked block has fallen in.
        Assert.Single(GameObject.FindGameObjectsWithTag("Block"));
    }

    [Fact]
    public void EndOfLevelSavesProgressShowsStarsAndPostsToPlayGames()
    {
        var session = new Session(playGames: true);
        // Levels 2 to 4 at 1000 points give 3 stars each, or 9. Winning level 1 adds 3, for the 12
        // stars posted to both leaderboards and the achievement unlocked on the kick.
        for (int number = 2; number <= 4; number++) DataPersistence.saveLevelPoints("TRUDY", number, 1000);
        session.Open("TRUDY", 1);
        DataPersistence.saveMaxLevel("TRUDY", 1);
        Assert.Contains("Play Games: achievement unlocked achievement_12_stars", session.Kick(Session.Current(1), 0));
        var screen = session.Do("wait 2");
        Assert.Contains("EndScore: 975 pts", screen);
        Assert.Contains("star3: star-full", screen);
        Assert.Equal(2, DataPersistence.getMaxLevel("TRUDY"));
        Assert.Equal(975, DataPersistence.getLevelPoints("TRUDY", 1));
        Assert.Equal(12, Social.scores[Constants.LEADERBOARD_TRUDY]);
        Assert.Equal(12, Social.scores[Constants.LEADERBOARD_ALL_STARS]);
        // The 36-star achievement gets 12 / 36, about 33 %, compared here to zero decimals.
        Assert.Equal(33, Social.achievements[Constants.ACHIEVEMENT_STARS_36], 0);
        // A restart after a won level costs no heart, so all 5 remain.
        Assert.Contains("TextDepth: TRUDY - depth 1\nTextKick: Kicks: 0", session.Do("click RestartButton", "wait 1"));
        Assert.Equal(5, DataPersistence.getHeartNumber());
    }

    [Fact]
    public void WithoutPlayGamesNothingIsPostedAndFewerStarsShow()
    {
        var session = new Session();
        session.Open("TRUDY", 1);
        session.Do("click ControlsPanel", "swipe right", "swipe left");
        session.Kick(Session.Current(1), 0);
        var screen = session.Do("wait 2");
        // The two extra swipes cost 5 points each, so the score is 975 − 10 = 965. That is below
        // 975, so two stars show instead of three.
        Assert.Contains("EndScore: 965 pts", screen);
        Assert.Contains("star2: star-full", screen);
        Assert.Contains("star3: star-empty", screen);
        Assert.Empty(Social.scores);
        // Without Play Games the end panel offers no NoAdsButton.
        Assert.DoesNotContain("NoAdsButton", screen);
    }

    [Fact]
    public void NextAfterAnAbyssLastLevelOpensTheLevelSelection()
    {
        var session = new Session(playGames: true);
        session.Open("TRUDY", 5);
        var level = Session.Current(5);
        for (int kick = 0; kick < level.minSolution; kick++) session.Kick(level, kick);
        Assert.Equal(100, Social.achievements[Constants.ACHIEVEMENT_TRUDY]);
        // Next after the abyss's fifth level returns to the level selection instead of opening a
        // further level.
        Assert.Contains("== LevelSelection ==", session.Do("wait 2", "click NextButton", "wait 2"));
    }

    [Fact]
    public void PauseMenuResumesAndSavesTheMusicAndEffectsSwitches()
    {
        var session = new Session();
        session.Open("TRUDY", 1);
        Assert.Contains("PauseMenuTitle: Pause", session.Do("click ControlsPanel", "click PauseMenuButton"));
        // While paused, swipes are ignored.
        Assert.Contains("Moves: 0", session.Do("swipe down"));
        Assert.Contains("[MusicButton: Music] switch-off", session.Do("click MusicButton"));
        Assert.Contains("[SFXButton: Effects] switch-off", session.Do("click SFXButton"));
        // Both switches are saved at once in DataPersistence.
        Assert.False(DataPersistence.getMusicOption());
        Assert.False(DataPersistence.getSFXOption());
        Assert.DoesNotContain("PauseMenuTitle", session.Do("click ResumeButton"));
        Assert.Contains("PauseMenuTitle", session.Do("back"));
        // Resume, the back key and a tap on the background each toggle the pause menu. Afterwards
        // swipes count again.
        Assert.DoesNotContain("PauseMenuTitle", session.Do("click PauseMenuBackground"));
        Assert.Contains("Moves: 1", session.Do("swipe down"));
    }

    [Fact]
    public void RestartAndQuitMidLevelCostAHeartAndWithNoneTheDialogOpens()
    {
        var session = new Session();
        session.Open("TRUDY", 1);
        var screen = session.Do("click ControlsPanel", "swipe down", "click PauseMenuButton", "click PauseMenuPanel/RestartButton", "wait 1");
        Assert.Contains("Moves: 0", screen);
        Assert.Contains(" 0  P  .", screen);
        // A restart mid-level costs one heart (5 → 4), and quitting costs another (→ 3), which
        // empties the fourth heart icon.
        Assert.Equal(4, DataPersistence.getHeartNumber());
        Assert.Contains("== LevelSelection ==", session.Do("click PauseMenuButton", "click PauseMenuPanel/QuitButton"));
        Assert.Equal(3, DataPersistence.getHeartNumber());
        Assert.Contains("Heart4: heart-empty", session.screen);
        session.Do("click LevelSelectButton 01", "wait 1");
        DataPersistence.saveHeartNumber(0);
        screen = session.Do("click PauseMenuButton", "click PauseMenuPanel/RestartButton");
        Assert.Contains("DialogText: You have no hearts left.", screen);
        // With no hearts, Restart opens the no-hearts dialog and closes the pause menu.
        Assert.DoesNotContain("PauseMenuTitle", screen);
    }

    [Fact]
    public void TipsShowTheInterstitialThenMakeTheStoredKicksUpToAThirdOfThem()
    {
        var session = new Session();
        // The tip button appears only on a level already played, which is why this test marks
        // level 5 as played. Level 1 in a fresh Session shows no tip button.
        DataPersistence.saveLastPlayed("TRUDY", 5);
        session.Open("TRUDY", 5);
        var screen = session.Do("click TipButton");
        Assert.Contains("interstitial ad shown", screen);
        Assert.Contains(" 2  P  .  .  .  .  B  W", screen);
        // A tip first shows the interstitial ad, then walks to the first stored kick and makes it:
        // 1 kick, with 40 moves counted for the walk.
        Assert.Contains("Kicks: 1\nTextMove: Moves: 40", screen);
        Assert.Contains("[TipButton: Tip]", screen);
        screen = session.Do("click TipButton");
        Assert.Contains(" 4  .  .  .  .  .  B  .", screen);
        Assert.Contains("Kicks: 2", screen);
        // After the second tip the button is gone.
        Assert.DoesNotContain("TipButton", screen);
    }

    [Fact]
    public void AFailedTipAdShowsTheToastAndGivesTheTipBack()
    {
        var session = new Session();
        DataPersistence.saveLastPlayed("TRUDY", 4);
        session.Open("TRUDY", 4);
        AdTestSwitch.failLoads = true;
        var screen = session.Do("click TipButton");
        Assert.Contains("toast: The ad could not be loaded. Try again later.", screen);
        Assert.Contains("[TipButton: Tip]", screen);
        Assert.Contains("Kicks: 0", screen);
        // A failed tip ad makes no kick and leaves the button, and the level can still be played.
        Assert.Contains("Moves: 1", session.Do("swipe down"));
    }

    [Fact]
    public void StarsFollowTheStoredSolutionsScore()
    {
        new Session();
        // A new LevelLoader gives the first level on its own. With no score set, it has 0 stars.
        var level = new LevelLoader().getLevel(0);
        Assert.Equal(0, level.getStars());
        // The score bands are 1–924 → 1 star, 925–974 → 2 stars and 975 and up → 3 stars.
        foreach (var (score, stars) in new[] { (1, 1), (924, 1), (925, 2), (974, 2), (975, 3), (1000, 3) })
        {
            level.savedScore = score;
            Assert.Equal(stars, level.getStars());
        }
    }
}
