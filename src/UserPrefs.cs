/*
 * Keeps the player's progress and settings in static fields that other code reads and writes
 * directly. Save writes the ints with SetInt, writes each array as a comma-joined string and packs
 * ten booleans into one "flags" string, then flushes. Load reverses this only when "flags" exists,
 * so a first launch keeps the defaults below. The flags must be read in the same order they were
 * written.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's settings and progress. Save and Load keep them in PlayerPrefs; the per-level
/// values (mistakes, time bonus, respawn pose) are not saved.
/// </summary>
public static class UserPrefs
{
    public static int currentEpisode = 1;
    public static int currentLevel = 1;
    public static int currentLevelForRateUs = 1;
    public static int currentLevelForTDaq = 0;
    public static int unlockedEpisodeNumber = 1;
    /// <summary>
    /// Indexed by episode minus one, each entry holds that episode's highest unlocked level, so {1}
    /// opens only level 1 of episode 1.
    /// </summary>
    public static int[] unlockLevelsArrays = { 1 };
    public static bool[] episodeUnlockArray = { true };
    /// <summary>
    /// There is one entry per main-menu mode lock, and only the first mode starts unlocked.
    /// </summary>
    public static bool[] modesUnlockArray = { true, false, false, false };
    public static int[] starsAgainstLevel = new int[24];
    public static int totalCoins = 0;
    public static int coinsCollected = 0;
    // 0 is the steering wheel, 1 tilt, 2 buttons.
    public static int accelerometerFactor = 0;
    /// <summary>
    /// The ad code stores the string of a DateTime.ToBinary value here.
    /// </summary>
    public static string adLastTime = "0";

    public static bool isSound = true;
    public static bool isAudioDisabled = false;
    public static bool isAppFirstLaunch = true;
    public static bool isTutorialShown = false;
    public static bool isAllHintsUnlocked = false;
    public static bool isCoinsPurchsed = false;
    public static bool isIgnoreAds = false;
    public static bool isRatesUS = false;
    public static bool RateUsNeverClicked = false;
    public static bool isNewEpisodeUnlocked = false;

    /// <summary>
    /// These are not saved, so each run starts them at zero and identity.
    /// </summary>
    public static int mistakes = 0;
    public static int timeBonus = 0;
    public static Vector3 respawnPosition;
    public static Quaternion respawnRotation = Quaternion.identity;

    public static void Save()
    {
        PlayerPrefs.SetInt("currentEpisode", currentEpisode);
        PlayerPrefs.SetInt("currentLevel", currentLevel);
        PlayerPrefs.SetInt("currentLevelForRateUs", currentLevelForRateUs);
        PlayerPrefs.SetInt("currentLevelForTDaq", currentLevelForTDaq);
        PlayerPrefs.SetInt("unlockedEpisodeNumber", unlockedEpisodeNumber);
        // string.Join gives "1,3" for ints and "True,False" for bools, and Load splits and parses
        // both back.
        PlayerPrefs.SetString("unlockLevelsArrays", string.Join(",", unlockLevelsArrays));
        PlayerPrefs.SetString("episodeUnlockArray", string.Join(",", episodeUnlockArray));
        PlayerPrefs.SetString("modesUnlockArray", string.Join(",", modesUnlockArray));
        PlayerPrefs.SetString("starsAgainstLevel", string.Join(",", starsAgainstLevel));
        PlayerPrefs.SetInt("totalCoins", totalCoins);
        PlayerPrefs.SetInt("coinsCollected", coinsCollected);
        PlayerPrefs.SetInt("accelerometerFactor", accelerometerFactor);
        PlayerPrefs.SetString("adLastTime", adLastTime);
        // Load reads index 0, isSound, through index 9, isNewEpisodeUnlocked; a new flag needs the
        // same position in both methods.
        PlayerPrefs.SetString("flags", string.Join(",", new bool[] { isSound, isAudioDisabled, isAppFirstLaunch, isTutorialShown,
            isAllHintsUnlocked, isCoinsPurchsed, isIgnoreAds, isRatesUS, RateUsNeverClicked, isNewEpisodeUnlocked }));
        PlayerPrefs.Save();
    }

    public static void Load()
    {
        // Every Save writes "flags", so its absence means nothing was saved and the defaults stay.
        if (!PlayerPrefs.HasKey("flags"))
            return;
        currentEpisode = PlayerPrefs.GetInt("currentEpisode");
        currentLevel = PlayerPrefs.GetInt("currentLevel");
        currentLevelForRateUs = PlayerPrefs.GetInt("currentLevelForRateUs");
        currentLevelForTDaq = PlayerPrefs.GetInt("currentLevelForTDaq");
        unlockedEpisodeNumber = PlayerPrefs.GetInt("unlockedEpisodeNumber");
        unlockLevelsArrays = PlayerPrefs.GetString("unlockLevelsArrays").Split(',').Select(int.Parse).ToArray();
        episodeUnlockArray = PlayerPrefs.GetString("episodeUnlockArray").Split(',').Select(bool.Parse).ToArray();
        modesUnlockArray = PlayerPrefs.GetString("modesUnlockArray").Split(',').Select(bool.Parse).ToArray();
        starsAgainstLevel = PlayerPrefs.GetString("starsAgainstLevel").Split(',').Select(int.Parse).ToArray();
        totalCoins = PlayerPrefs.GetInt("totalCoins");
        coinsCollected = PlayerPrefs.GetInt("coinsCollected");
        accelerometerFactor = PlayerPrefs.GetInt("accelerometerFactor");
        adLastTime = PlayerPrefs.GetString("adLastTime");
        bool[] flags = PlayerPrefs.GetString("flags").Split(',').Select(bool.Parse).ToArray();
        isSound = flags[0];
        isAudioDisabled = flags[1];
        isAppFirstLaunch = flags[2];
        isTutorialShown = flags[3];
        isAllHintsUnlocked = flags[4];
        isCoinsPurchsed = flags[5];
        isIgnoreAds = flags[6];
        isRatesUS = flags[7];
        RateUsNeverClicked = flags[8];
        isNewEpisodeUnlocked = flags[9];
    }
}
