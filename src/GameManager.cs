/*
 * Keeps the current and previous game state and sends every state change on to the menu, ad and
 * sound managers. ChangeState(GameState) stores the new state and shows an ad. On its first call
 * it also loads UserPrefs. It may turn a level completion into a rate prompt or an interstitial
 * before SubMenusManager switches menus. The coin, purchase and hint methods edit UserPrefs fields
 * and save them. Video and interstitial results reach UpdateUnityAdStatus, which gives a reward
 * based on the state that asked for the video and then returns to the previous state unless
 * gameplay is current.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class GameManager: SingeltonBase<GameManager>
{
	public delegate void StateHandler(GameState state);

	/// <summary>
	/// Screen and popup identifiers; ChangeState passes them to SubMenusManager.SwitchMenu, which
	/// picks the menu to show.
	/// </summary>
	public enum GameState
	{
		INTRO,
		MAINMENU,
		EPISODEMENU,
		MODESELECTIONMENU,
		VEHICLESELECTIONMENU,
		CRASHED,
		TIMEOVER,
		PAUSED,
		GAMEPLAY,
		RATEUS,
		LEVELENJOY,
		OUTOFCOINS,
		STORE,
		LEVELCOMPLETE,
		LEVELSKIP,
		LEVELSETTINGS,
		LEVELSHOP,
		LEVELEXIT,
		EPISODEUNLOCK,
		LOADING,
		REWARDMENU,
		UNLOCKMODES,
		UNLOCKALL,
		UNLOCKALLLEVELS,
		LOCKEDLEVELUNLOCK,
		OUTOFCOINSENGINEUPGRADE,
		OUTOFCOINSSTEERINGUPGRADE,
		OUTOFCOINSBRAKESUPGRADE,
		OUTOFCOINSTYRESUPGRADE,
		OUTOFCOINSWHEELUPGRADE,
		OUTOFCOINSHANDLINGUPGRADE,
		CONFIRMENGINEUPGRADE,
		CONFIRMSTEERINGUPGRADE,
		CONFIRMBRAKESUPGRADE,
		CONFIRMTYRESUPGRADE,
		CONFIRMCOLORUPGRADE,
		CONFIRMWHEELUPGRADE,
		CONFIRMHANDLINGUPGRADE,
		VEHICLEUNLOCK,
		DISABLEHUD,
		LEVELCONTINUE,
		GAMEPLAYEXIT,
		TWEETDAILOG,
		SHOWAD,
		NEWEPISODEUNLOCKED,
        LEVELSELECTIONMENU,
        LEVELSELECTION_SCROLLABLE,
        NOREWARD,
        REWARDEDVIDEO,
        NEWVEHICLEUNLOCKED,
        MODEUNLOCKED,
        EPISODELOCKED,
        FREECOINS,
        LEVELNOTUNLOCKED,
        REVIVE,
        LEVELOUTOFTIME,
        HINT,
        HINTREWARDED
    }
    
    /// <summary>
    /// ChangeState(SoundState) stores one of these values just before calling
    /// SoundManager.PlaySound, so the stored value is the current one during that call.
    /// </summary>
    public enum SoundState
    {
        BUTTONCLICKSOUND,
        LEVELFAILSOUND,
        LEVELSUCCESSSOUND,
        POPUPSOUND,
        VEHICLECRASHSOUND,
        VEHICLESTARTSOUND,
        MUTESOUND,
        UNMUTESOUND,
        IAPSUCCESSSOUND,
        APPLAUSESOUND,
        WATERSPLASHSOUND,
        IAPORUPGRADESUCCESSSOUND,
        COINSADD,
        COINSDEDUCT,
        KILL,
        SHOUTSOUND,
        EXPLODE,
        POLICESIREN,
        THIEFFALL,
        THIEFCRYING,
        PICKaTHING,
        NONE,
    };

    /// <summary>
    /// Results passed to UpdateUnityAdStatus; only FAILED and FINISHED have their own branch, and
    /// every status reaches the state-restoring step at its end.
    /// </summary>
    public enum UnityAdStatus
	{
		LOADED, DISPLAYED, FINISHED, SKIPPED, FAILED
	}

    // Game Assets

    public GameObject    tapdaq;
    
    // Static Variables
    public static bool  isShowTapDaq = true, isGameOver = false, isGameComplete = false, isTapdaqEnabled = false, onGameLaunch = false;
    
    /// <summary>
    /// SetGameState moves current into previous before writing the new state, while the public
    /// setters each write one field without that shift.
    /// </summary>
    private GameManager.GameState    previousGameState, currentGameState;
	private GameManager.SoundState   currentSoundState;
	/// <summary>
	/// Stays true until the first ChangeState(GameState) call, which loads UserPrefs before the
	/// prefs are read further down that method.
	/// </summary>
	private bool gameLaunch = true;
	
	private GameObject spinner;
	
	void Start()
	{
		// The splash launch event is logged only while the first-launch flag is set, and the flag
		// is cleared right after so later starts skip it.
		if( UserPrefs.isAppFirstLaunch )
		{
			GAManager.Instance.LogDesignEvent("GameLaunch:Splash");
			UserPrefs.isAppFirstLaunch = false;
		}
	}

    public GameManager.GameState GetCurrentGameState()
    {
        return currentGameState;
    }

    public GameManager.GameState GetPreviousGameState()
    {
        return previousGameState;
    }

    public void SetPreviousGameState(GameManager.GameState state)
    {
        previousGameState = state;
    }

    public void SetCurrentGameState(GameManager.GameState state)
    {
        currentGameState = state;
    }

    public GameManager.SoundState GetSoundState()
    {
        return currentSoundState;
    }

	/// <summary>
	/// Used by ChangeState, so after a change GetPreviousGameState returns the state that was
	/// current before the call.
	/// </summary>
	private void SetGameState( GameManager.GameState state )
	{
		previousGameState = currentGameState;
		currentGameState = state;
	}

	private void SetSoundState(GameManager.SoundState state)
	{
		currentSoundState = state;
	}
	
	public void ChangeState( GameManager.GameState state )
	{
        
        // Leaving gameplay loads the menu scene and starts menu music when sound is on; the state
        // is still stored and the menu switched further down.
        if (state == GameState.GAMEPLAYEXIT)
        {
            Application.LoadLevel("MenusScene");
            if (UserPrefs.isSound)
            {
                SingeltonBase<SoundManager>.Instance.PlayMenuBgSound();
            }
        }

        SetGameState(state);
		
		// Runs on every state change; AdsManager decides whether an ad actually appears.
		SingeltonBase<AdsManager>.Instance.DisplayAd();
		
		if(gameLaunch)
		{
			gameLaunch = false;
			UserPrefs.Load();
		}
		
		// ---------------------------------------------------------------
		int currentEpisodeLevels = UserPrefs.unlockLevelsArrays[UserPrefs.currentEpisode - 1];
		
		// ---------------------------------------------------------------
		if((UserPrefs.currentLevelForRateUs % 3 == 0) && (state == GameManager.GameState.LEVELCOMPLETE && previousGameState != GameManager.GameState.RATEUS && !UserPrefs.isRatesUS && !UserPrefs.RateUsNeverClicked))
		{
			// Example: the counter is 3, LEVELCOMPLETE arrives, the previous state is not RATEUS
			// and the player has neither rated nor declined. LEVELCOMPLETE is replaced by
			// LEVELENJOY, and previous becomes LEVELCOMPLETE because SetGameState runs a second
			// time.
			SetGameState( GameManager.GameState.LEVELENJOY );
			state = GameManager.GameState.LEVELENJOY;
        }

        // ---------------------------------------------------------------
        if (state == GameManager.GameState.LEVELCOMPLETE && isTapdaqEnabled && isShowTapDaq)
        {
            // When ads are enabled, completing level 4, 7 or 10 opens the interstitial and clears
            // isShowTapDaq, so it shows once until that flag is set again. The return skips the
            // rate counter and the menu switch.
            if (UserPrefs.currentLevel == 4 || UserPrefs.currentLevel == 7 || UserPrefs.currentLevel == 10)
            {
                isShowTapDaq = false;
                UserPrefs.currentLevelForTDaq = 0;
                FindObjectOfType<ShowTapdaq>().onLevelCompleteTDaq();
                return;
            }
        }
        // ---------------------------------------------------------------

		if ( (state == GameManager.GameState.LEVELCOMPLETE) &&
		    (GetPreviousGameState ()) == GameManager.GameState.GAMEPLAY )
		{
			// The rate check above reads the counter before this increment. It grows only when
			// completion follows gameplay and was not turned into LEVELENJOY.
			UserPrefs.currentLevelForRateUs = UserPrefs.currentLevelForRateUs +1;
		} 
		
		SingeltonBase<SubMenusManager>.Instance.SwitchMenu( state );
	}
	
	public void ChangeState( GameManager.SoundState soundState )
	{
		SetSoundState( soundState );
		
		SingeltonBase<SoundManager>.Instance.PlaySound();
	}

	/// <summary>
	/// The sound is played before the game state changes, so the cue comes ahead of any menu switch
	/// or ad.
	/// </summary>
	public void ChangeState( GameManager.SoundState soundState, GameManager.GameState gameState )
	{
		ChangeState( soundState );
		
		ChangeState( gameState );
	}
	
	public void PurchasePackage(string package ){
		StoreManager.Instance.PurchasePackage (package);
	}
	
	public void Restore(){
		StoreManager.Instance.RestoreCompletedTransactions();
	}
	
	/// <summary>
	/// totalCoins is the spendable balance; coinsCollected only accumulates, because SubtractCoins
	/// never lowers it.
	/// </summary>
	public void AddCoins( int coins ) 
	{
			UserPrefs.totalCoins += coins;
			
			UserPrefs.coinsCollected += coins;
			
			UserPrefs.Save();
	}
	
	/// <summary>
	/// The package argument is not read; any call sets the all-hints flag and saves.
	/// </summary>
	public void UnlockHints(string package)
	{
		UserPrefs.isAllHintsUnlocked = true;
		UserPrefs.Save();
	}
	
	/// <summary>
	/// Maps a store product id to a coin amount. An id not listed adds 0 coins, but UserPrefs is
	/// still saved.
	/// </summary>
	public void AddCoins( string package ) 
	{
		int coins = 0;
		if ( package == "com.brilaro.driving.academy.reloaded.300000coins" ) 
		{
			coins = 300000;
		} 
		else if( package == "com.brilaro.driving.academy.reloaded.125000coins" )
		{
			coins = 125000;
		} 
		else if( package == "com.brilaro.driving.academy.reloaded.50000coins" )
		{
			coins = 50000;
		} 
		else if( package == "com.brilaro.driving.academy.reloaded.20000coins" )
		{
			coins = 20000;
		}
		else if (package == "com.brilaro.parklikeboss.unlockallhints")
		{
			coins = 5000;
		}

		UserPrefs.totalCoins += coins;

		UserPrefs.coinsCollected += coins;

		UserPrefs.Save();
	}
	
	/// <summary>
	/// Only totalCoins drops, with no lower bound applied here; coinsCollected is left as it was.
	/// </summary>
	public void SubtractCoins( int coins ) 
	{
		UserPrefs.totalCoins -= coins;
		
		UserPrefs.Save();
	}
	
	/// <summary>
	/// The spinner is destroyed first on every path. A real success plays the purchase sound, sets
	/// the purchase and no-ads flags, unlocks hints, logs the sale and shows a success popup. A
	/// success flagged as fake and a failed purchase each show their own message.
	/// </summary>
	public void PurchaseProductResult( string package, bool result, bool isFakePurchase, String InApp_purchaseData,String InApp_signature, GameObject spinnerGO )
	{
		Destroy (spinnerGO);
		if (result)
		{
			if(!isFakePurchase)
			{
				SetSoundState(SoundState.IAPSUCCESSSOUND);
				SingeltonBase<SoundManager>.Instance.PlaySound();

				UserPrefs.isCoinsPurchsed = true;
				UserPrefs.isIgnoreAds = true;
				UnlockHints(package);
				// The price is sent in whole cents, for example 0.99 becomes 99; an unlisted
				// package logs 0.
				GAManager.Instance.LogBusinessEvent( (int)(GetProPackagePrices( package ) * 100), "HintsPack", package, InApp_purchaseData, InApp_signature );
				GameObject iapResult = Instantiate(Resources.Load("MenusNew/SubMenusNew/IAP_Result")) as GameObject;
				iapResult.GetComponent<IAPResultHandler>().SetText("Successfully Unlocked All Hints");
			}
			else
			{
				GameObject iapResult = Instantiate(Resources.Load("MenusNew/SubMenusNew/IAP_Result")) as GameObject;
				iapResult.GetComponent<IAPResultHandler>().SetText("Unable to verifiy purchase.");
			}
		}
		else
		{
			GameObject iapResult = Instantiate(Resources.Load("MenusNew/SubMenusNew/IAP_Result")) as GameObject;
			iapResult.GetComponent<IAPResultHandler>().SetText("Unable to Unlock All Hints");
		}

	}

	/// <summary>
	/// Prices are parsed with the invariant culture so the "." decimal point reads the same on
	/// every device locale; unknown ids return 0.
	/// </summary>
	private float GetProPackagePrices( string package )
	{
		
		float price = 0f;
		if ( package == "com.brilaro.driving.academy.reloaded.300000coins" ) 
		{
			price = float.Parse("19.99", CultureInfo.InvariantCulture);
		} else if( package == "com.brilaro.driving.academy.reloaded.125000coins" )
		{
            price = float.Parse("9.99", CultureInfo.InvariantCulture);
		} else if( package == "com.brilaro.driving.academy.reloaded.50000coins" )
		{
            price = float.Parse("4.99", CultureInfo.InvariantCulture);
        } 
		else if( package == "com.brilaro.driving.academy.reloaded.20000coins" )
		{
            price = float.Parse("1.99", CultureInfo.InvariantCulture);
		}
		else if (package == "com.brilaro.parklikeboss.unlockallhints")
		{
			price = float.Parse("0.99", CultureInfo.InvariantCulture);
		}
		return price;
	}
		
	public void AddTime( float time ) 
	{
		// Passing true lets the search also find an inactive HUD listener, so time can be added
		// while the HUD is hidden.
		FindObjectOfType<HUDMenuEventListner>(true).time += time;
	}

	/// <summary>
	/// Only limits rewarded videos: any other case returns true. adLastTime holds a DateTime stored
	/// in binary form as text. Example: with TIME_TO_SHOW_AD at 5 and 3.5 minutes passed, it
	/// returns false; at 5 or more it returns true. If the value fails to parse, the catch returns
	/// true.
	/// </summary>
	public static bool ShowVideoAdToUser()
	{
		if( UnityAdsHelper.isRewardedAd )
		{
			try
			{
				DateTime _current = DateTime.Now;
				
				DateTime last = DateTime.FromBinary(Convert.ToInt64 (UserPrefs.adLastTime));
				
				TimeSpan difference = _current.Subtract( last );
				
				// difference.Minutes is only the minutes part of the span, while the test below
				// uses TotalMinutes.
				print("Difference: "+difference +"Minuts: "+difference.Minutes );
				
				if( difference.TotalMinutes >= Constants.TIME_TO_SHOW_AD	)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch( Exception )
			{
				return true;
			}
		}
		
		return true;
	}

    /// <summary>
    /// Subscribed here and removed in OnDisable, so interstitial events only reach this manager
    /// while it is enabled.
    /// </summary>
    private void OnEnable()
    {
        MoPubManager.onInterstitialFailedEvent += InsterstitialFailedEvent;
        MoPubManager.onInterstitialShownEvent += InsterstitialShownEvent;
    }

    void OnDisable()
    {
        MoPubManager.onInterstitialFailedEvent -= InsterstitialFailedEvent;
        MoPubManager.onInterstitialShownEvent -= InsterstitialShownEvent;
    }

    /// <summary>
    /// An interstitial shown while a hint is pending counts as a finished rewarded video, so the
    /// hint is granted.
    /// </summary>
    void InsterstitialShownEvent()
    {
        Debug.Log("Bypass::InsterstitialShownEvent");
        Debug.Log("BypassCurrent GameDState" + SingeltonBase<GameManager>.Instance.GetCurrentGameState());
        Debug.Log("BypassP GameDState" + SingeltonBase<GameManager>.Instance.GetPreviousGameState());
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() == GameState.HINTREWARDED)
        {
            UpdateUnityAdStatus(UnityAdStatus.FINISHED);
        }
    }

    /// <summary>
    /// A failed interstitial during a hint request is handled like a failed rewarded video.
    /// </summary>
    void InsterstitialFailedEvent()
    {
        Debug.Log("Bypass::InsterstitialFailedEvent");
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() == GameState.HINTREWARDED)
        {
            UpdateUnityAdStatus(UnityAdStatus.FAILED);
        }
    }
	
	public void UpdateUnityAdStatus( UnityAdStatus status )
	{
        DebugNew.Log("Unity Ads: Status = " + status.ToString());

        switch ( status )
		{
			// Only acts when a rewarded video was requested. A hint request falls back to a cached
			// interstitial through SHOWAD; other requests, or no cached interstitial, show the
			// no-video popup.
			case UnityAdStatus.FAILED  :
                // Unity Ad not available.
				if( UnityAdsHelper.isRewardedAd )
				{
                        GAManager.Instance.LogDesignEvent("RewardedVideos:Failed");

                        GameManager.GameState _CurrentState = SingeltonBase<GameManager>.Instance.GetCurrentGameState();
                        Debug.Log("Current GameDState" + SingeltonBase<GameManager>.Instance.GetCurrentGameState());
                        Debug.Log("P GameDState" + SingeltonBase<GameManager>.Instance.GetPreviousGameState());
                        if (_CurrentState == GameManager.GameState.HINTREWARDED)
                        {
                            if (MoPubManager.INTERSTITIAL_STATES.CACHED == MoPubManager.INTERSTITIAL_AD_STATE)
                            {
                                SingeltonBase<GameManager>.Instance.ChangeState(GameManager.GameState.SHOWAD);
                            }
                            else
                            {
                                //  Insterstitial Ad is not loaded..
                                Instantiate(Resources.Load("MenusNew/SubMenusNew/NoVideoAvailable"));
                            }
                        }
                        else
                        {
                            Instantiate(Resources.Load("MenusNew/SubMenusNew/NoVideoAvailable"));
		                }
				}
                break;
			case UnityAdStatus.FINISHED:
					GAManager.Instance.LogDesignEvent("RewardedVideos:Success");

                    // The reward depends on the state that opened the video, so that state must
                    // still be current when FINISHED arrives.
                    GameManager.GameState _state = SingeltonBase<GameManager>.Instance.GetCurrentGameState();	// get the state, who has initiated the REWARED Video
                    switch ( _state )
                    {
                        case GameManager.GameState.FREECOINS:
                            UserPrefs.totalCoins += Constants.rewardedCashAmount;
                            UserPrefs.Save();
                            break;

                        case GameManager.GameState.LOCKEDLEVELUNLOCK:
                            // Unlocks one more level in the current episode; episodes are 1-based,
                            // so episode 1 uses index 0. Level buttons are then refreshed to show
                            // the new lock status.
                            UserPrefs.unlockLevelsArrays[UserPrefs.currentEpisode - 1] += 1;
                            UserPrefs.Save();

                            LevelSelectionMenuListnerNew[] _levelListeners = FindObjectsOfType<LevelSelectionMenuListnerNew>();
                            foreach (LevelSelectionMenuListnerNew _levelListener in _levelListeners)
                            {
                                _levelListener.RefreshStatus();
                            }
                            UserPrefs.Save();
                            break;

                        case GameManager.GameState.HINTREWARDED:
                            // Turns the hint on in the HUD, the level and the camera follower,
                            // then brings the HUD back and returns to gameplay.
                            FindObjectOfType<HUDMenuEventListner>().hintActive = true;
                            FindObjectOfType<LevelPrefs>().ActivateHint();
                            FindObjectOfType<FollowCar>().isactive = true;                            
                            SingeltonBase<SubMenusManager>.Instance.EnableHud();
                            ChangeState(GameManager.GameState.GAMEPLAY);
                            UserPrefs.Save();
                            break;

                            
                        case GameManager.GameState.REVIVE:
                            FindObjectOfType<WheelControllerGenericNew>().Revive();
                            UserPrefs.Save();
                            break;

                        // Indexes 1 to 3 map to survival, time trial and time bonus; index 0 is
                        // never changed here.
                        case GameManager.GameState.UNLOCKMODES:
                            if (UnlockModesEventListner.mode == Constants.GAME_MODE.SURVIVAL)
                            {
                                UserPrefs.modesUnlockArray[1] = true;
                            }
                            if (UnlockModesEventListner.mode == Constants.GAME_MODE.TIMETRIAL)
                            {
                                UserPrefs.modesUnlockArray[2] = true;
                            }
                            if (UnlockModesEventListner.mode == Constants.GAME_MODE.TIMEBONUS)
                            {
                                UserPrefs.modesUnlockArray[3] = true;
                            }
                            UserPrefs.Save();

                            FindObjectOfType<MainMenuEventListner>().RefreshStatus();
                            UserPrefs.Save();

                            break;


                        default:
                            UserPrefs.Save();
                            break;
                    }
                    break;
		}
        // Returns to the screen that opened the video. Example: after FREECOINS finishes, current
        // is FREECOINS, so ChangeState(previous) reopens the earlier menu. The hint path has
        // already switched to GAMEPLAY, so this step is skipped there.
        if (GetCurrentGameState() != GameState.GAMEPLAY)
        {
            SingeltonBase<GameManager>.Instance.ChangeState(
    SingeltonBase<GameManager>.Instance.GetPreviousGameState());
        }
        
    }
}
