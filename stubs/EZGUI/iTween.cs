// Stand-in for iTween, written from the game's call, not from the maker's source: MoveTo moves a
// GameObject's world position to args["position"] over args["time"] seconds of game time, eased by
// args["easetype"] ("bounce", else linear), then sends args["oncomplete"] by name to
// args["oncompletetarget"] (or the moved object).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Hashtable _args;

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._args = args;
        tween.StartCoroutine(tween.Move());
    }

    IEnumerator Move()
    {
        float time = _args.Contains("time") ? Convert.ToSingle(_args["time"]) : 1f;
        string ease = _args["easetype"] as string;
        Vector3 from = transform.position;
        Vector3 to = (Vector3)_args["position"];
        float started = Time.time;
        for (float p; (p = time > 0f ? (Time.time - started) / time : 1f) < 1f; )
        {
            float e = Ease(ease, p);
            transform.position = new Vector3(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e);
            yield return null;
        }
        transform.position = to;
        string callback = _args["oncomplete"] as string;
        if (!string.IsNullOrEmpty(callback))
        {
            GameObject receiver = _args["oncompletetarget"] as GameObject;
            if (!receiver) receiver = gameObject;
            foreach (MonoBehaviour m in receiver.GetComponentsInChildren<MonoBehaviour>(true))
                if (m.gameObject == receiver) Wiring.Call(m, callback, null);
        }
        Destroy(this);
    }

    static float Ease(string type, float p)
    {
        if (type != "bounce") return p;
        const float k = 7.5625f, d = 2.75f;
        if (p < 1f / d) return k * p * p;
        if (p < 2f / d) { p -= 1.5f / d; return k * p * p + 0.75f; }
        if (p < 2.5f / d) { p -= 2.25f / d; return k * p * p + 0.9375f; }
        p -= 2.625f / d;
        return k * p * p + 0.984375f;
    }
}
