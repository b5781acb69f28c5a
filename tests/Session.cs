using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Common;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh phone with the game installed, driven by the example's commands.</summary>
public class Session
{
    static Session()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt"));
    }

    public readonly Host host;
    public string screen;

    public Session(bool playGames = false)
    {
        PlayerPrefs.DeleteAll();
        AdTestSwitch.failLoads = false;
        UnityPurchasing.paysForTests = false;
        host = new Host(playGames);
        screen = host.Screen();
    }

    public string Do(params string[] commands)
    {
        foreach (var command in commands) screen = host.Run(command);
        Assert.Empty(Engine.errors);
        return screen;
    }

    public static BoardManager Board => GameManager.instance.getBoardManager();

    /// <summary>From the start screen to a level of an abyss, with the levels up to it unlocked.</summary>
    public string Open(string abyss, int level)
    {
        DataPersistence.saveMaxLevel(abyss, level);
        Do("click StartGameButton");
        if (screen.Contains("OKButton")) Do("click OKButton");
        return Do("click " + abyss, "click LevelSelectButton " + level.ToString("D2"));
    }

    /// <summary>Walks to a stored kick's cell and swipes toward the block.</summary>
    public string Kick(Level level, int kick)
    {
        Do("tap " + level.kickPositions[kick, 1] + " " + level.kickPositions[kick, 0]);
        return Do("swipe " + new[] { "up", "right", "down", "left" }[level.getKickDirection(kick)]);
    }

    public static Level Current(int number) => GameManager.instance.getLevelLoader().getLevel(number - 1);
}
