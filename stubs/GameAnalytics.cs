// Stands in for the GameAnalytics SDK and the game's analytics service: each event is written to the log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }
}

public class GAManager : SingeltonBase<GAManager>
{
    public void LogDesignEvent(string eventName)
    {
        Debug.Log("analytics: " + eventName);
    }

    public void LogProgressionEvent(GameAnalyticsSDK.GAProgressionStatus status, string progression1, string progression2, string progression3, int score)
    {
        Debug.Log("analytics: " + status + " " + progression1 + ":" + progression2 + ":" + progression3 + " " + score);
    }

    public void LogBusinessEvent(int amountInCents, string itemType, string itemId, string receipt, string signature)
    {
        Debug.Log("analytics: business " + itemType + " " + itemId + " " + amountInCents);
    }
}
