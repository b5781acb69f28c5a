/*
 * Drives the menus through a Session, which starts each test with cleared PlayerPrefs and reset ad
 * and store switches. Several tests write DataPersistence values before moving between screens,
 * and the screens must then show them. The tests cover language choice and how it is kept, the
 * credits, the paths with and without Play Games, the back key, the level-selection display, and
 * hearts: spending them, refilling them by video or by time, and keeping them when ads are
 * removed. They also check the paid store and the rule for which levels count as played.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using GoogleMobileAds.Common;
using Xunit;

public class MenuTests
{
    [Fact]
    public void LanguageButtonsSwitchEveryTextAndTheChoiceIsKept()
    {
        var session = new Session();
        var screen = session.Do("click PortugueseButton");
        Assert.Contains("[StartGameButton: Iniciar]", screen);
        Assert.Contains("[PortugueseButton] flag-portuguese-selected", screen);
        // A second Host, built without a new Session and so without clearing PlayerPrefs, must
        // still start in Portuguese, which shows that the choice was stored.
        Assert.Contains("[StartGameButton: Iniciar]", new Host(false).Screen());
        Assert.Contains("[StartGameButton: Start]", session.Do("click EnglishButton"));
        Assert.Equal(Constants.EN_LANGUAGE, DataPersistence.getLanguage());
    }

    [Fact]
    public void MusicCreditsOpenAndClose()
    {
        var session = new Session();
        Assert.Contains("visions by soundmaker12", session.Do("click MusicCreditsButton"));
        Assert.DoesNotContain("visions", session.Do("click CloseButton"));
    }

    [Fact]
    public void AchievementsShowThePlayGamesScreenOrTheErrorDialog()
    {
        Assert.Contains("Play Games achievements: none yet", new Session(playGames: true).Do("click AchievementsButton"));
        var screen = new Session().Do("click AchievementsButton");
        Assert.Contains("DialogText: Google Play Games is not installed", screen);
        // OK must close the "not installed" dialog.
        Assert.DoesNotContain("DialogText", new Session().Do("click AchievementsButton", "click OKButton"));
    }

    [Fact]
    public void StartWithPlayGamesOpensTheAbyssSelection()
    {
        var screen = new Session(playGames: true).Do("click StartGameButton");
        Assert.Contains("[TRUDY: TRUDY]\n[MIEP: MIEP]\n[ADROS: ADROS]", screen);
        // With Play Games signed in, no local-save notice is shown and the game does not save
        // locally.
        Assert.False(DataPersistence.saveToLocal);
    }

    [Fact]
    public void WithoutPlayGamesTheLocalSaveNoticeComesOnce()
    {
        var session = new Session();
        Assert.Contains("DialogText", session.Do("click StartGameButton"));
        Assert.Contains("== AbyssSelection ==", session.Do("click OKButton"));
        Assert.True(DataPersistence.saveToLocal);
        var host = new Host(false);
        // A later Host, with the acceptance already stored, goes straight to the abyss selection,
        // so the notice appears only once.
        Assert.Contains("== AbyssSelection ==", host.Run("click StartGameButton"));
    }

    [Fact]
    public void BackKeyOnTheStartScreenQuits()
    {
        var session = new Session();
        Assert.Contains("the game closes", session.Do("back"));
        Assert.True(session.host.Quit);
    }

    [Fact]
    public void LevelSelectionShowsTheChosenAbyssProgressStarsAndLocks()
    {
        var session = new Session();
        DataPersistence.saveMaxLevel("MIEP", 3);
        DataPersistence.saveLevelPoints("MIEP", 1, 980);
        DataPersistence.saveLevelPoints("MIEP", 2, 880);
        var screen = session.Do("click StartGameButton", "click OKButton", "click MIEP");
        // With points on two of the five levels, completion is 40 %. The stars add up as 980 → 3
        // and 880 → 1 (below the 925 needed for two, per StageTests), giving 4 of 15.
        Assert.Contains("AbyssName: Abyss MIEP\nAbyssCompletion: 40% complete\nAbyssLine: #8FC79A\nStarNumber: 4/15", screen);
        Assert.Contains("LevelItem(Clone): #8FC79A\n  [LevelSelectButton: 01] level-stone-1\n    star1: star-full\n    star2: star-full\n    star3: star-full", screen);
        Assert.Contains("[LevelSelectButton: 02] level-stone-2\n    star1: star-full\n    star2: star-empty", screen);
        Assert.Contains("[LevelSelectButton: 03] level-stone-3\n", screen);
        // A max level of 3 unlocks levels 1 to 3. Level 3 shows no stars because it has no points,
        // and level 4 is locked.
        Assert.Contains("[LevelSelectButton: 04] (locked) level-stone-0\n", screen);
        Assert.Contains("banner ad shown", screen);
        // Without Play Games the leaderboard button is absent.
        Assert.DoesNotContain("LeaderboardButton", screen);
        Assert.Contains("== AbyssSelection ==", session.Do("click ButtonBack"));
        // The back key on the level selection returns to the abyss selection, just as ButtonBack
        // does.
        Assert.Contains("== AbyssSelection ==", session.Do("click MIEP", "back"));
    }

    [Fact]
    public void TheLeaderboardButtonShowsTheAbyssLeaderboardWithPlayGames()
    {
        var session = new Session(playGames: true);
        var screen = session.Do("click StartGameButton", "click ADROS", "click LeaderboardButton");
        // No score has been reported to this board, so the stub answers "no score yet".
        Assert.Contains("Play Games leaderboard leaderboard_adros_stars: no score yet", screen);
    }

    [Fact]
    public void ALevelNeedsAHeartElseTheNoHeartsDialogOpens()
    {
        var session = new Session();
        DataPersistence.saveHeartNumber(0);
        var screen = session.Do("click StartGameButton", "click OKButton", "click TRUDY", "click LevelSelectButton 01");
        Assert.Contains("== LevelSelection ==", screen);
        Assert.Contains("DialogText: You have no hearts left.", screen);
        Assert.DoesNotContain("DialogText", session.Do("click ButtonNo"));
        // Declining the refill closes the dialog and leaves the hearts at 0.
        Assert.Equal(0, DataPersistence.getHeartNumber());
    }

    [Fact]
    public void TheRewardedVideoRefillsTheHeartsAndAFailedOneShowsTheToast()
    {
        var session = new Session();
        DataPersistence.saveHeartNumber(0);
        session.Do("click StartGameButton", "click OKButton", "click TRUDY", "click LevelSelectButton 01");
        AdTestSwitch.failLoads = true;
        // While ad loads fail, Yes only shows the toast and gives no hearts.
        Assert.Contains("toast: The ad could not be loaded.", session.Do("click ButtonYes"));
        Assert.Equal(0, DataPersistence.getHeartNumber());
        AdTestSwitch.failLoads = false;
        var screen = session.Do("click ButtonYes");
        Assert.Contains("rewarded video shown", screen);
        Assert.Contains("Heart5: heart-full", screen);
        Assert.DoesNotContain("DialogText", screen);
        // A watched rewarded video fills all five hearts and closes the dialog.
        Assert.Equal(5, DataPersistence.getHeartNumber());
    }

    [Fact]
    public void HeartsRefillOnePerRechargePeriodFromTheStoredDate()
    {
        var session = new Session();
        DataPersistence.saveHeartNumber(2);
        // The start date lies two full recharge periods plus 300 s in the past. Two hearts are
        // added (2 → 4), and the stored start moves forward by exactly two periods, keeping the
        // 300 s toward the next heart.
        var start = DateTime.Now.AddSeconds(-(2 * Constants.HEART_RECHARGE_SECONDS + 300));
        DataPersistence.saveHeartStartDate(start);
        var screen = session.Do("click StartGameButton", "click OKButton", "click TRUDY");
        Assert.Contains("Heart4: heart-full\nHeart5: heart-empty", screen);
        Assert.Equal(4, DataPersistence.getHeartNumber());
        Assert.Equal(DateUtils.dateToString(start.AddSeconds(2 * Constants.HEART_RECHARGE_SECONDS)), DateUtils.dateToString(DataPersistence.getHeartStartDate()));
        DataPersistence.saveHeartStartDate(DateTime.Now.AddSeconds(-5 * Constants.HEART_RECHARGE_SECONDS));
        session.Do("wait 10");
        // A start date five periods back would add five hearts to 4, but the count is capped at 5.
        Assert.Equal(5, DataPersistence.getHeartNumber());
    }

    [Fact]
    public void WithoutAdsNoHeartIsLost()
    {
        var session = new Session();
        // Once ads are removed, quitting a level mid-way costs no heart and no banner is shown.
        DataPersistence.saveAdsRemoved();
        session.Open("TRUDY", 1);
        session.Do("click ControlsPanel", "click PauseMenuButton", "click PauseMenuPanel/QuitButton");
        Assert.Equal(5, DataPersistence.getHeartNumber());
        Assert.DoesNotContain("banner ad", session.screen);
        DataPersistence.saveHeartNumber(0);
        // With no hearts, Yes refills them directly, without any rewarded video, and the dialog
        // closes.
        var screen = session.Do("click LevelSelectButton 01", "click ButtonYes");
        Assert.Contains("Heart1: heart-full", screen);
        Assert.DoesNotContain("rewarded video", screen);
        Assert.DoesNotContain("DialogText", screen);
    }

    [Fact]
    public void RemoveAdsIsUnpaidUnlessTheStoreTakesThePayment()
    {
        var session = new Session(playGames: true);
        session.Open("TRUDY", 1);
        // One stored kick finishes TRUDY level 1. With Play Games the end panel then offers
        // NoAdsButton, which buys product sp_na.
        session.Kick(Session.Current(1), 0);
        Assert.Contains("store: purchase of sp_na not paid", session.Do("wait 2", "click NoAdsButton"));
        Assert.True(DataPersistence.showAds());
        // Only after the store is set to pay does the purchase go through ProcessPurchase and
        // switch the ads off.
        UnityPurchasing.paysForTests = true;
        Assert.Contains("store: purchase of sp_na paid", session.Do("click NoAdsButton"));
        Assert.False(DataPersistence.showAds());
    }

    [Fact]
    public void ALevelCountsAsPlayedUpToTheLastRecordedOneOfItsAbyss()
    {
        PlayerPrefs.DeleteAll();
        // Recording level 2 as last played marks levels 1 and 2 of MIEP as played, but not level
        // 3, and leaves other abysses untouched.
        DataPersistence.saveLastPlayed("MIEP", 2);
        Assert.True(DataPersistence.getAlreadyPlayed("MIEP", 1));
        Assert.True(DataPersistence.getAlreadyPlayed("MIEP", 2));
        Assert.False(DataPersistence.getAlreadyPlayed("MIEP", 3));
        Assert.False(DataPersistence.getAlreadyPlayed("TRUDY", 1));
    }
}
