// Stands in for the Unity engine: physics bodies and box colliders, renderers, gizmos and audio.
using System;

namespace UnityEngine
{
    /// <summary>Moves by its velocity each fixed step unless it is kinematic.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual bool Overlaps(Collider other) => false;
    }

    /// <summary>A box on the world axes around the object's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Overlaps(Collider other)
        {
            if (!(other is BoxCollider box)) return false;
            Vector3 d = transform.position + center - (box.transform.position + box.center);
            return Math.Abs(d.x) * 2 < size.x + box.size.x && Math.Abs(d.y) * 2 < size.y + box.size.y && Math.Abs(d.z) * 2 < size.z + box.size.z;
        }
    }

    public class Collision
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    /// <summary>Editor drawing; nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    /// <summary>A blank placeholder clip with a name.</summary>
    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    /// <summary>Writes "sound: clip" to the log when a clip starts.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;
        public bool loop;

        public void Play()
        {
            if (clip) Debug.Log("sound: " + clip.name);
        }

        /// <summary>Stops the clip and the one-shots; nothing plays here.</summary>
        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot) Debug.Log("sound: " + oneShot.name);
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Unity's UI namespace, which the scripts name but do not use.</summary>
    internal static class Namespace
    {
    }
}
