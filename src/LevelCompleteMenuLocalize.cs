/*
 * Shows the level-complete results screen. Start reads the current level and its star count from
 * UserPrefs, sets which buttons and stars are visible, fills the cash and penalty labels, credits
 * the coins and saves. The star count for level n is read from starsAgainstLevel[n-1], and the
 * same count picks the reward through LEVELCOMPLETEREWARD[stars-1]. The button handlers then
 * advance or keep the level number and hand control to GameManager states and a scene load.
 * OnDestroy re-enables the HUD that Start disabled.
 */
using UnityEngine;

public class LevelCompleteMenuLocalize : MonoBehaviour
{
	public UILabel levelCompleteCash;
    public UILabel timeBonusCash;
    public UILabel totalCash;
    public UILabel penalties;

    public GameObject nextBtn;
    public GameObject restartBtn;
    public GameObject homeBtn1;

    public GameObject homebtn2;

    public GameObject Star1Filled;
    public GameObject Star2Filled;
    public GameObject Star3Filled; 
    
    /// <summary>
    /// When true, OnDestroy turns sound back on and clears the flag.
    /// </summary>
    bool isSoundChanged = false;
    #region Lifecycle Functions

    /// <summary>
    /// Undoes the DisableHud call made in Start once this menu is destroyed.
    /// </summary>
    void OnDestroy()
    {

        SingeltonBase<SubMenusManager>.Instance.EnableHud();

        if (isSoundChanged)
        {

            isSoundChanged = false;

	        UserPrefs.isSound = true;
        }

    }

    #endregion

    #region Private Functions

    void Start()
    {
        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.APPLAUSESOUND);

        // At level 24 the next button and the first home button are hidden and the second home
        // button is shown; every other level shows the reverse.
        if(UserPrefs.currentLevel == 24)
        {
            nextBtn.SetActive(false);
            homeBtn1.SetActive(false);
            homebtn2.SetActive(true);
        }
        else
        {
            nextBtn.SetActive(true);
            homeBtn1.SetActive(true);
            homebtn2.SetActive(false);
        }

        // Turns on one filled star per star earned, so 2 stars lights the first two; any count
        // other than 1 to 3 leaves all three off.
        if(UserPrefs.starsAgainstLevel[UserPrefs.currentLevel-1] == 3)
        {
            Star1Filled.SetActive (true);
			Star2Filled.SetActive (true);
			Star3Filled.SetActive (true);
        }
        else if(UserPrefs.starsAgainstLevel[UserPrefs.currentLevel-1] == 2)
        {
            Star1Filled.SetActive (true);
			Star2Filled.SetActive (true);
			Star3Filled.SetActive (false);
        }
        else if(UserPrefs.starsAgainstLevel[UserPrefs.currentLevel-1] == 1)
        {
            Star1Filled.SetActive (true);
			Star2Filled.SetActive (false);
			Star3Filled.SetActive (false);
        }
        else  
        {
            Star1Filled.SetActive (false);
			Star2Filled.SetActive (false);
			Star3Filled.SetActive (false);
        }

        // Logs completion with the level number appended to "Level" and the star count, so level 7
        // with 3 stars logs "Level7" and 3.
        SingeltonBase<GAManager>.Instance.LogProgressionEvent (GameAnalyticsSDK.GAProgressionStatus.Complete, "indoor", "LevelComplete", 
                                                               "Level" + UserPrefs.currentLevel, UserPrefs.starsAgainstLevel[UserPrefs.currentLevel-1]);

        SingeltonBase<SubMenusManager>.Instance.DisableHud();

        // The reward is indexed by stars minus one, so 2 stars reads LEVELCOMPLETEREWARD[1].
        levelCompleteCash.text = Constants.LEVELCOMPLETEREWARD[UserPrefs.starsAgainstLevel[UserPrefs.currentLevel-1]-1].ToString();

        // Shows the mistake count capped at 60, so 75 mistakes displays "60".
        if(UserPrefs.mistakes < 60)
        {
            penalties.text = UserPrefs.mistakes.ToString();
        }
        else
        {
            penalties.text = "60";
        }
        timeBonusCash.text = UserPrefs.timeBonus.ToString ();
        playAnimationOnLabels();
        // The total is the reward plus the time bonus, so a reward of 200 with a bonus of 50 shows
        // 250. The same sum is passed to AddCoins and then persisted by Save.
        totalCash.text = (Constants.LEVELCOMPLETEREWARD[UserPrefs.starsAgainstLevel[UserPrefs.currentLevel-1]-1] + UserPrefs.timeBonus).ToString();
       
        SingeltonBase<GameManager>.Instance.AddCoins(Constants.LEVELCOMPLETEREWARD[UserPrefs.starsAgainstLevel[UserPrefs.currentLevel-1]-1] + UserPrefs.timeBonus);

        UserPrefs.Save ();
    }

    #endregion

    #region Public Functions

    public void bttnContinueClicked()
    {
        

        // Level 24 is not advanced, so continuing from it keeps the same level number; any other
        // level moves to the next one before the scene load.
        if(UserPrefs.currentLevel != 24)
        {
            UserPrefs.currentLevel ++;
        }

        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.GameState.SHOWAD);
		SingeltonBase<SoundManager>.Instance.StopLevelCompleteSound();
		SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, GameManager.GameState.LOADING);
        StartCoroutine(SingeltonBase<MenuManager>.Instance.LoadScene(1f));

    }

    /// <summary>
    /// Advances the level the same way as bttnContinueClicked, then destroys the HUD and unloads
    /// assets before switching to the main menu state.
    /// </summary>
    public void bttnHomeClicked()
    {
        
       

        if(UserPrefs.currentLevel != 24)
        {
            UserPrefs.currentLevel ++;
        }
        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.GameState.SHOWAD);
        SingeltonBase<SubMenusManager>.Instance.DestroyHud ();
		Resources.UnloadUnusedAssets();
        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.GameState.GAMEPLAYEXIT);
		SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, GameManager.GameState.MAINMENU);
    }

    public void bttnTweetPressed()
    {
        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, GameManager.GameState.TWEETDAILOG);
    }

    #endregion

    #region Private Functions

    void playAnimationOnLabels()
    {
        // MoveFrom starts each label 10 units to the right and slides it back to its set position,
        // and ignoretimescale keeps the tween running while time is paused. The time bonus label
        // takes 0.7s against 0.5s, so it arrives after the reward label.
        iTween.MoveFrom(levelCompleteCash.gameObject, iTween.Hash("x", levelCompleteCash.gameObject.transform.position.x + 10f, "time", 0.5, 
                                                                 "ignoretimescale", true,"easetype",iTween.EaseType.easeInOutCubic));

        iTween.MoveFrom(timeBonusCash.gameObject, iTween.Hash("x", timeBonusCash.gameObject.transform.position.x + 10f, "time", 0.7, 
                                                             "ignoretimescale", true,"easetype",iTween.EaseType.easeInOutCubic));
    }

    void setEpisodeMessage()
    {

        string episodeCompleteMessage = string.Empty;
    }

    /// <summary>
    /// Reloads without changing currentLevel, so the same level is played again; timeScale is reset
    /// to 1 before loading.
    /// </summary>
    public void bttnRetry()
    {
        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.GameState.SHOWAD);
        UserPrefs.Save();
        Time.timeScale = 1;
        Resources.UnloadUnusedAssets(); 
        SingeltonBase<SubMenusManager>.Instance.DestroyHud(); 
		Resources.UnloadUnusedAssets();
		SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, GameManager.GameState.LOADING);

        StartCoroutine(SingeltonBase<MenuManager>.Instance.LoadScene(1f));
    }

    #endregion
}
