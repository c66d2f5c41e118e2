// Stands in for the iTween plug-in: ValueTo and MoveFrom tweens that run over frames.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutCubic,
        easeInOutCubic
    }

    private Hashtable args;
    private string type;
    private float from, to, delay, time, elapsed;

    /// <summary>Pairs of name and value; names are not case sensitive.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i].ToString().ToLower()] = args[i + 1];
        return hash;
    }

    /// <summary>Sends each value between "from" and "to" to the "onupdate" method of "onupdatetarget".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "value", Number(args, "from", 0), Number(args, "to", 1));
    }

    /// <summary>Moves the object from "x" back to where it stands.</summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        float x = target.transform.position.x;
        // Only the x axis moves in this stub, while iTween's MoveFrom also takes y, z and a whole
        // position.
        Launch(target, args, "move", Number(args, "x", x), x);
    }

    static void Launch(GameObject target, Hashtable args, string type, float from, float to)
    {
        foreach (iTween running in target.GetComponents<iTween>())
            if (running.type == type)
                Destroy(running);
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.type = type;
        tween.from = from;
        tween.to = to;
        tween.delay = Number(args, "delay", 0);
        tween.time = Number(args, "time", 1);
        tween.Apply(from);
    }

    static float Number(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    void Update()
    {
        elapsed += true.Equals(args["ignoretimescale"]) ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < delay)
            return;
        float t = Mathf.Clamp((elapsed - delay) / time, 0, 1);
        Apply(from + (to - from) * Ease(t));
        if (t >= 1)
            Destroy(this);
    }

    void Apply(float value)
    {
        if (type == "move")
        {
            Vector3 p = transform.position;
            transform.position = new Vector3(value, p.y, p.z);
        }
        else if (elapsed >= delay && args["onupdate"] is string method)
        {
            (args["onupdatetarget"] as GameObject ?? gameObject).SendMessage(method, value);
        }
    }

    float Ease(float t)
    {
        switch (Convert.ToString(args["easetype"]))
        {
            case "easeOutCubic":
                return 1 + (t - 1) * (t - 1) * (t - 1);
            case "easeInOutCubic":
                return t < 0.5f ? 4 * t * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) * (2 - 2 * t) / 2;
            // With no easetype, or any other name, the value moves linearly here, while iTween's
            // own default ease is easeOutExpo.
            default:
                return t;
        }
    }
}
