/*
 * Plays the game end to end through the GameTest helpers: Start builds and opens a level, Tap runs
 * one button call inside a frame, Wait advances frames over a span of game time, and Drive and
 * Park hold the pedal. Assertions then read the HUD, the car, GameManager's state, the static
 * UserPrefs, PlayerPrefs and the console text that the base class captures, where sounds and ads
 * appear as lines such as "sound: HORN". Tests that cover a second case call Reset partway
 * through, so the next Start begins from a rebuilt world and empty PlayerPrefs.
 */
using System.Linq;
using EVP;
using UnityEngine;
using Xunit;
using static GameManager;
using Object = UnityEngine.Object;

/// <summary>One test for each thing that the game does, from the start.</summary>
public class GameplayTests : GameTest
{
    [Fact]
    public void StartingALevelActivatesItAndPutsTheCarAtItsStart()
    {
        // The GamePlay builder is wrapped so that, after the normal build, the fifth level (index
        // 4) stands at (40, 0, 5). Start(5) must then put the car and the respawn point on that
        // spot, which ties both to the level's own transform and shows that level n is index n -
        // 1.
        var build = Engine.Scenes["GamePlay"];
        Engine.Scenes["GamePlay"] = () =>
        {
            build();
            Find<GlobalControl>().levels[4].transform.position = new Vector3(40, 0, 5);
        };
        Start(5);
        GameObject[] levels = Find<GlobalControl>().levels;
        Assert.Equal(new[] { levels[4] }, levels.Where(l => l.activeSelf));
        Assert.Equal(new Vector3(40, 0, 5), Car.transform.position);
        Assert.Equal(new Vector3(40, 0, 5), UserPrefs.respawnPosition);
        // Start passes tutorialSeen as true by default, so the HUD's tutorial flag is expected to
        // stay false.
        Assert.False(HUDMenuEventListner.isTutorialShown);
        Assert.Equal(GameState.GAMEPLAY, State);

        Reset();
        // After Reset, sandbox mode is chosen before Start, and then no level of GlobalControl may
        // be active.
        Constants.GameMode = Constants.GAME_MODE.MODE_SANDBOX;
        Start(2);
        Assert.DoesNotContain(Find<GlobalControl>().levels, l => l.activeSelf);
    }

    [Fact]
    public void PedalsEngineBrakeAndSteeringMoveTheCar()
    {
        Start();
        AudioSource music = GameObject.Find("SoundManager").GetComponent<AudioSource>();
        float volume = music.volume;
        // A wheel angle of 200 makes the car turn while it speeds up, which is why x must grow as
        // well as z.
        Hud.steeringWheel.wheelAngle = 200;
        Tap(() => Hud.onPressAccelerateForward(true));
        Wait(2);
        Assert.True(Car.speed > 3 && Car.transform.position.z > 1 && Car.transform.position.x > 1);
        // A pedal let go while the engine is off is let go.
        Tap(Hud.onClickEngine);
        Tap(Hud.onReleaseAccelerateForward);
        Wait(1);
        Assert.Equal(0, Car.speed);
        // Turning the engine back on must not bring back the pedal that was released while it was
        // off: a second later the speed is still 0, and the music volume equals the value read
        // before any input.
        Tap(Hud.onClickEngine);
        Wait(1);
        Assert.Equal((0f, volume), (Car.speed, music.volume));
        // Braking from rest is expected to drive backwards with a negative speed, and the same
        // order of off, release and on must leave the car still.
        Tap(() => Hud.onPressBrake(true));
        Wait(1);
        Assert.True(Car.speed < -1);
        Tap(Hud.onClickEngine);
        Tap(Hud.onReleaseBrake);
        Wait(1);
        Tap(Hud.onClickEngine);
        Wait(1);
        Assert.Equal((0f, volume), (Car.speed, music.volume));

        // changecontrols is expected to follow UserPrefs.accelerometerFactor: 2 shows the left and
        // right buttons and hides the wheel, and 1 hides both the buttons and the wheel.
        UserPrefs.accelerometerFactor = 2;
        Hud.changecontrols();
        Assert.True(Hud.leftSteerBtn.activeSelf && Hud.rightSteerBtn.activeSelf);
        Assert.False(Hud.steeringWheel.gameObject.activeSelf);
        UserPrefs.accelerometerFactor = 1;
        Hud.changecontrols();
        Assert.False(Hud.leftSteerBtn.activeSelf || Hud.steeringWheel.gameObject.activeSelf);
    }

    [Fact]
    public void DashboardShowsSpeedGearRpmAndTimeAndFailsWhenTimeRunsOut()
    {
        Start();
        Tap(() => Hud.onPressBrake(true));
        Wait(1);
        Assert.Equal("R", Hud.gearLabel.text);
        // Reverse speed is negative, so it is negated before scaling, and the int cast drops the
        // fraction: a speed of -2.5 with a multiplier of 3 would read 7.
        Assert.Equal(((int)(-Car.speed * HUDMenuEventListner.SpeedMultiplier)).ToString(), Hud.speedLabel.text);
        Assert.True(Car.speed < -1 && int.Parse(Hud.rpmLabel.text) > 2000);
        Tap(Hud.onReleaseBrake);
        Tap(Hud.onClickEngine);

        // 125.4 seconds reads as 2 minutes and 5 seconds, with the fraction dropped and the
        // seconds padded to two digits. One Step is run so that the label is redrawn.
        Hud.time = 125.4f;
        Engine.Step();
        Assert.Equal("2 : 05", Hud.timerLabel.text);
        // With 2 seconds left, the two waits bracket the moment when the low timer ends the level:
        // it is still in play at 1.4 s and CRASHED by 1.6 s.
        Hud.time = 2;
        Wait(1.4f);
        Assert.Equal(GameState.GAMEPLAY, State);
        Wait(0.2f);
        Assert.Equal(GameState.CRASHED, State);
    }

    [Fact]
    public void CarSwitchesToggleTheirButtonsAndTheCar()
    {
        Start();
        VehicleVisuals visuals = Car.GetComponent<VehicleVisuals>();
        Tap(Hud.onClickEngine);
        Assert.True(Hud.btnengineOff.activeSelf && !Hud.btnengineOn.activeSelf);
        Tap(Hud.onClickSeatBelt);
        Assert.True(Hud.beltOn.activeSelf && WheelControllerGenericNew.curStatus.seatbelt);
        Tap(Hud.onClickWiper);
        Tap(Hud.onClickHorn);
        Assert.True(visuals.wipers.activeSelf && Hud.btnwiperOn.activeSelf);
        // Sounds are checked in the console text that GameTest captures, where each one is written
        // as "sound: " followed by its name.
        Assert.Contains("sound: WIPER", Log.ToString());
        Assert.Contains("sound: HORN", Log.ToString());

        Tap(Hud.onClickHazard);
        Assert.True(visuals.hazardLights.activeSelf && Hud.btnhazardOn.activeSelf);
        // While the lights are on, the hazard button is expected to blink: 2 s after the tap the
        // on button is hidden and the off button shown, and a second later the on button is back.
        Wait(2);
        Assert.False(Hud.btnhazardOn.activeSelf);
        Assert.True(Hud.btnhazardOff.activeSelf);
        Wait(1);
        Assert.True(Hud.btnhazardOn.activeSelf);
        Tap(Hud.onClickHazard);
        Wait(2);
        Assert.True(Hud.btnhazardOff.activeSelf && !visuals.hazardLights.activeSelf);

        Tap(Hud.ToggleSportsMode);
        Assert.True(Hud.sportsModeOnBtn.activeSelf && WheelControllerGenericNew.curStatus.sportsMode);
        // The camera button switches to the driver's view and hides the speedometer, and a second
        // press brings the speedometer back.
        Tap(Hud.onClickCameraButton);
        Assert.False(Hud.speedometer.activeSelf);
        Assert.True(visuals.isDriverViewCam);
        Tap(Hud.onClickCameraButton);
        Assert.True(Hud.speedometer.activeSelf);
        Tap(Hud.onClickFwdDrive);
        Assert.True(Hud.btnRwdDrive.activeSelf && !Hud.btnFwdDrive.activeSelf);
        // The indicators exclude each other: turning the right one on after the left leaves only
        // the right one lit.
        Tap(Hud.onClickLeftIndi);
        Tap(Hud.onClickRightIndi);
        Assert.True(visuals.rightIndicator.activeSelf && !visuals.leftIndicator.activeSelf);
    }

    [Fact]
    public void TrafficRuleMessagesCountMistakesAndFadeOut()
    {
        Start();
        // Driving off without the seat belt is expected, within 0.6 s, to show the minus message
        // and count one mistake.
        Tap(() => Hud.onPressAccelerateForward(true));
        Wait(0.6f);
        Assert.Equal("Fasten your seatbelt! -10 XP", Hud.MinusXPLbl.text);
        Assert.Equal(1, UserPrefs.mistakes);
        Tap(Hud.onClickSeatBelt);
        Wait(0.6f);
        Assert.True(Hud.PlusXPLbl.enabled && !Hud.MinusXPLbl.enabled);
        Assert.Equal("Seatbelt fastened +10 XP", Hud.PlusXPLbl.text);

        // Each error call is expected to add one mistake and replace the minus text. Five calls
        // after the seat belt mistake therefore make 6, and the text left is the indicator's.
        Hud.CrossingError();
        Assert.Equal("No crossing here! -20 XP", Hud.MinusXPLbl.text);
        Hud.signalError();
        Hud.speedError();
        Hud.collisionError();
        Hud.indiError();
        Assert.Equal("No indicator! -10 XP", Hud.MinusXPLbl.text);
        Assert.Equal(6, UserPrefs.mistakes);
        Hud.signalCor();
        Assert.Equal("Stopped at the signal +20 XP", Hud.PlusXPLbl.text);

        // The message panel stays fully opaque 2 s after the last message and has faded to 0 by
        // 4.1 s.
        Assert.Equal(1, Hud.msgPanel.alpha);
        Wait(2);
        Assert.Equal(1, Hud.msgPanel.alpha);
        Wait(2.1f);
        Assert.Equal(0, Hud.msgPanel.alpha);
    }

    [Fact]
    public void TutorialPausesOnceAndPulsesTheSeatbelt()
    {
        UserPrefs.unlockLevelsArrays[0] = 2;
        Start(1, tutorialSeen: false);
        Assert.True(HUDMenuEventListner.isTutorialShown);
        // The seat belt button pulses until the belt is fastened, and then the right indicator
        // takes over the pulse.
        Wait(0.6f);
        Assert.True(HUDMenuEventListner.seatbeltTween.enabled);
        Tap(Hud.onClickSeatBelt);
        Wait(0.6f);
        Assert.False(HUDMenuEventListner.seatbeltTween.enabled);
        Assert.True(HUDMenuEventListner.rightindiTween.enabled);

        // About 3.2 s in, the tutorial panel opens with time scale 0 and the HUD elements hidden.
        Wait(2);
        Assert.True(Hud.TutorialContainer.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Hud.HUDelements[0].activeSelf);
        // The panel has four pages. The close button appears only on the last page, where the
        // fourth label alone is shown, and the next tap closes the panel, marks the tutorial as
        // seen and sets time scale back to 1.
        Tap(Hud.OnClickNextTutorial);
        Tap(Hud.OnClickNextTutorial);
        Assert.False(Hud.CloseTutorialButton.activeSelf);
        Tap(Hud.OnClickNextTutorial);
        Assert.True(Hud.CloseTutorialButton.activeSelf && !Hud.ShowTutorialButtons.activeSelf);
        Assert.Equal(new[] { false, false, false, true }, Hud.TutorialLabels.Select(l => l.gameObject.activeSelf));
        Tap(Hud.OnClickNextTutorial);
        Assert.False(Hud.TutorialContainer.gameObject.activeSelf);
        Assert.True(Hud.HUDelements[0].activeSelf && UserPrefs.isTutorialShown);
        Assert.Equal(1, Time.timeScale);

        Reset();
        UserPrefs.unlockLevelsArrays[0] = 4;
        Start(1, tutorialSeen: false);
        Wait(3.1f);
        Assert.Equal("Traffic Signal ahead!", HUDMenuEventListner.msg);
        // Skip closes the tutorial in a single tap and also restores time scale 1.
        Tap(Hud.OnClickSkipTutorial);
        Assert.False(Hud.TutorialContainer.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void FinishZonesCompleteFailOrRunOutOfTime()
    {
        Start();
        // Completing level 1 is expected to hide the HUD, make the car kinematic, enable wCam and
        // unlock level 2, which is saved in PlayerPrefs as the string "2".
        Park();
        Assert.Equal(GameState.LEVELCOMPLETE, State);
        Assert.False(Hud.gameObject.activeSelf);
        Assert.True(Car.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Car.GetComponent<WheelControllerGenericNew>().wCam.enabled);
        Assert.Equal(2, UserPrefs.unlockLevelsArrays[0]);
        Assert.Equal("2", PlayerPrefs.GetString("unlockLevelsArrays"));

        Reset();
        Start();
        // Reversing from the start must end in CRASHED within 3 s, and holding the pedal for 7 s
        // instead of parking must end in LEVELOUTOFTIME.
        Tap(() => Hud.onPressBrake(true));
        Wait(3);
        Assert.Equal(GameState.CRASHED, State);

        Reset();
        Start();
        Drive(7);
        Wait(1);
        Assert.Equal(GameState.LEVELOUTOFTIME, State);
    }

    [Fact]
    public void LevelCompleteScreenShowsTheRewardAddsCoinsAndLeads()
    {
        UserPrefs.isRatesUS = true;
        Start();
        Park();
        Wait(1);
        LevelCompleteMenuLocalize menu = Find<LevelCompleteMenuLocalize>();
        // The reward is read from LEVELCOMPLETEREWARD at stars - 1, so one star picks index 0. The
        // total adds the time bonus, and because PlayerPrefs started empty, the saved totalCoins
        // equals that same sum.
        int stars = UserPrefs.starsAgainstLevel[0];
        int reward = Constants.LEVELCOMPLETEREWARD[stars - 1];
        Assert.Equal(reward.ToString(), menu.levelCompleteCash.text);
        Assert.Equal(UserPrefs.timeBonus.ToString(), menu.timeBonusCash.text);
        Assert.Equal((reward + UserPrefs.timeBonus).ToString(), menu.totalCash.text);
        Assert.Equal(UserPrefs.mistakes.ToString(), menu.penalties.text);
        Assert.Equal(stars, new[] { menu.Star1Filled, menu.Star2Filled, menu.Star3Filled }.Count(s => s.activeSelf));
        Assert.Equal(reward + UserPrefs.timeBonus, PlayerPrefs.GetInt("totalCoins"));

        // Continue is expected to load level 2 about a second later, and Retry on that level's
        // result screen reloads Level2.
        Tap(menu.bttnContinueClicked);
        Wait(1.1f);
        Assert.Equal(2, UserPrefs.currentLevel);
        Assert.Equal(GameState.GAMEPLAY, State);
        Assert.Equal("Level2", Level.name);

        Park();
        Tap(Find<LevelCompleteMenuLocalize>().bttnRetry);
        Wait(1.1f);
        Assert.Equal("Level2", Level.name);
        Park();
        // The tweet button opens TWEETDAILOG, and the home button leads from there to the main
        // menu. currentLevel is expected to be 3 after level 2 was completed, even though Continue
        // was never pressed.
        Tap(Find<LevelCompleteMenuLocalize>().bttnTweetPressed);
        Assert.Equal(GameState.TWEETDAILOG, State);
        Tap(Find<LevelCompleteMenuLocalize>().bttnHomeClicked);
        Engine.Step();
        Assert.Equal(GameState.MAINMENU, State);
        Assert.NotNull(Find<MainMenuEventListner>());
        Assert.Equal(3, UserPrefs.currentLevel);
    }

    [Fact]
    public void HintIsFreeOnEarlyLevelsAndOfferedLater()
    {
        // The hint on level 2 is free: one tap shows the hint line and the arrow and hides the
        // hint button, and 2.1 s later the arrow is drawn as a child of the car.
        Start(2);
        Tap(Hud.OnClickHint);
        FollowCar arrow = Find<FollowCar>();
        Assert.True(Find<LevelPrefs>().hintLine.activeSelf && arrow.isactive && !Hud.hintButton.activeSelf);
        Wait(2.1f);
        Assert.True(arrow.rnd.enabled);
        Assert.Equal(Car.transform, arrow.transform.parent);
        Drive(1.5f);
        Wait(0.3f);
        Assert.False(arrow.rnd.enabled || arrow.isactive);
        // Each waypoint that has a next point draws a line whose second point sits on that next
        // point.
        HintWaypoint point = Object.FindObjectsOfType<HintWaypoint>().First(p => p.nextPoint);
        Assert.Equal(point.nextPoint.transform.position, point.GetComponent<LineRenderer>().GetPosition(1));
        Tap(Hud.OnClickHintCam);
        Assert.True(Find<LevelPrefs>().hintCam.activeSelf);

        Reset();
        // On level 4 the hint goes through a menu instead. After 25 s of play both focus
        // highlights come on, and 5.1 s later the first one is off again.
        Start(4);
        Wait(25);
        Assert.True(Hud.hintFocus.enabled && Hud.hintCFocus.enabled);
        Wait(5.1f);
        Assert.False(Hud.hintFocus.enabled);
        Tap(Hud.OnClickHint);
        Assert.Equal(GameState.HINT, State);
        // Unlock ends in the failure result while the menu keeps the game frozen and the HUD
        // hidden. Cancel then returns to play with the hint line still hidden.
        Tap(Find<LevelHintMenu>().bttnUnlock);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Hud.gameObject.activeSelf);
        Assert.Equal("Unable to Unlock All Hints", Result);
        Tap(Find<LevelHintMenu>().bttnCancel);
        Assert.Equal(GameState.GAMEPLAY, State);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Hud.gameObject.activeSelf && !Find<LevelPrefs>().hintLine.activeSelf);

        Tap(Hud.OnClickHint);
        // Watch is expected, after 0.1 s, to grant the hint, close the menu and resume play at
        // time scale 1.
        Tap(Find<LevelHintMenu>().bttnWatch);
        Wait(0.1f);
        Assert.Equal(GameState.GAMEPLAY, State);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Find<LevelPrefs>().hintLine.activeSelf && Find<FollowCar>().isactive && Hud.hintActive);
        Assert.Null(Find<LevelHintMenu>());
    }

    [Fact]
    public void WaterSinksTheCarAndFailsTheLevel()
    {
        Start();
        // The wheel is turned the opposite way from the pedal test. Within 3 s the camera
        // controller must be disabled, and then the car sinks and the level ends CRASHED.
        Hud.steeringWheel.wheelAngle = -200;
        Tap(() => Hud.onPressAccelerateForward(true));
        Wait(3);
        Assert.False(Find<VehicleCameraController>().enabled);
        float y = Car.transform.position.y;
        Wait(1);
        Assert.True(Car.transform.position.y < y);
        Assert.Equal(GameState.CRASHED, State);
    }

    [Fact]
    public void RespawnBlinksTheCarBackToTheStartAndReviveResumesTheLevel()
    {
        Start();
        Drive(1);
        // Respawn puts the car back at the origin, where level 1 starts, at once. It then hides
        // the body and holds the car kinematic for about a second before both are restored.
        Tap(() => Hud.onPressRespawn(true));
        Assert.Equal(Vector3.zero, Car.transform.position);
        Wait(0.1f);
        MeshRenderer body = Car.GetComponentsInChildren<MeshRenderer>(true).First(r => r.name == "Body");
        Assert.False(body.enabled);
        Assert.True(Car.GetComponent<Rigidbody>().isKinematic);
        Wait(1.1f);
        Assert.True(body.enabled && !Car.GetComponent<Rigidbody>().isKinematic);
        Assert.False(Car.GetComponent<WheelControllerGenericNew>().Arrow.enabled);

        // One second on the clock runs out into CRASHED. A revive through a rewarded ad must then
        // restore play, the HUD, more than 59 s of time and physics, and clear isLevelFinished.
        Hud.time = 1;
        Wait(1);
        Assert.Equal(GameState.CRASHED, State);
        Tap(() => Game.ChangeState(GameState.REVIVE));
        UnityAdsHelper.isRewardedAd = true;
        Tap(() => UnityAdsHelper.ShowAd("rewardedVideo"));
        Wait(0.3f);
        Assert.Equal(GameState.GAMEPLAY, State);
        Assert.True(Hud.gameObject.activeSelf && Hud.time > 59 && !Car.GetComponent<Rigidbody>().isKinematic);
        Assert.False(WheelControllerGenericNew.isLevelFinished);
    }

    [Fact]
    public void PauseFreezesTheLevel()
    {
        Start();
        Tap(Hud.onClickPauseButton);
        // The timer is read right after the pause tap and must stay unchanged through a second of
        // frames.
        float time = Hud.time;
        Wait(1);
        Assert.Equal(GameState.PAUSED, State);
        Assert.Equal(time, Hud.time);
        Assert.True(Car.GetComponent<VehicleAudio>().isMuted);
    }

    [Fact]
    public void ChangeVehicleDrivesTheNextCarFromTheSamePlace()
    {
        Start();
        Drive(1);
        // The first car is kept so the test can check that a different car takes over at the same
        // position, that the camera follows the new car and that the old one is deactivated.
        VehicleController first = Car;
        Tap(Hud.ChangeVehicle);
        Assert.NotSame(first, Car);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(first.transform.position, Car.transform.position);
        Assert.Same(Car.transform, Find<VehicleCameraController>().target);
        float z = Car.transform.position.z;
        Drive(1);
        Assert.True(Car.transform.position.z > z);
    }

    [Fact]
    public void StatesOpenMenusShowAdsPlaySoundsAndExit()
    {
        Start();
        // Sound states write to the console only while UserPrefs.isSound is on.
        Tap(() => Game.ChangeState(SoundState.POPUPSOUND));
        Assert.Contains("sound: POPUPSOUND", Log.ToString());
        UserPrefs.isSound = false;
        Tap(() => Game.ChangeState(SoundState.COINSADD));
        Assert.DoesNotContain("sound: COINSADD", Log.ToString());

        // A cached interstitial is shown on SHOWAD, and once ads are ignored a second SHOWAD shows
        // nothing. Splitting the log on the phrase gives one piece more than the number of
        // showings, so exactly one piece must remain after Skip(1).
        MoPubManager.INTERSTITIAL_AD_STATE = MoPubManager.INTERSTITIAL_STATES.CACHED;
        Tap(() => Game.ChangeState(GameState.SHOWAD));
        Wait(0.1f);
        Assert.Contains("ad: interstitial shown", Log.ToString());
        UserPrefs.isIgnoreAds = true;
        Tap(() => Game.ChangeState(GameState.SHOWAD));
        Wait(0.1f);
        Assert.Single(Log.ToString().Split("interstitial shown").Skip(1));

        // HINT opens the hint menu and GAMEPLAY closes it. GAMEPLAYEXIT goes to the main menu and
        // removes GlobalControl.
        Tap(() => Game.ChangeState(GameState.HINT));
        Assert.NotNull(Find<LevelHintMenu>());
        Tap(() => Game.ChangeState(GameState.GAMEPLAY));
        Assert.Null(Find<LevelHintMenu>());
        Tap(() => Game.ChangeState(GameState.GAMEPLAYEXIT));
        Assert.NotNull(Find<MainMenuEventListner>());
        Assert.Null(Find<GlobalControl>());
    }

    [Fact]
    public void CoinsAndPurchases()
    {
        Start();
        // 100, plus the coin pack, plus nothing for the unknown id, minus 30 gives 50070. So the
        // pack must add 50000, and the total must be saved at once.
        Game.AddCoins(100);
        Game.AddCoins("com.brilaro.driving.academy.reloaded.50000coins");
        Game.AddCoins("unknown");
        Game.SubtractCoins(30);
        Assert.Equal(50070, UserPrefs.totalCoins);
        Assert.Equal(50070, PlayerPrefs.GetInt("totalCoins"));

        // Buying and restoring unlock nothing here. A purchase result unlocks only when its third
        // argument is false, while true is reported as unverified.
        Tap(() => Game.PurchasePackage("com.brilaro.parklikeboss.unlockallhints"));
        Assert.Equal("Unable to Unlock All Hints", Result);
        Assert.False(UserPrefs.isAllHintsUnlocked);
        Tap(Game.Restore);
        Assert.False(UserPrefs.isAllHintsUnlocked);
        Tap(() => Game.PurchaseProductResult("com.brilaro.parklikeboss.unlockallhints", true, true, "", "", null));
        Assert.Equal("Unable to verifiy purchase.", Result);
        Assert.False(UserPrefs.isAllHintsUnlocked);
        Tap(() => Game.PurchaseProductResult("com.brilaro.parklikeboss.unlockallhints", true, false, "", "", null));
        Assert.Equal("Successfully Unlocked All Hints", Result);
        // Unlocking all hints also turns on isIgnoreAds and is saved as the fifth entry of the
        // comma-separated flags string.
        Assert.True(UserPrefs.isAllHintsUnlocked && UserPrefs.isIgnoreAds && PlayerPrefs.GetString("flags").Split(',')[4] == "True");

        // After a reload on level 5, once all hints are bought, the hint tap goes straight to the
        // hint line without the HINT menu.
        UserPrefs.currentLevel = 5;
        Tap(() => MenuManager.Instance.StartCoroutine(MenuManager.Instance.LoadScene(0)));
        Wait(0.1f);
        Tap(Hud.OnClickHint);
        Assert.Equal(GameState.GAMEPLAY, State);
        Assert.True(Find<LevelPrefs>().hintLine.activeSelf);
        Game.AddTime(30);
        Assert.True(Hud.time > 100);
    }

    [Fact]
    public void RewardedVideosGiveTheirRewardsOrFallBack()
    {
        Start();
        UnityAdsHelper.isRewardedAd = true;
        // ShowVideoAdToUser starts out true. It turns false after a rewarded video in FREECOINS
        // pays rewardedCashAmount onto zero coins, and turns true again once adLastTime, a
        // DateTime.ToBinary string, is 4 minutes old or cannot be parsed.
        Assert.True(ShowVideoAdToUser());
        Tap(() => Game.ChangeState(GameState.FREECOINS));
        Tap(() => UnityAdsHelper.ShowAd("rewardedVideo"));
        Wait(0.1f);
        Assert.Equal(Constants.rewardedCashAmount, UserPrefs.totalCoins);
        Assert.False(ShowVideoAdToUser());
        UserPrefs.adLastTime = System.DateTime.Now.AddMinutes(-4).ToBinary().ToString();
        Assert.True(ShowVideoAdToUser());
        UserPrefs.adLastTime = "not a time";
        Assert.True(ShowVideoAdToUser());

        Tap(() => Game.ChangeState(GameState.HINTREWARDED));
        // A failed rewarded hint with no interstitial cached opens the NoVideoAvailable popup.
        // With one cached, the interstitial is shown and the hint is granted anyway.
        Tap(() => Game.UpdateUnityAdStatus(UnityAdStatus.FAILED));
        Assert.NotNull(GameObject.Find("NoVideoAvailable(Clone)"));
        MoPubManager.INTERSTITIAL_AD_STATE = MoPubManager.INTERSTITIAL_STATES.CACHED;
        Tap(() => Game.ChangeState(GameState.HINTREWARDED));
        Tap(() => Game.UpdateUnityAdStatus(UnityAdStatus.FAILED));
        Wait(0.1f);
        Assert.Contains("ad: interstitial shown", Log.ToString());
        Assert.True(Find<LevelPrefs>().hintLine.activeSelf);
        Assert.Equal(GameState.GAMEPLAY, State);

        // At the main menu, a rewarded video unlocks level 2 so that its lock can no longer be
        // found. Another one for TIMETRIAL sets index 2 of modesUnlockArray, beside the first
        // mode, which is already open.
        Tap(() => Game.ChangeState(GameState.GAMEPLAYEXIT));
        Assert.True(GameObject.Find("Level2Lock").activeSelf);
        Tap(() => Game.ChangeState(GameState.LOCKEDLEVELUNLOCK));
        Tap(() => UnityAdsHelper.ShowAd("rewardedVideo"));
        Wait(0.1f);
        Assert.Equal(2, UserPrefs.unlockLevelsArrays[0]);
        Assert.Null(GameObject.Find("Level2Lock"));
        UnlockModesEventListner.mode = Constants.GAME_MODE.TIMETRIAL;
        Tap(() => Game.ChangeState(GameState.UNLOCKMODES));
        Tap(() => UnityAdsHelper.ShowAd("rewardedVideo"));
        Wait(0.1f);
        Assert.Equal(new[] { true, false, true, false }, UserPrefs.modesUnlockArray);
        Assert.Null(GameObject.Find("TIMETRIALLock"));
    }

    [Fact]
    public void ProgressIsKeptAcrossARestart()
    {
        Start();
        Park();
        Wait(1);
        int coins = UserPrefs.totalCoins;
        Tap(Find<LevelCompleteMenuLocalize>().bttnContinueClicked);
        Wait(1.1f);

        // Unlike GameTest.Reset, this keeps PlayerPrefs. The rebuilt world reads 0 coins until
        // GameScenes.Start loads back the saved coins, unlocked level, stars and tutorial flag.
        Engine.Reset();
        GameScenes.Register();
        Assert.Equal(0, UserPrefs.totalCoins);
        GameScenes.Start();
        Assert.Equal(coins, UserPrefs.totalCoins);
        Assert.Equal(2, UserPrefs.unlockLevelsArrays[0]);
        Assert.Equal(1, UserPrefs.starsAgainstLevel[0]);
        Assert.True(UserPrefs.isTutorialShown);
    }
}
