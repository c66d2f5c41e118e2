/*
 * Draws a hint path point in the editor: a yellow wire sphere of the given radius and, when
 * nextPoint is set, a magenta line to it, also copied into the LineRenderer's two ends.
 */
using UnityEngine;

[RequireComponent (typeof (LineRenderer))]
public class HintWaypoint : MonoBehaviour {
    LineRenderer lr;

    public HintWaypoint nextPoint;
    public float radius = 10;

    void Awake () {
        lr = GetComponent<LineRenderer> ();
    }

    void OnDrawGizmos () {
        // Gizmos can draw in the editor before Awake has run, so the LineRenderer is fetched here
        // if missing.
        if (!lr)
            lr = GetComponent<LineRenderer> ();

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere (transform.position, radius);

        if (nextPoint) {
            // Draw line
            lr.SetPosition (0, transform.position);
            lr.SetPosition (1, nextPoint.transform.position);

            Gizmos.color = Color.magenta;
            Gizmos.DrawLine (transform.position, nextPoint.transform.position);
        }
    }
}
