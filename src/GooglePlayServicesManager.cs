/*
 * Each public method turns an abyss name or a star count into an id from Constants and passes it
 * to Social, with an empty result callback, so a failed report is silently dropped. The three
 * abyss-specific ids all come from one three-way choice in forAbyss. showLeaderboard calls the
 * Play Games platform directly and, unlike the reporting methods, does not check saveToLocal.
 */
using System;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Play Games achievements and leaderboards: an abyss completed, stars collected, each abyss's stars
/// and all stars. Nothing is posted while progress is saved locally.
/// </summary>
public class GooglePlayServicesManager
{
    public static void displayAbyssAchievement(string abyss)
    {
        if (!DataPersistence.saveToLocal)
        {
            Social.ReportProgress(abyssAchievement(abyss), 100.0, (bool success) => { });
        }
    }

    /// <summary>
    /// Each star achievement progresses by the share of its stars collected.
    /// </summary>
    public static void displayStarsAchievement(int stars)
    {
        if (!DataPersistence.saveToLocal)
        {
            // Progress is the share of 12 or 36 stars, capped at 100. For example, 18 stars gives
            // 100 (not 150) for the 12-star achievement and 50 for the 36-star one. The product is
            // a double, so 5 stars gives about 41.67 rather than a truncated integer.
            Social.ReportProgress(Constants.ACHIEVEMENT_STARS_12, Math.Min(100.0, stars * 100.0 / 12), (bool success) => { });
            Social.ReportProgress(Constants.ACHIEVEMENT_STARS_36, Math.Min(100.0, stars * 100.0 / 36), (bool success) => { });
        }
    }

    public static void postAbyssScore(string abyss, int stars)
    {
        if (!DataPersistence.saveToLocal)
        {
            Social.ReportScore(stars, abyssLeaderboard(abyss), (bool success) => { });
        }
    }

    public static void postAllStarsScore(int stars)
    {
        if (!DataPersistence.saveToLocal)
        {
            Social.ReportScore(stars, Constants.LEADERBOARD_ALL_STARS, (bool success) => { });
        }
    }

    public static void showLeaderboard(string abyss)
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(abyssLeaderboard(abyss));
    }

    private static string abyssAchievement(string abyss)
    {
        return forAbyss(abyss, Constants.ACHIEVEMENT_TRUDY, Constants.ACHIEVEMENT_MIEP, Constants.ACHIEVEMENT_ADROS);
    }

    private static string abyssLeaderboard(string abyss)
    {
        return forAbyss(abyss, Constants.LEADERBOARD_TRUDY, Constants.LEADERBOARD_MIEP, Constants.LEADERBOARD_ADROS);
    }

    /// <summary>
    /// The comparison is exact and case-sensitive, so "trudy", a misspelling or null all fall
    /// through to the adros id.
    /// </summary>
    private static string forAbyss(string abyss, string trudy, string miep, string adros)
    {
        if (abyss == "TRUDY")
        {
            return trudy;
        }
        else if (abyss == "MIEP")
        {
            return miep;
        }
        else
        {
            return adros;
        }
    }
}
