/*
 * Pauses gameplay while a hint prompt is open: Start sets timeScale to 0 and hides the HUD, and
 * OnDestroy restores timeScale to 1 and shows the HUD again. The buttons resume play, start a
 * purchase, or show a rewarded ad and close the menu.
 */
using UnityEngine;

public class LevelHintMenu : MonoBehaviour
{
	#region Private Varibles

	private UIPanel hudPanel;

	#endregion

	#region Lifecycle Functions
	void OnDestroy()
	{
		Time.timeScale = 1;
		SingeltonBase<SubMenusManager>.Instance.EnableHud ();
	}

	void Start()
	{
		Time.timeScale = 0;
        SingeltonBase<SubMenusManager>.Instance.DisableHud();
	}

	void Update()
	{

	}

	#endregion

	#region public Functions
	/// <summary>
	/// Moves to the previous game state and then to GAMEPLAY, and turns sound back on if
	/// isAudioDisabled was set.
	/// </summary>
	public void bttnCancel()
	{
        UserPrefs.Save();
		Time.timeScale = 1;
		SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, SingeltonBase<GameManager>.Instance.GetPreviousGameState());
		SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, GameManager.GameState.GAMEPLAY);
        SingeltonBase<SubMenusManager>.Instance.EnableHud();
		if(UserPrefs.isAudioDisabled)
		{
			UserPrefs.isSound = true;
			UserPrefs.isAudioDisabled = false;
		}
	}

	public void bttnUnlock()
	{
		SingeltonBase<GameManager>.Instance.PurchasePackage ("com.brilaro.parklikeboss.unlockallhints");
	}

	public void bttnWatch()
	{
		SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, GameManager.GameState.HINTREWARDED);

		// Marks the ad as rewarded before showing it. Destroying this object then runs OnDestroy,
		// which resumes time and restores the HUD.
		UnityAdsHelper.isRewardedAd = true;
		UnityAdsHelper.ShowAd("rewardedVideo");
		Destroy (this.gameObject);
	}

	#endregion
}
