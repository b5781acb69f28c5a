using System;
using UnityEngine;

/// <summary>
/// The player's progress and options, kept in PlayerPrefs. Defaults: five hearts, level 1 unlocked,
/// music and effects on, English, ads shown.
/// </summary>
public class DataPersistence
{
    /// <summary>
    /// True when the phone has no Play Games: progress stays on the device and nothing is posted.
    /// </summary>
    public static bool saveToLocal;

    public static int getHeartNumber()
    {
        return PlayerPrefs.GetInt("hearts", 5);
    }

    public static void saveHeartNumber(int hearts)
    {
        PlayerPrefs.SetInt("hearts", hearts);
    }

    public static DateTime getHeartStartDate()
    {
        return PlayerPrefs.HasKey("heartStartDate") ? DateUtils.stringToDate(PlayerPrefs.GetString("heartStartDate")) : DateTime.Now;
    }

    public static void saveHeartStartDate(DateTime date)
    {
        PlayerPrefs.SetString("heartStartDate", DateUtils.dateToString(date));
    }

    public static void saveQuitStageDate(DateTime date)
    {
        PlayerPrefs.SetString("quitStageDate", DateUtils.dateToString(date));
    }

    public static void deleteQuitStageDate()
    {
        PlayerPrefs.DeleteKey("quitStageDate");
    }

    public static string getLanguage()
    {
        return PlayerPrefs.GetString("language", Constants.EN_LANGUAGE);
    }

    public static void setLanguage(string language)
    {
        PlayerPrefs.SetString("language", language);
    }

    public static bool getMusicOption()
    {
        return PlayerPrefs.GetInt("music", 1) == 1;
    }

    public static void saveMusicOption(bool option)
    {
        PlayerPrefs.SetInt("music", option ? 1 : 0);
    }

    public static bool getSFXOption()
    {
        return PlayerPrefs.GetInt("sfx", 1) == 1;
    }

    public static void saveSFXOption(bool option)
    {
        PlayerPrefs.SetInt("sfx", option ? 1 : 0);
    }

    /// <summary>
    /// The highest unlocked level of an abyss.
    /// </summary>
    public static int getMaxLevel(string abyss)
    {
        return PlayerPrefs.GetInt("maxLevel_" + abyss, 1);
    }

    public static void saveMaxLevel(string abyss, int level)
    {
        PlayerPrefs.SetInt("maxLevel_" + abyss, level);
    }

    public static int getLevelPoints(string abyss, int level)
    {
        return PlayerPrefs.GetInt("points_" + abyss + "_" + level, 0);
    }

    public static void saveLevelPoints(string abyss, int level, int points)
    {
        PlayerPrefs.SetInt("points_" + abyss + "_" + level, points);
    }

    /// <summary>
    /// One value per abyss: the last level recorded as played.
    /// </summary>
    public static void saveLastPlayed(string abyss, int level)
    {
        PlayerPrefs.SetInt("lastPlayed_" + abyss, level);
    }

    /// <summary>
    /// A level counts as played when it is not above the last one recorded.
    /// </summary>
    public static bool getAlreadyPlayed(string abyss, int level)
    {
        return level <= PlayerPrefs.GetInt("lastPlayed_" + abyss, 0);
    }

    public static bool alreadyShowedNoGooglePlay()
    {
        return PlayerPrefs.GetInt("showedNoGooglePlay", 0) == 1;
    }

    public static void saveAlreadyShowedNoGooglePlay()
    {
        PlayerPrefs.SetInt("showedNoGooglePlay", 1);
    }

    public static bool showAds()
    {
        return PlayerPrefs.GetInt("adsRemoved", 0) == 0;
    }

    /// <summary>
    /// Records the bought "remove ads"; showAds() is false from then on.
    /// </summary>
    public static void saveAdsRemoved()
    {
        PlayerPrefs.SetInt("adsRemoved", 1);
    }
}
