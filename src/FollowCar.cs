/*
 * Shows a marker that, two seconds after Start, parents itself 2.5 units above a wheel controller,
 * then while active aims each physics step at the nearest child of the hint object and hides once
 * close enough.
 */
using UnityEngine;
using System.Collections;

public class FollowCar : MonoBehaviour
{
    public bool isactive=false;
    public Transform hint;
    public Transform lookwp=null;
    
    public Renderer rnd;

    /// <summary>
    /// Nearest waypoint distance, reset to infinity before each search so any waypoint beats it.
    /// </summary>
    float dist=0;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(attachToCar());
        dist = float.PositiveInfinity;
    }

    IEnumerator attachToCar()
    {
        yield return new WaitForSeconds(2);
        WheelControllerGenericNew w = (WheelControllerGenericNew)FindObjectOfType(typeof(WheelControllerGenericNew));

        transform.parent = w.gameObject.transform;
        transform.localPosition = new Vector3(0f, 2.5f, 0f);
    }

    void FixedUpdate()
    {
        if (isactive)
        {
            if (!rnd.enabled)
                rnd.enabled = true;
            dist = float.PositiveInfinity;
            // Found by name only when no hint was assigned.
            if (!hint)
            {
                hint = GameObject.Find("HintLine").transform;
            }
            // Iterating a Transform visits its direct children.
            foreach (Transform waypoints in hint)
            {
                if (Vector3.Distance(waypoints.position, transform.position) < dist)
                {
                    dist = Vector3.Distance(waypoints.position, transform.position);
                    lookwp = waypoints;
                }
                // Runs each pass, so the final aim is the nearest waypoint.
                transform.LookAt(lookwp.position);
            }
            // The checks run after the loop, so they use the nearest waypoint.
            // localRotation.y is a quaternion component, not degrees.
            if (dist<3)
            {
                isactive = false;
                rnd.enabled = false;

            }
            else if (dist <= 6 && transform.localRotation.y < 0.2 && transform.localRotation.y > -0.2f)
            {
                isactive = false;
                rnd.enabled = false;
            }
        }
    }
}
