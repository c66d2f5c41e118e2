using System;
using System.IO;
using System.Linq;
using EVP;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset world and empty PlayerPrefs, builds the scenes through the example
/// and plays the game with frames and the calls that the buttons make.
/// </summary>
public abstract class GameTest
{
    protected readonly StringWriter Log = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(Log);
        Reset();
    }

    protected static void Reset()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        GameScenes.Register();
    }

    /// <summary>Starts the game on a level as the example does, and runs its first frame.</summary>
    protected static void Start(int level = 1, bool tutorialSeen = true)
    {
        UserPrefs.currentLevel = level;
        UserPrefs.isTutorialShown = tutorialSeen;
        GameScenes.Start();
    }

    protected static void Wait(float seconds) => Engine.Run(seconds);

    /// <summary>A tap: the call runs during a frame.</summary>
    protected static void Tap(Action button) => Engine.Step(button);

    protected static void Drive(float seconds)
    {
        Tap(() => Hud.onPressAccelerateForward(true));
        Wait(seconds);
        Tap(Hud.onReleaseAccelerateForward);
    }

    /// <summary>Drives slowly into the bay ahead.</summary>
    protected static void Park()
    {
        Drive(1);
        Wait(4);
    }

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    protected static HUDMenuEventListner Hud => Object.FindObjectOfType<HUDMenuEventListner>(true);

    protected static VehicleController Car => Hud.target;

    protected static GameObject Level => Find<LevelPrefs>().gameObject;

    protected static GameManager Game => GameManager.Instance;

    /// <summary>The text of the newest purchase result.</summary>
    protected static string Result => Object.FindObjectsOfType<IAPResultHandler>().Last().resultLabel.text;

    protected static GameManager.GameState State => Game.GetCurrentGameState();
}
