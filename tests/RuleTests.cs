/*
 * Checks gameplay rules by driving a started level through the GameTest helpers and then asserting
 * on static fields, UserPrefs values, HUD objects, the car and the game state. Several tests run a
 * table of cases in a loop and call Reset and Start for each row before setting that row's inputs.
 * Actions go through Tap, time passes through Wait or Engine.Step, and the results are read back
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using EVP;
using UnityEngine;
using Xunit;
using static GameManager;

/// <summary>The rules and branches that the gameplay rests on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Expression-bodied, so it is looked up again from Car on every access rather than cached from
    /// an earlier Reset or Start.
    /// </summary>
    static WheelControllerGenericNew Wheels => Car.GetComponent<WheelControllerGenericNew>();

    /// <summary>
    /// The zone is found by the collider name ParkingLot_Complete each time, and First throws if no
    /// BoxCollider under the level has that name.
    /// </summary>
    static Collider CompleteZone => Level.transform.GetComponentsInChildren<BoxCollider>().First(c => c.name == "ParkingLot_Complete");

    [Fact]
    public void StarsAndTimeBonusFollowHitsAndTheTimeLeft()
    {
        // Rows are (hits, time, expected stars, expected bonus). For example, 10 hits at time 10
        // drop the result to 2 stars but keep the bonus at 100, while 0 hits at time 45 or 61 give
        // 1 star with a bonus of 70 or 40.
        foreach (var (hits, time, stars, bonus) in new[] { (0, 10f, 3, 100), (10, 10f, 2, 100), (0, 30f, 2, 100), (0, 45f, 1, 70), (0, 61f, 1, 40) })
        {
            Reset();
            Start();
            WheelControllerGenericNew.NumberOfHits = hits;
            Hud.time = time;
            Tap(() => Wheels.levelCompleted(0));
            // Stars and bonus are compared as one tuple, so a failing row reports both values
            // together.
            Assert.Equal((stars, bonus), (UserPrefs.starsAgainstLevel[0], UserPrefs.timeBonus));
        }
    }

    [Fact]
    public void OnlyTheHighestUnlockedLevelUnlocksTheNext()
    {
        // Rows are (level played, highest unlocked, expected afterwards). Finishing level 1 when 1
        // is the highest raises it to 2, but finishing level 1 with 3 unlocked leaves it at 3.
        foreach (var (level, unlocked, after) in new[] { (1, 1, 2), (1, 3, 3) })
        {
            Reset();
            // This is written before Start, so the level begins with this unlock value already in
            // place.
            UserPrefs.unlockLevelsArrays[0] = unlocked;
            Start(level);
            Tap(() => Wheels.levelCompleted(0));
            Assert.Equal(after, UserPrefs.unlockLevelsArrays[0]);
        }
    }

    [Fact]
    public void LastLevelStaysLastAndShownPenaltiesAreCapped()
    {
        UserPrefs.unlockLevelsArrays[0] = 24;
        Start(24);
        // With 75 mistakes the menu is expected to show 60 penalties.
        UserPrefs.mistakes = 75;
        Tap(() => Wheels.levelCompleted(0));
        Engine.Step();
        LevelCompleteMenuLocalize menu = Find<LevelCompleteMenuLocalize>();
        // Right after completion the cash panel sits to the right of x 5, and after 0.6 seconds it
        // is at x 0.
        Assert.True(menu.levelCompleteCash.transform.position.x > 5);
        Wait(0.6f);
        Assert.Equal(0, menu.levelCompleteCash.transform.position.x, 3);
        Assert.Equal(24, UserPrefs.unlockLevelsArrays[0]);
        Assert.Equal("60", menu.penalties.text);
        // On level 24 only homebtn2 is shown, while nextBtn and homeBtn1 are hidden.
        Assert.True(menu.homebtn2.activeSelf && !menu.nextBtn.activeSelf && !menu.homeBtn1.activeSelf);
        Tap(menu.bttnContinueClicked);
        // Continuing from level 24 leaves currentLevel at 24.
        Assert.Equal(24, UserPrefs.currentLevel);
    }

    [Fact]
    public void FirstFinishWinsUntilRevive()
    {
        Start();
        // Failure, completion and out-of-time arrive one after another, yet 0.2 seconds later the
        // state is still CRASHED, so the first outcome holds.
        Tap(() => Wheels.levelFailed(0.1f));
        Tap(() => Wheels.levelCompleted(0));
        Tap(() => Wheels.levelOutofTime(0));
        Wait(0.2f);
        Assert.Equal(GameState.CRASHED, State);
        // After Revive, a completion is accepted again.
        Tap(Wheels.Revive);
        Tap(() => Wheels.levelCompleted(0));
        Assert.Equal(GameState.LEVELCOMPLETE, State);
    }

    [Fact]
    public void CompleteZoneTakesSlowEntriesAndSlowerStays()
    {
        // Rows are (speed, trigger message, finishes). An entry finishes at speed 2 but not at 3,
        // while a stay finishes at 3 but not at 5.
        foreach (var (speed, message, finishes) in new[] { (2f, "OnTriggerEnter", true), (3f, "OnTriggerEnter", false), (3f, "OnTriggerStay", true), (5f, "OnTriggerStay", false) })
        {
            Reset();
            Start();
            Car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, speed);
            // SendMessage calls the car's trigger handler directly with the zone collider, so no
            // physics contact is needed.
            Car.gameObject.SendMessage(message, CompleteZone);
            Assert.Equal(finishes, WheelControllerGenericNew.isLevelFinished);
        }
    }

    [Fact]
    public void SpeedLimitsAreThirtyFiftyAndEightyTruncated()
    {
        Start();
        Tap(Hud.onClickSeatBelt);
        WheelControllerGenericNew.curStatus.speedLimit = 30;
        // With a limit of 30, a top speed of 11.9 held for 3.5 seconds costs no mistake, but
        // raising it to 12 adds one within 0.1 seconds.
        Car.maxSpeed = 11.9f;
        Tap(() => Hud.onPressAccelerateForward(true));
        Wait(3.5f);
        Assert.Equal(11.9f, Car.speed);
        Assert.Equal(0, UserPrefs.mistakes);
        Car.maxSpeed = 12;
        Wait(0.1f);
        int mistakes = UserPrefs.mistakes;
        Assert.True(mistakes > 0);
        Assert.Equal("Over the speed limit! -10 XP", Hud.MinusXPLbl.text);
        // At the same speed, a limit of 50 or 40 adds no further mistakes.
        foreach (int limit in new[] { 50, 40 })
        {
            WheelControllerGenericNew.curStatus.speedLimit = limit;
            Wait(0.1f);
            Assert.Equal(mistakes, UserPrefs.mistakes);
        }
    }

    [Fact]
    public void SteeringModesFeedTheCarWithinItsRange()
    {
        Start();
        UserPrefs.accelerometerFactor = 1;
        // Rows are (x tilt, expected steer) with factor 1: a tilt of 0.1 gives 0, and both 0.5 and
        // 0.9 give 0.75.
        foreach (var (tilt, steer) in new[] { (0.1f, 0f), (0.5f, 0.75f), (0.9f, 0.75f) })
        {
            Input.acceleration = new Vector3(tilt, 0, 0);
            Engine.Step();
            Assert.Equal(steer, Car.steerInput, 4);
        }
        Assert.Equal(1, WheelControllerGenericNew.curStatus.turn);

        UserPrefs.accelerometerFactor = 2;
        Tap(Hud.onReleaseTurnLeft);
        Tap(() => Hud.onPressTurnLeft(true));
        Wait(0.2f);
        // With factor 2, holding left for 0.2 seconds gives a steer of about -0.25, and releasing
        // brings it back to 0 after one step.
        Assert.Equal(-0.25f, Car.steerInput, 2);
        Assert.Equal(-1, WheelControllerGenericNew.curStatus.turn);
        Tap(Hud.onReleaseTurnLeft);
        Engine.Step();
        Assert.Equal(0, Car.steerInput);

        UserPrefs.accelerometerFactor = 0;
        Hud.steeringWheel.wheelAngle = 100;
        Engine.Step();
        // With factor 0, a steering wheel angle of 100 gives a steer of 0.5.
        Assert.Equal(0.5f, Car.steerInput);
    }

    [Fact]
    public void LightsCycleOffLowHigh()
    {
        Start();
        VehicleVisuals visuals = Car.GetComponent<VehicleVisuals>();
        var seen = new List<(int, bool, bool)>();
        // Three taps from the start give index 1 with headlights, then index 2 with headlights and
        // high beams, then index 0 with neither. Exactly one HUD light is active after each tap.
        for (int i = 0; i < 3; i++)
        {
            Tap(Hud.onClickLights);
            seen.Add((System.Array.FindIndex(Hud.lights, l => l.activeSelf), visuals.headLights.activeSelf, visuals.highBeams.activeSelf));
            Assert.Single(Hud.lights, l => l.activeSelf);
        }
        Assert.Equal(new[] { (1, true, false), (2, true, true), (0, false, false) }, seen);
    }

    [Fact]
    public void OneIndicatorAtATimeAndAnUnusedOneIsPenalised()
    {
        Start();
        VehicleVisuals visuals = Car.GetComponent<VehicleVisuals>();
        Tap(Hud.onClickLeftIndi);
        // Tapping right after left switches to the right indicator rather than showing both.
        Tap(Hud.onClickRightIndi);
        Assert.True(HUDMenuEventListner.rightindi && !HUDMenuEventListner.leftindi);
        Assert.True(Hud.btnleftIndiOff.activeSelf && visuals.rightIndicator.activeSelf);
        Assert.Equal(1, WheelControllerGenericNew.curStatus.indi);

        Hud.steeringWheel.wheelAngle = 100;
        // With a wheel angle of 100 for 3.1 seconds, the right indicator stays on and no mistake
        // is counted.
        Wait(3.1f);
        Assert.True(HUDMenuEventListner.rightindi);
        Assert.Equal(0, UserPrefs.mistakes);

        Hud.steeringWheel.wheelAngle = 0;
        Tap(Hud.onClickRightIndi);
        Tap(Hud.onClickRightIndi);
        // With the wheel straight, the two taps turn the indicator off and then on. After 3.1
        // seconds it is switched off and one mistake is added.
        Wait(3.1f);
        Assert.False(HUDMenuEventListner.rightindi || visuals.rightIndicator.activeSelf);
        Assert.Equal("Wrong indicator! -10 XP", Hud.MinusXPLbl.text);
        Assert.Equal(1, UserPrefs.mistakes);
    }

    [Fact]
    public void EveryThirdCompletedLevelAsksForARating()
    {
        Start();
        UserPrefs.starsAgainstLevel[0] = 1;
        var states = new List<GameState>();
        // Of three completions in a row, only the third goes to LEVELENJOY.
        for (int i = 0; i < 3; i++)
        {
            Tap(() => Game.ChangeState(GameState.GAMEPLAY));
            Tap(() => Game.ChangeState(GameState.LEVELCOMPLETE));
            states.Add(State);
        }
        Assert.Equal(new[] { GameState.LEVELCOMPLETE, GameState.LEVELCOMPLETE, GameState.LEVELENJOY }, states);
        // With isRatesUS set, the fourth completion in this test stays on LEVELCOMPLETE.
        UserPrefs.isRatesUS = true;
        Tap(() => Game.ChangeState(GameState.GAMEPLAY));
        Tap(() => Game.ChangeState(GameState.LEVELCOMPLETE));
        Assert.Equal(GameState.LEVELCOMPLETE, State);
    }
}
