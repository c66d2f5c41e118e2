/*
 * Each LateUpdate turns the angle by degreesPerSecond times the frame time, places the camera at
 * distance and height around the target at that angle, and faces it.
 */
using UnityEngine;

/// <summary>
/// Circles the target while enabled.
/// </summary>
public class WinCamera : MonoBehaviour
{
    public GameObject target;
    public float distance = 8f, height = 3f, degreesPerSecond = 30f;

    private float angle;

    void LateUpdate()
    {
        angle += degreesPerSecond * Time.deltaTime;
        transform.position = target.transform.position + Quaternion.Euler(0, angle, 0) * new Vector3(0, height, -distance);
        transform.LookAt(target.transform.position);
    }
}
