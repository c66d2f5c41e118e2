/*
 * Builds the game's two scenes in code and starts play the way the loading menu would. Register
 * stores the GamePlay and MenusScene builders in Engine.Scenes under the names that scene loads
 * use. Start sets the LOADING state and starts the MenuManager coroutine that loads "GamePlay"
 * after a one-second delay, then advances the engine past that delay. The builders share small
 * helpers: Part makes a positioned child, Label makes a UILabel child with text, and Trigger adds
 * a trigger box. SubMenusNew.Wire fills a script's still-empty object fields with named children.
 */
using System;
using System.Linq;
using EVP;
using UnityEngine;

/// <summary>
/// The scenes as their scene files would hold them, built with the game's own classes, and the
/// start as the game's menus make it.
/// </summary>
public static class GameScenes
{
    public static void Register()
    {
        // The keys must match the names given to Application.LoadLevel, and MenuManager.LoadScene
        // loads "GamePlay".
        Engine.Scenes["GamePlay"] = GamePlay;
        Engine.Scenes["MenusScene"] = MenusScene;
    }

    /// <summary>The loading menu's calls; the gameplay scene is there after a second.</summary>
    public static void Start()
    {
        // The state is set to LOADING first because the coroutine ends by changing it to GAMEPLAY
        // after the scene loads.
        GameManager.Instance.ChangeState(GameManager.GameState.LOADING);
        MenuManager.Instance.StartCoroutine(MenuManager.Instance.LoadScene(1f));
        // Running one second matches the 1f delay given to LoadScene, and the extra Step gives one
        // more frame after that delay.
        Engine.Run(1f);
        Engine.Step();
    }

    static void GamePlay()
    {
        // Each scene makes its own SoundManager with clips, so SoundManager.Instance can find this
        // one instead of creating a bare one.
        Sounds();
        new GameObject("Tapdaq").AddComponent<ShowTapdaq>();

        // The camera carries both controllers, and WinCamera starts disabled because its
        // LateUpdate circles its target whenever it is enabled.
        GameObject camera = new GameObject("Main Camera");
        VehicleCameraController follow = camera.AddComponent<VehicleCameraController>();
        WinCamera win = camera.AddComponent<WinCamera>();
        win.enabled = false;

        GameObject arrow = new GameObject("HintArrow");
        FollowCar hintArrow = arrow.AddComponent<FollowCar>();
        hintArrow.rnd = arrow.AddComponent<MeshRenderer>();
        hintArrow.rnd.enabled = false;

        VehicleManager vm = new GameObject("VehicleManager").AddComponent<VehicleManager>();
        // Two cars are built: index 0 is "Car" and index 1 is "Jeep". Only the first stays active,
        // and the camera, the HUD target and the water's Drowner all use vehicles[0].
        vm.vehicles = new[] { Car("Car", win, vm), Car("Jeep", win, vm) };
        vm.vehicles[1].gameObject.SetActive(false);
        vm.cameraController = follow;
        follow.target = vm.vehicles[0].transform;

        GlobalControl global = new GameObject("GlobalControl").AddComponent<GlobalControl>();
        global.vm = vm;
        global.CarPosition = new GameObject[0];
        // Builds Level1 to Level24, one for each entry of the 24-long timePerLevel row and of
        // starsAgainstLevel.
        global.levels = Enumerable.Range(1, 24).Select(Level).ToArray();

        // Water beside the road, on the left.
        GameObject water = new GameObject("Water");
        water.transform.position = new Vector3(-12, 0, 0);
        // The box is centred 12 units left and is 10 wide, so it spans x from -17 to -7 and z from
        // -200 to 200, clear of the level zones, which lie within x -3 to 3.
        Trigger(water, new Vector3(10, 4, 400));
        DrownCar drown = water.AddComponent<DrownCar>();
        drown.Drowner = vm.vehicles[0].gameObject;
        drown.camC = follow;

        // The HUD is built last because it reads vm.vehicles[0] and the hint arrow.
        Hud(vm, hintArrow);
    }

    static VehicleController Car(string name, WinCamera win, VehicleManager vm)
    {
        // Makes one vehicle under the VehicleManager, tagged "Player2" with a 2 by 1.5 by 4 box
        // collider, and returns its controller.
        GameObject car = new GameObject(name);
        car.tag = "Player2";
        car.transform.parent = vm.transform;
        car.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
        VehicleController controller = car.AddComponent<VehicleController>();
        car.AddComponent<VehicleAudio>();
        VehicleVisuals visuals = car.AddComponent<VehicleVisuals>();
        SubMenusNew.Wire(visuals);
        // Wire has just turned each empty field of VehicleVisuals into a child. This loop
        // deactivates only those children, because Body and Arrow are added afterwards and stay
        // active.
        foreach (Transform part in car.transform)
            part.gameObject.SetActive(false);
        SubMenusNew.Child(car, "Body", typeof(MeshRenderer));
        WheelControllerGenericNew wheels = car.AddComponent<WheelControllerGenericNew>();
        // The arrow renderer is a new child named "Arrow" and starts hidden; wCam links the wheels
        // to the circling win camera.
        wheels.Arrow = SubMenusNew.Child(car, "Arrow", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        wheels.Arrow.enabled = false;
        wheels.wCam = win;
        return controller;
    }

    /// <summary>A level starts at the origin facing +z: the bay ahead, the fail zone behind, the out-of-time zone far ahead.</summary>
    static GameObject Level(int number)
    {
        GameObject level = new GameObject("Level" + number);
        // Each level starts inactive, so none of its triggers act until that level is activated.
        level.SetActive(false);
        LevelPrefs prefs = level.AddComponent<LevelPrefs>();
        // The hint camera sits 30 up and 10 ahead and starts hidden; LevelPrefs.ActivateHintCam
        // toggles it.
        prefs.hintCam = Part(level, "HintCamera", new Vector3(0, 30, 10));
        prefs.hintCam.SetActive(false);
        prefs.hintLine = Part(level, "HintLine", Vector3.zero);
        prefs.hintLine.SetActive(false);
        HintWaypoint next = null;
        // Builds waypoints at z = 30, 20 and 10, each linked to the one made before it. The chain
        // therefore runs 10 to 20 to 30 and ends with nextPoint null at z = 30.
        for (int z = 30; z > 0; z -= 10)
        {
            HintWaypoint point = Part(prefs.hintLine, "Waypoint" + z, new Vector3(0, 0, z)).AddComponent<HintWaypoint>();
            point.nextPoint = next;
            next = point;
        }
        // The bay at z = 8 with a depth of 6 covers z 5 to 11. The fail zone covers -12 to -8 and
        // the out-of-time zone covers 58 to 62.
        Trigger(Part(level, "ParkingLot_Complete", new Vector3(0, 0, 8)), new Vector3(6, 4, 6));
        Trigger(Part(level, "ParkingLot_Fail", new Vector3(0, 0, -10)), new Vector3(6, 4, 4));
        Trigger(Part(level, "ParkingLot_OutOfTime", new Vector3(0, 0, 60)), new Vector3(6, 4, 4));
        return level;
    }

    static void Hud(VehicleManager vm, FollowCar hintArrow)
    {
        GameObject hudObject = new GameObject("HUD");
        HUDMenuEventListner hud = hudObject.AddComponent<HUDMenuEventListner>();
        hud.target = vm.vehicles[0];
        hud.vm = vm;
        hud.HintArrow = hintArrow;
        // The light-mode objects and the fields above are set before Wire, which fills only fields
        // that are still null, so they are kept.
        hud.lights = new[] { "lightsOff", "lowBeam", "highBeam" }.Select(n => Part(hudObject, n, Vector3.zero)).ToArray();
        SubMenusNew.Wire(hud);
        // After Wire, each empty GameObject field is a labelled child. The hazard button and both
        // hint focus widgets start hidden or disabled.
        hud.btnhazardOn.SetActive(false);
        hud.hintFocus.enabled = false;
        hud.hintCFocus.enabled = false;
        foreach (GameObject button in new[] { hud.btnseatBeltOff, hud.btnleftIndiOff, hud.btnrightIndiOff, hud.btnengineOff })
            button.AddComponent<TweenScale>().enabled = false;
        GameObject tutorial = hud.TutorialContainer.gameObject;
        GameObject controls = Part(hudObject, "Controls", Vector3.zero);
        // Moves every HUD child except the tutorial container and Controls under Controls. The
        // play HUD then hangs from one object, the only entry of HUDelements, and the tutorial
        // stays apart.
        foreach (Transform child in hudObject.transform)
            if (child.gameObject != tutorial && child.gameObject != controls)
                child.parent = controls.transform;
        hud.HUDelements = new[] { controls };
        // The XP labels move under the message panel after the regrouping, so they follow that
        // panel.
        hud.MinusXPLbl.transform.parent = hud.msgPanel.transform;
        hud.PlusXPLbl.transform.parent = hud.msgPanel.transform;

        hud.ShowTutorialButtons.transform.parent = tutorial.transform;
        hud.CloseTutorialButton.transform.parent = tutorial.transform;
        hud.CloseTutorialButton.SetActive(false);
        string[] pages =
        {
            "Steer with the wheel, by tilting, or with the arrows",
            "Hold the pedal to drive; the brake pedal reverses",
            "Fasten your seatbelt and indicate before you turn",
            "Park in the bay before the time runs out"
        };
        // Labels tutorial1 to tutorial4 hold the pages in order; only the first starts active, and
        // the whole container is hidden afterwards.
        hud.TutorialLabels = pages.Select((text, i) =>
        {
            UILabel label = SubMenusNew.Child(tutorial, "tutorial" + (i + 1), typeof(UILabel)).GetComponent<UILabel>();
            label.text = text;
            label.gameObject.SetActive(i == 0);
            return label;
        }).ToArray();
        tutorial.SetActive(false);
    }

    static void MenusScene()
    {
        Sounds();
        GameObject menu = new GameObject("MainMenu");
        // Takes the first four GAME_MODE names, MODE_LEVELS to TIMEBONUS, matching the four
        // entries of modesUnlockArray that RefreshStatus indexes.
        menu.AddComponent<MainMenuEventListner>().modeLocks = Enum.GetNames(typeof(Constants.GAME_MODE)).Take(4)
            .Select(mode => Label(menu, mode + "Lock", mode + " locked")).ToArray();
        // Makes six level entries; each lock label shows while its number exceeds the current
        // episode's unlocked level.
        for (int number = 1; number <= 6; number++)
        {
            LevelSelectionMenuListnerNew entry = Part(menu, "Level" + number, Vector3.zero).AddComponent<LevelSelectionMenuListnerNew>();
            entry.levelNumber = number;
            entry.lockMark = Label(entry.gameObject, "Level" + number + "Lock", "Level " + number + " locked");
        }
    }

    /// <summary>The sound manager, with a blank clip for each sound.</summary>
    static void Sounds()
    {
        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        // Makes one clip per SoundState name in declaration order, so PlaySound's int cast of the
        // state picks the matching clip.
        sound.sounds = Enum.GetNames(typeof(GameManager.SoundState)).Select(n => new AudioClip(n)).ToArray();
        sound.menuBgSound = new AudioClip("MENUBGSOUND");
        sound.hornSound = new AudioClip("HORN");
        sound.wiperSound = new AudioClip("WIPER");
    }

    static GameObject Part(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject part = new GameObject(name);
        part.transform.parent = parent.transform;
        part.transform.localPosition = localPosition;
        return part;
    }

    static GameObject Label(GameObject parent, string name, string text)
    {
        GameObject label = SubMenusNew.Child(parent, name, typeof(UILabel));
        label.GetComponent<UILabel>().text = text;
        return label;
    }

    static void Trigger(GameObject zone, Vector3 size)
    {
        // The box is centred on the object, so a size of 6 spans 3 either side.
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
    }
}
