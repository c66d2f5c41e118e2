using UnityEngine;

/// <summary>
/// One level of the gameplay scene; its transform is where the car starts.
/// </summary>
public class LevelPrefs : MonoBehaviour
{
    public GameObject hintLine;
    public GameObject hintCam;

    public void ActivateHint()
    {
        hintLine.SetActive(true);
    }

    public void ActivateHintCam()
    {
        hintCam.SetActive(!hintCam.activeSelf);
    }
}
