// Stands in for the EVP vehicle physics plug-in: a plain car that the game's scripts drive, see and follow.
using UnityEngine;

namespace EVP
{
    /// <summary>Each fixed step the car speeds up by throttle, slows by brake, turns by steer and sets its Rigidbody's velocity.</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class VehicleController : MonoBehaviour
    {
        public float throttleInput, brakeInput, steerInput;
        public float acceleration = 6f, brakeDeceleration = 12f, drag = 2f, maxSpeed = 25f, turnRate = 45f;

        private bool sportsMode;

        /// <summary>Metres a second along the car's forward direction; negative in reverse.</summary>
        public float speed { get; private set; }

        public void SportsModeStatus(bool on)
        {
            sportsMode = on;
        }

        void FixedUpdate()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body.isKinematic)
            {
                speed = 0;
                return;
            }
            float boost = sportsMode ? 1.5f : 1f;
            speed = Mathf.Clamp(speed + Mathf.Clamp(throttleInput, -1, 1) * acceleration * boost * Time.deltaTime, -maxSpeed / 3, maxSpeed * boost);
            float slowing = (Mathf.Clamp(brakeInput, 0, 1) * brakeDeceleration + (throttleInput == 0 ? drag : 0)) * Time.deltaTime;
            speed = speed > 0 ? Mathf.Max(0, speed - slowing) : Mathf.Min(0, speed + slowing);
            float turn = Mathf.Clamp(steerInput, -1, 1) * turnRate * Mathf.Clamp(speed / 5, -1, 1) * Time.deltaTime;
            transform.rotation = transform.rotation * Quaternion.Euler(0, turn, 0);
            // The stub sets the velocity straight from speed along the car's forward axis each
            // step, so there is no tyre grip, sliding or suspension, and a kinematic body has its
            // speed zeroed; the EVP plug-in simulates wheels, tyre forces and suspension to move
            // the body.
            body.velocity = transform.forward * speed;
        }
    }

    public class VehicleAudio : MonoBehaviour
    {
        public float gearSpeed = 7f;
        public bool isMuted;

        /// <summary>-1 in reverse, else 1 to 5 from the speed.</summary>
        public int simulatedGear
        {
            get
            {
                float speed = GetComponent<VehicleController>().speed;
                return speed < -0.1f ? -1 : 1 + (int)Mathf.Min(4, speed / gearSpeed);
            }
        }

        public void MuteSound(bool mute)
        {
            isMuted = mute;
        }
    }

    /// <summary>Shows or hides the car's lights and wipers (one indicator side at a time), and knows the camera's view.</summary>
    public class VehicleVisuals : MonoBehaviour
    {
        public GameObject wipers, hazardLights, headLights, highBeams, leftIndicator, rightIndicator;
        public bool isDriverViewCam;

        public float getRPM()
        {
            float speed = Mathf.Abs(GetComponent<VehicleController>().speed);
            VehicleAudio audio = GetComponent<VehicleAudio>();
            float gear = Mathf.Max(1, audio.simulatedGear);
            return 800 + (speed - (gear - 1) * audio.gearSpeed) / audio.gearSpeed * 5200;
        }

        public bool getDriverViewCam()
        {
            return isDriverViewCam;
        }

        public void EnableWipers(bool on)
        {
            wipers.SetActive(on);
        }

        public void SetHazardIndicators(bool on)
        {
            hazardLights.SetActive(on);
        }

        public void EnableHeadLights(bool on, int position)
        {
            headLights.SetActive(on);
            highBeams.SetActive(on && position > 2);
        }

        public void SetLeftIndicator(bool on)
        {
            leftIndicator.SetActive(on);
            if (on)
                rightIndicator.SetActive(false);
        }

        public void SetRightIndicator(bool on)
        {
            rightIndicator.SetActive(on);
            if (on)
                leftIndicator.SetActive(false);
        }
    }

    public class VehicleCameraController : MonoBehaviour
    {
        public Transform target;

        private bool driverView;

        void LateUpdate()
        {
            if (!target)
                return;
            Vector3 offset = driverView ? new Vector3(0, 1.2f, 0.3f) : new Vector3(0, 3, -7);
            transform.position = target.position + target.rotation * offset;
            transform.rotation = target.rotation;
        }

        /// <summary>Switches between the follow view and the driver's view.</summary>
        public void NextCameraMode()
        {
            driverView = !driverView;
            target.GetComponent<VehicleVisuals>().isDriverViewCam = driverView;
        }
    }

    public class VehicleManager : MonoBehaviour
    {
        public VehicleController[] vehicles;
        public VehicleCameraController cameraController;

        private int current;

        /// <summary>Puts the player's car at the level's start, which is also where it respawns.</summary>
        public void SetPlayerVehicle(LevelPrefs level)
        {
            Transform car = vehicles[current].transform;
            car.position = level.transform.position;
            car.rotation = level.transform.rotation;
            UserPrefs.respawnPosition = car.position;
            UserPrefs.respawnRotation = car.rotation;
        }

        public void SelectNextVehicle()
        {
            VehicleController old = vehicles[current];
            current = (current + 1) % vehicles.Length;
            VehicleController next = vehicles[current];
            next.transform.position = old.transform.position;
            next.transform.rotation = old.transform.rotation;
            old.gameObject.SetActive(false);
            next.gameObject.SetActive(true);
            cameraController.target = next.transform;
            FindObjectOfType<HUDMenuEventListner>().target = next;
        }
    }
}
