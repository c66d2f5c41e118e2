/*
 * Decides the level outcome for the player's vehicle from trigger volumes whose names start with
 * "ParkingLot_", checks speed against the current limit each frame, and on completion unlocks
 * progress and awards stars. Level state lives in static fields (curStatus, hit counts, finish
 * flags), so every instance shares it and it outlasts a scene until Awake, Start or OnDisable
 * resets it. Each outcome goes through a guard method that sets isLevelFinished and schedules its
 * handler with Invoke, so only the first outcome of a run takes effect until Revive clears the
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using EVP;
using UnityEngine;

public class WheelControllerGenericNew : MonoBehaviour
{
    public Renderer Arrow;
    private HUDMenuEventListner hud;
    public static int NumberOfHits;
    public static int NumberOfHitsAllowed;
    public static bool islevelCompleted;
    public bool IsComplete;
    public WinCamera wCam;
    public static bool isLevelFinished = false;
    private Rigidbody rb;
    private bool velMatch;

    /// <summary>
    /// Driving state held in the static curStatus; ini_Status resets only some fields, so isValid
    /// and the prev/cur high and up flags keep their earlier values.
    /// </summary>
    public struct status
    {
        public int turn;
        public int indi;
        public bool seatbelt;
        public bool engine;
        public bool sportsMode;
        public bool isValid;
        public bool isjunction;
        public bool isHazard;
        public bool isWiper;
        public bool isIndiReq;
        public int lastIndi;
        public bool previsHigh;
        public bool previsUp;
        public bool curisHigh;
        public bool curisUp;
        public int speedLimit;
    }

    public static status curStatus;
    public static bool isFirstTime = true;
    public static bool checking = false;
    private bool setLane = true;

    /// <summary>
    /// Runs on Start and OnDisable because curStatus, checking and isFirstTime are static and would
    /// otherwise carry into the next run; speedLimit 0 turns off the check in LateUpdate.
    /// </summary>
    void ini_Status()
    {
        curStatus.indi = 0;
        curStatus.turn = 0;
        curStatus.seatbelt = false;
        curStatus.engine = true;
        curStatus.sportsMode = false;
        curStatus.isIndiReq = false;
        curStatus.isWiper = false;
        curStatus.isHazard = false;
        curStatus.speedLimit = 0;
        curStatus.isjunction = false;
        checking = false;
        isFirstTime = true;
        curStatus.lastIndi = 0;
        setLane = true;
    }

    void OnDisable()
    {
        ini_Status();
    }

    /// <summary>
    /// Clears the static hit count and mistakes before any Start runs.
    /// </summary>
    void Awake()
    {
        NumberOfHits = 0;
        UserPrefs.mistakes = 0;
    }

    void Start()
    {
        velMatch = false;
        IsComplete = false;
        hud = FindObjectOfType<HUDMenuEventListner>();
        Time.timeScale = 1;
        islevelCompleted = false;
        isLevelFinished = false;
        UserPrefs.mistakes = 0;
        // Episode 1 levels up to 4 allow 50 hits, levels 5 to 7 allow 30, and every other level or
        // episode allows 20; this is the denominator of the star ratio in levelComplete.
        if (UserPrefs.currentLevel <= 4 && UserPrefs.currentEpisode == 1 )
            NumberOfHitsAllowed = 50;
        else if (UserPrefs.currentLevel > 4 && UserPrefs.currentLevel < 8 && UserPrefs.currentEpisode == 1)
            NumberOfHitsAllowed = 30;
        else
            NumberOfHitsAllowed = 20;
        rb = GetComponent<Rigidbody>();
        ini_Status();
    }

    void LateUpdate()
    {
        // Only limits of 30, 50 and 80 are enforced; any other value, including the 0 from
        // ini_Status, skips the check. Speed is scaled by SpeedMultiplier and truncated, so 30.9
        // counts as 30 and passes a 30 limit, and speedError is called on every frame the car
        // stays over.
        switch (curStatus.speedLimit)
        {
            case 30:
                if ((int)(GetComponent<VehicleController>().speed * HUDMenuEventListner.SpeedMultiplier) > 30)
                {
                    hud.speedError();
                }

                break;
            case 50:
                if ((int)(GetComponent<VehicleController>().speed * HUDMenuEventListner.SpeedMultiplier) > 50)
                {
                    hud.speedError();
                }

                break;
            case 80:
                if ((int)(GetComponent<VehicleController>().speed * HUDMenuEventListner.SpeedMultiplier) > 80)
                {
                    hud.speedError();
                }

                break;
            default:
                break;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
    }


    /// <summary>
    /// The text after the first underscore picks the case, so "ParkingLot_Complete" matches
    /// "Complete"; leaving that zone clears IsComplete.
    /// </summary>
    void OnTriggerExit(Collider collisionInfo)
    {
        if (collisionInfo.gameObject.name.Contains("ParkingLot_"))
        {
            switch (collisionInfo.gameObject.name.Split('_')[1])
            {
                case "Complete":
                    IsComplete = false;
                    break;
            }
        }
    }

    void OnTriggerEnter(Collider collisionInfo)
    {
        // Triggers are ignored outside GAMEPLAY or when Start found no HUD, since the handlers
        // later read hud.
        if (GameManager.Instance.GetCurrentGameState() == GameManager.GameState.GAMEPLAY && hud != null)
        {
            if (collisionInfo.gameObject.name.Contains("ParkingLot_"))
            {
                switch (collisionInfo.gameObject.name.Split('_')[1])
                {
                    case "Complete":
                        if (!velMatch)
                        {
                            // Entering at speed 2 or less counts as parked. velMatch blocks a
                            // second completion, and deactivating the trigger object stops further
                            // events from it.
                            if (rb.velocity.magnitude <= 2)
                            {
                                velMatch = true;
                                IsComplete = true;
                                levelCompleted(0.5f);
                                rb.isKinematic = true;
                                collisionInfo.gameObject.SetActive(false);
                            }
                        }

                        break;
                    case "Fail":
                        // Fail and timeout zones use the same isLevelFinished guard, so one cannot
                        // replace an outcome already scheduled.
                        Debug.LogError("Fail");
                        levelFailed(1.0f);
                        break;
                    case "OutOfTime":
                        Debug.LogError("OutOfTime");
                        levelOutofTime(1.0f);
                        break;
                }
            }
        }
    }


    void OnTriggerStay(Collider collisionInfo)
    {
        if (GameManager.Instance.GetCurrentGameState() == GameManager.GameState.GAMEPLAY && hud != null)
        {
            if (collisionInfo.gameObject.name.Contains("ParkingLot_"))
            {
                switch (collisionInfo.gameObject.name.Split('_')[1])
                {
                    case "Complete":
                        if (!velMatch)
                        {
                            // A car that slows down inside the zone is accepted up to speed 4,
                            // with a longer one second delay before the result.
                            if (rb.velocity.magnitude <= 4)
                            {
                                velMatch = true;
                                IsComplete = true;
                                levelCompleted(1.0f);
                                rb.isKinematic = true;
                                collisionInfo.gameObject.SetActive(false);
                            }
                        }

                        break;
                }
            }
        }
    }

    /// <summary>
    /// The guard is static, so the first call from any instance wins; Invoke finds the handler by
    /// its name string, so renaming OutofTime, levelFail or levelComplete silently stops it
    /// running.
    /// </summary>
    public void levelOutofTime(float time)
    {
        if (!isLevelFinished)
        {
            isLevelFinished = true;
            Invoke("OutofTime", time);
        }
    }

    public void levelFailed(float time)
    {
        if (!isLevelFinished)
        {
            isLevelFinished = true;
            Invoke("levelFail", time);
        }
    }

    public void levelCompleted(float time)
    {
        if (!isLevelFinished)
        {
            isLevelFinished = true;
            Invoke("levelComplete", time);
        }
    }

    /// <summary>
    /// Hides the HUD, freezes the body and switches to the timeout state with the failure sound.
    /// </summary>
    void OutofTime()
    {
        SubMenusManager.Instance.DisableHud();
        removePhysics();
        GameManager.Instance.ChangeState(GameManager.SoundState.LEVELFAILSOUND, GameManager.GameState.LEVELOUTOFTIME);
    }

    void levelFail()
    {
        SubMenusManager.Instance.DisableHud();
        removePhysics();
        GameManager.Instance.ChangeState(GameManager.SoundState.LEVELFAILSOUND, GameManager.GameState.CRASHED);
    }


    /// <summary>
    /// Points the win camera at this vehicle, then updates unlocks, time bonus and stars before
    /// saving.
    /// </summary>
    void levelComplete()
    {
        wCam.target = gameObject;
        wCam.enabled = true;
        SubMenusManager.Instance.DisableHud();
        removePhysics();
        // Progress moves only when the level just finished is the highest unlocked one in this
        // 1-based episode. Up to level 24 the next level opens; beyond that, if more episodes
        // exist, currentEpisode advances and is unlocked, so finishing level 24 of episode 1 sets
        // currentEpisode to 2 and episodeUnlockArray[1] to true.
        if (UserPrefs.currentLevel == UserPrefs.unlockLevelsArrays[UserPrefs.currentEpisode - 1])
        {
            if (UserPrefs.unlockLevelsArrays[UserPrefs.currentEpisode - 1] + 1 <= 24)
            {
                UserPrefs.unlockLevelsArrays[UserPrefs.currentEpisode - 1] += 1;
            }
            else if (UserPrefs.currentEpisode < UserPrefs.episodeUnlockArray.Length)
            {
                UserPrefs.currentEpisode++;
                UserPrefs.episodeUnlockArray[UserPrefs.currentEpisode - 1] = true;
                UserPrefs.isNewEpisodeUnlocked = true;
                UserPrefs.unlockedEpisodeNumber = UserPrefs.currentEpisode;
            }
        }

        // A lower hud.time gives a larger bonus: below 40 gives 100, 40 up to 60 gives 70, and 60
        // or more gives 40.
        if (hud.time < 40)
        {
            UserPrefs.timeBonus = 100;
        }
        else if (hud.time < 60)
        {
            UserPrefs.timeBonus = 70;
        }
        else
        {
            UserPrefs.timeBonus = 40;
        }

        // Adds hits as a percentage of the allowance to hud.time as a percentage of this level's
        // time, each rounded up. For example 10 hits of 50 gives 20 and 12 of 60 gives 20, a ratio
        // of 40 and so 2 stars; a ratio of 0 or below falls through to 1 star.
        float ratio = Mathf.CeilToInt(NumberOfHits / (float)NumberOfHitsAllowed * 100) +
                      Mathf.CeilToInt(hud.time / Constants.timePerLevel[UserPrefs.currentEpisode - 1, UserPrefs.currentLevel - 1] * 100);

        if (ratio > 0 && ratio <= 35)
        {
            UserPrefs.starsAgainstLevel[UserPrefs.currentLevel - 1] = 3;
        }
        else if (ratio > 30 && ratio <= 65)
        {
            UserPrefs.starsAgainstLevel[UserPrefs.currentLevel - 1] = 2;
        }
        else
        {
            UserPrefs.starsAgainstLevel[UserPrefs.currentLevel - 1] = 1;
        }

        // Save comes last, so all the UserPrefs changes above are written together.
        GameManager.Instance.ChangeState(GameManager.SoundState.LEVELSUCCESSSOUND,
            GameManager.GameState.LEVELCOMPLETE);
        UserPrefs.Save();
    }

    /// <summary>
    /// A kinematic body is not moved by forces or collisions, which freezes the car where it is.
    /// </summary>
    public void removePhysics()
    {
        GetComponent<Rigidbody>().isKinematic = true;
    }

    public void addPhysics()
    {
        GetComponent<Rigidbody>().isKinematic = false;
    }

    /// <summary>
    /// Restarts a finished run: the clock returns to the full level time, the finish guard is
    /// cleared so a new outcome can be scheduled, and hits are halved by integer division, so 7
    /// becomes 3.
    /// </summary>
    public void Revive()
    {
        hud.time = Constants.timePerLevel[UserPrefs.currentEpisode - 1, UserPrefs.currentLevel - 1];
        isLevelFinished = false;
        addPhysics();
        GameManager.Instance.ChangeState(GameManager.GameState.GAMEPLAY);
        NumberOfHits /= 2;
        StartCoroutine(enableHUD());
    }

    /// <summary>
    /// The HUD returns 0.2 seconds after the switch back to GAMEPLAY.
    /// </summary>
    IEnumerator enableHUD()
    {
        yield return new WaitForSeconds(0.2f);
        SingeltonBase<SubMenusManager>.Instance.EnableHud();
    }

    /// <summary>
    /// The body stays kinematic while moved to the saved respawn pose, and becomes dynamic again
    /// after the blink, or after 0.3 seconds in driver view where no blink is shown.
    /// </summary>
    public void Respawn()
    {
        removePhysics();

        transform.position = UserPrefs.respawnPosition;
        transform.rotation = UserPrefs.respawnRotation;
        if (!GetComponent<VehicleVisuals>().isDriverViewCam)
        {
            StartCoroutine(RespawnEffect());
        }
        else
        {
            StartCoroutine(AddPhysicsWithDelay());
        }
    }

    IEnumerator AddPhysicsWithDelay()
    {
        yield return new WaitForSeconds(0.3f);
        addPhysics();
    }

    /// <summary>
    /// Blinks the car three times in 0.2 second steps, about one second in all; Arrow is switched
    /// off after each re-enable so it stays hidden, and physics returns only at the end.
    /// </summary>
    IEnumerator RespawnEffect()
    {
        EnableMeshRendererInChildren(false);
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(true);
        Arrow.enabled = false;
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(false);
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(true);
        Arrow.enabled = false;
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(false);
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(true);
        Arrow.enabled = false;
        addPhysics();
    }

    /// <summary>
    /// Covers both MeshRenderer and SkinnedMeshRenderer on this object and its active children.
    /// </summary>
    void EnableMeshRendererInChildren(bool enable)
    {
        MeshRenderer[] childMeshRenderer = transform.GetComponentsInChildren<MeshRenderer>();
        foreach (var mesh in childMeshRenderer)
        {
            mesh.enabled = enable;
        }

        SkinnedMeshRenderer[] skinnedMeshRenderers = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var mesh in skinnedMeshRenderers)
        {
            mesh.enabled = enable;
        }
    }
}
