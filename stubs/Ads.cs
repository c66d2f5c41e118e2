// Stands in for the ad services (MoPub interstitials, Unity Ads rewarded videos, Tapdaq), which are not
// rebuilt: an interstitial shows when one is cached, and every rewarded video plays to its end.
using System;
using System.Collections;
using UnityEngine;

public class MoPubManager : MonoBehaviour
{
    public enum INTERSTITIAL_STATES
    {
        NOT_CACHED,
        CACHED
    }

    public static INTERSTITIAL_STATES INTERSTITIAL_AD_STATE;

    public static event Action onInterstitialShownEvent;
    public static event Action onInterstitialFailedEvent;

    /// <summary>Shows the cached interstitial, or reports that none is loaded.</summary>
    public static void ShowInterstitialAd()
    {
        if (INTERSTITIAL_AD_STATE == INTERSTITIAL_STATES.CACHED)
        {
            Debug.Log("ad: interstitial shown");
            onInterstitialShownEvent?.Invoke();
        }
        else
        {
            Debug.Log("ad: no interstitial loaded");
            onInterstitialFailedEvent?.Invoke();
        }
    }
}

public class AdsManager : SingeltonBase<AdsManager>
{
    /// <summary>In the SHOWAD state, unless ads were bought off, shows an interstitial a frame later.</summary>
    public void DisplayAd()
    {
        if (GameManager.Instance.GetCurrentGameState() == GameManager.GameState.SHOWAD && !UserPrefs.isIgnoreAds)
            StartCoroutine(ShowInterstitial());
    }

    IEnumerator ShowInterstitial()
    {
        yield return null;
        MoPubManager.ShowInterstitialAd();
    }
}

public static class UnityAdsHelper
{
    public static bool isRewardedAd;

    /// <summary>Plays the video; a frame later it has finished.</summary>
    public static void ShowAd(string zone)
    {
        Debug.Log("ad: video " + zone);
        GameManager.Instance.StartCoroutine(Finish());
    }

    static IEnumerator Finish()
    {
        yield return null;
        if (isRewardedAd)
            UserPrefs.adLastTime = DateTime.Now.ToBinary().ToString();
        GameManager.Instance.UpdateUnityAdStatus(GameManager.UnityAdStatus.FINISHED);
    }
}

public class ShowTapdaq : MonoBehaviour
{
    /// <summary>Shows the level-complete ad; it closes at once and the game goes on.</summary>
    public void onLevelCompleteTDaq()
    {
        Debug.Log("ad: tapdaq");
        GameManager.Instance.ChangeState(GameManager.GameState.LEVELCOMPLETE);
    }
}
