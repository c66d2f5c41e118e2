/*
 * Runs the driving HUD for one level. Start resets the shared input flags, loads the level's time
 * limit and arms the tutorials. Button and coroutine handlers change the static flags and the
 * WheelControllerGenericNew.curStatus record. FixedUpdate turns those flags into throttle, brake
 * and steering values on the target VehicleController, counts the timer down and fails the level
 * at the end. LateUpdate draws speed, RPM and gear. The error and reward methods build the static
 * msg text and fade it in and out on msgPanel.
 */
using UnityEngine;
using System.Collections;
using EVP;
using UnityEngine.UI;

/// <summary>
/// One instance is expected per scene: Start registers it with SubMenusManager, and its static
/// flags are shared by every instance and survive scene reloads, which is why Start clears them.
/// </summary>
public class HUDMenuEventListner : MonoBehaviour {


    public FollowCar HintArrow;
    public GameObject[] HUDelements;
    /// <summary>
    /// True while the hint button's scale and colour tweens are pulsing; FixedUpdate uses it with
    /// hintTime to alternate 25 idle seconds with 5 pulsing seconds.
    /// </summary>
    private bool hintFocused = false;
    public TweenScale hintFocus;
    public TweenColor hintCFocus;
    /// <summary>
    /// Set once a hint has been used, so OnEnable keeps the hint button hidden when the HUD comes
    /// back.
    /// </summary>
    public bool hintActive = false;

    GameObject car;
    public GameObject hintButton;
    public VehicleController target;
    public VehicleManager vm;
    DeviceOrientation orientation;
    public SteeringWheel steeringWheel;
    private AudioSource soundManagerAudio;
    private Vector3 org;

    //SEATBELT
    public static bool isTutorialShown;
    /// <summary>
    /// Static pedal and steer flags, set by the button handlers and read on every FixedUpdate; only
    /// the brake flag is also forced by the engine toggle.
    /// </summary>
    public static bool isReverse;
    public static bool isAccel;
    public static bool isLeft;
    public static bool isRight;
    public static bool isBrakePressed;
    public static bool seatbelt = false;
    public static bool leftindi = false;
    public static bool rightindi = false;
    public static bool isReset;
    /// <summary>
    /// Converts target.speed into the number shown on speedLabel, e.g. a speed of 10 shows as 26.
    /// </summary>
    public static float SpeedMultiplier = 2.6f;
    public static string msg = string.Empty;
    /// <summary>
    /// Amount added to a ramping input on each fixed step, so a held pedal or steer button reaches
    /// 1.0 after 40 steps.
    /// </summary>
    private float factor = 0.025f;
    private bool isTutorialPresent;
    private bool isBackDrive;
    /// <summary>
    /// Shared by the accelerate and brake buttons, so the background volume is cut once while
    /// either is held and restored once on release.
    /// </summary>
    private bool soundChanged;

    private bool on = false;
    /// <summary>
    /// Blink phase of the left and right indicator buttons. It is kept apart from
    /// leftindi/rightindi, which record whether the indicator is on at all.
    /// </summary>
    private bool lefton = false;
    private bool righton = false;
    /// <summary>
    /// Tells indiError which message to show: true means an indicator was switched off because the
    /// car never turned that way.
    /// </summary>
    private bool invalidindi = false;
    /// <summary>
    /// One-based index into lights; the active light button is lights[lightsposition - 1].
    /// </summary>
    private int lightsposition = 1;
    private int gearposition = 1;

    private WheelControllerGenericNew wcgn;

    /// <summary>
    /// Ramped input values. steerPressedTime holds the final steer value in every control mode; the
    /// others grow by factor for as long as their pedal is held.
    /// </summary>
    public static float steerPressedTime, accelPressedTime, reversePressedTime, brakePressedTime;

    public float time;
    private float hintTime;
    /// <summary>
    /// Pulsing tweens on the off-state buttons, used as tutorial prompts; Start fetches them,
    /// ini_bttns turns them off and the tutorial coroutines turn them back on.
    /// </summary>
    public static TweenScale seatbeltTween;
    public static TweenScale leftindiTween;
    public static TweenScale rightindiTween;
    public static TweenScale engineTween;
    //SEATBELT

    //UI
    public UIWidget msgPanel;
    public UISprite rpmSprite;
    public UILabel timerLabel;
    public UILabel speedLabel;
    public UILabel gearLabel, rpmLabel;

    public UILabel MinusXPLbl;
    public UILabel PlusXPLbl;

    public GameObject leftSteerBtn, rightSteerBtn;
    public GameObject btnFwdDrive;
    public GameObject btnRwdDrive;
    public GameObject btnleftIndiOn;
    public GameObject btnleftIndiOff;
    public GameObject btnrightIndiOn;
    public GameObject btnrightIndiOff;
    public GameObject btnseatBeltOn;
    public GameObject btnseatBeltOff;
    public GameObject sportsModeOnBtn, sportsModeOffBtn;
    public GameObject btnengineOn;
    public GameObject btnengineOff;
    public GameObject horn;
    public GameObject[] lights;
    public GameObject btnwiperOn;
    public GameObject btnwiperOff;
    public GameObject btnhazardOn;
    public GameObject btnhazardOff;
    public GameObject speedometer;
    public GameObject beltOn, beltOff;

    public UIWidget TutorialContainer;				//Tutorial container
    UILabel currentTutorialLabel;
    public UILabel[] TutorialLabels;                //All the labels 
    public GameObject ShowTutorialButtons;          //Tutorial Components
    public GameObject CloseTutorialButton;
    /// <summary>
    /// One-based step counter: the label at index currentTutorialLabelNo - 1 is the one on screen.
    /// </summary>
    int currentTutorialLabelNo = 1;
    //UI


    public void OnEnable()
    {
        // Shows the steering controls for the current control mode, and unmutes the car, which
        // pause, hint and level end mute.
        changecontrols();
        if (target)
        {
            target.GetComponent<VehicleAudio>().MuteSound(false);
        }
        if (hintActive)
        {
            hintButton.SetActive(false);
        }
    }

    public void OnDisable()
    {
        changecontrols();
        if (target)
        {
            target.GetComponent<VehicleAudio>().MuteSound(true);
        }
    }

    /// <summary>
    /// The order matters here. The tween statics must be fetched before ini_bttns turns them off,
    /// and seatBelt_tutorial can then switch its tween back on after half a second.
    /// </summary>
    private void Start()
    {
        GameManager.isShowTapDaq = true;
        hintTime = 0.0f;
        hintFocused = false;
        hintActive = false;
        

        // Episode and level are stored one-based, so episode 2, level 3 reads timePerLevel[1, 2].
        time = Constants.timePerLevel[UserPrefs.currentEpisode - 1, UserPrefs.currentLevel - 1];

        SingeltonBase<GAManager>.Instance.LogProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "LevelStart",
                "Episode" + UserPrefs.currentEpisode, "Level" + UserPrefs.currentLevel, 0);

        orientation = Input.deviceOrientation;
        // These flags are static, so without this reset a pedal or steer held when the last scene
        // ended would carry into the new one.
        isBrakePressed = false;
        isReverse = false;
        isAccel = false;
        isLeft = false;
        isRight = false;
        steerPressedTime = 0;
        accelPressedTime = 0;
        brakePressedTime = 0;
        isReset = false;

        rpmSprite.fillAmount = 0.0f;
        soundManagerAudio = GameObject.Find("SoundManager").GetComponent<AudioSource>();
        // Halves the background music for the whole level; OnDestroy doubles it back.
        soundManagerAudio.volume /= 2;

        SingeltonBase<SubMenusManager>.Instance.SetHud(this.gameObject);
        changecontrols();

        ///SEATBELT
        
        seatbeltTween = btnseatBeltOff.GetComponent<TweenScale>();
        leftindiTween = btnleftIndiOff.GetComponent<TweenScale>();
        rightindiTween = btnrightIndiOff.GetComponent<TweenScale>();
        engineTween = btnengineOff.GetComponent<TweenScale>();

        ini_Status();
        ini_bttns();

        if (Constants.GameMode != Constants.GAME_MODE.DEBUG)
            StartCoroutine(seatBelt_tutorial());

        // Starts the traffic-signal hint only when this episode's unlockLevelsArrays entry equals
        // 4, and never in DEBUG mode.
        if (Constants.GameMode != Constants.GAME_MODE.DEBUG)
            if (UserPrefs.unlockLevelsArrays[UserPrefs.currentEpisode - 1] == 4)
                StartCoroutine(signal_Tutorial());

        StartCoroutine(EnableTut());
        
        wcgn = FindObjectOfType<WheelControllerGenericNew>();

        //SEATBELT
    }

    /// <summary>
    /// The wait runs on scaled time, so it stalls if the game is paused first. If the tutorial has
    /// not been seen, it then freezes time and hides every HUD element until the tutorial is
    /// skipped or finished.
    /// </summary>
    IEnumerator EnableTut()
    {
        yield return new WaitForSeconds(3f);
        if (UserPrefs.isTutorialShown == false && Constants.GameMode != Constants.GAME_MODE.DEBUG && UserPrefs.currentEpisode == 1)
        {
            TutorialContainer.gameObject.SetActive(true);
            Time.timeScale = 0;

            foreach (GameObject go in HUDelements)
            {
                go.SetActive(false);
            }

        }
    }



    private void OnDestroy()
    {
        if (soundManagerAudio)
        {
            soundManagerAudio.volume *= 2;
        }

    }

    /// <summary>
    /// Skips everything, the timer included, until a target vehicle is assigned.
    /// </summary>
    private void FixedUpdate()
    {

        if (target == null)
            return;

        time -= Time.deltaTime;
        hintTime += Time.deltaTime;

        // Shows minutes and seconds, e.g. time = 125 shows as "2 : 05".
        timerLabel.text = string.Format("{0:0} : {1:00}", Mathf.Floor(time / 60), time % 60);

        // Pulse cycle: after 25 seconds without a pulse the hint tweens run, and the next branch
        // stops them 5 seconds later, then the count starts again.
        if (!hintFocused && hintTime >= 25)
        {
            hintTime = 0;
            hintFocused = true;
            hintFocus.enabled = true;
            hintCFocus.enabled = true;
        }

        if(hintFocused && hintTime > 5)
        {
            hintTime = 0;
            hintFocused = false;
            hintFocus.enabled = false;
            hintCFocus.enabled = false;
        }

        //FAIL GAME
        if (time <= 1)
        {

            if (target)
            {
                target.GetComponent<VehicleAudio>().MuteSound(true);
            }
            wcgn.levelFailed(0.5f);
        }



        // Button steering ramps by factor per step while a button is held, e.g. after 10 steps
        // holding left, steerPressedTime is -0.25. Releasing a button sets it straight back to 0.
        if (UserPrefs.accelerometerFactor == 2)// button thing
        {
            if (isLeft)
            {
                steerPressedTime -= factor;
            }
            else if (isRight)
            {
                steerPressedTime += factor;
            }
        }

        if (UserPrefs.accelerometerFactor == 0)
            steerPressedTime = steeringWheel.GetInput();

        // Accelerometer steering has a dead zone where |x| < 0.2. Past it the value is x * 1.5,
        // e.g. x = 0.3 gives 0.45.
        if (UserPrefs.accelerometerFactor == 1) // if accelorometer
        {
            if (Input.acceleration.x * 2 < -0.4f || Input.acceleration.x * 2 > 0.4f)
                steerPressedTime = Input.acceleration.x * 1.5f;
            else
                steerPressedTime = 0.0f;

        }

        // The sign of the steer value sets curStatus.turn, which leftIndiOn/rightIndiOn check to
        // see whether the car really turned after signalling.
        if (steerPressedTime > 0)
        {
            WheelControllerGenericNew.curStatus.turn = 1;
        }
        else if (steerPressedTime < 0)
        {
            WheelControllerGenericNew.curStatus.turn = -1;
        }
        else
            WheelControllerGenericNew.curStatus.turn = 0;

        // Forward throttle ramps up by 0.025 per step; brakeInput gets the same value negated.
        if (isAccel)
        {
            accelPressedTime = factor + accelPressedTime;
            reversePressedTime = 0;
            target.throttleInput = accelPressedTime;
            target.brakeInput = -accelPressedTime;
        }
        else if (isReverse)
        {
            // Reverse is a negative throttle that ramps the same way, with no brake.
            reversePressedTime = factor + reversePressedTime;
            accelPressedTime = 0;
            target.throttleInput = -reversePressedTime;
            target.brakeInput = 0;

        }
        else
        {
            accelPressedTime = 0;
            reversePressedTime = 0;
            target.throttleInput = 0;
            target.brakeInput = 0;
        }

        // Applied after the pedal branch so braking wins. It also clears both ramps, so throttle
        // starts again at 0.025 once the brake is released.
        if (isBrakePressed)
        {
            accelPressedTime = 0;
            reversePressedTime = 0;
            target.brakeInput = 1;
        }


        // Values outside -1..1 are not applied and leave the last steerInput in place, e.g. a held
        // button gives 1.025 on its 41st step and the car keeps 1.0. So do strong tilts such as x
        // = 0.8, which gives 1.2.
        if (steerPressedTime >= -1 && steerPressedTime <= 1)
            target.steerInput = steerPressedTime;

    }

    #region Speedometer, Tachometer, Car focus
    private void LateUpdate()
    {

        // Shows the size of the speed, so reversing at -5 also reads 13.
        if (target.speed > 0)
        {
            speedLabel.text = ((int)(target.speed * HUDMenuEventListner.SpeedMultiplier)).ToString();
        }
        else
        {
            speedLabel.text = ((int)(target.speed * -HUDMenuEventListner.SpeedMultiplier)).ToString();
        }


        rpmLabel.text = ((int)target.GetComponent<VehicleVisuals>().getRPM()).ToString();


        gearLabel.text = target.GetComponent<VehicleAudio>().simulatedGear.ToString();

        // A simulated gear of -1 is shown as "R".
        if(gearLabel.text.Equals("-1"))
        {
            gearLabel.text = "R";
        }

    }
    #endregion

    #region All Events From HUD
    /// <summary>
    /// The first press after the engine tutorial prompt stops that prompt and starts the seatbelt
    /// prompt.
    /// </summary>
    public void onClickEngine()
    {
        if (isTutorialShown && engineTween.enabled)
        {
            engineTween.enabled = false;
            isTutorialShown = false;
            StartCoroutine(seatBelt_tutorial());
            
        }

        WheelControllerGenericNew.curStatus.engine = !WheelControllerGenericNew.curStatus.engine;
        btnengineOff.SetActive(!WheelControllerGenericNew.curStatus.engine);
        btnengineOn.SetActive(WheelControllerGenericNew.curStatus.engine);

        if (WheelControllerGenericNew.curStatus.engine)
            SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.VEHICLESTARTSOUND);

        // Turning the engine off holds the brake and switches off running wipers. Turning it on
        // clears the brake hold.
        if (!(WheelControllerGenericNew.curStatus.engine))
        {
            isBrakePressed = true;

            if (WheelControllerGenericNew.curStatus.isWiper == true)
            {
                WheelControllerGenericNew.curStatus.isWiper = !WheelControllerGenericNew.curStatus.isWiper;
                target.GetComponent<VehicleVisuals>().EnableWipers(WheelControllerGenericNew.curStatus.isWiper);
            }
        }
        else
            isBrakePressed = false;
    }

    /// <summary>
    /// Hints are free when all are unlocked or on levels 1 to 3. Otherwise the game is paused and
    /// moved to the HINT state.
    /// </summary>
    public void OnClickHint()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        if (UserPrefs.isAllHintsUnlocked || UserPrefs.currentLevel <= 3)
        {
            FindObjectOfType<LevelPrefs>().ActivateHint();
            hintActive = true;
            hintButton.SetActive(false);
            HintArrow.isactive = true;
        }
        else
        {
            if (target)
            {
                target.GetComponent<VehicleAudio>().MuteSound(true);
            }
            Time.timeScale = 0;
            SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, GameManager.GameState.HINT);
        }
    }

    public void OnClickHintCam()
    {
        FindObjectOfType<LevelPrefs>().ActivateHintCam();
    }

    public void onClickHorn()
    {
        SingeltonBase<SoundManager>.Instance.CarHorn();
    }

    public void onClickWiper()
    {
        WheelControllerGenericNew.curStatus.isWiper = !WheelControllerGenericNew.curStatus.isWiper;
        btnwiperOn.SetActive(WheelControllerGenericNew.curStatus.isWiper);
        btnwiperOff.SetActive(!WheelControllerGenericNew.curStatus.isWiper);
        target.GetComponent<VehicleVisuals>().EnableWipers(WheelControllerGenericNew.curStatus.isWiper);
        SingeltonBase<SoundManager>.Instance.Wiper();
    }

    public void onClickHazard()
    {
        WheelControllerGenericNew.curStatus.isHazard = !WheelControllerGenericNew.curStatus.isHazard;
        btnhazardOn.SetActive(WheelControllerGenericNew.curStatus.isHazard);
        btnhazardOff.SetActive(!WheelControllerGenericNew.curStatus.isHazard);
        target.GetComponent<VehicleVisuals>().SetHazardIndicators(WheelControllerGenericNew.curStatus.isHazard);
        if (WheelControllerGenericNew.curStatus.isHazard)
            StartCoroutine(hazardson());
    }

    /// <summary>
    /// Cycles through the light buttons in order and wraps, e.g. with 3 entries: 1 → 2 → 3 → 1.
    /// Position 1 counts as headlights off.
    /// </summary>
    public void onClickLights()
    {
        lights[lightsposition - 1].SetActive(false);
        lightsposition++;
        if (lightsposition > lights.Length)
        {
            lightsposition = 1;
        }
        lights[lightsposition - 1].SetActive(true);
        target.GetComponent<VehicleVisuals>().EnableHeadLights(lightsposition > 1, lightsposition);
    }

    /// <summary>
    /// The first press stops the seatbelt prompt. In episode 1, when that episode's unlock entry is
    /// 2, it also starts the right-indicator prompt.
    /// </summary>
    public void onClickSeatBelt()
    {
        if (seatbeltTween.enabled)
        {
            seatbeltTween.enabled = false;
            if (Constants.GameMode != Constants.GAME_MODE.DEBUG && UserPrefs.currentEpisode == 1 && UserPrefs.unlockLevelsArrays[UserPrefs.currentEpisode - 1] == 2)
                StartCoroutine(rightIndi_Tutorial());
        }

        // SeatBelt_check runs half a second later, so it sees the belt state after the toggle
        // below.
        if (WheelControllerGenericNew.isFirstTime && Constants.GameMode != Constants.GAME_MODE.DEBUG)
            StartCoroutine(SeatBelt_check());

        WheelControllerGenericNew.curStatus.seatbelt = !WheelControllerGenericNew.curStatus.seatbelt;
        beltOff.SetActive(!WheelControllerGenericNew.curStatus.seatbelt);
        btnseatBeltOff.SetActive(!WheelControllerGenericNew.curStatus.seatbelt);
        beltOn.SetActive(WheelControllerGenericNew.curStatus.seatbelt);
        btnseatBeltOn.SetActive(WheelControllerGenericNew.curStatus.seatbelt);
    }

    /// <summary>
    /// Stops and rewinds the left-indicator prompt if it is pulsing.
    /// </summary>
    public void onClickLeftIndi()
    {

        if (leftindiTween.enabled)
        {
            leftindiTween.ResetToBeginning();
            leftindiTween.enabled = false;
        }

        // curStatus.indi holds the current indicator (-1 left, 1 right, 0 none). lastIndi keeps
        // the last side signalled and is not cleared when switching off.
        if (!leftindi)
        {
            WheelControllerGenericNew.curStatus.indi = -1;
            WheelControllerGenericNew.curStatus.lastIndi = -1;
        }
        else
            WheelControllerGenericNew.curStatus.indi = 0;

        leftindi = !leftindi;
        // The indicators exclude each other: switching left on or off also clears an active right
        // indicator and its buttons.
        if (rightindi)
        {
            rightindi = !rightindi;
            btnrightIndiOn.SetActive(rightindi);
            btnrightIndiOff.SetActive(!rightindi);
        }
        btnleftIndiOn.SetActive(leftindi);
        btnleftIndiOff.SetActive(!leftindi);
        target.GetComponent<VehicleVisuals>().SetLeftIndicator(leftindi);
        // Starts the one-second blink loop and the 3-second check that the car really turns left.
        if (leftindi)
        {
            StartCoroutine(indiLefton());
            StartCoroutine(leftIndiOn());
        }
    }

    /// <summary>
    /// Mirrors onClickLeftIndi for the right side.
    /// </summary>
    public void onClickRightIndi()
    {

        if (rightindiTween.enabled)
        {
            rightindiTween.ResetToBeginning();
            rightindiTween.enabled = false;
        }

        if (!rightindi)
        {
            WheelControllerGenericNew.curStatus.indi = 1;
            WheelControllerGenericNew.curStatus.lastIndi = 1;
        }
        else
            WheelControllerGenericNew.curStatus.indi = 0;

        rightindi = !rightindi;
        if (leftindi)
        {
            leftindi = !leftindi;
            btnleftIndiOn.SetActive(leftindi);
            btnleftIndiOff.SetActive(!leftindi);
        }
        btnrightIndiOn.SetActive(rightindi);
        btnrightIndiOff.SetActive(!rightindi);
        target.GetComponent<VehicleVisuals>().SetRightIndicator(rightindi);
        if (rightindi)
        {
            StartCoroutine(indirighton());
            StartCoroutine(rightIndiOn());
        }
    }

    /// <summary>
    /// Mutes the car and freezes time before moving to PAUSED; OnEnable unmutes when the HUD
    /// returns.
    /// </summary>
    public void onClickPauseButton()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        if (target)
        {
            target.GetComponent<VehicleAudio>().MuteSound(true);
        }
        Time.timeScale = 0;
        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, GameManager.GameState.PAUSED);
    }

    public void onClickCameraButton()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        // Shows the speedometer only when the driver view camera is reported active, then moves to
        // the next camera mode.
        speedometer.SetActive(target.gameObject.GetComponent<VehicleVisuals>().getDriverViewCam());
        vm.cameraController.NextCameraMode();
    }

    /// <summary>
    /// Has no effect with the engine off. Otherwise each press schedules a seatbelt check, which
    /// applies the no-belt penalty if the belt is unbuckled.
    /// </summary>
    public void onPressAccelerateForward(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        if (WheelControllerGenericNew.curStatus.engine)
        {
            if (Constants.GameMode != Constants.GAME_MODE.DEBUG)
                StartCoroutine(SeatBelt_check());

            isAccel = true;
            if (soundChanged == false)
            {
                // Cuts the current volume to a quarter, e.g. 0.5 becomes 0.125; the release
                // handlers multiply by 4 to undo it.
                soundManagerAudio.volume = soundManagerAudio.volume - soundManagerAudio.volume * 0.75f;
                soundChanged = true;
            }
        }
    }

    public void onReleaseAccelerateForward()
            {
        // Runs even with the engine off if acceleration was still flagged, so switching the engine
        // off mid-press cannot leave isAccel stuck.
        if (WheelControllerGenericNew.curStatus.engine || isAccel)
        {
            if (soundChanged == true)
            {
                soundManagerAudio.volume = soundManagerAudio.volume * 4;
                soundChanged = false;
            }

            isAccel = false;
            accelPressedTime = 0;
        }
    }

    /// <summary>
    /// Drives reverse, not the brake flag: it sets isReverse, which FixedUpdate turns into negative
    /// throttle.
    /// </summary>
    public void onPressBrake(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        if (WheelControllerGenericNew.curStatus.engine)
        {
            if (Constants.GameMode != Constants.GAME_MODE.DEBUG)
                StartCoroutine(SeatBelt_check());

            isReverse = true;
            if (soundChanged == false)
            {
                soundManagerAudio.volume = soundManagerAudio.volume - soundManagerAudio.volume * 0.75f;
                soundChanged = true;
            }
        }
    }

    public void onReleaseBrake()
    {
        if (WheelControllerGenericNew.curStatus.engine || isReverse)
        {
            if (soundChanged == true)
            {
                soundManagerAudio.volume = soundManagerAudio.volume * 4;
                soundChanged = false;
            }

            isReverse = false;
            accelPressedTime = 0;
        }
    }

    public void onClickFwdDrive()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        isBackDrive = true;
        btnFwdDrive.SetActive(false);
        btnRwdDrive.SetActive(true);
    }

    public void onClickRwdDrive()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        isBackDrive = false;
        btnFwdDrive.SetActive(true);
        btnRwdDrive.SetActive(false);

    }

    /// <summary>
    /// Sets turn at once for a quick response; FixedUpdate then sets it again from steerPressedTime
    /// on each step.
    /// </summary>
    public void onPressTurnLeft(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        isLeft = true;
        WheelControllerGenericNew.curStatus.turn = -1;
    }

    /// <summary>
    /// Zeroing steerPressedTime recentres the steering at once instead of ramping back.
    /// </summary>
    public void onReleaseTurnLeft()
    {

        steerPressedTime = 0;
        isLeft = false;
        WheelControllerGenericNew.curStatus.turn = 0;
    }

    public void onPressTurnRight(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        isRight = true;
        WheelControllerGenericNew.curStatus.turn = 1;
    }

    public void onReleaseTurnRight()
    {
        steerPressedTime = 0;
        isRight = false;
        WheelControllerGenericNew.curStatus.turn = 0;
    }

    public void ToggleSportsMode()
    {
        WheelControllerGenericNew.curStatus.sportsMode = !WheelControllerGenericNew.curStatus.sportsMode;
        sportsModeOffBtn.SetActive(!WheelControllerGenericNew.curStatus.sportsMode);
        sportsModeOnBtn.SetActive(WheelControllerGenericNew.curStatus.sportsMode);
        target.SportsModeStatus(WheelControllerGenericNew.curStatus.sportsMode);
    }

    /// <summary>
    /// Moves the vehicle back through its WheelControllerGenericNew, only during gameplay.
    /// </summary>
    public void onPressRespawn(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        target.gameObject.GetComponent<WheelControllerGenericNew>().Respawn();
    }


    /// <summary>
    /// Does what the last OnClickNextTutorial step does: resumes time, hides the tutorial, marks it
    /// as seen and restores the HUD.
    /// </summary>
    public void OnClickSkipTutorial()
    {
        Time.timeScale = 1;
        TutorialContainer.gameObject.SetActive(false);
        UserPrefs.isTutorialShown = true;
        foreach(GameObject x in HUDelements)
        {
            x.SetActive(true);
        }
    }

    /// <summary>
    /// With 4 labels: counter 1 shows label 1, counter 2 shows label 2, counter 3 swaps Next for
    /// Close and shows label 3, and counter 4 closes the tutorial.
    /// </summary>
    public void OnClickNextTutorial()
    {
        if (currentTutorialLabelNo + 1 == TutorialLabels.Length)
        {
            ShowTutorialButtons.SetActive(false);
            CloseTutorialButton.SetActive(true);
        }

        if(currentTutorialLabelNo >= TutorialLabels.Length)
        {
            Time.timeScale = 1;
            TutorialContainer.gameObject.SetActive(false);
            UserPrefs.isTutorialShown = true;
            foreach (GameObject x in HUDelements)
            {
                x.SetActive(true);
            }
            return;
        }
        else
        {
            if(TutorialLabels[currentTutorialLabelNo - 1].gameObject)
            {
                TutorialLabels[currentTutorialLabelNo - 1].gameObject.SetActive(false);
            }
            TutorialLabels[currentTutorialLabelNo].gameObject.SetActive(true);
            currentTutorialLabelNo++;            
        }
    }

    #endregion

     #region Errors and Tutorial

     /// <summary>
     /// Blinks the hazard buttons once a second and restarts itself while hazards stay on. The loop
     /// ends one second after they are switched off.
     /// </summary>
     private IEnumerator hazardson()
     {
         yield return new WaitForSeconds(1);
         if (WheelControllerGenericNew.curStatus.isHazard)
         {
             on = !on;
             btnhazardOn.SetActive(on);
             btnhazardOff.SetActive(!on);
             StartCoroutine(hazardson());
         }
     }

     /// <summary>
     /// Runs only while curStatus.indi is -1, so switching to the right or off ends the loop.
     /// </summary>
     private IEnumerator indiLefton()
     {
         yield return new WaitForSeconds(1);
         if (WheelControllerGenericNew.curStatus.indi == -1)
         {
             lefton = !lefton;
             btnleftIndiOn.SetActive(lefton);
             btnleftIndiOff.SetActive(!lefton);
             StartCoroutine(indiLefton());
         }
     }

     private IEnumerator indirighton()
     {
         yield return new WaitForSeconds(1);
         if (WheelControllerGenericNew.curStatus.indi == 1)
         {
             righton = !righton;
             btnrightIndiOn.SetActive(righton);
             btnrightIndiOff.SetActive(!righton);
             StartCoroutine(indirighton());
         }
     }

     /// <summary>
     /// Starts the seatbelt prompt only if the belt is still unbuckled half a second later.
     /// </summary>
     private IEnumerator seatBelt_tutorial()
     {
         yield return new WaitForSeconds(0.5f);
         if (WheelControllerGenericNew.curStatus.seatbelt == false)
             seatbeltTween.enabled = true;
     }

     private IEnumerator leftIndi_Tutorial()
     {
         yield return new WaitForSeconds(0.5f);
         leftindiTween.enabled = true;
     }

     private IEnumerator rightIndi_Tutorial()
     {
         yield return new WaitForSeconds(0.5f);
         rightindiTween.enabled = true;
     }

     /// <summary>
     /// If the car has not steered right 3 seconds after signalling, the indicator is switched off
     /// through onClickRightIndi and the invalid-indicator penalty is applied.
     /// </summary>
     private IEnumerator rightIndiOn()
     {
         yield return new WaitForSeconds(3);
         if (WheelControllerGenericNew.curStatus.turn != 1 && rightindi)
         {
             onClickRightIndi();

             invalidindi = true;
             indiError();
         }
     }

     private IEnumerator leftIndiOn()
     {
         yield return new WaitForSeconds(3);
         if (WheelControllerGenericNew.curStatus.turn != -1 && leftindi)
         {
             onClickLeftIndi();

             invalidindi = true;
             indiError();
         }
     }

     /// <summary>
     /// The first check that finds the belt buckled clears isFirstTime and gives the one-off
     /// reward. Any check that finds it unbuckled applies a penalty.
     /// </summary>
     private IEnumerator SeatBelt_check()
     {
         yield return new WaitForSeconds(0.5f);
         if (WheelControllerGenericNew.curStatus.seatbelt && WheelControllerGenericNew.isFirstTime)
         {
             WheelControllerGenericNew.isFirstTime = false;
             beltCor();
         }
         if (!WheelControllerGenericNew.curStatus.seatbelt)
             beltError();
     }

     /// <summary>
     /// Only sets the shared message text; nothing here shows it.
     /// </summary>
     private IEnumerator signal_Tutorial()
     {
         yield return new WaitForSeconds(1);
         msg = "Traffic Signal ahead!";
     }
     #endregion

     #region Initialise
     void updateLabelAlpha(float alpha)
     {
        msgPanel.alpha = alpha;
    }

    public void HideLabel()
    {
        // After a 2-second delay, fades msgPanel's alpha from 1 to 0 over 2 seconds, calling
        // updateLabelAlpha on this object for each value.
        iTween.ValueTo(msgPanel.gameObject, iTween.Hash("from", 1, "to", 0, "delay", 2, "time", 2, "onupdate", "updateLabelAlpha", "easeType", "easeOutCubic", "OnFinished", "destroyobject", "onupdatetarget", gameObject));
     }

     private void MoveLabel()
     {
         HideLabel();
     }


    /// <summary>
    /// Keeps the panel active but fully transparent, so ded_xp/inc_xp only need to set alpha to 1
    /// for it to show.
    /// </summary>
    void ini_Status()
     {
         org = msgPanel.transform.localPosition;

         leftindi = false;
         rightindi = false;

         if (!msgPanel.gameObject.activeSelf)
             msgPanel.gameObject.SetActive(true);

         msgPanel.alpha = 0;
         beltOn.SetActive(false);
         beltOff.SetActive(true);
     }



     /// <summary>
     /// Puts every toggle button back in its start state. The engine shows as on, and only the
     /// light button for the current lightsposition stays active.
     /// </summary>
     public void ini_bttns()
     {
         speedometer.SetActive(true);
         seatbeltTween.enabled = false;
         leftindiTween.enabled = false;
         rightindiTween.enabled = false;
         engineTween.enabled = false;
         btnseatBeltOn.SetActive(false);
         btnseatBeltOff.SetActive(true);
         btnleftIndiOn.SetActive(leftindi);
         btnleftIndiOff.SetActive(!leftindi);
         btnrightIndiOn.SetActive(rightindi);
         btnrightIndiOff.SetActive(!rightindi);
         btnwiperOn.SetActive(false);
         btnwiperOff.SetActive(true);                  
         btnengineOn.SetActive(true);
         btnengineOff.SetActive(false);
         sportsModeOffBtn.SetActive(true);
         sportsModeOnBtn.SetActive(false);
         lights[lightsposition - 1].SetActive(true);
         for (int i = 1; i < lights.Length; i++)
         {
             lights[i].SetActive(false);
         }
         btnRwdDrive.SetActive(false);
         btnFwdDrive.SetActive(true);
     }

     #region Errors

     /// <summary>
     /// Counts a mistake and shows the minus label with the current msg, which the calling error
     /// method sets first. Any exception is caught and ignored.
     /// </summary>
     public void ded_xp()
     {
         try
         {
             UserPrefs.mistakes++;
             PlusXPLbl.enabled = false;
             MinusXPLbl.enabled = true;
             MinusXPLbl.text = msg;
            msgPanel.alpha = 1;
            MoveLabel();
        }
         catch (System.Exception e)
         {

         }
    }

    /// <summary>
    /// Shows the plus label with the current msg and starts the same fade as ded_xp, without
    /// touching the mistake count.
    /// </summary>
    public void inc_xp()
     {
         MinusXPLbl.enabled = false;
         PlusXPLbl.enabled = true;
         PlusXPLbl.text = msg;
        msgPanel.GetComponent<UIWidget>().alpha = 1;
        msgPanel.alpha = 1;
         MoveLabel();
     }

     /// <summary>
     /// Each error or reward method below builds msg as message, sign, XP amount and XP suffix from
     /// Constants, then shows it.
     /// </summary>
     public void beltError()
     {
         msg = Constants.msgBeltError + " -" + Constants.beltXP + Constants.xp;
         ded_xp();
     }

     public void beltCor()
     {
         msg = Constants.msgBeltCor + " +" + Constants.beltXP + Constants.xp;
         inc_xp();
     }

     /// <summary>
     /// Reads and clears invalidindi: true shows the wrong-indicator message, false the
     /// missing-indicator message. Both deduct indiXP.
     /// </summary>
     public void indiError()
     {
         if (invalidindi == true)
         {
             invalidindi = false;
             msg = Constants.msgIndiError + " -" + Constants.indiXP + Constants.xp;
         }
         else
         {
             msg = Constants.msgnoIndiError + " -" + Constants.indiXP + Constants.xp;
         }
         ded_xp();
     }

     public void indiCor()
     {
         msg = Constants.msgIndiCor + " +" + Constants.indiXP + Constants.xp;
         inc_xp();
     }

     public void CrossingError()
     {
         msg = Constants.msgNoCrossingError + " -" + Constants.nocrossingXP + Constants.xp;
         ded_xp();
     }

     public void signalError()
     {
         msg = Constants.msgSignalError + " -" + Constants.signalXP + Constants.xp;
         ded_xp();
     }

     public void signalCor()
     {
         msg = Constants.msgSignalCor + " +" + Constants.signalXP + Constants.xp;
         inc_xp();
     }

     public void speedError()
     {
         msg = Constants.msgSpeedError + " -" + Constants.speedXP + Constants.xp;
         ded_xp();
     }

     public void collisionError()
     {
         msg = Constants.msgCollision + " -" + Constants.collisionXP + Constants.xp;
         ded_xp();
     }
     #endregion

     #endregion

     #region Change Vehicle
     /// <summary>
     /// Moves the vehicle manager to its next vehicle.
     /// </summary>
     public void ChangeVehicle()//increment the vehicle selected 1 by 1
     {
         vm.SelectNextVehicle();
     }

     #endregion

     #region change between touch control to accelerometer

     /// <summary>
     /// Control modes: 0 is the steering wheel, 1 the accelerometer with no on-screen steering, and
     /// 2 the left/right buttons. Any other value leaves the controls as they are.
     /// </summary>
     public void changecontrols()
     {
         try
         {
             if (UserPrefs.accelerometerFactor == 0)
             {
                 leftSteerBtn.SetActive(false);
                 rightSteerBtn.SetActive(false);
                 steeringWheel.gameObject.SetActive(true);
             }
             else if (UserPrefs.accelerometerFactor == 1)
             {
                 leftSteerBtn.SetActive(false);
                 rightSteerBtn.SetActive(false);
                 steeringWheel.gameObject.SetActive(false);
             }
             else if (UserPrefs.accelerometerFactor == 2)
             {
                 leftSteerBtn.SetActive(true);
                 rightSteerBtn.SetActive(true);
                 steeringWheel.gameObject.SetActive(false);
             }
         }
         catch (System.Exception e)
         {

         }

     }

     #endregion

     #region OnWinMission

     /// <summary>
     /// Mutes the car and hands level completion, with a 0.3 argument, to the vehicle's
     /// WheelControllerGenericNew.
     /// </summary>
     public void OnParkingComplete()
     {
         if (target)
         {
             target.GetComponent<VehicleAudio>().MuteSound(true);
         }
         target.gameObject.GetComponent<WheelControllerGenericNew>().levelCompleted(0.3f);
     }

     #endregion
 }
