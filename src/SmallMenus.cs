using UnityEngine;

public class IAPResultHandler : MonoBehaviour
{
    public UILabel resultLabel;

    public void SetText(string text)
    {
        resultLabel.text = text;
    }
}

public static class DebugNew
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}

/// <summary>
/// A level's entry in the level selection; its lock shows while the level is locked.
/// </summary>
public class LevelSelectionMenuListnerNew : MonoBehaviour
{
    public int levelNumber;
    public GameObject lockMark;

    void Start()
    {
        RefreshStatus();
    }

    public void RefreshStatus()
    {
        lockMark.SetActive(levelNumber > UserPrefs.unlockLevelsArrays[UserPrefs.currentEpisode - 1]);
    }
}

/// <summary>
/// The main menu; each game mode's lock shows while the mode is locked.
/// </summary>
public class MainMenuEventListner : MonoBehaviour
{
    public GameObject[] modeLocks;

    void Start()
    {
        RefreshStatus();
    }

    public void RefreshStatus()
    {
        for (int i = 0; i < modeLocks.Length; i++)
            modeLocks[i].SetActive(!UserPrefs.modesUnlockArray[i]);
    }
}

public class UnlockModesEventListner : MonoBehaviour
{
    // The mode that the player asked to unlock.
    public static Constants.GAME_MODE mode;
}
