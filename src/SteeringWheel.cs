using UnityEngine;

public class SteeringWheel : MonoBehaviour
{
    public float maximumSteeringAngle = 200f;
    // The angle the player has dragged the wheel to, in degrees; negative is left.
    public float wheelAngle = 0f;

    /// <summary>
    /// The wheel's angle as -1 (full left) to 1 (full right).
    /// </summary>
    public float GetInput()
    {
        return Mathf.Clamp(wheelAngle / maximumSteeringAngle, -1f, 1f);
    }
}
