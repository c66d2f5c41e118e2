// Stands in for the NGUI plug-in: widgets, labels, sprites and the tweens the HUD pulses.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UIPanel : MonoBehaviour
{
}

/// <summary>Plays its animation over and over while enabled.</summary>
public class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float tweenFactor;

    void Update()
    {
        tweenFactor = (tweenFactor + Time.unscaledDeltaTime / duration) % 1f;
    }

    public void ResetToBeginning()
    {
        tweenFactor = 0;
    }
}

public class TweenScale : UITweener
{
}

public class TweenColor : UITweener
{
}
