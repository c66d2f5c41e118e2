/*
 * Sinks the object Drowner and disables the camera controller once a collider tagged "Drownable"
 * or "Player2" enters this trigger; a "Player2" entry also reports level failure to a wheel
 * controller that is looked up after start.
 */
using EVP;
using System.Collections;
using UnityEngine;

public class DrownCar : MonoBehaviour
{
    private bool isDrown;
    private WheelControllerGenericNew wcgn;

    private void Start()
    {
        isDrown = false;
        StartCoroutine(acquireTarget());
    }

    private IEnumerator acquireTarget()
    {
        // The lookup waits 0.2 seconds, so wcgn stays null until then.
        yield return new WaitForSeconds(0.2f);
        wcgn = FindObjectOfType<WheelControllerGenericNew>();
    }

    public GameObject Drowner;
    public VehicleCameraController camC;

    private void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.CompareTag("Drownable") || coll.gameObject.CompareTag("Player2"))
        {
            Debug.LogError(coll.gameObject.tag);
            // Nothing here clears this flag, so sinking continues indefinitely.
            isDrown = true;
            if (coll.gameObject.CompareTag("Player2"))
            {
                wcgn.levelFailed(1f);
            }
            camC.enabled = false;
        }
    }

    private void Update()
    {
        if (isDrown)
        {
            // Lowers Drowner one unit per second; at 60 fps that is about 0.0167 units per frame.
            Drowner.transform.position = Drowner.transform.position - new Vector3(0, Time.deltaTime, 0);
        }
    }
}
