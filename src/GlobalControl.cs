/*
 * On wake, logs the game mode as an analytics event and, outside sandbox mode, activates the saved
 * current level's object and passes its LevelPrefs to the vehicle manager.
 */
using UnityEngine;

public class GlobalControl : MonoBehaviour {

	public GameObject[] levels;
	public GameObject[] CarPosition;
	public EVP.VehicleManager vm;

	// Use this for initialization
	void Start () {
	}
	
	void Awake() {
		if (Constants.GameMode == Constants.GAME_MODE.MODE_SANDBOX) {
			SingeltonBase<GAManager>.Instance.LogDesignEvent("GameMode::FreeMode");
		} else {
			levelsHandler ();
			SingeltonBase<GAManager>.Instance.LogDesignEvent("GameMode::LevelsMode");
		}
	}

	// Update is called once per frame
	void Update () {
		
	}

	void levelsHandler() {
		// Levels below 4 show the tutorial.
		if (UserPrefs.currentLevel < 4) {
			HUDMenuEventListner.isTutorialShown = true;
		} else {
			HUDMenuEventListner.isTutorialShown = false;
		}
		// currentLevel is 1-based, so level 1 uses levels[0].
		levels [UserPrefs.currentLevel - 1].SetActive (true);
		vm.SetPlayerVehicle (levels [UserPrefs.currentLevel - 1].GetComponent<LevelPrefs> ());
	}
}
